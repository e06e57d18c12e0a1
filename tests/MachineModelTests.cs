/*
 * Checks how MachineModel reads a machine descriptor and what a new model holds by default. Load
 * parses an XML string and hands its root element to loadXML, and the tests use it with Descriptor
 * or with their own XML. The tests expect axis ids and endstop values to be read regardless of
 * case. A missing optional attribute falls back to another value, and bad entries are written to
 * the console rather than thrown. The last test traces step conversion at the default X scale,
 * with the rounding excess carried over.
 */
using System.Xml;
using S3GLib.Enum;
using S3GLib.Machine;
using S3GLib.Point;
using Xunit;

namespace Tests
{
    public class MachineModelTests
    {
        /// <summary>
        /// Axis ids and endstop values mix upper and lower case and are expected to be read alike.
        /// Y has no homing feedrate, and only the second tool has a heated platform.
        /// </summary>
        public const string Descriptor =
            "<machine>" +
            "<name>Norrirel Test Box</name>" +
            "<geometry type=\"cartesian\">" +
            "<axis id=\"x\" length=\"230\" maxfeedrate=\"12000\" homingfeedrate=\"2400\" stepspermm=\"88.5\" endstops=\"max\"/>" +
            "<axis id=\"Y\" length=\"150\" maxfeedrate=\"9000\" stepspermm=\"88.5\" endstops=\"MAX\"/>" +
            "<axis id=\"z\" length=\"160\" maxfeedrate=\"1000\" homingfeedrate=\"900\" stepspermm=\"400\" endstops=\"min\"/>" +
            "</geometry>" +
            "<tools>" +
            "<tool name=\"Extruder\" index=\"0\" type=\"extruder\" motor=\"true\" motor_steps=\"3200\" stepper_axis=\"a\" heater=\"true\" default_rpm=\"2\"/>" +
            "<tool name=\"Second\" index=\"1\" type=\"extruder\" motor=\"true\" stepper_axis=\"b\" heater=\"true\" heatedplatform=\"true\"/>" +
            "</tools>" +
            "</machine>";

        /// <summary>
        /// The same path the example program takes with a file: the document's root element goes to
        /// loadXML.
        /// </summary>
        public static MachineModel Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            MachineModel model = new MachineModel();
            model.loadXML(doc.DocumentElement);
            return model;
        }

        [Fact]
        public void LoadXmlReadsTypeAxesToolAndBuildVolume()
        {
            MachineModel model = Load(Descriptor);

            // The machine type is expected to follow from the prefix of the name.
            Assert.Equal(MachineType.Norrirel, model.getMachineType());
            Assert.Equal("Norrirel Test Box", model.getMachineName());
            // Axes are listed as X, Y, Z in upper case, whatever their case in the descriptor.
            Assert.Equal("X,Y,Z", string.Join(",", model.getAvailableAxes()));
            Assert.Equal(230, model.getAxisLengths().x());
            Assert.Equal(400, model.getStepsPerMM().z());
            Assert.Equal(2400, model.getHomingFeedrates().x());
            // Y has no homing feedrate, so it homes at its maximum feedrate.
            Assert.Equal(9000, model.getHomingFeedrates().y());
            // The descriptor gives no timeout, so the 20 for Z comes from the model itself.
            Assert.Equal(20, model.getTimeOut().z());

            ToolModel tool = model.getTool(0);
            Assert.Equal("Extruder", tool.Name);
            // With motor and stepper_axis set, the tool is expected to be a stepper on axis A, and
            // default_rpm sets its motor speed.
            Assert.True(tool.motorIsStepper);
            Assert.Equal(AxisId.A, tool.MotorStepperAxis);
            Assert.Equal(2, tool.MotorSpeedRPM);
            // After loading, tool 0 is the current tool.
            Assert.Same(tool, model.GetCurrentTool());

            // The volume is given as the X by Y by Z lengths, ending in CRLF.
            Assert.Equal("Build Volume: 230 x 150 x 160 mm\r\n", model.GetVolumeInfo());
            // Each tool is one CRLF line named by its stepper axis; only the second, with
            // heatedplatform true, lists hasHeatedPlatform.
            Assert.Equal("Tool Axis A is Extruder, with motor, heater, \r\nTool Axis B is Second, with motor, heater, hasHeatedPlatform.\r\n", model.GetToolInfo());
            Assert.StartsWith("Axis X: Length = 230mm, max feedrate = 12000 mm/min, homing feedrate = 2400 mm/min, scale = 88.5 steps/mm, endstop = max\r\nAxis Y:", model.GetAxisInfo());
        }

