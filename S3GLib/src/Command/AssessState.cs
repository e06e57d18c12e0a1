/*
 * Command that calls the driver's assessState, with no arguments, when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class AssessState : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.assessState();
        }
    }
}
