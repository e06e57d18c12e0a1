/*
 * Command that stores a frequency in hertz, a duration in milliseconds and an int effect code, and
 * passes all three unchanged to the driver's sendBeep.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SendBeep : DriverCommand
    {
        private int frequencyHz;
        private int durationMs;
        private int effect;

        public SendBeep(int frequencyHz, int durationMs, int effect)
        {
            this.frequencyHz = frequencyHz;
            this.durationMs = durationMs;
            this.effect = effect;
        }

        public override void run(Driver driver)
        {
            driver.sendBeep(frequencyHz, durationMs, effect);
        }
    }
}
