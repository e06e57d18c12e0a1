/*
 * Command that throws RetryException while the driver reports a non-empty buffer, and returns
 * normally once isBufferEmpty is true.
 */
using S3GLib.Drivers;
using S3GLib.Except;

namespace S3GLib.Command
{
    public class WaitUntilBufferEmpty : DriverCommand
    {
        public override void run(Driver driver)
        {
            //  check for the buffer to drain
            if (!driver.isBufferEmpty())
            {
                throw new RetryException();
            }
        }
    }
}
