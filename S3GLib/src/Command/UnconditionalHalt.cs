/*
 * Command whose run never calls the driver: it always throws a StopException of type
 * UNCONDITIONAL_HALT carrying its message.
 */
using S3GLib.Drivers;
using S3GLib.Except;

namespace S3GLib.Command
{
    public class UnconditionalHalt : DriverCommand
    {
        private string _message;

        public UnconditionalHalt(string message)
        {
            _message = message;
        }

        public override void run(Driver driver)
        {
            throw new StopException(_message, StopException.StopType.UNCONDITIONAL_HALT);
        }
    }
}
