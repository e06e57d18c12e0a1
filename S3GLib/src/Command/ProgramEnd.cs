/*
 * Command whose run always throws a StopException of type UNCONDITIONAL_HALT with its message, the
 * same stop type UnconditionalHalt uses.
 */
using S3GLib.Drivers;
using S3GLib.Except;

namespace S3GLib.Command
{
    public class ProgramEnd : DriverCommand
    {
        private string _message;

        public ProgramEnd(string message)
        {
            _message = message;
        }

        public override void run(Driver driver)
        {
            throw new StopException(_message, StopException.StopType.UNCONDITIONAL_HALT);
        }
    }
}
