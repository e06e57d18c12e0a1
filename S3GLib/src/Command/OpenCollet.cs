/*
 * Command that calls the driver's openCollet, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class OpenCollet : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.openCollet();
        }
    }
}
