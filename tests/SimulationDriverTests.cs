/*
 * Drives a simulated machine with G-code, either by parsing lines into command queues and running
 * them or by passing a line straight to the driver. The tests then check positions, offsets,
 * feedrates, temperatures, tool valves and fans, console and message-box output, halts, unit
 * scaling and arc points. The parser is bound to the same driver that runs its commands. Each test
 * starts from a machine loaded from the shared test descriptor.
 */
using System;
using System.Collections.Generic;
using S3GLib.Command;
using S3GLib.Drivers;
using S3GLib.Except;
using S3GLib.GCode;
using S3GLib.Point;
using Xunit;

namespace Tests
{
    public class SimulationDriverTests
    {
        private SimulationDriver driver = new SimulationDriver();
        private GCodeParser parser = new GCodeParser();

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh driver, machine
        /// and parser, and no state carries over between tests.
        /// </summary>
        public SimulationDriverTests()
        {
            driver.setMachine(MachineModelTests.Load(MachineModelTests.Descriptor));
            parser.init(driver);
        }

        [Fact]
        public void ProgramRunsOnTheSimulatedMachine()
        {
            string log = TestSupport.CaptureConsole(() =>
            {
                TestSupport.Run(parser, driver, "G21 (millimetres)", "G90", "G92 X0 Y0 Z0 A0", "G1 X10 Y20 F1200", "G0 X13 Y24");
                // A rapid move of 3 in X and 4 in Y runs as fast as Y allows: 9000 * 5 / 4.
                Assert.Equal(11250, driver.getCurrentFeedrate());
                // Offset 1 at (5, 5) is selected by G54, so the absolute move to (10, 10) lands at
                // (15, 15). T1 makes tool 1 current, so M104 heats tool 1 while tool 0 stays at 0.
                TestSupport.Run(parser, driver, "G4 P5", "G10 P1 X5 Y5", "G54", "G1 X10 Y10 (Z stays)", "G28 Z",
                    "T1", "M104 S210", "M109 S60", "M105", "M106 S255", "M70 P5 (Hello printer)", "M73 P50");
            });

            Assert.Equal(15, driver.getPosition().x());
            Assert.Equal(15, driver.getPosition().y());
            Assert.Equal(160, driver.getPosition().z());
            Assert.Equal(5, driver.getOffset(1).y);
            // The rapid's 11250 and the 900 mm/min homing do not persist: the feedrate reads the
            // G1 value of 1200 again.
            Assert.Equal(1200, driver.getCurrentFeedrate());
            Assert.Equal(1, driver.getMachine().CurrentTool);
            Assert.Equal(210, driver.getTemperature());
            Assert.Equal(0, driver.getTemperature(0));
            Assert.Equal(60, driver.getPlatformTemperature());
            Assert.True(driver.getMachine().getTool(1).isValveOpen());
            Assert.Contains("Home Z to 160 mm at 900 mm/min", log);
            Assert.Contains("Display: Hello printer for 5 s", log);
            Assert.Contains("Display: build 50% done", log);

            // After M107 the valve of tool 1 reads closed. The fan checks that follow read tool 1,
            // the current tool, for both EnableFan and DisableFan(1).
            TestSupport.Run(parser, driver, "M107");
            new EnableFan().run(driver);
            Assert.False(driver.getMachine().getTool(1).isValveOpen());
            Assert.True(driver.getMachine().getTool(1).isFanEnabled());
            new DisableFan(1).run(driver);
            Assert.False(driver.getMachine().getTool(1).isFanEnabled());
        }

        [Fact]
        public void BadLinesReachTheMessageBoxAndQueueNothing()
        {
            Queue<DriverCommand> toolChange = new Queue<DriverCommand>();
            Queue<DriverCommand> unknown = new Queue<DriverCommand>();
            // Neither line throws. Each error is shown in a message box, which the helper closes
            // and records in the order it was shown.
            List<string> shown = TestSupport.CloseMessageBoxes(() =>
            {
                parser.parse("M6", toolChange);
                parser.parse("G5 X1", unknown);
            });

            Assert.Equal(2, shown.Count);
            Assert.Contains("The T parameter is required for tool changes. (M6)", shown[0]);
            Assert.Contains("Unrecognized GCode! G5", shown[1]);
            // A rejected line leaves its queue empty, so no part of it runs.
            Assert.Empty(toolChange);
            Assert.Empty(unknown);
        }

