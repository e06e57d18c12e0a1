/*
 * Command that calls the driver's disableSpindle, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableSpindle : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.disableSpindle();
        }
    }
}
