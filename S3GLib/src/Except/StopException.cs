using System;

namespace S3GLib.Except
{
    /// <summary>
    /// Thrown by a command that stops the program; the caller reads how through getStopType.
    /// </summary>
    public class StopException : Exception
    {
        public enum StopType
        {
            UNCONDITIONAL_HALT,
            OPTIONAL_HALT,
            PROGRAM_REWIND
        }

        private StopType type;

        public StopException(string message, StopType type) : base(message)
        {
            this.type = type;
        }

        public StopType getStopType()
        {
            return type;
        }
    }
}
