/*
 * Command that sends build progress to an InteractiveDisplay driver. A percent of 0 or below first
 * sends a start notification with the build name, and 100 or above adds an end notification after
 * the update.
 */
using S3GLib.Drivers;
using System.Text.RegularExpressions;

namespace S3GLib.Command
{
    public class SetBuildPercent : DriverCommand
    {
        private int percentDone;
        private string comment;
        string printName="RepG Build";

        public SetBuildPercent(double codeValue, string comment)
        {
            this.percentDone = (int)codeValue;
            this.comment = comment;
            // The greedy pattern spans from the first quote to the last: in x 'a' y 'b' it matches
            // 'a' y 'b'.
            Regex regex = new Regex(@"'.*'");
            Match m = regex.Match(comment, 0);
            // A quoted name in the comment, without its quotes, is the build's name.
            if (m.Success) printName = m.Value.Substring(1, m.Value.Length - 2);
        }

        public override void run(Driver driver)
        {
            if (percentDone <= 0)
                ((InteractiveDisplay)driver).sendBuildStartNotification(ref printName, 0);
            
            ((InteractiveDisplay)driver).updateBuildPercent(percentDone);
            if (percentDone >= 100)
            {
                ((InteractiveDisplay)driver).sendBuildEndNotification(0);
            };
        }
    }
}
