/*
 * Turns one line of G-code text at a time into driver commands appended to a caller-supplied
 * queue. Between lines it keeps modal state: absolute or relative positioning, inch or millimetre
 * units, arc segment length, the active tool, the last feedrate and the active coordinate offset.
 * init must hand over the driver before parsing, since position, offset, feedrate-limit and tool
 * queries all go through it. parse sends a line to the G, M or T handler by the first of those
 * letters present; motion codes build a target from the driver's current position, and arcs are
 * split into short straight moves. Handler exceptions are caught in parse, shown in a message box
 * and reported as a false return, while several public f fields sum elapsed DateTime ticks of
 * parsing phases.
 */
using System;
using System.Collections.Generic;
using S3GLib.Drivers;
using S3GLib.Point;
using S3GLib.Command;
using S3GLib.Enum;
using S3GLib.Except;


namespace S3GLib.GCode
{
    /// <summary>
    /// One instance holds the modal state for one stream of lines, so a program's lines must pass
    /// through the same instance in order. A new instance starts in millimetres, relative mode,
    /// tool 0 and zero feedrate.
    /// </summary>
    public class GCodeParser
    {
        /// <summary>
        /// Arc segment length in millimetres, used by drawArc in mm mode. It is a public static, so
        /// a change affects every parser; curveSectionInches below is computed once from the
        /// starting value of 1 and does not follow later changes.
        /// </summary>
        public static double curveSectionMM = 1;
        /// <summary>
        /// 1 / 25.4, about 0.03937; G20 and G70 switch curveSection to this value.
        /// </summary>
        public static double curveSectionInches = curveSectionMM / 25.4;

        /// <summary>
        /// Values stored in units and tested by convertToMM; only UNITS_INCHES triggers scaling, so
        /// any other value is treated as millimetres.
        /// </summary>
        public static int UNITS_MM = 0;
        public static int UNITS_INCHES = 1;

        /// <summary>
        /// Set by init. A move, tool or offset code parsed before init calls a method on null and
        /// throws NullReferenceException, which parse catches and reports.
        /// </summary>
        protected DriverQueryInterface driver;
        /// <summary>
        /// Tick counters in DateTime ticks: f1 sums the position query, f2 the unit conversions, f3
        /// the offset step and f4 the axis updates of G0 to G3 and G92. f5 sums the M-code lookup
        /// and f6 the M-code dispatch. Nothing here resets them after construction, so they only
        /// grow.
        /// </summary>
        public long f1 = 0, f2 = 0, f3 = 0, f4 = 0, f5 = 0, f6 = 0, f7 = 0, f8 = 0;

        /// <summary>
        /// Scratch tick stamps shared by buildMCodes and buildGCodes; each timed phase adds u - t
        /// to its counter, then moves t forward to u.
        /// </summary>
        long t, u;

        /// <summary>
        /// Maximum arc segment length, used by drawArc as the divisor of arc length; the
        /// constructor, G20/G70 and G21/G71 keep it in step with units.
        /// </summary>
        protected double curveSection = 0;
        /// <summary>
        /// Starts false, so moves are relative until a G90 arrives; it also decides whether
        /// currentOffset is added to X, Y and Z.
        /// </summary>
        private bool absoluteMode = false;
        /// <summary>
        /// Replaced by init with offset 0, by T codes with offset tool + 1 and by G53 to G59. It
        /// changes no point already queued and only enters later absolute moves and G92.
        /// </summary>
        protected Point3d currentOffset = null; //!< the current offset, in mm
        /// <summary>
        /// Last F value seen on any G line. It persists, so a G1 without F reuses it, and it stays
        /// 0 until the first F.
        /// </summary>
        private double feedrate = 0;
        /// <summary>
        /// Active tool index, set by T codes and by M108/M135. It picks the tool whose
        /// MotorStepperAxis receives E values and is the default target of M104.
        /// </summary>
        protected int tool = 0;
        protected int units = UNITS_MM; //!< are we in inches?


        /// <summary>
        /// Sets defaults only; the driver is still null here, so init must follow before parsing,
        /// and init replaces the offset created here.
        /// </summary>
        public GCodeParser()
        {
            units = UNITS_MM;
            curveSection = curveSectionMM;
            currentOffset = new Point3d();
            f1 = f2 = f3 = f4 = f5 = 0;
        }

