namespace S3GLib.Point
{
    /// <summary>
    /// A point or offset in X, Y and Z, in mm; a new one is the origin.
    /// </summary>
    public class Point3d
    {
        public double x;
        public double y;
        public double z;
    }
}
