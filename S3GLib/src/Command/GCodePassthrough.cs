/*
 * Command that carries one raw G-code line and hands it unchanged to the driver's executeGCodeLine
 * when run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class GCodePassthrough : DriverCommand
    {
        private string command;

        public GCodePassthrough(string command)
        {
            this.command = command;
        }

        public override void run(Driver driver)
        {
            driver.executeGCodeLine(command);
        }
    }
}
