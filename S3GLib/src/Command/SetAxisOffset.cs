/*
 * Command that sets one axis's value in an offset slot. run dispatches on the axis: X, Y and Z
 * each call their own driver setter with the same offsetId and offset, and any other AxisId
 * matches no case, so no call is made.
 */
using S3GLib.Drivers;
using S3GLib.Enum;

namespace S3GLib.Command
{
    public class SetAxisOffset : DriverCommand
    {
        AxisId axis;
        int offsetId;
        double offset;

        public SetAxisOffset(AxisId axis, int offsetId, double offset)
        {
            this.axis = axis;
            this.offsetId = offsetId;
            this.offset = offset;
        }

        public override void run(Driver driver)
        {
            switch (axis)
            {
                case AxisId.X:
                    driver.setOffsetX(offsetId, offset);
                    break;
                case AxisId.Y:
                    driver.setOffsetY(offsetId, offset);
                    break;
                case AxisId.Z:
                    driver.setOffsetZ(offsetId, offset);
                    break;
            }
        }
    }
}
