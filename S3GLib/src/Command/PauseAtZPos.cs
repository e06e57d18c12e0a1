/*
 * Command that stores a Z position as a double and passes it to the driver's pauseAtZPos when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class PauseAtZPos : DriverCommand
    {
        private double zpos;

        public PauseAtZPos(double zpos)
        {
            this.zpos = zpos;
        }

        public override void run(Driver driver)
        {
            driver.pauseAtZPos(zpos);
        }
    }
}
