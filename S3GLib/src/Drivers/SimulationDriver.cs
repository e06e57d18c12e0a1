/*
 * Simulates a printer behind the library's driver interfaces, with no hardware attached. Each call
 * either changes state held in memory and returns at once, or logs what a device or display would
 * do. Position, offsets, feedrate, enabled axes, stepper voltages, chamber temperature and the
 * stop flags live in fields here. Tool state (motor, spindle, heaters, fan, coolant, valve,
 * collet) goes to the ToolModel that tool() picks, where -1 means the machine's current tool. A
 * temperature read copies the target into the current value, so a set followed by a read reports
 * the set value. G-code lines go through one parser, created when first needed, whose commands run
 * back against this driver.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Xml;
using S3GLib.Command;
using S3GLib.Enum;
using S3GLib.GCode;
using S3GLib.Machine;
using S3GLib.Point;

namespace S3GLib.Drivers
{
    /// <summary>
    /// The library's own driver, the JobTarget.SIMULATOR target. No printer is attached here: the
    /// machine's state is kept in its MachineModel and that model's ToolModels, and in a few fields
    /// of its own, and what the machine's display would show is logged through Base.logger. A move
    /// is done as soon as it is queued.
    /// </summary>
    public class SimulationDriver : Driver, DriverQueryInterface, InteractiveDisplay
    {
        /// <summary>
        /// One version serves as the firmware, minimum and preferred version, so this driver always
        /// meets its own minimum version checks.
        /// </summary>
        private static readonly System.Version version = new System.Version(1, 0);

        /// <summary>
        /// Replaced by setMachine. tool(), homing, the feedrate limits and tool selection all read
        /// whichever model is set when they are called.
        /// </summary>
        private MachineModel machine = new MachineModel();
        /// <summary>
        /// Read only by getConfigValue, and null until loadXML is called.
        /// </summary>
        private XmlNode xml;
        /// <summary>
        /// Created on the first executeGCodeLine call and bound to this driver by init.
        /// </summary>
        private GCodeParser parser;
        private bool initialized;
        /// <summary>
        /// Set by stop and cleared by reset; heartbeat reports its inverse.
        /// </summary>
        private bool stopped;
        private int buildToFileVersion;

        /// <summary>
        /// setCurrentPosition and queuePoint replace it with a copy of the caller's point. Homing
        /// and recallHomePositions change it in place.
        /// </summary>
        private Point5d currentPosition = new Point5d();
        /// <summary>
        /// Written by storeHomePositions and read back by recallHomePositions; an axis that was
        /// never stored stays at 0.
        /// </summary>
        private Point5d homePositions = new Point5d();
        /// <summary>
        /// Set by invalidatePosition, and cleared by setCurrentPosition and homeAxes, which give
        /// the position a known value again.
        /// </summary>
        private bool lost;
        /// <summary>
        /// 0 is the machine coordinate system, 1..6 are G54..G59 and the tools' offsets.
        /// </summary>
        private Point3d[] offsets = { new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d() };
        /// <summary>
        /// Starts at 0 and then holds the last nonzero feedrate that was queued or set.
        /// </summary>
        private double feedrate;
        /// <summary>
        /// Being a set, enabling an axis twice or disabling one that is not enabled changes
        /// nothing.
        /// </summary>
        private HashSet<AxisId> enabledAxes = new HashSet<AxisId>();
        /// <summary>
        /// Holds only the stepper ids that were set; getStepperVoltage reports 0 for the others.
        /// </summary>
        private Dictionary<int, int> stepperVoltages = new Dictionary<int, int>();
        /// <summary>
        /// Takes the value of chamberTargetTemperature only when readChamberTemperature is called.
        /// </summary>
        private double chamberTemperature;
        private double chamberTargetTemperature;

        private bool pStop;
        /// <summary>
        /// Kept from the start notification so that the end notification names the same build; null
        /// until a start arrives.
        /// </summary>
        private string buildName;

        /// <summary>
        /// The given toolhead, or the current tool when it is -1.
        /// </summary>
        private ToolModel tool(int toolhead)
        {
            // Only -1 is treated specially; any other value goes straight to the model's getTool.
            return toolhead == -1 ? machine.GetCurrentTool() : machine.getTool(toolhead);
        }

        public void loadXML(XmlNode xml) { this.xml = xml; }

        /// <summary>
        /// The text of the driver node's child element name, or baseline when there is none.
        /// </summary>
        public string getConfigValue(string name, string baseline)
        {
            // xml[name] finds the first child element with that name. A missing driver node and a
            // missing child both fall back to baseline. An element that is present but has no text
            // still returns its own text, not baseline.
            XmlElement element = xml == null ? null : xml[name];
            return element == null ? baseline : element.InnerText;
        }

        public bool isPassthroughDriver() { return false; }

        /// <summary>
        /// Parses the line and runs the commands it yields on this driver. The parser is kept, so
        /// its modes (units, absolute or relative) carry from one line to the next.
        /// </summary>
        public void executeGCodeLine(string code)
        {
            // Built only once, so the state the parser keeps between lines survives from call to
            // call.
            if (parser == null)
            {
                parser = new GCodeParser();
                parser.init(this);
            }
            // A new queue for each line. The commands run in the order the parser queued them, and
            // each one runs against this driver, so its effect lands in this driver's fields or in
            // its tool models.
            Queue<DriverCommand> commands = new Queue<DriverCommand>();
            parser.parse(code, commands);
            foreach (DriverCommand command in commands)
            {
                command.run(this);
            }
        }

        /// <summary>
        /// With no hardware buffer, the driver always reports itself finished, empty and free of
        /// errors.
        /// </summary>
        public bool isFinished() { return true; }
        public bool isBufferEmpty() { return true; }
        public void assessState() { }
        public bool hasError() { return false; }
        public DriverError getError() { return null; }
        public void checkErrors() { }

        /// <summary>
        /// Initialization only toggles a flag, and dispose has the same effect as uninitialize.
        /// </summary>
        public void initialize() { initialized = true; }
        public void uninitialize() { initialized = false; }
        public bool isInitialized() { return initialized; }
        public void dispose() { initialized = false; }

        public MachineModel getMachine() { return machine; }
        /// <summary>
        /// Every later tool, homing and feedrate-limit call uses the model set here.
        /// </summary>
        public void setMachine(MachineModel m) { machine = m; }

        public string getDriverName() { return "Simulation"; }
        public string getFirmwareInfo() { return "Simulation " + version; }
        public System.Version getVersion() { return version; }
        public System.Version getMinimumVersion() { return version; }
        public System.Version getMinimumAccelerationVersion() { return version; }
        public System.Version getMinimumJettyAccelerationVersion() { return version; }
        public System.Version getMinimumAdvancedFeatureVersion() { return version; }
        public System.Version getPreferredVersion() { return version; }
        public void updateManualControl() { }
        /// <summary>
        /// Only stored here and returned by getBuildToFileVersion.
        /// </summary>
        public void setBuildToFileVersion(int version) { buildToFileVersion = version; }
        public int getBuildToFileVersion() { return buildToFileVersion; }

        public void setCurrentPosition(Point5d p)
        {
            // Copies the point, so later changes the caller makes to p do not move the simulated
            // machine. Also marks the position as known.
            currentPosition = new Point5d(p);
            lost = false;
        }

        public void storeHomePositions(List<AxisId> axes)
        {
            // Copies each listed axis's current coordinate into homePositions; an empty list
            // stores nothing.
            foreach (AxisId axis in axes) homePositions.setAxis(axis, currentPosition.get((int)axis));
        }

        public void recallHomePositions(List<AxisId> axes)
        {
            // The reverse of storeHomePositions: each listed axis takes its stored value, or 0 if
            // it was never stored.
            foreach (AxisId axis in axes) currentPosition.setAxis(axis, homePositions.get((int)axis));
        }

        public bool positionLost() { return lost; }
        public void invalidatePosition() { lost = true; }

        /// <summary>
        /// A copy, so that a caller may change the point it gets.
        /// </summary>
        public Point5d getCurrentPosition(bool update) { return new Point5d(currentPosition); }
        /// <summary>
        /// Returns the same kind of copy as getCurrentPosition.
        /// </summary>
        public Point5d getPosition() { return new Point5d(currentPosition); }

        /// <summary>
        /// A feedrate of 0 keeps the current feedrate.
        /// </summary>
        public void queuePoint(Point5d p, double specifiedFeedrate)
        {
            // The whole point, A and B included, becomes the new position at once; no path or
            // timing is simulated.
            currentPosition = new Point5d(p);
            // For example, queuePoint(p, 0) after setFeedrateMM(1200) leaves the feedrate at 1200.
            if (specifiedFeedrate != 0) feedrate = specifiedFeedrate;
        }

        /// <summary>
        /// offsetId must be between 0 and 6, the seven entries of offsets.
        /// </summary>
        public Point3d getOffset(int offsetId) { return offsets[offsetId]; }
        public void setOffsetX(int offsetId, double offset) { offsets[offsetId].x = offset; }
        public void setOffsetY(int offsetId, double offset) { offsets[offsetId].y = offset; }
        public void setOffsetZ(int offsetId, double offset) { offsets[offsetId].z = offset; }

        /// <summary>
        /// The timeout is not used; the tool changes at once, exactly as in selectTool.
        /// </summary>
        public void requestToolChange(int toolIndex, int timeout) { machine.selectTool(toolIndex); }
        public void selectTool(int toolIndex) { machine.selectTool(toolIndex); }

        public void setFeedrateMM(double feed) { feedrate = feed; }
        public double getCurrentFeedrate() { return feedrate; }
        public Point5d getMaximumFeedrates() { return machine.getMaximumFeedrates(); }

        /// <summary>
        /// Each listed axis, or every axis of the machine when none is listed, goes to its axis
        /// length when positive and to 0 when not. A feedrate of 0 homes each axis at the machine's
        /// homing feedrate for it.
        /// </summary>
        public void homeAxes(List<AxisId> axes, bool positive, double feedrate)
        {
            // An empty list means every axis from getAvailableAxes, so on a three-axis model an
            // empty list homes X, Y and Z.
            foreach (AxisId axis in axes.Count > 0 ? axes : machine.getAvailableAxes())
            {
                // For example, with an X length of 230, a positive home puts X at 230 and a
                // negative one puts it at 0.
                double position = positive ? machine.getAxisLengths().get((int)axis) : 0;
                // The rate only goes into the log line below; nothing waits on it.
                double rate = feedrate != 0 ? feedrate : machine.getHomingFeedrates().get((int)axis);
                currentPosition.setAxis(axis, position);
                Base.logger.info("Home " + axis + " to " + position + " mm at " + rate + " mm/min");
            }
            // Homing any axis marks the whole position as known, including axes that were not
            // homed.
            lost = false;
        }

        /// <summary>
        /// Blocks the calling thread in real time. The long is narrowed to int for Thread.Sleep.
        /// </summary>
        public void delay(long millis) { Thread.Sleep((int)millis); }

        public void setAccelerationToggle(bool on)
        {
            Base.logger.info("Acceleration " + (on ? "on" : "off"));
        }

        public void pauseAtZPos(double zpos)
        {
            Base.logger.info("Pause at Z " + zpos);
        }

        public void enableDrives() { machine.enableDrives(); }
        public void disableDrives() { machine.disableDrives(); }
        /// <summary>
        /// UnionWith and ExceptWith make both calls idempotent.
        /// </summary>
        public void enableAxes(List<AxisId> axes) { enabledAxes.UnionWith(axes); }
        public void disableAxes(List<AxisId> axes) { enabledAxes.ExceptWith(axes); }
        public void changeGearRatio(int ratioIndex) { machine.changeGearRatio(ratioIndex); }

        public void readToolStatus() { }
        /// <summary>
        /// readToolStatus does nothing, so this returns whatever status the current tool's model
        /// holds.
        /// </summary>
        public int getToolStatus() { return tool(-1).ToolStatus; }

        public void setMotorDirection(int dir) { setMotorDirection(dir, -1); }
        public void setMotorDirection(int dir, int toolhead) { tool(toolhead).MotorDirection = dir; }
        public void setMotorRPM(double rpm, int toolhead) { tool(toolhead).MotorSpeedRPM = rpm; }
        public void setMotorSpeedPWM(int pwm) { setMotorSpeedPWM(pwm, -1); }
        public void setMotorSpeedPWM(int pwm, int toolhead) { tool(toolhead).MotorSpeedPWM = pwm; }
        public double getMotorRPM() { return tool(-1).MotorSpeedRPM; }
        public int getMotorSpeedPWM() { return tool(-1).MotorSpeedPWM; }
        public void enableMotor() { enableMotor(-1); }
        public void enableMotor(int toolhead) { tool(toolhead).enableMotor(); }
        /// <summary>
        /// Passes -1 on to the toolhead form, so the current tool runs for millis.
        /// </summary>
        public void enableMotor(long millis) { enableMotor(millis, -1); }

        /// <summary>
        /// Runs the motor for millis, then stops it.
        /// </summary>
        public void enableMotor(long millis, int toolhead)
        {
            // Blocks for millis through delay, so the call returns only after the motor is off
            // again.
            tool(toolhead).enableMotor();
            delay(millis);
            tool(toolhead).disableMotor();
        }

        public void disableMotor() { disableMotor(-1); }
        public void disableMotor(int toolhead) { tool(toolhead).disableMotor(); }

        /// <summary>
        /// Spindle calls always act on the current tool; there is no toolhead form of them.
        /// </summary>
        public void setSpindleRPM(double rpm) { tool(-1).SpindleSpeedRPM = rpm; }
        public void setSpindleSpeedPWM(int pwm) { tool(-1).SpindleSpeedPWM = pwm; }
        public void setSpindleDirection(int dir) { tool(-1).SpindleDirection = dir; }
        public double getSpindleRPM() { return tool(-1).SpindleSpeedRPM; }
        public int getSpindleSpeedPWM() { return tool(-1).SpindleSpeedPWM; }
        public void enableSpindle() { tool(-1).enableSpindle(); }
        public void disableSpindle() { tool(-1).disableSpindle(); }

        // No heater is attached, so a read brings each current temperature to its target.
        public void setTemperature(double temperature) { setTemperature(temperature, -1); }
        public void setTemperature(double temperature, int toolIndex) { tool(toolIndex).TargetTemperature = temperature; }
        /// <summary>
        /// Updates only the current tool; readAllTemperatures updates every tool.
        /// </summary>
        public void readTemperature() { tool(-1).CurrentTemperature = tool(-1).TargetTemperature; }
        public double getTemperature() { return getTemperature(-1); }
        /// <summary>
        /// Returns what the last read copied in, so after setTemperature and before any read this
        /// still shows the earlier value.
        /// </summary>
        public double getTemperature(int toolhead) { return tool(toolhead).CurrentTemperature; }
        public double getTemperatureSetting() { return tool(-1).TargetTemperature; }

        public void setPlatformTemperature(double temperature) { setPlatformTemperature(temperature, -1); }
        public void setPlatformTemperature(double temperature, int toolIndex) { tool(toolIndex).PlatformTargetTemperature = temperature; }
        public void readPlatformTemperature() { tool(-1).PlatformCurrentTemperature = tool(-1).PlatformTargetTemperature; }
        public double getPlatformTemperature() { return getPlatformTemperature(-1); }
        public double getPlatformTemperature(int toolhead) { return tool(toolhead).PlatformCurrentTemperature; }
        public double getPlatformTemperatureSetting() { return tool(-1).PlatformTargetTemperature; }

        public void setChamberTemperature(double temperature) { chamberTargetTemperature = temperature; }
        /// <summary>
        /// Same rule as the tool heaters: the chamber reports its target only after this read.
        /// </summary>
        public void readChamberTemperature() { chamberTemperature = chamberTargetTemperature; }
        public double getChamberTemperature() { return chamberTemperature; }

        public void readAllTemperatures()
        {
            // Covers every tool of the machine, not only the current one.
            foreach (ToolModel t in machine.getTools()) t.CurrentTemperature = t.TargetTemperature;
        }

        public void readAllPlatformTemperatures()
        {
            foreach (ToolModel t in machine.getTools()) t.PlatformCurrentTemperature = t.PlatformTargetTemperature;
        }

        public void enableFloodCoolant() { tool(-1).enableFloodCoolant(); }
        public void disableFloodCoolant() { tool(-1).disableFloodCoolant(); }
        public void enableMistCoolant() { tool(-1).enableMistCoolant(); }
        public void disableMistCoolant() { tool(-1).disableMistCoolant(); }
        public void enableFan() { enableFan(-1); }
        public void enableFan(int toolhead) { tool(toolhead).enableFan(); }
        public void disableFan() { disableFan(-1); }
        public void disableFan(int toolhead) { tool(toolhead).disableFan(); }
        public void setAutomatedBuildPlatformRunning(bool state) { setAutomatedBuildPlatformRunning(state, -1); }
        public void setAutomatedBuildPlatformRunning(bool state, int toolhead) { tool(toolhead).setAutomatedBuildPlatformRunning(state); }
        public void openValve() { tool(-1).openValve(); }
        public void closeValve() { tool(-1).closeValve(); }
        public void openCollet() { tool(-1).openCollet(); }
        public void closeCollet() { tool(-1).closeCollet(); }

        public void setStepperVoltage(int stepperId, int referenceValue)
        {
            // The indexer assignment overwrites an earlier value for the same stepper.
            stepperVoltages[stepperId] = referenceValue;
            Base.logger.info("Stepper " + stepperId + " voltage " + referenceValue);
        }

        public int getStepperVoltage(int stepperId)
        {
            int value;
            // TryGetValue leaves value at 0 for a stepper that was never set, and that 0 is what
            // is returned.
            stepperVoltages.TryGetValue(stepperId, out value);
            return value;
        }

        public void setLedStrip(Color color, int effectId)
        {
            Base.logger.info("LED strip " + color.Name + ", effect " + effectId);
        }

        public void sendBeep(int frequencyHz, int durationMs, int effect)
        {
            Base.logger.info("Beep " + frequencyHz + " Hz for " + durationMs + " ms, effect " + effect);
        }

        public void pause()
        {
            Base.logger.info("Pause");
        }

        public void unpause()
        {
            Base.logger.info("Resume");
        }

        /// <summary>
        /// abort makes no difference here; any stop makes heartbeat return false until reset.
        /// </summary>
        public void stop(bool abort) { stopped = true; }
        public bool hasSoftStop() { return true; }
        public bool hasEmergencyStop() { return true; }
        public void reset() { stopped = false; }
        public bool heartbeat() { return !stopped; }

        public void setPStop(bool enable)
        {
            pStop = enable;
            Base.logger.info("PStop " + (enable ? "on" : "off"));
        }

        public bool getPStop() { return pStop; }

        public void x3GVersion(double machineName)
        {
            Base.logger.info("X3G version for machine " + machineName);
        }

        public void setBuildingFileName(string fileName)
        {
            Base.logger.info("Building file " + fileName);
        }

        public void displayMessage(double seconds, string message, bool buttonWait)
        {
            // A duration of 0 or less adds no time to the log line.
            Base.logger.info("Display: " + message + (buttonWait ? " (waits for a button)" : "") + (seconds > 0 ? " for " + seconds + " s" : ""));
        }

        public void userPause(double seconds, bool resetOnTimeout, int buttonMask)
        {
            Base.logger.info("Display: paused for a button (mask " + buttonMask + ")" + (seconds > 0 ? " for " + seconds + " s" : ""));
        }

        public void playSong(int songId)
        {
            Base.logger.info("Display: song " + songId);
        }

        public void updateBuildPercent(int percentDone)
        {
            Base.logger.info("Display: build " + percentDone + "% done");
        }

        public void sendBuildStartNotification(ref string printName, int i)
        {
            // printName is only read here, not reassigned.
            buildName = printName;
            Base.logger.info("Display: build " + printName + " started");
        }

        public void sendBuildEndNotification(int endCode)
        {
            // Names the build kept from the latest start notification.
            Base.logger.info("Display: build " + buildName + " ended (" + endCode + ")");
        }
    }
}
