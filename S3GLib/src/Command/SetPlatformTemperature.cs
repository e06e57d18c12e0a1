/*
 * Command that sets a platform temperature. A toolIndex of -1, the one-argument constructor's
 * value, selects the driver overload without an index; any other index, such as 0, goes to the
 * two-argument overload. Passing -1 explicitly behaves like omitting it.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetPlatformTemperature : DriverCommand
    {
        private double temperature;
        private int toolIndex=-1;

        public SetPlatformTemperature(double temperature)
        {
            this.temperature = temperature;
            this.toolIndex = -1;
        }

        public SetPlatformTemperature(double temperature, int toolIndex)
        {
            this.temperature = temperature;
            this.toolIndex = toolIndex;
        }

        public override void run(Driver driver)
        {
            if (toolIndex == -1)
                driver.setPlatformTemperature(temperature);
            else
                driver.setPlatformTemperature(temperature, toolIndex);
        }
    }
}
