/*
 * Command that calls the driver's closeCollet, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class CloseCollet : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.closeCollet();
        }
    }
}
