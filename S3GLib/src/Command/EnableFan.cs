/*
 * Command that turns a fan on through enableFan(int); toolhead stays -1 unless given to the
 * constructor.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class EnableFan : DriverCommand
    {
        private int toolhead = -1;

        public EnableFan()
        {
        }

        public EnableFan(int toolhead)
        {
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            driver.enableFan(toolhead);
        }
    }
}
