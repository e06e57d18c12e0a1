using System;

namespace S3GLib.Except
{
    /// <summary>
    /// A G-code line that cannot be turned into commands.
    /// </summary>
    public class GCodeException : Exception
    {
        public GCodeException(string message) : base(message)
        {
        }
    }
}
