using System;
using System.Collections.Generic;
using System.Globalization;

namespace S3GLib.GCode
{
    /// <summary>
    /// One G-code line split into its words (a letter and a number, such as G1 or X10.5) and its
    /// comment, the text in parentheses or after ';'. Letters inside a comment are not words.
    /// </summary>
    public class GCodeCommand
    {
        /// <summary>
        /// The G and M codes that GCodeParser has a case for.
        /// </summary>
        private static readonly HashSet<string> knownCodes = new HashSet<string>
        {
            "G0", "G1", "G2", "G3", "G4", "G10", "G20", "G21", "G28", "G53", "G54", "G55", "G56", "G57", "G58", "G59",
            "G70", "G71", "G90", "G91", "G92", "G97", "G130", "G161", "G162",
            "M0", "M1", "M2", "M3", "M4", "M5", "M6", "M7", "M8", "M9", "M10", "M11", "M13", "M14", "M17", "M18",
            "M21", "M22", "M30", "M40", "M41", "M42", "M43", "M44", "M45", "M46", "M50", "M70", "M71", "M72", "M73",
            "M101", "M102", "M103", "M104", "M105", "M106", "M107", "M108", "M109", "M110", "M126", "M127", "M128",
            "M131", "M132", "M133", "M135", "M140", "M141", "M142", "M157", "M200", "M300", "M301", "M310", "M311",
            "M312", "M320", "M321", "M322"
        };

        private Dictionary<char, double> codes = new Dictionary<char, double>();
        private string comment = "";

        public GCodeCommand(string line)
        {
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (c == ';')
                {
                    comment = line.Substring(i + 1).Trim();
                    break;
                }
                if (c == '(')
                {
                    int end = line.IndexOf(')', i);
                    if (end < 0) end = line.Length;
                    comment = line.Substring(i + 1, end - i - 1).Trim();
                    i = end + 1;
                    continue;
                }
                i++;
                if (!char.IsLetter(c)) continue;
                // A letter with no number after it, as in "G28 X Y", is a word of value 0.
                int start = i;
                while (i < line.Length && (char.IsDigit(line[i]) || line[i] == '.' || ((line[i] == '-' || line[i] == '+') && i == start))) i++;
                double value;
                double.TryParse(line.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                char letter = char.ToUpper(c);
                if (!codes.ContainsKey(letter)) codes[letter] = value;
            }
        }

        public bool hasCode(char c)
        {
            return codes.ContainsKey(c);
        }

        /// <summary>
        /// 0 when the line has no such word.
        /// </summary>
        public double getCodeValue(char c)
        {
            double value;
            codes.TryGetValue(c, out value);
            return value;
        }

        /// <summary>
        /// The letter and the whole number of its word, so "G01" gives "G1"; "" when the line has
        /// no such word, or when it is a G or M code that the parser has no case for.
        /// </summary>
        public string getCodeCommand(char c)
        {
            if (!hasCode(c)) return "";
            string command = c.ToString() + (int)getCodeValue(c);
            if ((c == 'G' || c == 'M') && !knownCodes.Contains(command)) return "";
            return command;
        }

        public string getComment()
        {
            return comment;
        }
    }
}
