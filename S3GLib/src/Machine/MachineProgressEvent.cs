/*
 * Holds one progress report as event data. The constructor stores four values, the getters return
 * them unchanged, and toString turns them into a single status line, formatting times through
 * formatTime.
 */
using System;
using System.Text;

namespace S3GLib.Machine
{
    /// <summary>
    /// Progress snapshot: elapsed and estimated time, commands sent, and total commands.
    /// </summary>
    public class MachineProgressEvent : EventArgs
    {
        /// <summary>
        /// elapsed and estimated are seconds, because formatTime reads them that way. estimated is
        /// the expected total run time, not the time left, since toString subtracts elapsed from
        /// it.
        /// </summary>
        private double elapsed;
        private double estimated;
        private int lines;
        private int totalLines;

        public MachineProgressEvent(double elapsed, double estimated, int lines, int totalLines)
        {
            this.elapsed = elapsed;
            this.estimated = estimated;
            this.lines = lines;
            this.totalLines = totalLines;
        }

        public double getElapsed()
        {
            return elapsed;
        }

        public double getEstimated()
        {
            return estimated;
        }

        public int getLines()
        {
            return lines;
        }

        public int getTotalLines()
        {
            return totalLines;
        }

        public String toString()
        {
            System.Text.StringBuilder sb = new StringBuilder("Commands: ");
            // Counts are right-aligned to width 7, giving for example "Commands:      12 /
            // 340".
            sb.Append(string.Format("{0,7} / {1,7}", lines, totalLines));
            sb.Append("     |     ");
            sb.Append("Elapsed time: " + formatTime(elapsed));
            // For example, estimated 600 and elapsed 150 show "0:07:30" remaining.
            sb.Append("     |     Time remaining: " + formatTime(estimated - elapsed));
            return sb.ToString();
        }

        /// <summary>
        /// Seconds as h:mm:ss, for example 3725 as "1:02:05".
        /// </summary>
        private static string formatTime(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // The cast truncates TotalHours and does not wrap at 24, so 90000 seconds gives
            // "25:00:00". The escaped colons are literal separators in the custom format.
            return (int)time.TotalHours + time.ToString(@"\:mm\:ss");
        }
    }
}
