/*
 * Command that calls the driver's disableMistCoolant, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableMistCoolant : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.disableMistCoolant();
        }
    }
}
