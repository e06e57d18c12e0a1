/*
 * Command that sets a toolhead motor's direction. run maps CLOCKWISE to ToolModel.MOTOR_CLOCKWISE
 * and any other value to MOTOR_COUNTER_CLOCKWISE, then calls setMotorDirection with the toolhead,
 * which is -1 unless given to the constructor.
 */
using S3GLib.Drivers;
using S3GLib.Machine;

namespace S3GLib.Command
{
    public class SetMotorDirection : DriverCommand
    {
        AxialDirection direction;
        private int toolhead = -1;

        public SetMotorDirection(AxialDirection direction)
        {
            this.direction = direction;
        }

        public SetMotorDirection(AxialDirection direction, int toolhead)
        {
            this.direction = direction;
            this.toolhead = toolhead;
        }

        public override void run(Driver driver)
        {
            if (direction == AxialDirection.CLOCKWISE)
            {
                driver.setMotorDirection(ToolModel.MOTOR_CLOCKWISE, toolhead);
            }
            else
            {
                driver.setMotorDirection(ToolModel.MOTOR_COUNTER_CLOCKWISE, toolhead);
            }
        }
    }
}
