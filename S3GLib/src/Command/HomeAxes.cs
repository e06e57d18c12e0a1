/*
 * Command that homes a list of axes in one direction at a feedrate. run turns the LinearDirection
 * into the bool that homeAxes takes: POSITIVE gives true, and NEGATIVE gives false.
 */
using System.Collections.Generic;
using S3GLib.Drivers;
using S3GLib.Enum;

namespace S3GLib.Command
{
    public class HomeAxes : DriverCommand
    {
        List<AxisId> axes;
        LinearDirection direction;
        double feedrate;

        public HomeAxes(List<AxisId> axes, LinearDirection direction)
        {
            this.axes = axes;
            this.direction = direction;
            // Without a feedrate argument, 0.0 is passed on to homeAxes; what that value means is
            // up to the driver.
            this.feedrate = 0.0;
        }

        public HomeAxes(List<AxisId> axes, LinearDirection direction, double feedrate)
        {
            this.axes = axes;
            this.direction = direction;
            this.feedrate = feedrate;
        }

        public override void run(Driver driver)
        {
            if (direction == LinearDirection.POSITIVE)
            {
                driver.homeAxes(axes, true, feedrate);
            }
            else
            {
                driver.homeAxes(axes, false, feedrate);
            }
        }
    }
}
