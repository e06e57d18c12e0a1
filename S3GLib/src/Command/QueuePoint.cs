/*
 * Command that stores a Point5d destination and a specified feedrate, then passes both unchanged
 * to the driver's queuePoint when run.
 */
using S3GLib.Drivers;
using S3GLib.Point;

namespace S3GLib.Command
{
    public class QueuePoint : DriverCommand
    {
        private Point5d destination;
        private double specifiedFeedrate;

        public QueuePoint(Point5d destination, double specifiedFeedrate)
        {
            this.destination = destination;
            this.specifiedFeedrate = specifiedFeedrate;
        }

        public override void run(Driver driver)
        {
            driver.queuePoint(destination, specifiedFeedrate);
        }
    }
}
