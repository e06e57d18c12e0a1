/*
 * Command that sets a tool temperature. A toolhead of -1, the one-argument constructor's value,
 * calls setTemperature(temperature); any other index, such as 1, calls setTemperature(temperature,
 * 1). Passing -1 explicitly matches omitting it.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetTemperature : DriverCommand
    {
        private double temperature;
        private int toolhead = -1;

        public SetTemperature(double temperature)
        {
            this.temperature = temperature;
            this.toolhead = -1;
        }

        public SetTemperature(double temperature, int toolIndex)
        {
            this.temperature = temperature;
            this.toolhead = toolIndex;
        }

        public override void run(Driver driver)
        {
            if (toolhead == -1)
                driver.setTemperature(temperature);
            else
                driver.setTemperature(temperature, toolhead);
        }
    }
}
