/*
 * Command that asks the driver for a tool change, passing the tool index and the int timeout
 * exactly as they were given to the constructor.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class RequestToolChange : DriverCommand
    {
        private int toolIndex;
        private int timeout;

        public RequestToolChange(int toolIndex, int timeout)
        {
            this.toolIndex = toolIndex;
            this.timeout = timeout;
        }

        public override void run(Driver driver)
        {
            driver.requestToolChange(toolIndex, timeout);
        }
    }
}
