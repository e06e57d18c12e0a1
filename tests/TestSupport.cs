using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using S3GLib.Command;
using S3GLib.Drivers;
using S3GLib.Except;
using S3GLib.GCode;
using Xunit;

// The tests read what the libraries write to the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Runs the action and returns what it wrote to the console.
        /// </summary>
        public static string CaptureConsole(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        /// <summary>
        /// Runs the action, closing each message box it opens, and returns "caption: text" for
        /// each. The timer ticks inside the message box's own loop on this thread.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action)
        {
            List<string> shown = new List<string>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Mono's message box draws its text itself and keeps it in this field.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        shown.Add(form.Text + ": " + text?.GetValue(form));
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>
        /// Parses each line and runs its commands as a caller's loop would: a RetryException runs
        /// the same command again, a StopException leaves the loop.
        /// </summary>
        public static void Run(GCodeParser parser, Driver driver, params string[] lines)
        {
            foreach (string line in lines)
            {
                Queue<DriverCommand> commands = new Queue<DriverCommand>();
                parser.parse(line, commands);
                while (commands.Count > 0)
                {
                    try
                    {
                        commands.Peek().run(driver);
                        commands.Dequeue();
                    }
                    catch (RetryException)
                    {
                    }
                }
            }
        }
    }
}
