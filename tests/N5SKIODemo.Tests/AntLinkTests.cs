using ANT_Managed_Library;
using N5SKIODemo.Types;
using Xunit;

namespace N5SKIODemo.Tests
{
    /// <summary>
    /// The ANT link through IO as the window drives it, with the stand-in's channel playing the
    /// board. The stand-in's ANT_Device.Opened is shared, so these run in one collection.
    /// </summary>
    [Collection("ANT stick")]
    public class AntLinkTests
    {
        /// <summary>
        /// An IO page with LED byte 0xFA, binary 11111010: bits 0 and 2 are clear, and since the
        /// bits are active low, LEDs A and C are lit.
        /// </summary>
        internal static readonly byte[] LedsAandC = { 0x01, 0xFF, 0xFA, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// Reads the channel through ANT_Device.Opened right after connectToAnt, so it is the
        /// channel of the stick that call created.
        /// </summary>
        internal static IO StartedIO(out ANT_Channel channel)
        {
            var io = new IO();
            io.connectToAnt();
            channel = ANT_Device.Opened.getChannel(0);
            return io;
        }

        [Fact]
        public void ConnectToAntRaisesDemoReady()
        {
            var io = new IO();
            bool ready = false;
            io.DemoReady += () => ready = true;

            io.connectToAnt();

            Assert.True(ready);
        }

        [Fact]
        public void TurnOnSearchesTurnOffClosesAndShutDownReleasesTheStick()
        {
            var io = StartedIO(out var channel);

            io.turnOn();
            Assert.Equal(IO.IODemoState.Searching, io.ANTChannelState);
            Assert.True(channel.IsOpen);

            io.turnOff();
            Assert.Equal(IO.IODemoState.Closed, io.ANTChannelState);
            Assert.False(channel.IsOpen);
            channel.receiveBroadcast(LedsAandC);
            Assert.Equal(IO.IODemoState.Closed, io.ANTChannelState);
            Assert.False(io.LEDAState);
            Assert.Empty(channel.SentBroadcasts);

            io.turnOn();
            io.shutDown();
            Assert.Equal(IO.IODemoState.Closed, io.ANTChannelState);
            Assert.False(channel.IsOpen);
            Assert.Null(ANT_Device.Opened);
        }

        [Fact]
        public void DropToSearchOnlyLeavesPaired()
        {
            var io = StartedIO(out var channel);
            io.turnOn();

            // A drop while still searching leaves the state at Searching.
            channel.goToSearch();
            Assert.Equal(IO.IODemoState.Searching, io.ANTChannelState);

            channel.receiveBroadcast(LedsAandC);
            Assert.Equal(IO.IODemoState.Paired, io.ANTChannelState);
            channel.goToSearch();
            Assert.Equal(IO.IODemoState.Searching, io.ANTChannelState);
        }

        [Fact]
        public void OtherChannelEventReachesNothing()
        {
            var io = StartedIO(out var channel);
            io.turnOn();

            // Event code 0x02 is not the go-to-search code 0x08, so the controller passes nothing
            // on to IO.
            channel.missBroadcast();

            Assert.Equal(IO.IODemoState.Searching, io.ANTChannelState);
            Assert.False(io.LEDAState);
            Assert.Empty(channel.SentBroadcasts);
        }
    }
}
