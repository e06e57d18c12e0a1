/*
 * Command that calls the driver's enableSpindle, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableSpindle : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.enableSpindle();
        }
    }
}
