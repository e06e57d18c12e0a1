/*
 * Command that calls the driver's openValve, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class OpenValve : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.openValve();
        }
    }
}
