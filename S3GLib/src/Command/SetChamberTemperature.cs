/*
 * Command that stores a chamber temperature as a double and passes it to the driver's
 * setChamberTemperature when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetChamberTemperature : DriverCommand
    {
        private double temperature;

        public SetChamberTemperature(double temperature)
        {
            this.temperature = temperature;
        }

        public override void run(Driver driver)
        {
            driver.setChamberTemperature(temperature);
        }
    }
}
