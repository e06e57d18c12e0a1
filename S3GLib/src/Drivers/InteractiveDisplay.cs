/*
 * Internal interface reached by casting a Driver. DisplayMessage, PlaySong, SetBuildPercent and
 * UserPause use it for messages, songs, pauses and build progress.
 */
namespace S3GLib.Drivers
{
    internal interface InteractiveDisplay
    {
        void displayMessage(double seconds, string message, bool buttonWait);

        void userPause(double seconds, bool resetOnTimeout, int buttonMask);

        void playSong(int songId);

        void updateBuildPercent(int percentDone);

        void sendBuildStartNotification(ref string printName, int i);

        void sendBuildEndNotification(int endCode);
    }
}
