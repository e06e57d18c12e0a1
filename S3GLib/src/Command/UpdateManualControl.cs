/*
 * Command that calls the driver's updateManualControl, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class UpdateManualControl : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.updateManualControl();
        }
    }
}
