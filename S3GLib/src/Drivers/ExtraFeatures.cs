/*
 * Settings holder with static ints CHA, CHB and CHC set to 0, 1 and 2, plus four public instance
 * fields.
 */
namespace S3GLib.Drivers
{
    public class ExtraFeatures
    {               
        public static int CHA = 0;
        public static int CHB = 1;
        public static int CHC = 2;

        public bool swapMotorController;     
        public int heaterChannel;
        public int hbpChannel;
        public int abpChannel;
    }
}
