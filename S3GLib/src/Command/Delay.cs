/*
 * Command that passes its stored long delay to the driver's delay method, whose parameter is named
 * millis, when run; the toolhead defaults to -1 unless the second constructor supplies one.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class Delay : DriverCommand
    {
        private long delay;
        private int toolhead = -1;

        public Delay(long delay)
        {
            this.delay = delay;
        }

        public Delay(long delay, int toolhead)
        {
            this.delay = delay;
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            driver.delay(delay);
        }
    }
}
