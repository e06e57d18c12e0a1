/*
 * Command that pauses an InteractiveDisplay driver for a number of seconds, with a button mask and
 * a reset-on-timeout flag passed through unchanged.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class UserPause : DriverCommand
    {
        private double seconds;
        private bool resetOnTimeout;
        private int buttonMask;

        public UserPause(double seconds, bool resetOnTimeout, int buttonMask)
        {
            this.seconds = seconds;
            this.resetOnTimeout = resetOnTimeout;
            this.buttonMask = buttonMask;
        }

        /// <summary>
        /// The driver must also implement InteractiveDisplay; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void run(Driver driver)
        {
            ((InteractiveDisplay)driver).userPause(seconds, resetOnTimeout, buttonMask);
        }
    }
}
