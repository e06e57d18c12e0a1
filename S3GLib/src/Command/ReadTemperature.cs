/*
 * Command that calls readAllTemperatures and then readAllPlatformTemperatures on the driver, in
 * that order.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class ReadTemperature : DriverCommand
    {
        public override void run(Driver driver)
        {
            driver.readAllTemperatures();
            driver.readAllPlatformTemperatures();
        }
    }
}
