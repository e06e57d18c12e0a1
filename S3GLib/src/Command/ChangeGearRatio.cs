/*
 * Command that stores an int gear ratio at construction and passes it unchanged to the driver's
 * changeGearRatio as ratioIndex when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class ChangeGearRatio : DriverCommand
    {
        private int gearRatio;

        public ChangeGearRatio(int gearRatio)
        {
            this.gearRatio = gearRatio;
        }

        public override void run(Driver driver)
        {
            driver.changeGearRatio(gearRatio);
        }
    }
}
