namespace N5SKIODemo.Types.Pages
{
    /// <summary>
    /// The IO page: byte 0 the page number, byte 1 the button bits, byte 2 the LED bits, bytes 3
    /// to 7 reserved (0xFF). Both bit fields are active low, bit 0 to 3 for A to D, so both start
    /// at 0xFF: nothing pressed, nothing lit.
    /// </summary>
    public class IODataPage : DataPage
    {
        private byte currentButtonState = 0xFF;
        private byte currentLEDState = 0xFF;

        public byte CurrentButtonState
        {
            get
            {
                return this.currentButtonState;
            }
            set
            {
                this.currentButtonState = value;
            }
        }
        public byte CurrentLEDState
        {
            get
            {
                return this.currentLEDState;
            }
            set
            {
                this.currentLEDState = value;
            }
        }

        public override void Decode(byte[] messageContents)
        {
            CurrentButtonState = messageContents[2];
            CurrentLEDState = messageContents[3];
        }

        /// <summary>
        /// Fills payload[0..7].
        /// </summary>
        public void Encode(byte[] payload)
        {
            payload[0] = (byte)IO.DefinedPages.IODataPage;
            payload[1] = CurrentButtonState;
            payload[2] = CurrentLEDState;
            for (int i = 3; i < 8; i++)
                payload[i] = 0xFF;
        }
    }
}
