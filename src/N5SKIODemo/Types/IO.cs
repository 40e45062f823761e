/*
 * Holds the demo's LED, button and channel-state values and talks to the ANT device through an
 * AntChannelController. The controller's callbacks drive a three-state machine of Closed,
 * Searching and Paired. Received messages are ignored while Closed; otherwise each one marks the
 * channel Paired and, if it is an IO data page, updates the LED states and answers with a page
 * carrying the current button states. Callers start the device with connectToAnt, open and close
 * the channel with turnOn and turnOff, and finish with shutDown, while the three events tell the
 * window when to refresh.
 */
using System;
using System.ComponentModel;
using ANT_Managed_Library;
using N5SKIODemo.Types.Ant;
using N5SKIODemo.Types.Pages;

namespace N5SKIODemo.Types
{
    public class IO : BindableObject
    {
        public enum IODemoState { Closed, Searching, Paired }
        /// <summary>
        /// The page number found in byte 1 of a received message; this is the only page that is
        /// decoded.
        /// </summary>
        public enum DefinedPages : byte { IODataPage = 0x01 };

        private AntChannelController antController;

        private bool ledAState;
        private bool ledBState;
        private bool ledCState;
        private bool ledDState;
        private bool buttonAState;
        private bool buttonBState;
        private bool buttonCState;
        private bool buttonDState;

        private IODemoState antChannelState;
        /// <summary>
        /// The reply bit field is rebuilt from 0xFF for every reply, so bits 4-7 stay set and only
        /// bits 0-3 reflect the buttons.
        /// </summary>
        private byte buttonStateField = 0xFF;

        /// <summary>
        /// Empty default handlers let the class raise these events without null checks, including
        /// before anyone has subscribed.
        /// </summary>
        public event Action DemoReady = () => { };
        public event Action BroadcastReceived = () => { };
        public event Action ChannelStateChange = () => { };

        #region Port values
        [DisplayName("Button A State")]
        public bool ButtonAState
        {
            get
            {
                return this.buttonAState;
            }
            set
            {
                this.Set(ref this.buttonAState, value, "ButtonAState");
            }
        }
        [DisplayName("Button B State")]
        public bool ButtonBState
        {
            get
            {
                return this.buttonBState;
            }
            set
            {
                this.Set(ref this.buttonBState, value, "ButtonBState");
            }
        }
        [DisplayName("Button C State")]
        public bool ButtonCState
        {
            get
            {
                return this.buttonCState;
            }
            set
            {
                this.Set(ref this.buttonCState, value, "ButtonCState");
            }
        }
        [DisplayName("Button D State")]
        public bool ButtonDState
        {
            get
            {
                return this.buttonDState;
            }
            set
            {
                this.Set(ref this.buttonDState, value, "ButtonDState");
            }
        }
        [DisplayName("LED A State")]
        public bool LEDAState
        {
            get
            {
                return this.ledAState;
            }
            private set
            {
                this.Set(ref this.ledAState, value, "LEDAState");
            }
        }
        [DisplayName("LED B State")]
        public bool LEDBState
        {
            get
            {
                return this.ledBState;
            }
            private set
            {
                this.Set(ref this.ledBState, value, "LEDBState");
            }
        }
        [DisplayName("LED C State")]
        public bool LEDCState
        {
            get
            {
                return this.ledCState;
            }
            private set
            {
                this.Set(ref this.ledCState, value, "LEDCState");
            }
        }
        [DisplayName("LED D State")]
        public bool LEDDState
        {
            get
            {
                return this.ledDState;
            }
            private set
            {
                this.Set(ref this.ledDState, value, "LEDDState");
            }
        }
        /// <summary>
        /// Unlike the other setters, this one raises ChannelStateChange on every assignment, even
        /// when Set found the value unchanged and raised no PropertyChanged.
        /// </summary>
        [DisplayName("ANT Channel State")]
        public IODemoState ANTChannelState
        {
            get
            {
                return this.antChannelState;
            }
            private set
            {
                this.Set(ref this.antChannelState, value, "ANTChannelState");
                ChannelStateChange();
            }
        }
        #endregion

        public IO()
        {
            // This runs before any subscriber is attached, so the ChannelStateChange it raises
            // reaches only the empty default handler.
            ANTChannelState = IODemoState.Closed;
            antController = new AntChannelController();
            antController.MessageReceived += new Action<ANT_Response>(antController_MessageReceived);
            antController.AntDeviceReady += new Action<int>(antController_AntDeviceReady);
            antController.DropToSearch += new Action(antController_DropToSearch);
        }

