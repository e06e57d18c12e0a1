/*
 * Command that calls the driver's initialize, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class Initialize : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.initialize();
        }
    }
}
