/*
 * Command that stores a feedrate and passes it unchanged to the driver's setFeedrateMM when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetFeedrate : DriverCommand
    {
        private double feedrate;

        public SetFeedrate(double feedrate)
        {
            this.feedrate = feedrate;
        }

        public override void run(Driver driver)
        {
            driver.setFeedrateMM(feedrate);
        }
    }
}
