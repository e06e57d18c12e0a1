/*
 * Command that stores a Point5d and passes it to the driver's setCurrentPosition when run.
 */
using S3GLib.Drivers;
using S3GLib.Point;

namespace S3GLib.Command
{
    public class SetCurrentPosition : DriverCommand
    {
        private Point5d point;

        public SetCurrentPosition(Point5d point)
        {
            this.point = point;
        }

        public override void run(Driver driver)
        {
            driver.setCurrentPosition(point);
        }
    }
}
