using System;

namespace S3GLib.Except
{
    /// <summary>
    /// Thrown by a command that cannot complete yet; the caller runs the same command again.
    /// </summary>
    public class RetryException : Exception
    {
    }
}
