namespace S3GLib.Drivers
{
    /// <summary>
    /// An error a driver reports through getError.
    /// </summary>
    public class DriverError
    {
    }
}
