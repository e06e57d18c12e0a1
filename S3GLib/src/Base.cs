using System;

namespace S3GLib
{
    /// <summary>
    /// Holds the library's shared logger; every part logs through Base.logger.
    /// </summary>
    public class Base
    {
        public static Logger logger = new Logger();
    }

    /// <summary>
    /// Writes each message to the console, after the name of its level.
    /// </summary>
    public class Logger
    {
        public void log(string message)
        {
            write("LOG", message);
        }

        public void info(string message)
        {
            write("INFO", message);
        }

        public void warning(string message)
        {
            write("WARNING", message);
        }

        public void severe(string message)
        {
            write("SEVERE", message);
        }

        private void write(string level, string message)
        {
            Console.WriteLine(level + ": " + message);
        }
    }
}
