/*
 * Command that keeps the axis list it was built with and passes that same list to the driver's
 * storeHomePositions when run.
 */
using System.Collections.Generic;
using S3GLib.Drivers;
using S3GLib.Enum;

namespace S3GLib.Command
{
    public class StoreHomePositions : DriverCommand
    {
        List<AxisId> axes;

        public StoreHomePositions(List<AxisId> axes)
        {
            this.axes = axes;
        }

        public override void run(Driver driver)
        {
            driver.storeHomePositions(axes);
        }
    }
}
