// Stand-in for the ANT USB stick library, with no radio: see README.md.
using System;
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    /// <summary>
    /// One channel of the stick. With no radio, a test plays the board: receiveBroadcast,
    /// missBroadcast and goToSearch deliver what the stick would hear, while the channel is open.
    /// </summary>
    public class ANT_Channel
    {
        private const byte BroadcastDataID = 0x4E;
        private const byte ChannelEventID = 0x40;
        private const byte EventRxFail = 0x02;
        private const byte EventRxFailGoToSearch = 0x08;

        private readonly byte channelNum;
        private bool assigned;

        public event Action<ANT_Response> channelResponse = (response) => { };

        public bool IsOpen { get; private set; }

        /// <summary>Each payload sent while the channel was open, oldest first.</summary>
        public List<byte[]> SentBroadcasts { get; } = new List<byte[]>();

        internal ANT_Channel(byte channelNum)
        {
            this.channelNum = channelNum;
        }

        public bool assignChannel(byte channelType, byte networkNumber)
        {
            assigned = true;
            return true;
        }

        public bool setChannelID(ushort deviceNumber, byte deviceType, byte transmissionType)
        {
            return assigned;
        }

        /// <summary>A channel that was never assigned does not open.</summary>
        public bool openChannel()
        {
            IsOpen = assigned;
            return IsOpen;
        }

        public bool closeChannel()
        {
            IsOpen = false;
            return true;
        }

        public bool sendBroadcastData(byte[] data)
        {
            if (IsOpen)
                SentBroadcasts.Add((byte[])data.Clone());
            return IsOpen;
        }

        /// <summary>The board's 8 bytes arrive as a broadcast data message.</summary>
        public void receiveBroadcast(byte[] payload)
        {
            byte[] contents = new byte[payload.Length + 1];
            contents[0] = channelNum;
            payload.CopyTo(contents, 1);
            respond(BroadcastDataID, contents);
        }

        /// <summary>The board missed a message period: the "RX fail" channel event.</summary>
        public void missBroadcast()
        {
            respond(ChannelEventID, new byte[] { channelNum, 0x01, EventRxFail });
        }

        /// <summary>The board is lost: the "RX fail, go to search" channel event.</summary>
        public void goToSearch()
        {
            respond(ChannelEventID, new byte[] { channelNum, 0x01, EventRxFailGoToSearch });
        }

        private void respond(byte responseID, byte[] contents)
        {
            if (IsOpen)
                channelResponse(new ANT_Response(responseID, contents));
        }
    }
}
