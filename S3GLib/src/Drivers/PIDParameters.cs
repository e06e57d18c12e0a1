/*
 * Plain data holder for three public float fields p, i and d.
 */
namespace S3GLib.Drivers
{
    public class PIDParameters
    {
        public float p;
        public float i;
        public float d;
    }
}