        /** Approximates an arc around the given center by a sequence of queued points. */
        private Queue<DriverCommand> drawArc(Point5d center, Point5d endpoint, bool clockwise)
        {
            // Angles come from the current driver position and the endpoint, both relative to the
            // centre, and the arc is always swept from angleA up to angleB. For clockwise arcs the
            // start and end roles are swapped and the steps are walked backwards. The radius comes
            // from the start point only, so every generated point lies on that circle.
            Queue<DriverCommand> points = new Queue<DriverCommand>();
            double angleA, angleB, sweep, radius, arcLength, startX, startY, endX, endY;
            Point5d current = driver.getCurrentPosition(false);
            startX = current.x() - center.x();
            startY = current.y() - center.y();
            endX = endpoint.x() - center.x();
            endY = endpoint.y() - center.y();
            if (clockwise)
            {
                angleA = Math.Atan2(endY, endX);
                angleB = Math.Atan2(startY, startX);
            }
            else
            {
                angleA = Math.Atan2(startY, startX);
                angleB = Math.Atan2(endY, endX);
            }
            // Atan2 returns values in -π..π, so an end at or below the start angle is moved up one
            // full turn. This keeps sweep in (0, 2π], and a start angle equal to the end angle
            // yields a full circle of 2π.
            if (angleB <= angleA) angleB += 2 * Math.PI;
            sweep = angleB - angleA;
            radius = Math.Sqrt(startX * startX + startY * startY);
            arcLength = radius * sweep;
            // Uses at least 2.4 segments per radian of sweep, or one per curveSection of arc
            // length, whichever is more. Example: counterclockwise from (10,0) to (0,10) around
            // (0,0) gives sweep π/2 ≈ 1.571, radius 10 and arcLength ≈ 15.71, so steps =
            // ceil(max(3.77, 15.71)) = 16 in mm mode.
            int steps = (int)Math.Ceiling(Math.Max(sweep * 2.4, arcLength / curveSection));
            // newPoint is reused on each pass; each queued point gets its own copy.
            Point5d newPoint = new Point5d(current);
            double startZ = current.z();
            // s starts at 1, so the start point itself is never queued and the last pass lands on
            // the end angle.
            for (int s = 1; s <= steps; s++)
            {
                // Clockwise pass s uses angle index steps - s, so angles run from angleB down to
                // angleA, that is from the start point back to the end point. The final pass gives
                // index 0, which is angleA, the end angle.
                int step = clockwise ? steps - s : s;
                double angle = angleA + sweep * ((double)step / steps);
                newPoint.setX(center.x() + radius * Math.Cos(angle));
                newPoint.setY(center.y() + radius * Math.Sin(angle));
                // Z follows s, not step, so height changes linearly from the start Z to the
                // endpoint Z in travel order for both directions, giving a helix when they differ.
                newPoint.setZ(startZ + (endpoint.z() - startZ) * s / steps);
                // Each point is queued with 0 as its second argument, the same value plain G0 and
                // most G1 moves use.
                points.Enqueue(new QueuePoint(new Point5d(newPoint), 0));
            }
            return points;
        }

        /// <summary>
        /// Returns only the X entry of the driver's maximum feedrates.
        /// </summary>
        protected double getMaxFeedrate()
        {
            return driver.getMaximumFeedrates().x();
        }

        /// <summary>
        /// Must run before parse. It also sets the active offset to offset 0, the one G53 selects.
        /// </summary>
        public void init(DriverQueryInterface drv)
        {
            driver = drv;
            currentOffset = driver.getOffset(0);
        }


