// Stand-in for the ANT USB stick library, with no radio: see README.md.
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    /// <summary>
    /// The ANT USB stick. The stand-in has one simulated stick, USB number 0, which the
    /// constructor opens.
    /// </summary>
    public class ANT_Device
    {
        private readonly Dictionary<int, ANT_Channel> channels = new Dictionary<int, ANT_Channel>();

        /// <summary>
        /// The stick opened last, null once it is released, so a test can reach the channel that
        /// the program opened.
        /// </summary>
        public static ANT_Device Opened { get; private set; }

        public ANT_Device()
        {
            Opened = this;
        }

        public ANT_Channel getChannel(int channelNum)
        {
            if (!channels.ContainsKey(channelNum))
                channels.Add(channelNum, new ANT_Channel((byte)channelNum));
            return channels[channelNum];
        }

        public int getOpenedUSBDeviceNum()
        {
            return 0;
        }

        public void release()
        {
            if (Opened == this)
                Opened = null;
        }
    }
}
