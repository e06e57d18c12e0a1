/*
 * Command that stores a stepper id and a voltage scale, and passes both to the driver's
 * setStepperVoltage, whose second parameter is named referenceValue.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SetStepperVoltage : DriverCommand
    {
        private int stepperId;
        private int voltageScale;

        public SetStepperVoltage(int stepperId, int voltageScale)
        {
            this.stepperId = stepperId;
            this.voltageScale = voltageScale;
        }

        public override void run(Driver driver)
        {
            driver.setStepperVoltage(stepperId, voltageScale);
        }
    }
}
