/*
 * Command that forwards a double, stored in a field named machineName, to the driver's x3GVersion
 * when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class X3GVersion  : DriverCommand
    {
        private double machineName;

        public X3GVersion(double machineName)
        {
            this.machineName = machineName;
        }

        public override void run(Driver driver)
        {
            driver.x3GVersion(machineName);
        }
    }
}
