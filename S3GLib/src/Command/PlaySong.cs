/*
 * Command that truncates a numeric code value to an int song id, so 2.9 becomes 2, and plays it on
 * an InteractiveDisplay driver.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class PlaySong : DriverCommand
    {
        private int songId;

        public PlaySong(double codeValue)
        {
            this.songId = (int)codeValue;
        }

        public override void run(Driver driver)
        {
            ((InteractiveDisplay)driver).playSong(songId);
        }
    }
}
