/*
 * Runs the demo window. The constructor creates an IO object, subscribes to its three events and
 * starts the ANT connection, and from then on state is mirrored both ways. The four toggle
 * controls feed button states into io through raisePropertyChanged. io's broadcast and
 * channel-state events are copied into the LED and channel-state properties, which the window
 * binds to itself as its DataContext. The On and Off buttons start and stop the channel, and
 * closing the window shuts io down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.Design;
using ANT_Managed_Library;
using N5SKIODemo.Types;
using N5SKIODemo.Types.Pages;

namespace N5SKIODemo
{
    /// <summary>
    /// Signature used to re-post enableWindow onto the window's dispatcher thread.
    /// </summary>
    public delegate void dEnableWindow(bool enable);

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Owns the ANT channel; it is created in the constructor before any handler here can touch
        /// it.
        /// </summary>
        private Types.IO io;

        private bool ledA;
        private bool ledB;
        private bool ledC;
        private bool ledD;
        
        private Types.IO.IODemoState antChannelState;

        #region INotifyPropertyChanged Related Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The button properties are write-only and ignore the value passed in: the setter only
        /// raises a change, and raisePropertyChanged then reads the toggle control's IsChecked
        /// instead.
        /// </summary>
        [DisplayName("Button A")]
        public bool ButtonA
        {
            set
            {
                raisePropertyChanged(this, "ButtonA");
            }
        }
        [DisplayName("Button B")]
        public bool ButtonB
        {
            set
            {
                raisePropertyChanged(this, "ButtonB");
            }
        }
        [DisplayName("Button C")]
        public bool ButtonC
        {
            set
            {
                raisePropertyChanged(this, "ButtonC");
            }
        }
        [DisplayName("Button D")]
        public bool ButtonD
        {
            set
            {
                raisePropertyChanged(this, "ButtonD");
            }
        }

        /// <summary>
        /// The LED properties are display copies of io's LED states, set from io_BroadcastReceived
        /// and cleared by OffButton_Click.
        /// </summary>
        [DisplayName("LED A")]
        public bool LEDA
        {
            get
            {
                return this.ledA;
            }
            set
            {
                this.ledA = value;
                raisePropertyChanged(this, "LEDA");
            }
        }
        [DisplayName("LED B")]
        public bool LEDB
        {
            get
            {
                return this.ledB;
            }
            set
            {
                this.ledB = value;
                raisePropertyChanged(this, "LEDB");
            }
        }
        [DisplayName("LED C")]
        public bool LEDC
        {
            get
            {
                return this.ledC;
            }
            set
            {
                this.ledC = value;
                raisePropertyChanged(this, "LEDC");
            }
        }
        [DisplayName("LED D")]
        public bool LEDD
        {
            get
            {
                return this.ledD;
            }
            set
            {
                this.ledD = value;
                raisePropertyChanged(this, "LEDD");
            }
        }

        [DisplayName("ANT Channel State")]
        public Types.IO.IODemoState ANTChannelState
        {
            get
            {
                return this.antChannelState;
            }
            set
            {
                this.antChannelState = value;
                raisePropertyChanged(this, "ANTChannelState");
            }
        }

        /// <summary>
        /// Raises PropertyChanged for listeners first. For the four button names only, it then
        /// pushes the matching toggle's checked state into io; any other name just notifies.
        /// </summary>
        protected void raisePropertyChanged(object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));

            // A checked button reaches io as pressed (true); handlePage inverts it when building the
            // active-low bit field.
            switch (propertyName)
            {
                case "ButtonA":
                    io.ButtonAState = buttonA.IsChecked.Value;
                    break;
                case "ButtonB":
                    io.ButtonBState = buttonB.IsChecked.Value;
                    break;
                case "ButtonC":
                    io.ButtonCState = buttonC.IsChecked.Value;
                    break;
                case "ButtonD":
                    io.ButtonDState = buttonD.IsChecked.Value;
                    break;
            }
        }
        #endregion

        public MainWindow()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.DataContext = this;

            // Handlers are attached before connectToAnt so that any event raised once the device
            // starts already reaches this window.
            io = new Types.IO();
            io.DemoReady += new Action(io_DemoReady);
            io.BroadcastReceived += new Action(io_BroadcastReceived);
            io.ChannelStateChange += new Action(io_ChannelStateChange);

            io.connectToAnt();
        }

        /// <summary>
        /// IsEnabled may only be set on the UI thread. A call from another thread re-queues itself
        /// through BeginInvoke and returns, and the queued call then passes CheckAccess and applies
        /// the value.
        /// </summary>
        private void enableWindow(bool enable)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new dEnableWindow(enableWindow), enable);
                return;
            }
            IsEnabled = enable;
        }

        /// <summary>
        /// Enables the window once io reports that the ANT device is ready.
        /// </summary>
        private void io_DemoReady()
        {
            enableWindow(true);
        }

        /// <summary>
        /// io raises this on every state assignment, even when the value did not change, so this
        /// copy can run repeatedly with the same state.
        /// </summary>
        private void io_ChannelStateChange()
        {
            ANTChannelState = io.ANTChannelState;
        }

        private void io_BroadcastReceived()
        {
            LEDA = io.LEDAState;
            LEDB = io.LEDBState;
            LEDC = io.LEDCState;
            LEDD = io.LEDDState;
        }

        /// <summary>
        /// Starts searching and swaps which of On and Off is clickable. It then sends the current
        /// toggle positions to io, so the first reply to the device carries them rather than
        /// whatever io held before.
        /// </summary>
        private void OnButton_Click(object sender, RoutedEventArgs e)
        {
            io.turnOn();
            OffButton.IsEnabled = true;
            OnButton.IsEnabled = false;

            io.ButtonAState = buttonA.IsChecked.Value;
            io.ButtonBState = buttonB.IsChecked.Value;
            io.ButtonCState = buttonC.IsChecked.Value;
            io.ButtonDState = buttonD.IsChecked.Value;
        }

        /// <summary>
        /// Returns the display to a blank state, with all toggles unchecked and all LEDs off,
        /// because io ignores further messages once it is closed and nothing else will refresh
        /// them.
        /// </summary>
        private void OffButton_Click(object sender, RoutedEventArgs e)
        {
            io.turnOff();
            OnButton.IsEnabled = true;
            OffButton.IsEnabled = false;
            buttonA.IsChecked = false;
            buttonB.IsChecked = false;
            buttonC.IsChecked = false;
            buttonD.IsChecked = false;
            LEDA = false;
            LEDB = false;
            LEDC = false;
            LEDD = false;
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// shutDown closes the channel before releasing the ANT device.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            io.shutDown();
        }
    }
}
