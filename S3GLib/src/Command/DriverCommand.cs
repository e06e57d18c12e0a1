/*
 * Abstract base whose run applies a command to a Driver; it also nests the LinearDirection and
 * AxialDirection enums that subclasses use.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public abstract class DriverCommand
    {
        public enum LinearDirection
        {
            POSITIVE, 
            NEGATIVE
        };

        public enum AxialDirection
        {
            CLOCKWISE,
            COUNTERCLOCKWISE
        };

        public abstract void run(Driver driver);
    }
}
