/*
 * Command that calls the driver's closeValve, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class CloseValve : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.closeValve();
        }
    }
}
