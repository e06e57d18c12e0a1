/*
 * Command that calls the driver's enableDrives, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableDrives : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.enableDrives();
        }
    }
}
