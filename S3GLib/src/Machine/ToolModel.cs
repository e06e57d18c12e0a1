/*
 * Holds the configuration and runtime state of one machine tool: its identity (name, index, class,
 * material), which devices it has, and values for its motor, spindle, heater, heated platform,
 * coolant, fan, valve and collet. _initialize sets the defaults first, and loadXML can then
 * override some of them from the attributes of an XML node. loadXML also builds a one-line summary
 * that GetToolInfo returns. Every other member is a plain getter, setter or enable/disable pair
 * over a field, so the object only records state that callers write and read back; apart from
 * logging in loadXML, it does no I/O.
 */
using System;
using S3GLib;
using System.Windows.Forms;
using System.Xml;
using S3GLib.Enum;

namespace S3GLib.Machine
{
    public class ToolModel
    {
        protected string name;
        protected string toolClass;
        protected string material;
        protected int index;

        protected bool motorEnabled;
        protected int motorDirection;
        /// <summary>
        /// Direction codes assigned to MotorDirection and SpindleDirection; _initialize gives both
        /// the clockwise value 1.
        /// </summary>
        public static int MOTOR_CLOCKWISE = 1;
        public static int MOTOR_COUNTER_CLOCKWISE = 2;
        protected double motorSpeedRPM;
        protected int motorSpeedPWM;
        /// <summary>
        /// Set from the uses_relay attribute. When it is true, loadXML logs a notice, but this
        /// class never changes motorSpeedPWM because of it.
        /// </summary>
        protected bool motorUsesRelay = false;
        protected double motorSpeedReadingRPM;
        protected int motorSpeedReadingPWM;
        protected bool motorHasEncoder;
        protected bool _motorIsStepper;
        /// <summary>
        /// loadXML sets this only when motor_steps parses to a number above zero, and in that case
        /// it also sets motorIsStepper.
        /// </summary>
        protected double motorSteps;
        protected AxisId motorStepperAxis;
        protected int toolStatus = 0;

        protected bool spindleEnabled;
        protected int spindleDirection;
        protected double spindleSpeedRPM;
        protected int spindleSpeedPWM;
        protected double spindleSpeedReadingRPM;
        protected int spindleSpeedReadingPWM;
        protected int spindleEncoderPPR; // encoder pulses per rotation


        protected double currentTemperature = 0;
        protected double targetTemperature;
        protected double platformCurrentTemperature = 0;
        protected double platformTargetTemperature;

        protected bool floodCoolantEnabled;
        protected bool mistCoolantEnabled;

        protected bool fanEnabled;

        protected bool valveOpen;

        protected bool colletOpen;

        /// <summary>
        /// Only motor, fan, heater and heated platform can be turned on from XML. _hasSpindle,
        /// _hasValve and _hasCollet have no setter here, so they stay false unless a derived class
        /// assigns them.
        /// </summary>
        protected bool _hasMotor = false;
        protected bool _hasSpindle = false;
        protected bool _hasHeater = false;
        protected bool _hasHeatedPlatform = false;
        protected bool _hasFan = false;
        protected bool _hasValve = false;
        protected bool _hasCollet = false;

        /// <summary>
        /// Turned on by a true log_hbp attribute and reported through alwaysReadBuildPlatformTemp.
        /// </summary>
        protected bool alwaysReadHBP = false;

        protected bool automatedBuildPlatformEnabled;
        
        /// <summary>
        /// Keeps the node given to the most recent loadXML call.
        /// </summary>
        protected System.Xml.XmlNode xml;

        /// <summary>
        /// Stays empty until a loadXML call reaches its end without an exception.
        /// </summary>
        private string mToolInfo = "";

