/*
 * Command that calls the driver's invalidatePosition, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class InvalidatePosition : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.invalidatePosition();
        }
    }
}
