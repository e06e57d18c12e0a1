/*
 * Command that stores an on/off flag and passes it to the driver's setAccelerationToggle when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetAccelerationToggle : DriverCommand
    {
        private bool _on;
        public SetAccelerationToggle(bool on)
        {
            _on = on;
        }

        public override void run(Driver driver)
        {
            driver.setAccelerationToggle(_on);
        }
    }
}
