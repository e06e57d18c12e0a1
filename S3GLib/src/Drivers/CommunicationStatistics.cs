/*
 * Plain data holder of five public int counters for packets, retries, failures and noise bytes.
 */
namespace S3GLib.Drivers
{
    public class CommunicationStatistics
    {
        public int packetCount;
        public int sentPacketCount;
        public int packetFailureCount;
        public int packetRetryCount;
        public int noiseByteCount;
    }
}
