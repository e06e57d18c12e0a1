/*
 * Command that writes its message to the shared Base.logger at info level, after a fixed prefix,
 * without calling the driver.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class DataCaptureNote : DriverCommand
    {
        private string _message;

        public DataCaptureNote(string message)
        {
            _message = message;
        }

        public override void run(Driver driver)
        {
            Base.logger.info("writing message to data capture: " + _message);
        }
    }
}
