/*
 * Command that calls the driver's enableFloodCoolant, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableFloodCoolant : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.enableFloodCoolant();
        }
    }
}
