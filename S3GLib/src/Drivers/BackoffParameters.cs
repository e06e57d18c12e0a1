/*
 * Plain data holder of four public int timing fields, with no methods.
 */
namespace S3GLib.Drivers
{
    public class BackoffParameters
    {               
        public int stopMs;
        public int reverseMs;
        public int forwardMs;
        public int triggerMs;
    }
}