        public void connectToAnt()
        {
            antController.startAntDevice();
        }

        public void turnOn()
        {
            // State is set before the controller starts, so messages that arrive right away pass
            // the Closed check in antController_MessageReceived.
            ANTChannelState = IODemoState.Searching;
            antController.turnOn();
        }

        public void turnOff()
        {
            // Marking the channel Closed first means any message still in flight is ignored.
            ANTChannelState = IODemoState.Closed;
            antController.turnOff();
        }

        public void shutDown()
        {
            // turnOff runs first so the channel is marked Closed before the device is released.
            turnOff();
            antController.shutDown();
        }

        private void antController_MessageReceived(ANT_Response response)
        {
            if (ANTChannelState != IODemoState.Closed)
            {
                DataPage page = parsePage(response);
                // parsePage only ever returns an IODataPage or null, so the cast cannot produce
                // null here.
                if ( page != null )
                    handlePage(page as IODataPage);
                // Any message received while the channel is open, even an unrecognised page,
                // counts as pairing.
                ANTChannelState = IODemoState.Paired;
            }
        }

        private void antController_AntDeviceReady(int connectedToUsbNumber)
        {
            DemoReady();
        }

        private void antController_DropToSearch()
        {
            // Only a paired channel falls back to Searching; a Closed channel stays closed, so
            // turnOff is not undone.
            if (ANTChannelState == IODemoState.Paired)
                ANTChannelState = IODemoState.Searching;
        }

        private DataPage parsePage(ANT_Response response)
        {
            DataPage page;
            // Byte 1 of the message contents holds the page number. For example, 0x01 selects
            // IODataPage, and any other value makes the method return null without decoding.
            int pageIndex = response.messageContents[1];

            switch (pageIndex)
            {
                case (int)DefinedPages.IODataPage:
                    page = new IODataPage();
                    break;
                default:
                    return null;
            }

            // Decode receives the whole message array, not just the payload.
            page.Decode(response.messageContents);
            return page;
        }

        private void handlePage(IODataPage page)
        {
            // LED bits 0-3 are active-low, so a clear bit means the LED is lit. For example, a
            // CurrentLEDState of 0xFA (1111 1010) gives A on, B off, C on and D off.
            LEDAState = !GetBoolean(page.CurrentLEDState, 0);
            LEDBState = !GetBoolean(page.CurrentLEDState, 1);
            LEDCState = !GetBoolean(page.CurrentLEDState, 2);
            LEDDState = !GetBoolean(page.CurrentLEDState, 3);
            
            IODataPage ioPage = new IODataPage();
            // Buttons are encoded the same way: with A and C pressed, bits 0 and 2 are cleared and
            // the field becomes 0xFA.
            buttonStateField = 0xFF;
            SetBit(ref buttonStateField, 0, !ButtonAState);
            SetBit(ref buttonStateField, 1, !ButtonBState);
            SetBit(ref buttonStateField, 2, !ButtonCState);
            SetBit(ref buttonStateField, 3, !ButtonDState);
            ioPage.CurrentButtonState = buttonStateField;

            byte[] msgBackData = new byte[8];      // allocate 8 bytes of memory
            ioPage.Encode(msgBackData);           // encode our data into our array

            // A reply goes out for every IO page received, carrying the button states as they are
            // at that moment.
            antController.sendBroadcast(msgBackData);

            // Raised last, after the LED properties are updated, so handlers read the new values.
            BroadcastReceived();
        }

        /// <summary>
        /// Tests bit pos of source, where pos runs from 0 to 7. For example, source 0x04 with pos 2
        /// gives true.
        /// </summary>
        internal static bool GetBoolean(byte source, int pos)
        {
            byte mask = (byte)(1 << pos);
            if ((source & mask) != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Sets or clears bit pos in place. For example, clearing pos 2 of 0xFF uses mask 0x04,
        /// inverted to 0xFB, leaving 0xFB.
        /// </summary>
        internal static void SetBit(ref byte target, int pos, bool value)
        {
            byte mask = (byte)(1 << pos);
            if (value)
                target |= mask;
            else
                target &= ((byte)(0xFF & ~mask));
        }
    }
}
