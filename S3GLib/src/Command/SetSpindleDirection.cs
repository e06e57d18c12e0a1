/*
 * Command that sets the spindle direction. It maps CLOCKWISE to ToolModel.MOTOR_CLOCKWISE and any
 * other AxialDirection to MOTOR_COUNTER_CLOCKWISE before calling setSpindleDirection.
 */
using S3GLib.Drivers;
using S3GLib.Machine;

namespace S3GLib.Command
{
    public class SetSpindleDirection : DriverCommand
    {
        AxialDirection direction;

        public SetSpindleDirection(AxialDirection direction)
        {
            this.direction = direction;
        }

        public override void run(Driver driver)
        {
            if (direction == AxialDirection.CLOCKWISE)
            {
                driver.setSpindleDirection(ToolModel.MOTOR_CLOCKWISE);
            }
            else
            {
                driver.setSpindleDirection(ToolModel.MOTOR_COUNTER_CLOCKWISE);
            }
        }
    }
}
