using System;
using ANT_Managed_Library;

namespace N5SKIODemo.Types.Ant
{
    /// <summary>
    /// Owns the ANT USB stick and its channel 0: opens them, turns the channel on and off, sends
    /// the replies and passes on what the board sends.
    /// </summary>
    public class AntChannelController
    {
        private const int ChannelNumber = 0;
        private const byte SlaveChannelType = 0x00;     // receiving (slave) channel
        private const byte DefaultNetwork = 0;
        private const byte BroadcastDataID = 0x4E;
        private const byte AcknowledgedDataID = 0x4F;
        private const byte ChannelEventID = 0x40;
        private const byte EventRxFailGoToSearch = 0x08;

        private ANT_Device device;
        private ANT_Channel channel;

        public event Action<ANT_Response> MessageReceived = (response) => { };
        public event Action<int> AntDeviceReady = (usbNumber) => { };
        public event Action DropToSearch = () => { };

        public void startAntDevice()
        {
            device = new ANT_Device();
            channel = device.getChannel(ChannelNumber);
            channel.channelResponse += new Action<ANT_Response>(channel_channelResponse);
            AntDeviceReady(device.getOpenedUSBDeviceNum());
        }

        /// <summary>
        /// A wildcard channel ID (device number, device type and transmission type all 0) pairs
        /// with any board that is in range.
        /// </summary>
        public void turnOn()
        {
            channel.assignChannel(SlaveChannelType, DefaultNetwork);
            channel.setChannelID(0, 0, 0);
            channel.openChannel();
        }

        public void turnOff()
        {
            channel.closeChannel();
        }

        public void shutDown()
        {
            device.release();
        }

        public void sendBroadcast(byte[] data)
        {
            channel.sendBroadcastData(data);
        }

        /// <summary>
        /// Only data messages reach MessageReceived: a channel event holds 0x01 where IO reads the
        /// page number. Of the events, only "RX fail, go to search" is passed on.
        /// </summary>
        private void channel_channelResponse(ANT_Response response)
        {
            switch (response.responseID)
            {
                case BroadcastDataID:
                case AcknowledgedDataID:
                    MessageReceived(response);
                    break;
                case ChannelEventID:
                    if (response.messageContents[2] == EventRxFailGoToSearch)
                        DropToSearch();
                    break;
            }
        }
    }
}
