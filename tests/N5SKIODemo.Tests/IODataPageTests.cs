/*
 * Feeds board pages into a turned-on IO: an IO page sets LEDs A to D and is answered with the
 * button bits, and a page with another number only marks the link paired.
 */
using N5SKIODemo.Types;
using Xunit;

namespace N5SKIODemo.Tests
{
    /// <summary>
    /// The board's IO page read into the LEDs, and the button reply, through IO.
    /// </summary>
    [Collection("ANT stick")]
    public class IODataPageTests
    {
        [Fact]
        public void IOPageLightsLedsAndIsAnsweredWithTheButtons()
        {
            var io = AntLinkTests.StartedIO(out var channel);
            bool received = false;
            io.BroadcastReceived += () => received = true;
            io.turnOn();

            channel.receiveBroadcast(AntLinkTests.LedsAandC);

            Assert.True(received);
            Assert.Equal(IO.IODemoState.Paired, io.ANTChannelState);
            Assert.Equal(new[] { true, false, true, false },
                new[] { io.LEDAState, io.LEDBState, io.LEDCState, io.LEDDState });
            // With no button pressed, every byte of the reply after page number 0x01 is 0xFF.
            Assert.Equal(new byte[] { 0x01, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, channel.SentBroadcasts[0]);

            io.ButtonAState = true;
            channel.receiveBroadcast(AntLinkTests.LedsAandC);
            io.ButtonAState = false;
            channel.receiveBroadcast(AntLinkTests.LedsAandC);

            // Each IO page gets exactly one reply. Pressing A clears bit 0 (0xFE), and releasing
            // it sets the bit again (0xFF).
            Assert.Equal(3, channel.SentBroadcasts.Count);
            Assert.Equal(0xFE, channel.SentBroadcasts[1][1]);
            Assert.Equal(0xFF, channel.SentBroadcasts[2][1]);
        }

        [Fact]
        public void OtherPageIsPairedButNeitherShownNorAnswered()
        {
            var io = AntLinkTests.StartedIO(out var channel);
            io.turnOn();

            // This page has number 0x02 and the same LED byte.
            channel.receiveBroadcast(new byte[] { 0x02, 0xFF, 0xFA, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });

            Assert.Equal(IO.IODemoState.Paired, io.ANTChannelState);
            Assert.False(io.LEDAState);
            Assert.Empty(channel.SentBroadcasts);
        }
    }
}