        [Fact]
        public void HaltsStopTheProgram()
        {
            // The text in parentheses after M0 becomes the exception message. M2 halts in the same
            // unconditional way.
            StopException halt = Assert.Throws<StopException>(() => TestSupport.Run(parser, driver, "M0 (tea break)"));
            Assert.Equal(StopException.StopType.UNCONDITIONAL_HALT, halt.getStopType());
            Assert.Equal("tea break", halt.Message);
            StopException end = Assert.Throws<StopException>(() => TestSupport.Run(parser, driver, "M2"));
            Assert.Equal(StopException.StopType.UNCONDITIONAL_HALT, end.getStopType());
        }

        [Fact]
        public void InchesScaleAMove()
        {
            // These lines go straight to the driver, with no queue. Under G20, 1 and −2 inches
            // become 25.4 and −50.8 mm, compared to six decimal places.
            driver.executeGCodeLine("G20");
            driver.executeGCodeLine("G90");
            driver.executeGCodeLine("G1 X1 Y-2");
            Assert.Equal(25.4, driver.getPosition().x(), 6);
            Assert.Equal(-50.8, driver.getPosition().y(), 6);
        }

        [Fact]
        public void ArcsQueueTheirOwnPointsOnTheCircleToTheTarget()
        {
            foreach (string arc in new[] { "G2 X0 Y-10 I-10 J0", "G3 X0 Y10 I-10" })
            {
                // Each arc starts from (10, 0), and I−10 puts the centre at the origin. The G3
                // line omits J, yet its points must still lie 10 mm from the origin.
                TestSupport.Run(parser, driver, "G90", "G92 X10 Y0 Z0");
                Queue<DriverCommand> commands = new Queue<DriverCommand>();
                parser.parse(arc, commands);
                List<Point5d> points = new List<Point5d>();
                foreach (DriverCommand command in commands)
                {
                    // The position is read after each command runs, so the list holds every queued
                    // point in turn.
                    command.run(driver);
                    points.Add(driver.getPosition());
                }

                // A quarter circle of radius 10 mm is drawn in 16 chords of at most 1 mm.
                Assert.Equal(16, points.Count);
                // Worked: the quarter arc is 10·π/2 ≈ 15.7 mm long, so it takes 16 chords of at
                // most 1 mm, each turning π/32.
                foreach (Point5d point in points)
                {
                    Assert.Equal(10, Math.Sqrt(point.x() * point.x() + point.y() * point.y()), 6);
                    // G2 turns clockwise from (10, 0), below the X axis; G3 above it.
                    Assert.True(arc.StartsWith("G2") ? point.y() < 0 : point.y() > 0, arc);
                }
                // Each point is its own: the first is one chord along, the last is the target.
                Assert.Equal(10 * Math.Cos(Math.PI / 32), points[0].x(), 6);
                // The last point must be the target itself: (0, −10) for G2 and (0, 10) for G3.
                Assert.Equal(0, points[15].x(), 6);
                Assert.Equal(arc.StartsWith("G2") ? -10 : 10, points[15].y(), 6);
            }
        }

        [Fact]
        public void OffsetShiftsAbsoluteTargetsAndG92ButNotRelativeSteps()
        {
            // G10 P1 stores offset (5, 5) and G54 applies it, so absolute X0 lands at machine X5.
            TestSupport.Run(parser, driver, "G10 P1 X5 Y5", "G54", "G90", "G1 X0 Y0");
            Assert.Equal(5, driver.getPosition().x());

            // Relative steps are not shifted by the offset: 5 + 1 = 6 and 5 + 2 = 7.
            TestSupport.Run(parser, driver, "G91", "G1 X1 Y2");
            Assert.Equal(6, driver.getPosition().x());
            Assert.Equal(7, driver.getPosition().y());

            // G92 X0 is read through the offset as well, so declaring work X0 reports machine X5.
            TestSupport.Run(parser, driver, "G92 X0");
            Assert.Equal(5, driver.getPosition().x());
        }

        [Fact]
        public void BuildPercentZeroStartsTheBuildUnderTheQuotedName()
        {
            // M73 P0 takes the single-quoted name from its comment to start the build, and M73
            // P100 ends the build under that same name.
            string log = TestSupport.CaptureConsole(() => TestSupport.Run(parser, driver, "M73 P0 (start 'Bracket v2')", "M73 P100"));

            Assert.Contains("Display: build Bracket v2 started", log);
            Assert.Contains("Display: build Bracket v2 ended (0)", log);
        }
    }
}
