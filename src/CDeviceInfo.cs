using System;

namespace TELTENO
{
    /// <summary>
    /// What the device tells of itself in its read-device reply.
    /// </summary>
    public class CDeviceInfo
    {
        public class DeviceProvider
        {
            public string strDevName = "";
        }

        public DeviceProvider devProv = new DeviceProvider();
        public int workedHours;
        public int burnedCount;

        public string getDevInfo()
        {
            return String.Format("device name: {0}\tworked hours: {1}\tburned count: {2}", devProv.strDevName, workedHours, burnedCount);
        }
    }
}
