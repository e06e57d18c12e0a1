/*
 * Command object that records a clamp index given at construction, kept for the object's lifetime.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class OpenClamp : DriverCommand
    {
        private int clampIndex;

        public OpenClamp(int clampIndex)
        {
            this.clampIndex = clampIndex;
        }

        public override void run(Driver driver)
        {
        }
    }
}
