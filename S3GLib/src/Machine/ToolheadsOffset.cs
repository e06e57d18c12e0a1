namespace S3GLib.Machine
{
    /// <summary>
    /// The offset between the toolheads in X, Y and Z, in mm.
    /// </summary>
    public class ToolheadsOffset
    {
        public double x;
        public double y;
        public double z;

        public ToolheadsOffset(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
