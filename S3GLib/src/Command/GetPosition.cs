/*
 * Command that calls the driver's getPosition and discards the returned point.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class GetPosition : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.getPosition();
        }
    }
}