        public ToolModel()
        {
            // With no XML, the tool keeps these defaults: named Generic Tool, index 0, clockwise
            // directions, and every on/off state off or closed.
            _initialize();
        }
        public ToolModel(XmlNode n)
        {
            // Defaults must be in place first, because loadXML only overwrites the fields whose
            // attributes are present and valid.
            _initialize();
            loadXML(n);
        }
        /// <summary>
        /// Resets identity and on/off state only. The _has flags, speeds and temperatures keep
        /// their field initializers or language defaults.
        /// </summary>
        private void _initialize()
        {
            name = "Generic Tool";
            toolClass = "tool";
            material = "unknown";
            index = 0;
            this.MotorDirection = MOTOR_CLOCKWISE;
            this.disableMotor();
            this.SpindleDirection = MOTOR_CLOCKWISE;
            this.disableMotor();
            this.disableFloodCoolant();
            this.disableMistCoolant();
            this.disableFan();
            this.closeValve();
            this.closeCollet();
        }
        public void loadXML(XmlNode node)
        {
            // The node is stored before the try. A null node then fails on xml.Attributes inside
            // the try, and that exception is caught and logged like any other.
            xml = node;
            try
            {
                string tmp;
                if (xml.Attributes["name"] != null)
                {
                    tmp = xml.Attributes["name"].Value;
                    if (tmp != null) name = tmp;
                }
                if (xml.Attributes["index"] != null)
                {
                    tmp = xml.Attributes["index"].Value;
                    // A non-numeric index makes Convert.ToInt32 throw. The outer catch then logs
                    // it, and every later attribute and the summary are skipped.
                    if (tmp != null) index = Convert.ToInt32(tmp);
                }
                if (xml.Attributes["type"] != null)
                {
                    tmp = xml.Attributes["type"].Value;
                    if (tmp != null) toolClass = tmp;
                }
                if (xml.Attributes["material"] != null)
                {
                    tmp = xml.Attributes["material"].Value;
                    if (tmp != null) material = tmp;
                }
                if (xml.Attributes["log_hbp"] != null) {
                    tmp = xml.Attributes["log_hbp"].Value;
                    // Can only switch the flag on; a false value leaves it as it was.
                    if (tmp != null && Convert.ToBoolean(tmp)) alwaysReadHBP = true;
                }
                if (xml.Attributes["motor"] != null)
                {
                    tmp = xml.Attributes["motor"].Value;
                    if (tmp != null && Convert.ToBoolean(tmp))
                    {
                        _hasMotor = true;
                        try
                        {
                            tmp = xml.Attributes["motor_steps"].Value;
                            // Example: motor_steps "200" gives a stepper with 200 steps; "0" or a
                            // negative value changes neither field.
                            if ((tmp != null) && (Convert.ToDouble(tmp) > 0))
                            {
                                this.motorIsStepper = true;
                                motorSteps = Convert.ToDouble(tmp);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            tmp = xml.Attributes["stepper_axis"].Value;
                            if ((tmp != null) && (tmp.Length > 0))
                            {
                                // The text is upper-cased before Enum.Parse. A name that is not an
                                // AxisId member throws, the exception is swallowed, and the axis
                                // keeps its default value.
                                motorStepperAxis = (AxisId)System.Enum.Parse(typeof(AxisId), tmp.ToUpper());
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            tmp = xml.Attributes["default_rpm"].Value;
                            // Zero or negative defaults are ignored, so the speed keeps its
                            // previous value.
                            if ((tmp != null) && (Convert.ToDouble(tmp) > 0))
                            {
                                motorSpeedRPM = Convert.ToDouble(tmp);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            tmp = xml.Attributes["default_pwm"].Value;
                            if ((tmp != null) && (Convert.ToInt32(tmp) > 0))
                            {
                                motorSpeedPWM = Convert.ToInt32(tmp);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            tmp = xml.Attributes["uses_relay"].Value;
                            if (tmp != null)
                            {
                                // An explicit "false" clears the flag. Text that Convert.ToBoolean
                                // cannot parse throws and is swallowed.
                                motorUsesRelay = Convert.ToBoolean(tmp);
                                
                                if (motorUsesRelay)
                                {
                                    // log a note that we will use relay
                                    Base.logger.severe("Notice: Motor controller configured to use relay, PWM values will be overridden");
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (xml.Attributes["fan"] != null)
                {
                    tmp = xml.Attributes["fan"].Value;
                    // Because of the OR, XML can turn a flag on but never clear one that is
                    // already true. An unparseable value throws into the outer catch, which skips
                    // the remaining attributes and the summary.
                    hasFan = hasFan || Convert.ToBoolean(tmp);
                }
                if (xml.Attributes["heater"] != null)
                {
                    tmp = xml.Attributes["heater"].Value;
                    hasHeater = hasHeater || Convert.ToBoolean(tmp);
                }
                if (xml.Attributes["heatedplatform"] != null)
                {
                    tmp = xml.Attributes["heatedplatform"].Value;
                    hasHeatedPlatform = hasHeatedPlatform || Convert.ToBoolean(tmp);
                }
                // The axis appears even when no stepper_axis was given; in that case it is the
                // default AxisId value. Example: a tool named Extruder with motor and heater gives
                // "Tool Axis <axis> is Extruder, with motor, heater, " followed by CRLF.
                string toolInfo = "Tool Axis " + motorStepperAxis.ToString() + " is ";
                toolInfo = toolInfo + name + ", with ";
                if (_hasMotor)
                {
                    toolInfo += "motor, ";
                }
                if (hasFan)
                {
                    toolInfo += "fan, ";
                }
                if (hasHeater)
                {
                    toolInfo += "heater, ";
                }
                if (hasHeatedPlatform)
                {
                    // Only this item ends in a period. The others leave a trailing comma and space
                    // before the line break.
                    toolInfo += "hasHeatedPlatform.";
                }
                toolInfo += "\r\n";
                // Assigned only at the very end, so if an exception occurs earlier, GetToolInfo
                // keeps whatever text it had before.
                mToolInfo = toolInfo;
            }
            catch (Exception e)
            {
                Base.logger.log(e.ToString());
            }
        }
        public string Name
        {
            set
            {
                this.name = value;
            }
            get { return this.name; }
        }
        public int Index      //AKA the tool's index number
        {
            set
            {
                this.index = value;
            }
            get { return this.index; }
        }
        public string ToolClass
        {
            set
            {
                this.toolClass = value;
            }
            get { return this.toolClass; }
        }
        /// <summary>
        /// Starts at 0. Nothing in this class reads it or gives it a meaning.
        /// </summary>
        public int ToolStatus
        {
            set
            {
                this.toolStatus = value;
            }
            get { return this.toolStatus; }
        }
        public int MotorDirection
        {
            set
            {
                this.motorDirection = value;
            }
            get { return this.motorDirection; }
        }
        public double MotorSpeedRPM
        {
            set
            {
                this.motorSpeedRPM = value;
            }
            get { return this.motorSpeedRPM; }
        }
        public int MotorSpeedPWM
        {
            set
            {
                this.motorSpeedPWM = value;
            }
            get { return this.motorSpeedPWM; }
        }
        public double MotorSteps
        {
            set
            {
                motorSteps = value;
            }
            get { return motorSteps; }
        }
        public bool MotorUsesRelay
        {
            set
            {
                motorUsesRelay = value;
            }
            get { return motorUsesRelay; }
        }
        /// <summary>
        /// Kept separately from MotorSpeedRPM, so a value stored here does not change the requested
        /// speed.
        /// </summary>
        public double MotorSpeedReadingRPM
        {
            set
            {
                this.motorSpeedReadingRPM = value;
            }
            get { return this.motorSpeedReadingRPM; }
        }
        public int MotorSpeedReadingPWM
        {
            set
            {
                this.motorSpeedReadingPWM = value;
            }
            get { return this.motorSpeedReadingPWM; }
        }
        /// <summary>
        /// These methods only flip the stored flag. disableMotor is also called during _initialize.
        /// </summary>
        public void enableMotor()
        {
            motorEnabled = true;
        }
        public void disableMotor()
        {
            motorEnabled = false;
        }
        public bool isMotorEnabled()
        {
            return motorEnabled;
        }
        public bool hasMotor
        {
            set
            {
                _hasMotor = value;
            }
            get { return _hasMotor; }
        }
        /// <summary>
        /// loadXML sets this to true when motor_steps is positive; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool motorIsStepper
        {
            get { return _motorIsStepper; }
            set { _motorIsStepper = value; 
            }
        }
        /// <summary>
        /// Uses the enum's own ToString, so a value that is not a named member comes out as its
        /// number.
        /// </summary>
        public string getMotorStepperAxisName()
        {
            return motorStepperAxis.ToString();
        }
        public AxisId MotorStepperAxis
        {
            get { return this.motorStepperAxis; }
            set
            {
                this.motorStepperAxis = value; 
            }
        }
        public int SpindleDirection
        {
            set
            {
                this.spindleDirection = value;
            }
            get { return this.spindleDirection; }
        }
        public double SpindleSpeedRPM
        {
            set
            {
                this.spindleSpeedRPM = value;
            }
            get { return this.spindleSpeedRPM; }
        }
        public int SpindleSpeedPWM
        {
            set
            {
                this.spindleSpeedPWM = value;
            }
            get { return this.spindleSpeedPWM; }
        }
        public double SpindleSpeedReadingRPM
        {
            set
            {
                this.spindleSpeedReadingRPM = value;
            }
            get { return this.spindleSpeedReadingRPM; }
        }
        public int SpindleSpeedReadingPWM
        {
            set
            {
                this.spindleSpeedReadingPWM = value;
            }
            get { return this.spindleSpeedReadingPWM; }
        }
        public void enableSpindle()
        {
            spindleEnabled = true;
        }
        public void disableSpindle()
        {
            spindleEnabled = false;
        }
        public bool isSpindleEnabled()
        {
            return spindleEnabled;
        }
        /// <summary>
        /// Always false for this class itself, since _hasSpindle is never assigned here.
        /// </summary>
        public bool hasSpindle()
        {
            return this._hasSpindle;
        }
        public double TargetTemperature
        {
            set
            {
                this.targetTemperature = value;
            }
            get { return this.targetTemperature; }
        }
        public double CurrentTemperature
        {
            set
            {
                this.currentTemperature = value;
            }
            get { return this.currentTemperature; }
        }
        /// <summary>
        /// loadXML sets this from the heater attribute. The temperature properties can be set
        /// whether or not it is true.
        /// </summary>
        public bool hasHeater
        {
            set
            {
                _hasHeater = value;
            }
            get { return _hasHeater; }
        }
        public double PlatformTargetTemperature
        {
            set
            {
                this.platformTargetTemperature = value;
            }
            get { return this.platformTargetTemperature; }
        }
        public double PlatformCurrentTemperature
        {
            set
            {
                this.platformCurrentTemperature = value;
            }
            get { return this.platformCurrentTemperature; }
        }
        /// <summary>
        /// Set from the heatedplatform attribute. It is separate from alwaysReadHBP, which comes
        /// from log_hbp.
        /// </summary>
        public bool hasHeatedPlatform
        {
            set
            {
                _hasHeatedPlatform = value;
            }
            get { return _hasHeatedPlatform; }
        }
        public void enableFloodCoolant()
        {
            floodCoolantEnabled = true;
        }
        public void disableFloodCoolant()
        {
            floodCoolantEnabled = false;
        }
        public bool isFloodCoolantEnabled()
        {
            return floodCoolantEnabled;
        }
        public void enableMistCoolant()
        {
            mistCoolantEnabled = true;
        }
        public void disableMistCoolant()
        {
            mistCoolantEnabled = false;
        }
        public bool isMistCoolantEnabled()
        {
            return mistCoolantEnabled;
        }

        /// <summary>
        /// Stores the flag that isAutomatedBuildPlatformEnabled returns. It is false until this is
        /// first called.
        /// </summary>
        public void setAutomatedBuildPlatformRunning(bool state)
        {
            this.automatedBuildPlatformEnabled = state;
        }

        /// <summary>
        /// Returns the value stored by setAutomatedBuildPlatformRunning.
        /// </summary>
        public bool isAutomatedBuildPlatformEnabled(bool state)
        {
            return this.automatedBuildPlatformEnabled;
        }

        public void enableFan()
        {
            fanEnabled = true;
        }
        public void disableFan()
        {
            fanEnabled = false;
        }
        public bool isFanEnabled()
        {
            return fanEnabled;
        }
        /// <summary>
        /// loadXML sets this with an OR, so a true set here before loading survives a false fan
        /// attribute.
        /// </summary>
        public bool hasFan
        {
            set { _hasFan = value; }
            get { return _hasFan; }
        }
        /// <summary>
        /// Reports the log_hbp setting from loadXML; false when that attribute was missing or
        /// false.
        /// </summary>
        public bool alwaysReadBuildPlatformTemp() { return alwaysReadHBP; }




        public void openValve()
        {
            valveOpen = true;
        }
        public void closeValve()
        {
            valveOpen = false;
        }
        public bool isValveOpen()
        {
            return valveOpen;
        }
        /// <summary>
        /// Always false for this class itself, since _hasValve is never assigned here.
        /// </summary>
        public bool hasValve()
        {
            return this._hasValve;
        }



        public void openCollet()
        {
            colletOpen = true;
        }
        public void closeCollet()
        {
            colletOpen = false;
        }
        public bool isColletOpen()
        {
            return colletOpen;
        }
        /// <summary>
        /// Always false for this class itself, since _hasCollet is never assigned here.
        /// </summary>
        public bool hasCollet()
        {
            return this._hasCollet;
        }
        /// <summary>
        /// Returns true unconditionally, whatever the value of hasHeater.
        /// </summary>
        public bool hasExtruderThermocouple()
        {
            return true;
        }
        /// <summary>
        /// Returns the summary built by the last fully successful loadXML, or an empty string
        /// before then.
        /// </summary>
        public string GetToolInfo()
        {
            return this.mToolInfo;
        }
    }
}