        [Fact]
        public void LoadXmlLogsAndSkipsBadAxisIdAndEndstopValue()
        {
            string xml = "<machine><name>Custom</name><geometry>" +
                "<axis id=\"q\" length=\"50\" endstops=\"max\"/>" +
                "<axis id=\"x\" length=\"120\" maxfeedrate=\"5000\" endstops=\"sideways\"/>" +
                "</geometry></machine>";
            MachineModel model = null;
            // CaptureConsole collects the console output of the load, where the bad entries are
            // reported.
            string log = TestSupport.CaptureConsole(() => model = Load(xml));

            Assert.Contains("Unrecognized axis q found in machine descriptor!", log);
            Assert.Contains("Unrecognized endstop value sideways for axis X", log);
            // The bad endstop value leaves the axis in place; the bad id is skipped.
            Assert.Equal("X", string.Join(",", model.getAvailableAxes()));
            Assert.Equal(120, model.getAxisLengths().x());
            // An unknown name prefix keeps the default type, and no tools element means no tools.
            Assert.Equal(MachineType.Daldanix, model.getMachineType());
            Assert.Empty(model.getTools());
            // The descriptor gives no Y or Z, so both appear as 200 in the volume.
            Assert.Equal("Build Volume: 120 x 200 x 200 mm\r\n", model.GetVolumeInfo());
        }

        [Fact]
        public void LoadXmlReadsEachOptionalAxisAttributeOnItsOwnAndListsToolsWithGaps()
        {
            string xml = "<machine><name>Norrirel Gaps</name><geometry>" +
                "<axis id=\"x\" length=\"230.5\" maxfeedrate=\"5000\" stepspermm=\"80\" endstops=\"max\"/>" +
                "<axis id=\"y\" length=\"150\" maxfeedrate=\"5000\" scale=\"90\" endstops=\"max\"/>" +
                "<axis id=\"z\" length=\"160\" maxfeedrate=\"1000\" stepspermm=\"400\"/>" +
                "<axis id=\"a\" maxfeedrate=\"1600\" stepspermm=\"96\" endstops=\"none\"/>" +
                "</geometry><tools>" +
                "<tool name=\"Left\" index=\"1\" type=\"extruder\"/>" +
                "<tool name=\"Right\" index=\"2\" type=\"extruder\"/>" +
                "</tools></machine>";
            MachineModel model = null;
            string log = TestSupport.CaptureConsole(() => model = Load(xml));

            // An axis with no endstops attribute still gets its limits.
            Assert.DoesNotContain("Unrecognized", log);
            Assert.Equal(160, model.getAxisLengths().z());
            // scale stands in for a missing stepspermm.
            Assert.Equal(90, model.getStepsPerMM().y());
            // A tool axis with no length keeps its feedrate, and homes at it.
            Assert.Equal(1600, model.getMaximumFeedrates().a());
            Assert.Equal(1600, model.getHomingFeedrates().a());
            // A fractional length gives the build volume its whole mm.
            Assert.Equal("Build Volume: 230 x 150 x 160 mm\r\n", model.GetVolumeInfo());
            // Tools at indexes 1 and 2, with none at index 0, are both listed in the order given.
            Assert.Equal(new[] { "Left", "Right" }, model.getTools().ConvertAll(tool => tool.Name));
        }

        [Fact]
        public void NewModelHasTheDefaultMachine()
        {
            MachineModel model = new MachineModel();

            Assert.Equal(MachineType.Daldanix, model.getMachineType());
            Assert.True(model.hasAxis(AxisId.Z));
            Assert.False(model.hasAxis(AxisId.A));
            // 94.139704 steps per mm is the default X scale, which the step test below relies on.
            Assert.Equal(94.139704, model.getStepsPerMM().x());
            Assert.Equal(1170, model.getMaximumFeedrates().z());
            Assert.Equal("MK8", model.GetCurrentTool().Name);
            Assert.Single(model.getTools());
            // An index with no tool gives null.
            Assert.Null(model.getTool(3));
        }

        [Fact]
        public void MmToStepsCarriesTheRoundingExcessIntoTheNextMove()
        {
            MachineModel model = new MachineModel();
            Point5d move = new Point5d(0.005, 0, 0, 0, 0);   // 0.47 steps on X
            Point5d excess = new Point5d();

            // 0.005 mm × 94.139704 ≈ 0.4707 steps, which rounds to 0 and leaves the whole 0.4707
            // in excess.
            Assert.Equal(0, model.mmToSteps(move, excess).x());
            Assert.Equal(0.4707, excess.x(), 4);
            // The carried fraction makes the second move a whole step.
            Assert.Equal(1, model.mmToSteps(move, excess).x());
            // 0.4707 + 0.4707 = 0.9414 rounds to 1, leaving 0.9414 − 1 = −0.0586 as the excess.
            Assert.Equal(-0.0586, excess.x(), 4);
            // Without the excess, each move rounds on its own.
            Assert.Equal(0, model.mmToSteps(move).x());

            // 9414 X steps / 94.139704 ≈ 100.0 mm, and 800 Z steps give 2.0 mm, so the default Z
            // scale is 400 steps per mm.
            Point5d steps = new Point5d(9414, 0, 800, 0, 0);
            Point5d mm = model.stepsToMM(steps);
            Assert.Equal(100.0, mm.x(), 2);
            Assert.Equal(2.0, mm.z(), 6);
        }
    }
}
