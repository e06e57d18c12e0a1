/*
 * Command that turns a toolhead motor off through disableMotor(int); toolhead stays -1 unless
 * given to the constructor.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableMotor : DriverCommand
    {
        private int toolhead = -1;

        public DisableMotor()
        {
        }

        public DisableMotor(int toolhead)
        {
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            driver.disableMotor(toolhead);
        }
    }
}
