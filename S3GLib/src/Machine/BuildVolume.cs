namespace S3GLib.Machine
{
    /// <summary>
    /// The size of the space a machine can build in, in whole mm.
    /// </summary>
    public class BuildVolume
    {
        private int x;
        private int y;
        private int z;

        public BuildVolume(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void setX(int x) { this.x = x; }
        public void setY(int y) { this.y = y; }
        public void setZ(int z) { this.z = z; }

        /// <summary>
        /// For example "250 x 200 x 200 mm".
        /// </summary>
        public string toString()
        {
            return x + " x " + y + " x " + z + " mm";
        }
    }
}