        /*
         * Given an input queue of commands, parse them through into the output queue given.
         */
        public bool parse(String cmd, Queue<DriverCommand> commandQueue)
        {
            // Only the first matching letter, in the order G, M, T, is handled, so a line holding
            // both G and M codes runs only its G part. A line with none of them, such as a bare
            // comment, queues nothing and returns true.
            GCodeCommand gcode = new GCodeCommand(cmd);
            try
            {
                if (gcode.hasCode('G'))
                {
                    this.buildGCodes(gcode, commandQueue);
                }
                else if (gcode.hasCode('M'))
                {
                    this.buildMCodes(gcode, commandQueue);
                }
                else if (gcode.hasCode('T'))
                {
                    this.buildTCodes(gcode, commandQueue);
                }
            }
            catch (Exception re)
            {
                // Commands enqueued before the exception stay in the queue; for example, a G line
                // with F and an unrecognized G number has already queued its SetFeedrate when it
                // throws. MessageBox.Show is modal, so parsing waits here until the user closes
                // the box.
                System.Windows.Forms.MessageBox.Show(re.ToString(), "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /** Converts the specified value from the given unit into millimeters. */
        private double convertToMM( double value, int _units)
        {
            // Example: 2 in inches mode gives 50.8; in mm mode the value passes through unchanged.
            if (_units == UNITS_INCHES)
            {
           	    return value * 25.4;
            }
	        return value;
        }

        /** Parse the axes (if any) on an Mxxx command and put them in a list.*/
        private System.Collections.Generic.List<AxisId> getAxes(GCodeCommand gcode)
        {
            // The list order is always X, Y, Z, A, B, whatever order the line uses, and it is
            // empty when no axis letter appears. M17 and M18 treat an empty list as all drives,
            // while the homing and home-position codes pass it on as it is.
            System.Collections.Generic.List<AxisId> axes = new System.Collections.Generic.List<AxisId>();
            if (gcode.hasCode('X')) axes.Add(AxisId.X);
            if (gcode.hasCode('Y')) axes.Add(AxisId.Y);
            if (gcode.hasCode('Z')) axes.Add(AxisId.Z);
            if (gcode.hasCode('A')) axes.Add(AxisId.A);
            if (gcode.hasCode('B')) axes.Add(AxisId.B);
            return axes;
        }

        /** Handle Tool codes*/
        void buildTCodes(GCodeCommand gcode, Queue<DriverCommand> commands)
        {
            // The T value is truncated to int, so T1.7 selects tool 1.
            tool = (int)gcode.getCodeValue('T');
            commands.Enqueue(new SelectTool(tool));
            // The offset index is tool + 1, so T0 takes index 1, the same offset G54 selects, and
            // T5 takes index 6, like G59.
            currentOffset = driver.getOffset(tool + 1);
        }

        /** Handle M codes */
        void buildMCodes(GCodeCommand gcode, Queue<DriverCommand> commands)
        {
            // Unlike buildGCodes, an unrecognized M code never throws: an empty command shows a
            // message box and returns, and an unlisted one is only logged, so parse still returns
            // true for it.
            t = System.DateTime.Now.Ticks;

            if (gcode.getCodeCommand('M') == "")
            {
                System.Windows.Forms.MessageBox.Show("Unrecognized MCode! M" + (int)gcode.getCodeValue('M'), "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // f5 receives the time of the lookup above, measured from t as set at entry.
            u = System.DateTime.Now.Ticks;
            f5 += u - t;
            t = u;
            switch (gcode.getCodeCommand('M'))
            {
                #region M0
                // M0, M1, M2 and M30 each queue WaitUntilBufferEmpty ahead of their stop command
                // and pass the line's comment as its text.
                case "M0":
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    commands.Enqueue(new UnconditionalHalt(gcode.getComment()));
                    break;
                #endregion
                #region M1
                case "M1":
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    commands.Enqueue(new OptionalHalt(gcode.getComment()));
                    break;
                #endregion
                #region M2
                case "M2":
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    commands.Enqueue(new ProgramEnd(gcode.getComment()));
                    break;
                #endregion
                #region M30
                case "M30":
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    commands.Enqueue(new ProgramRewind(gcode.getComment()));
                    break;
                #endregion
                #region M3
                case "M3":
                    // Direction is queued before the enable; M4, M13 and M14 keep the same order.
                    commands.Enqueue(new SetSpindleDirection(DriverCommand.AxialDirection.CLOCKWISE));
                    commands.Enqueue(new EnableSpindle());
                    break;
                #endregion
                #region M4
                case "M4":
                    commands.Enqueue(new SetSpindleDirection(DriverCommand.AxialDirection.COUNTERCLOCKWISE));
                    commands.Enqueue(new EnableSpindle());
                    break;
                #endregion
                #region M5
                case "M5":
                    commands.Enqueue(new DisableSpindle());
                    break;
                #endregion
                #region M6
                // M6 and M133 share this path. The timeout defaults to 0xFFFF (65535), and a P
                // value replaces it, truncated to int. Without T nothing is queued, and the
                // exception makes parse return false.
                case "M6":
                case "M133":
                    int timeout = 0xFFFF;
                    if (gcode.hasCode('P'))
                    {
                        timeout = (int)gcode.getCodeValue('P');
                    }
                    if (gcode.hasCode('T'))
                    {
                        commands.Enqueue(new RequestToolChange((int)gcode.getCodeValue('T'), timeout));
                    }
                    else
                    {
                        throw new GCodeException("The T parameter is required for tool changes. (M6)");
                    }
                    break;
                #endregion
                #region M7
                case "M7":
                    commands.Enqueue(new EnableFloodCoolant());
                    break;
                #endregion
                #region M8
                case "M8":
                    commands.Enqueue(new EnableMistCoolant());
                    break;
                #endregion
                #region M9
                // M9 turns off both coolants, although M7 and M8 each turn on only one.
                case "M9":
                    commands.Enqueue(new DisableFloodCoolant());
                    commands.Enqueue(new DisableMistCoolant());
                    break;
                #endregion
                #region M10
                // Q is truncated to int; M11 below requires it in the same way.
                case "M10":
                    if (gcode.hasCode('Q')) commands.Enqueue(new CloseClamp((int)gcode.getCodeValue('Q')));
                    else throw new GCodeException("The Q parameter is required for clamp operations. (M10)");
                    break;
                #endregion
                #region M11
                case "M11":
                    if (gcode.hasCode('Q')) commands.Enqueue(new OpenClamp((int)gcode.getCodeValue('Q')));
                    else throw new GCodeException("The Q parameter is required for clamp operations. (M11)");
                    break;
                #endregion
                #region M13
                case "M13":
                    commands.Enqueue(new SetSpindleDirection(DriverCommand.AxialDirection.CLOCKWISE));
                    commands.Enqueue(new EnableSpindle());
                    commands.Enqueue(new EnableFloodCoolant());
                    break;
                #endregion
                #region M14
                case "M14":
                    commands.Enqueue(new SetSpindleDirection(DriverCommand.AxialDirection.COUNTERCLOCKWISE));
                    commands.Enqueue(new EnableSpindle());
                    commands.Enqueue(new EnableFloodCoolant());
                    break;
                #endregion
                #region M17
                case "M17":
                    // With no axis letters all drives are enabled; with any, only the listed axes,
                    // so "M17 X Z" enables [X, Z].
                    System.Collections.Generic.List<AxisId> m17_axes = getAxes(gcode);
                    if (m17_axes.Count == 0)
                    {
                        commands.Enqueue(new EnableDrives());
                    }
                    else
                    {
                        commands.Enqueue(new EnableAxes(m17_axes));
                    }
                    break;
                #endregion
                #region M18
                case "M18":
                    // Same rule as M17: no axis letters disables all drives.
                    System.Collections.Generic.List<AxisId> m18_axes = getAxes(gcode);
                    if (m18_axes.Count == 0)
                    {
                        commands.Enqueue(new DisableDrives());
                    }
                    else
                    {
                        commands.Enqueue(new DisableAxes(m18_axes));
                    }
                    break;
                #endregion
                #region M21, M22
                case "M21":
                    commands.Enqueue(new OpenCollet());
                    break;
                case "M22":
                    commands.Enqueue(new CloseCollet());
                    break;
                #endregion
                #region M40
                case "M40":
                    // M40 through M46 map directly to gear ratios 0 through 6.
                    commands.Enqueue(new ChangeGearRatio(0));
                    break;
                #endregion
                #region M41
                case "M41":
                    commands.Enqueue(new ChangeGearRatio(1));
                    break;
                #endregion
                #region M42
                case "M42":
                    commands.Enqueue(new ChangeGearRatio(2));
                    break;
                #endregion
                #region M43
                case "M43":
                    commands.Enqueue(new ChangeGearRatio(3));
                    break;
                #endregion
                #region M44
                case "M44":
                    commands.Enqueue(new ChangeGearRatio(4));
                    break;
                #endregion
                #region M45
                case "M45":
                    commands.Enqueue(new ChangeGearRatio(5));
                    break;
                #endregion
                #region M46
                case "M46":
                    commands.Enqueue(new ChangeGearRatio(6));
                    break;
                #endregion
                #region M50
                case "M50":
                    // Only queries the driver; the returned RPM is discarded and nothing is
                    // queued.
                    driver.getSpindleRPM();
                    break;
                #endregion
                #region M70..M73, M126, M106, M127, M107, M128
                case "M70":
                    // P becomes the first argument when present, else 0; the false flag is the one
                    // M71 sets to true.
                    if (gcode.hasCode('P')) commands.Enqueue(new DisplayMessage(gcode.getCodeValue('P'), gcode.getComment(), false));
                    else commands.Enqueue(new DisplayMessage(0, gcode.getComment(), false));
                    break;
                case "M71":
                    // M71 displays a dialog on the host.  We can't do that, so we have
                    // to push the previous message as a host query.
                    if (gcode.getComment().Length > 0)
                    {
                        commands.Enqueue(new DisplayMessage(0, gcode.getComment(), true));
                    }
                    else
                    {
                        commands.Enqueue(new DisplayMessage(0, "Paused, press button\nto continue", true));
                    }
                    break;
                case "M72":
                    // M72 and M73 read P without checking hasCode.
                    commands.Enqueue(new PlaySong(gcode.getCodeValue('P')));
                    break;
                case "M73":
                    commands.Enqueue(new SetBuildPercent(gcode.getCodeValue('P'), gcode.getComment()));
                    break;
                #endregion
                #region M101
                case "M101":
                    commands.Enqueue(new SetMotorDirection(DriverCommand.AxialDirection.CLOCKWISE));
                    commands.Enqueue(new EnableExtruderMotor());
                    break;
                #endregion
                #region M102
                case "M102":
                    commands.Enqueue(new SetMotorDirection(DriverCommand.AxialDirection.COUNTERCLOCKWISE));
                    commands.Enqueue(new EnableExtruderMotor());
                    break;
                #endregion
                #region M103
                case "M103":
                    commands.Enqueue(new DisableMotor());
                    break;
                #endregion
                #region M104
                case "M104":
                    // Without S nothing is queued. An explicit T targets that tool without
                    // changing the active tool; otherwise the active tool is used.
                    if (gcode.hasCode('S'))
                    {
                        if (gcode.hasCode('T'))
                            commands.Enqueue(new SetTemperature(gcode.getCodeValue('S'), (int)gcode.getCodeValue('T')));
                        else
                            commands.Enqueue(new SetTemperature(gcode.getCodeValue('S'), tool));
                    }
                    break;
                #endregion
                #region M105
                case "M105":
                    commands.Enqueue(new ReadTemperature());
                    break;
                #endregion
                #region M126
                case "M126":
                case "M106":
                    if (gcode.hasCode('S'))
                    {
                        // Only S above 127 opens the valve; S of 127 or less, or no S, queues
                        // nothing rather than a close.
                        if (gcode.getCodeValue('S') > 127)
                            commands.Enqueue(new OpenValve());
                    }
                    break;
            #endregion
                #region M127
                case "M127":
                case "M107": //this may be replaced by M127 in ReplicatorG
                    // M127 and M107 close the valve without looking at any parameter.
                    commands.Enqueue(new CloseValve());
                    break;
            #endregion
                #region M108
                case "M108":
                case "M135":
                    // Changes the active tool like a T code but leaves currentOffset as it was,
                    // because only buildTCodes reloads the offset.
                    if (gcode.hasCode('T')) {
                        commands.Enqueue(new SelectTool((int)gcode.getCodeValue('T')));
                        tool = (int)gcode.getCodeValue('T');
                    }
                    break;
            #endregion
                #region M109
                case "M109":
                case "M140":
                    // M109 and M140 both set the platform temperature, and only when S is present.
                    if (gcode.hasCode('S')) commands.Enqueue(new SetPlatformTemperature(gcode.getCodeValue('S')));
                    break;
                #endregion
                #region M110
                case "M110":
                    // M110 reads S without checking hasCode.
                    commands.Enqueue(new SetChamberTemperature(gcode.getCodeValue('S')));
                    break;
                #endregion
                #region M128
                case "M128":
                    commands.Enqueue(new GetPosition());
                    break;
                #endregion
                #region M131
                case "M131":
                    System.Collections.Generic.List<AxisId> m131_axes = getAxes(gcode);
                    // An empty axis list is passed on unchanged when the line names no axes.
                    commands.Enqueue(new StoreHomePositions(m131_axes));
                    break;
                #endregion
                #region M132
                case "M132":
                    System.Collections.Generic.List<AxisId> m132_axes = getAxes(gcode);
                    // The recall is followed by a buffer wait, the same pairing M0 to M30 use.
                    commands.Enqueue(new RecallHomePositions(m132_axes));
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    break;
                #endregion
                #region M141,M142
                case "M141":
                case "M142":
                    // M141 and M142, like M310 and M311 below, are accepted and queue nothing;
                    // matching them here keeps them out of the unknown-code log.
                    break;
                #endregion
                #region M157
                case "M157":
                    // D is passed directly, without a hasCode check.
                    commands.Enqueue(new X3GVersion(gcode.getCodeValue('D')));
                    break;
                #endregion
                #region M200
                case "M200":
                    commands.Enqueue(new Initialize());
                    break;
                #endregion
                #region M300
                case "M300":
                    if (gcode.hasCode('S'))
                    {
                        // M300 drives servo index 0 and M301 servo index 1, each only when S is
                        // present.
                        commands.Enqueue(new SetServo(0, gcode.getCodeValue('S')));
                    }
                    break;
                #endregion
                #region M301
                case "M301":
                    if (gcode.hasCode('S'))
                    {
                        commands.Enqueue(new SetServo(1, gcode.getCodeValue('S')));
                    }
                    break;
                #endregion
                #region M310
                case "M310":
                    break;
                #endregion
                #region M311
                case "M311":
                    break;
                #endregion
                #region M312
                case "M312":
                    commands.Enqueue(new WaitUntilBufferEmpty());
                    commands.Enqueue(new DataCaptureNote(gcode.getComment()));
                    break;
                #endregion
                #region M320
                case "M320":
                    // M320 turns acceleration on and M321 turns it off.
                    commands.Enqueue(new SetAccelerationToggle(true));
                    break;
                #endregion
                #region M321
                case "M321":
                    commands.Enqueue(new SetAccelerationToggle(false));
                    break;
                #endregion
                #region M322
                case "M322":
                    // Z is passed as written, without convertToMM or the active offset.
                    if (gcode.hasCode('Z'))                 
                        commands.Enqueue(new PauseAtZPos(gcode.getCodeValue('Z')));
                    else throw new GCodeException("The Z parameter is required for PauseAtZPos. (M322)");
                    break;
                #endregion
                default:
                    // Unlisted M codes are logged and skipped; the method then records its timing
                    // and returns normally.
                    Base.logger.log("Unknown M code: M" + (int)gcode.getCodeValue('M'));
                    break;
            }
            // f6 receives the time spent in the switch.
            u = System.DateTime.Now.Ticks;
            f6 += u - t;
            t = u;
        }

        /** Handle G codes */
        void buildGCodes(GCodeCommand gcode, Queue<DriverCommand> commands)
        {
            // Works in three steps: a target point for motion codes, a SetFeedrate for any F on
            // the line, then the code-specific commands. The F step runs before the unknown-code
            // check, so its SetFeedrate is already queued if the code is then rejected.
            String code = gcode.getCodeCommand('G');

            Point5d p = null;
            double x = 0; double y = 0; double z = 0;
            double a = 0; double b = 0; double e = 0;

            // Only these codes build a target point. p stays null for all other codes, which is
            // why the moves and arcs must be among them.
            if (code == "G0" || code == "G1" || code == "G2" || code == "G3" || code == "G92")
            {
                t = System.DateTime.Now.Ticks;

                // p starts as the driver's current position, so axes not named on the line keep
                // their present values.
                p = driver.getCurrentPosition(false); // get new p point
                u = System.DateTime.Now.Ticks;
                f1 += u - t;
                t = u;

                // All six letters are read and scaled even when absent; only those present are
                // applied below, through hasCode. A and B are scaled too, so in inches mode A2
                // becomes 50.8.
                x = convertToMM(gcode.getCodeValue('X'), units);
                y = convertToMM(gcode.getCodeValue('Y'), units);
                z = convertToMM(gcode.getCodeValue('Z'), units);
                a = convertToMM(gcode.getCodeValue('A'), units);
                b = convertToMM(gcode.getCodeValue('B'), units);
                e = convertToMM(gcode.getCodeValue('E'), units);

                u = System.DateTime.Now.Ticks;
                f2 += u - t;
                t = u;

                // The offset shifts absolute targets and G92 positions only; a relative X, Y or Z
                // step is taken as given. A and B are never offset.
                if (absoluteMode || code == "G92")
                {
                    // Example: with an X offset of 10 in G90 mode, "G1 X5" targets X 15; the same
                    // line in G91 mode from X 20 moves to X 25 with no offset.
                    x += currentOffset.x;
                    if (currentOffset.x != 0)
                        System.Console.Out.Write("");

                    y += currentOffset.y;
                    z += currentOffset.z;
                }
                u = System.DateTime.Now.Ticks;
                f3 += u - t;
                t = u;
                if (absoluteMode)
                {
                    if (gcode.hasCode('X')) p.setX(x);
                    if (gcode.hasCode('Y')) p.setY(y);
                    if (gcode.hasCode('Z')) p.setZ(z);
                    if (gcode.hasCode('A')) p.setA(a);
                    if (gcode.hasCode('E')) 
                    {
                        // E goes to B when the active tool's stepper axis is B and to A otherwise;
                        // a B on the same line is applied afterwards and replaces that value.
                        if (driver.getMachine().getTool(this.tool).MotorStepperAxis == AxisId.B) 
                        {
                            p.setB(e);
                        } 
                        else 
                        {	
                            p.setA(e);
                        }
                    }  
                    if (gcode.hasCode('B')) p.setB(b);
                }
                else
                {
                    // Relative mode adds each given value to the current coordinate; when the
                    // tool's stepper is B, an E and a B on the same line both add to B.
                    if (gcode.hasCode('X')) p.setX(p.x() + x);
                    if (gcode.hasCode('Y')) p.setY(p.y() + y);
                    if (gcode.hasCode('Z')) p.setZ(p.z() + z);
                    if (gcode.hasCode('A')) p.setA(p.a() + a);
                    if (gcode.hasCode('E')) 
                    {
                        if (driver.getMachine().getTool(this.tool).MotorStepperAxis == AxisId.B) 
                        {
                            p.setB(p.b() + e);
                        } 
                        else 
                        {	
                            p.setA(p.a() + e);
                        }
                    }  
                    if (gcode.hasCode('B')) p.setB(p.b() + b);
                }

                u = System.DateTime.Now.Ticks;
                f4 += u - t;
                t = u;
            }

            // Any G line with F updates the stored feedrate and queues SetFeedrate, including
            // codes that do not move, such as G28 or G92.
            if (gcode.hasCode('F'))
            {
                feedrate = gcode.getCodeValue('F');
                commands.Enqueue(new SetFeedrate(feedrate));
            }

            // An empty code is reported as unrecognized: it is logged, then thrown, so parse
            // returns false, whereas M codes only show a message.
            if (code == "") {
                String s = "Unrecognized GCode! G" + (int)gcode.getCodeValue('G');
                  Base.logger.log(s);
                    throw new GCodeException(s);
            }

            switch(code)
            {
                #region G0
                case "G0":
                    // G0 with F queues a second SetFeedrate with the same value right after the
                    // one queued above.
                    if (gcode.hasCode('F'))
                    {
                        commands.Enqueue(new SetFeedrate(feedrate));
                    }
                    else
                    {
                        // Without F, a rapid move takes the largest rate that keeps each moving X,
                        // Y and Z axis at or below its maximum: maxFeed × length / axisDistance,
                        // minimised over those axes. Example: 3 in X and 4 in Y with length() 5
                        // and both maxima 100 gives 166.7 for X and 125 for Y, so 125 is used and
                        // Y travels at its limit of 100.
                        Point5d currentPoint = driver.getCurrentPosition(false);
                        currentPoint.sub(p);
                        currentPoint.absolute();

                        double currentLength = currentPoint.length();
                        double minFeedrate = Double.MaxValue;
                        Point5d maxFeedrates = driver.getMaximumFeedrates();
                        for (int j = 0; j < 3; j++) {	// only compare first three axes' feedrates
                            double c = currentPoint.get(j);
                            if (c == 0)
                            {
                                /* Feedrate comparison is only relevant when there is movement along that axis
                                 Also, it throws NaN erros if c is  0.0.*/
                                continue;
                            }
                          double tempFeedrate = maxFeedrates.get(j) * currentLength / (c);
                          if (tempFeedrate < minFeedrate)
                          {
                              minFeedrate = tempFeedrate;
                          }
                        }
                        // Reached when X, Y and Z do not move, for example an A-only rapid; the X
                        // maximum is then used.
                        if (minFeedrate == Double.MaxValue)
                        {
                            minFeedrate = maxFeedrates.x();
                        }

                        // The computed rate is not stored in feedrate, so a later G1 without F
                        // still uses the last F value.
                        commands.Enqueue(new SetFeedrate(minFeedrate));
                    }
                    // p is the target built above, with unnamed axes kept at the current position.
                    commands.Enqueue(new QueuePoint(p, 0));
                    break;
                #endregion
                #region G1
                case "G1":
                    // G1 always queues SetFeedrate with the stored value, which is 0 if no F has
                    // been seen yet.
                    commands.Enqueue(new SetFeedrate(feedrate));
                    if (gcode.hasCode('Z'))
                    {
                        Point5d currentPoint = driver.getCurrentPosition(false);

                        currentPoint.sub(p);
                        currentPoint.absolute();
                        double xYDistanceSquared = (currentPoint.x() * currentPoint.x()) + (currentPoint.y() * (currentPoint.y()));
                        // A Z change above 0.0001 and below 3, with X/Y travel under 3 (squared
                        // distance under 9), queues the point with 60 instead of 0. Example: Z up
                        // 0.2 with 1 of X/Y travel gives 60; Z up 5 gives 0.
                        if  ((xYDistanceSquared < 9.0d) && (currentPoint.z() > 0.0001) && (currentPoint.z() < 3.0))
                        {
                            commands.Enqueue(new QueuePoint(p, 60));
                        }
                        else commands.Enqueue(new QueuePoint(p, 0));
                    }
                    else commands.Enqueue(new QueuePoint(p, 0));
                    break;
                #endregion
                #region G2, G3
                case "G2":
                case "G3":
                    // I and J give the centre as offsets from the current position; G2 runs clockwise.
                    Point5d center = driver.getCurrentPosition(false);
                    center.setX(center.x() + convertToMM(gcode.getCodeValue('I'), units));
                    center.setY(center.y() + convertToMM(gcode.getCodeValue('J'), units));
                    // Each arc segment is queued separately; no SetFeedrate is added here beyond
                    // any F on the line.
                    foreach (DriverCommand point in drawArc(center, p, code == "G2"))
                        commands.Enqueue(point);
                    break;
                #endregion
                #region G4
                case "G4":
                    // P is read without a hasCode check and truncated to long.
                    commands.Enqueue(new Delay((long)gcode.getCodeValue('P')));
                    break;
                #endregion
                #region G10
                case "G10":
                    if(gcode.hasCode('P'))
                    {
                        int gcodeOffset = (int) gcode.getCodeValue('P');
                        // The range 1 to 6 matches the indices G54 to G59 select. X, Y and Z are
                        // passed as written, without convertToMM.
                        if ((gcodeOffset >= 1) && (gcodeOffset <= 6)) //offsets outside 1..6 are ignored
                        {
                            if (gcode.hasCode('X')) commands.Enqueue(new SetAxisOffset(AxisId.X,gcodeOffset,gcode.getCodeValue('X')));
                            if (gcode.hasCode('Y')) commands.Enqueue(new SetAxisOffset(AxisId.Y,gcodeOffset,gcode.getCodeValue('Y')));
                            if (gcode.hasCode('Z')) commands.Enqueue(new SetAxisOffset(AxisId.Z,gcodeOffset,gcode.getCodeValue('Z')));
                        }
                    }
                    else Base.logger.warning( "No coordinate system indicated use G10 Pn, where n is 0-6.");
                    break;
                #endregion
                #region G20,G70
                case "G20":
                case "G70":
                    // Affects only values parsed on later lines; points already queued keep their
                    // conversion. It also sets curveSection to 1/25.4, so a 10 mm arc needs
                    // roughly 254 segments instead of 10.
                    units = UNITS_INCHES;
                    curveSection = curveSectionInches;
                    break;
                #endregion
                #region G21,G71
                case "G21":
                case "G71":
                    units = UNITS_MM;
                    curveSection = curveSectionMM;
                    break;
                #endregion
                #region G28
                case "G28":
                    // G28 homes in the positive direction, like G162, while G161 homes in the
                    // negative direction. With F, the feedrate passed is the value just stored
                    // from this line.
                    System.Collections.Generic.List<AxisId> g28_axes = getAxes(gcode);
                    if (gcode.hasCode('F'))
                    {
                        commands.Enqueue(new HomeAxes(g28_axes, DriverCommand.LinearDirection.POSITIVE, feedrate));
                    }
                    else
                    {
                        commands.Enqueue(new HomeAxes(g28_axes, DriverCommand.LinearDirection.POSITIVE));
                    }
                    break;
                #endregion
                #region G161
                case "G161":
                    System.Collections.Generic.List<AxisId> g161_axes = getAxes(gcode);
                    if (gcode.hasCode('F'))
                    {
                        commands.Enqueue(new HomeAxes(g161_axes, DriverCommand.LinearDirection.NEGATIVE, feedrate));
                    }
                    else
                    {
                        commands.Enqueue(new HomeAxes(g161_axes, DriverCommand.LinearDirection.NEGATIVE));
                    }
                    break;
                #endregion
                #region G162
                case "G162":
                    System.Collections.Generic.List<AxisId> g162_axes = getAxes(gcode);
                    if (gcode.hasCode('F'))
                    {
                        commands.Enqueue(new HomeAxes(g162_axes, DriverCommand.LinearDirection.POSITIVE, feedrate));
                    }
                    else
                    {
                        commands.Enqueue(new HomeAxes(g162_axes, DriverCommand.LinearDirection.POSITIVE));
                    }
                    break;
                #endregion
                #region G53..G59
                case "G53":
                    // machine coordinate system (system 0)
                    currentOffset = driver.getOffset(0);
                    break;
                case "G54":
                case "G55":
                case "G56":
                case "G57":
                case "G58":
                case "G59":
                    // set offset to specified system.
                    currentOffset = driver.getOffset(code[2] - '3');
                    break;

                #endregion
                #region G90
                case "G90":
                    // Takes effect from the next line, and from then on the active offset is added
                    // to absolute X, Y and Z targets.
                    absoluteMode = true;
                    break;
                #endregion
                #region G91
                case "G91":
                    absoluteMode = false;
                    break;
                #endregion
                #region G92
                case "G92":
                    // G92 queues no motion, only a new current position. x, y and z already
                    // include the active offset from the step above, so with an X offset of 10,
                    // "G92 X0" sets X to 10.
                    Point5d currentPosition = driver.getCurrentPosition(false);
                    if (gcode.hasCode('X')) currentPosition.setX(x);
                    if (gcode.hasCode('Y')) currentPosition.setY(y);
                    if (gcode.hasCode('Z')) currentPosition.setZ(z);
                    if (gcode.hasCode('A')) currentPosition.setA(a);
                    if (gcode.hasCode('E')) 
                    {
                        // Same E routing as for moves, here tested by comparing the axis name with
                        // "B"; a B on the line still wins because it is applied last.
                        if (driver.getMachine().getTool(this.tool).MotorStepperAxis.ToString() == "B") 
                        {
                            currentPosition.setB(e);
                        }
                        else 
                        {	
                            currentPosition.setA(e);
                        }
                    }  
                    if (gcode.hasCode('B')) currentPosition.setB(b);
                    commands.Enqueue(new SetCurrentPosition(currentPosition));
                    break;
                #endregion
                #region G97
                case "G97":
                    // G97 is accepted and queues nothing.
                    break;
                #endregion
                #region G130
                case "G130":
                    if (gcode.hasCode('X'))
					{
						// Each given axis sends its value truncated to int, with the axis enum
						// cast to int as the index; no unit conversion is applied.
						commands.Enqueue(new SetStepperVoltage((int)AxisId.X, (int)gcode.getCodeValue('X')));
					}
					if (gcode.hasCode('Y'))
					{
						commands.Enqueue(new SetStepperVoltage((int)AxisId.Y, (int)gcode.getCodeValue('Y')));
					}
					if (gcode.hasCode('Z'))
					{
						commands.Enqueue(new SetStepperVoltage((int)AxisId.Z, (int)gcode.getCodeValue('Z')));
					}
					if (gcode.hasCode('A'))
					{
						commands.Enqueue(new SetStepperVoltage((int)AxisId.A, (int)gcode.getCodeValue('A')));
					}
					if (gcode.hasCode('B'))
					{
						commands.Enqueue(new SetStepperVoltage((int)AxisId.B, (int)gcode.getCodeValue('B')));
					}
                    break;
                #endregion
                default:
                	// Any non-empty G code without a case here throws, so parse returns false for
                	// the line.
                	throw new GCodeException("Unknown G code: G" + (int)gcode.getCodeValue('G'));
            }
        }
    }
}
