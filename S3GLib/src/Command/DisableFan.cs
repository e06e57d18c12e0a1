/*
 * Command that disables a fan through the driver's disableFan(int); toolhead stays -1 unless given
 * to the constructor.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DisableFan : DriverCommand
    {
        private int toolhead = -1;

        public DisableFan()
        {
        }
        public DisableFan(int toolhead)
        {
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            driver.disableFan(toolhead);
        }
    }
}
