/*
 * Command that calls the driver's disableFloodCoolant, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableFloodCoolant : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.disableFloodCoolant();
        }
    }
}
