/*
 * Command that shows a message for a number of seconds, optionally waiting for a button, on a
 * driver that also implements InteractiveDisplay.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisplayMessage : DriverCommand
    {
        private string _message;
        private double seconds;
        private bool buttonWait;

        public DisplayMessage(double seconds, string message, bool buttonWait)
        {
            this.seconds = seconds;
            _message = message;
            this.buttonWait = buttonWait;
        }

        /// <summary>
        /// The driver must also implement InteractiveDisplay; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void run(Driver driver)
        {
            ((InteractiveDisplay)driver).displayMessage(seconds, _message, buttonWait);
        }
    }
}
