/*
 * Runs a G-code file end to end on the simulation driver. It first checks for an update, then
 * loads the machine descriptor, then parses and runs each line while printing progress, and
 * finally prints the end position and temperatures. The Program object raises its own state and
 * LAN events around the run. Subscribers therefore see BUILDING and Printing before the first
 * line, and READY and Operational after the last line or after a stop. The driver and the final
 * report share one MachineModel, so the temperatures printed come from the same tools the commands
 * changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Belraren.Cloud;
using CheckUpdate;
using S3GLib.Command;
using S3GLib.Drivers;
using S3GLib.Except;
using S3GLib.GCode;
using S3GLib.Machine;
using S3GLib.Point;

namespace Example
{
    /// <summary>
    /// The README's example: the three libraries called as the host program would call them. This
    /// class stands for the host's machine, so it is the source of the machine's state events.
    /// </summary>
    public class Program : MachineInterface
    {
        public event EventHandler<MachineStateChangeEvent> StateChanged;
        public event EventHandler<LanConnectionEventArgs> LanConnectionChanged;

        static int Main(string[] args)
        {
            // Requires exactly four arguments. Any other count prints the usage and exits with 2;
            // a completed run returns 0.
            if (args.Length != 4)
            {
                Console.WriteLine("usage: Example.exe MACHINE_XML GCODE_FILE UPDATE_URL UPDATER");
                return 2;
            }
            new Program().run(args[0], args[1], args[2], args[3]);
            return 0;
        }

        private void run(string descriptor, string gcodeFile, string updateUrl, string updater)
        {
            // 1. Ask the update server whether version 1.0 has an update, and start the updater if so.
            MyCheckUpdate update = new MyCheckUpdate();
            // The answer is one of the ckend values. Only yes starts the updater, and RunUp's
            // boolean result is printed.
            MyCheckUpdate.ckend answer = update.CheckUp("1.0", "00-00-00-00-00-00", "AutoUpdate", "Host.exe", Environment.CurrentDirectory, "en", updateUrl);
            Console.WriteLine("Update for version 1.0: " + answer);
            if (answer == MyCheckUpdate.ckend.yes)
                Console.WriteLine("Updater started: " + update.RunUp(updater));

            // 2. Describe the machine and set it on the library's own driver.
            XmlDocument xml = new XmlDocument();
            xml.Load(descriptor);
            MachineModel machine = new MachineModel();
            // The model is loaded before the driver receives it, so the driver sees the
            // descriptor's axes and tools from the first command.
            machine.loadXML(xml.DocumentElement);
            SimulationDriver driver = new SimulationDriver();
            driver.setMachine(machine);
            Console.Write(machine.GetAxisInfo() + machine.GetToolInfo() + machine.GetVolumeInfo());

            // 3. Run the G-code program line by line.
            GCodeSource source = new GCodeSource();
            source.Append(new List<string>(File.ReadAllLines(gcodeFile)));
            // This parser is separate from the one the driver's executeGCodeLine would create, and
            // it keeps its modes across the whole file.
            GCodeParser parser = new GCodeParser();
            parser.init(driver);
            // The handlers are attached before the events below are raised; ?.Invoke skips raising
            // an event that has no handler.
            StateChanged += (sender, e) => Console.WriteLine("Machine state: " + e.getState().getState());
            LanConnectionChanged += (sender, e) => Console.WriteLine("LAN connection: " + e.State);

            StateChanged?.Invoke(this, new MachineStateChangeEvent(this, new MachineState(MachineState.State.BUILDING)));
            LanConnectionChanged?.Invoke(this, new LanConnectionEventArgs(LanConnectionState.Printing));
            DateTime started = DateTime.Now;
            int lines = 0;
            try
            {
                foreach (string line in source)
                {
                    Queue<DriverCommand> commands = new Queue<DriverCommand>();
                    parser.parse(line, commands);
                    // A command is dequeued only after it runs without a RetryException. On a
                    // retry it stays at the head and runs again, so a line is done only when every
                    // one of its commands has run through. Other exceptions leave the loop.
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
                    // Counts source lines, including lines that produced no command.
                    lines++;
                    double elapsed = (DateTime.Now - started).TotalSeconds;
                    // The second argument scales the elapsed time by total lines over lines done;
                    // for example, 5 s after 10 of 40 lines gives 20 s.
                    Console.WriteLine(new MachineProgressEvent(elapsed, elapsed * source.getLineCount() / lines, lines, source.getLineCount()).toString());
                }
            }
            catch (StopException e)
            {
                // A StopException skips the remaining lines, but the closing events and the report
                // below still run.
                Console.WriteLine("Stopped (" + e.getStopType() + "): " + e.Message);
            }
            StateChanged?.Invoke(this, new MachineStateChangeEvent(this, new MachineState(MachineState.State.READY)));
            LanConnectionChanged?.Invoke(this, new LanConnectionEventArgs(LanConnectionState.Operational));

            // 4. Where the machine ended, and its tool's temperatures.
            Point5d p = driver.getCurrentPosition(false);
            Console.WriteLine("Position: X " + p.x() + ", Y " + p.y() + ", Z " + p.z() + ", A " + p.a() + ", B " + p.b());
            // The current tool of the same model the driver used during the run.
            ToolModel tool = machine.GetCurrentTool();
            Console.WriteLine("Tool " + tool.Name + ": " + tool.CurrentTemperature + " C (target " + tool.TargetTemperature + " C), platform " + tool.PlatformCurrentTemperature + " C (target " + tool.PlatformTargetTemperature + " C)");
        }
    }
}
