/*
 * Interface that the command classes act on: most DriverCommand.run methods forward the arguments
 * they stored to one of its members. It also covers setup and teardown, status and error queries,
 * firmware version limits, position and offsets, motion, toolhead motors, spindle, heaters,
 * coolant, fans, valves and other outputs. Many operations come in pairs with and without a
 * toolhead or tool index. The command classes pass -1 when no toolhead was given and, for
 * temperatures, pick the shorter overload when the index is -1.
 */
using S3GLib.Enum;
using S3GLib.Machine;
using S3GLib.Point;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace S3GLib.Drivers
{
    public interface Driver
    {
        void loadXML(XmlNode xml);

        bool isPassthroughDriver();

        /// <summary>
        /// GCodePassthrough sends its stored line here unchanged.
        /// </summary>
        void executeGCodeLine(string code);

        bool isFinished();

        /// <summary>
        /// WaitUntilBufferEmpty throws RetryException whenever this returns false.
        /// </summary>
        bool isBufferEmpty();

        void assessState();

        bool hasError();

        DriverError getError();

        void checkErrors();

        void initialize();

        void uninitialize();

        bool isInitialized();

        void dispose();

        MachineModel getMachine();

        void setMachine(MachineModel m);

        string getDriverName();

        string getFirmwareInfo();

        System.Version getVersion();

        void updateManualControl();

        System.Version getMinimumVersion();

        System.Version getMinimumAccelerationVersion();

        System.Version getMinimumJettyAccelerationVersion();

        System.Version getMinimumAdvancedFeatureVersion();

        System.Version getPreferredVersion();

        void setBuildToFileVersion(int version);

        int getBuildToFileVersion();

        /// <summary>
        /// SetCurrentPosition passes its stored point here.
        /// </summary>
        void setCurrentPosition(Point5d p);

        /// <summary>
        /// StoreHomePositions passes here the same axis list it was built with; RecallHomePositions
        /// does the same with the next member.
        /// </summary>
        void storeHomePositions(List<AxisId> axes);

        void recallHomePositions(List<AxisId> axes);

        bool positionLost();

        Point5d getCurrentPosition(bool update);

        void invalidatePosition();

        /// <summary>
        /// QueuePoint passes its destination and specified feedrate here as stored.
        /// </summary>
        void queuePoint(Point5d p, double specifiedFeedrate);

        Point3d getOffset(int offsetId);

        /// <summary>
        /// offsetId selects an offset slot; SetAxisOffset picks the axis overload.
        /// </summary>
        void setOffsetX(int offsetId, double offset);

        void setOffsetY(int offsetId, double offset);

        void setOffsetZ(int offsetId, double offset);

        /// <summary>
        /// GetPosition calls this and ignores the returned point.
        /// </summary>
        Point5d getPosition();

        void requestToolChange(int toolIndex, int timeout);

        /// <summary>
        /// SelectTool passes its toolNumber here as toolIndex.
        /// </summary>
        void selectTool(int toolIndex);

        /// <summary>
        /// SetFeedrate forwards its value here unchanged.
        /// </summary>
        void setFeedrateMM(double feed);

        double getCurrentFeedrate();

        void setAccelerationToggle(bool on);

        void pauseAtZPos(double zpos);

        /// <summary>
        /// HomeAxes passes true for LinearDirection.POSITIVE and false otherwise; feedrate is 0.0
        /// when HomeAxes was built without one.
        /// </summary>
        void homeAxes(List<AxisId> axes, bool positive, double feedrate);

        /// <summary>
        /// Delay passes its stored long here.
        /// </summary>
        void delay(long millis);

        void enableDrives();

        void disableDrives();

        void enableAxes(List<AxisId> axes);

        void disableAxes(List<AxisId> axes);

        /// <summary>
        /// ChangeGearRatio passes its gearRatio here as ratioIndex.
        /// </summary>
        void changeGearRatio(int ratioIndex);

        void readToolStatus();

        int getToolStatus();

        void setMotorDirection(int dir);

        /// <summary>
        /// SetMotorDirection calls this overload with ToolModel.MOTOR_CLOCKWISE or
        /// MOTOR_COUNTER_CLOCKWISE as dir, and -1 as toolhead when none was given.
        /// </summary>
        void setMotorDirection(int dir, int toolhead);

        void setMotorRPM(double rpm, int toolhead);

        void setMotorSpeedPWM(int pwm);

        void setMotorSpeedPWM(int pwm, int toolhead);

        double getMotorRPM();

        int getMotorSpeedPWM();

        void enableMotor();

        /// <summary>
        /// EnableExtruderMotor calls this overload when its millis is 0, with toolhead -1 if none
        /// was given.
        /// </summary>
        void enableMotor(int toolhead);

        void enableMotor(long millis);

        /// <summary>
        /// EnableExtruderMotor calls this overload for any nonzero millis, negative values
        /// included.
        /// </summary>
        void enableMotor(long millis, int toolhead);

        void disableMotor();

        /// <summary>
        /// DisableMotor passes -1 here when built without a toolhead.
        /// </summary>
        void disableMotor(int toolhead);

        void setSpindleRPM(double rpm);

        void setSpindleSpeedPWM(int pwm);

        /// <summary>
        /// SetSpindleDirection passes the same ToolModel direction constants used for motors.
        /// </summary>
        void setSpindleDirection(int dir);

        double getSpindleRPM();

        int getSpindleSpeedPWM();

        void enableSpindle();

        void disableSpindle();

        /// <summary>
        /// SetTemperature calls this one-argument form only when its toolhead is -1.
        /// </summary>
        void setTemperature(double temperature);

        /// <summary>
        /// Reached from SetTemperature for any toolhead other than -1.
        /// </summary>
        void setTemperature(double temperature, int toolIndex);

        void readTemperature();

        double getTemperature();

        double getTemperatureSetting();

        /// <summary>
        /// SetPlatformTemperature calls this form only when its toolIndex is -1.
        /// </summary>
        void setPlatformTemperature(double temperature);

        /// <summary>
        /// Reached from SetPlatformTemperature for any toolIndex other than -1.
        /// </summary>
        void setPlatformTemperature(double temperature, int toolIndex);

        void readPlatformTemperature();

        double getPlatformTemperature();

        double getPlatformTemperatureSetting();

        void setChamberTemperature(double temperature);

        void readChamberTemperature();

        double getChamberTemperature();

        void enableFloodCoolant();

        void disableFloodCoolant();

        void enableMistCoolant();

        void disableMistCoolant();

        void enableFan();

        /// <summary>
        /// EnableFan passes -1 here when built without a toolhead; DisableFan does the same for
        /// disableFan(int).
        /// </summary>
        void enableFan(int toolhead);

        void disableFan();

        void disableFan(int toolhead);

        void setAutomatedBuildPlatformRunning(bool state);

        void setAutomatedBuildPlatformRunning(bool state, int toolhead);

        void openValve();

        void closeValve();

        /// <summary>
        /// SetStepperVoltage passes its voltageScale here as referenceValue.
        /// </summary>
        void setStepperVoltage(int stepperId, int referenceValue);

        int getStepperVoltage(int stepperId);

        void setLedStrip(Color color, int effectId);

        void sendBeep(int frequencyHz, int durationMs, int effect);

        void openCollet();

        void closeCollet();

        void pause();

        void unpause();

        void stop(bool abort);

        bool hasSoftStop();

        bool hasEmergencyStop();

        void reset();

        bool heartbeat();

        /// <summary>
        /// ReadTemperature calls this before readAllPlatformTemperatures.
        /// </summary>
        void readAllTemperatures();

        void readAllPlatformTemperatures();

        void setPStop(bool enable);

        bool getPStop();

        /// <summary>
        /// X3GVersion passes its stored double, held in a field named machineName.
        /// </summary>
        void x3GVersion(double machineName);

        void setBuildingFileName(string fileName);
    }
}
