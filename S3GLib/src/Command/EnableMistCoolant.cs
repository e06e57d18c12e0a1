/*
 * Command that calls the driver's enableMistCoolant, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableMistCoolant : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.enableMistCoolant();
        }
    }
}
