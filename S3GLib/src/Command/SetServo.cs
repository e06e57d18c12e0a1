/*
 * Command object holding a servo index and a double target position, both fixed at construction.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetServo : DriverCommand
    {
        private int servoIndex;
        private double position;

        public SetServo(int servoIndex, double position)
        {
            this.servoIndex = servoIndex;
            this.position = position;
        }

        public override void run(Driver driver)
        {
        }
    }
}
