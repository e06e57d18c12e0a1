using S3GLib.Machine;
using S3GLib.Point;

namespace S3GLib.Drivers
{
    /**
     * This interface contains all methods that are solely intended for querying a driver
     * 
     * ONLY READS DATA, NO OUTGOING SIGNALS POSSIBLE
     */
    public interface DriverQueryInterface
    {
        Point3d getOffset(int offsetId);

        Point5d getMaximumFeedrates();

        double getSpindleRPM();

        double getMotorRPM();

        int getMotorSpeedPWM();

        /// <summary>
        /// Takes a toolhead here, unlike the parameterless getTemperature on Driver.
        /// </summary>
        double getTemperature(int toolhead);

        double getTemperatureSetting();

        /// <summary>
        /// Takes a toolhead here, unlike the parameterless getPlatformTemperature on Driver.
        /// </summary>
        double getPlatformTemperature(int toolhead);

        double getPlatformTemperatureSetting();

        Point5d getCurrentPosition(bool update);

        bool isPassthroughDriver();

        System.Version getVersion();

        System.Version getPreferredVersion();

        string getConfigValue(string name, string baseline);

        MachineModel getMachine();
    }
}
