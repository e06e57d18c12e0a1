/*
 * Command that keeps the axis list it was built with, as the same list reference, and hands it to
 * the driver's enableAxes when run.
 */
using System.Collections.Generic;
using S3GLib.Drivers;
using S3GLib.Enum;

namespace S3GLib.Command
{
    public class EnableAxes : DriverCommand
    {
        List<AxisId> axes;

        public EnableAxes(List<AxisId> axes)
        {
            this.axes = axes;
        }

        public override void run(Driver driver)
        {
            driver.enableAxes(axes);
        }
    }
}
