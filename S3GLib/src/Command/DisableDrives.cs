/*
 * Command that calls the driver's disableDrives, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableDrives : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.disableDrives();
        }
    }
}
