// Stand-in for the ANT USB stick library, with no radio: see README.md.

namespace ANT_Managed_Library
{
    /// <summary>
    /// One message from the stick: its message id and contents. For a data message the contents
    /// are the channel number and the 8 data bytes; for a channel event, the channel number, 0x01
    /// and the event code.
    /// </summary>
    public class ANT_Response
    {
        public byte responseID;
        public byte[] messageContents;

        public ANT_Response(byte responseID, byte[] messageContents)
        {
            this.responseID = responseID;
            this.messageContents = messageContents;
        }
    }
}
