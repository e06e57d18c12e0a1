/*
 * Command that turns on a toolhead motor, with or without a duration; toolhead defaults to -1 and
 * millis to 0.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableExtruderMotor : DriverCommand
    {
        private long millis = 0;
        private int toolhead = -1;

        public EnableExtruderMotor()
        {
        }

        public EnableExtruderMotor(int toolhead)
        {
            this.millis = 0;
            this.toolhead = toolhead;
        }

        public EnableExtruderMotor(long millis)
        {
            this.millis = millis;
        }

        public EnableExtruderMotor(long millis, int toolhead)
        {
            this.millis = millis;
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            // A millis of 0 means no duration. For example, new EnableExtruderMotor(500L) calls
            // enableMotor(500, -1), while new EnableExtruderMotor(2) binds to the int constructor
            // and calls enableMotor(2).
            if (millis != 0)
            {
                driver.enableMotor(millis, toolhead);
            }
            else
            {
                driver.enableMotor(toolhead);
            }
        }
    }
}
