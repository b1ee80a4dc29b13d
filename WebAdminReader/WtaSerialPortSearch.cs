/*
 * Picks a default serial port, stores it in the settings and returns whether one was found. WMI is
 * asked first for a COM port whose description contains a fixed device text. If that fails or
 * finds nothing, the first name from the system port list that contains COM is used.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Management;

namespace WebAdminReader
{
    internal class WtaSerialPortSearch
    {
        internal static bool BestGuessDefaultPort()
        {
            bool bestGuessResult = false;
            try
            {
                // Any WMI error, or a missing Caption, Description or DeviceID, is swallowed and
                // falls through to the port-list fallback.
                using (ManagementObjectSearcher manageObjSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort"))
                using (ManagementObjectCollection serialPortObjects = manageObjSearcher.Get())
                foreach (ManagementBaseObject managementObject in serialPortObjects)
                {
                    if (managementObject["Caption"].ToString().Contains("COM") && managementObject["Description"].ToString().Contains("Office Admin Kit"))
                    {
                        string deviceId = managementObject["DeviceID"].ToString();
                        WtaSettings.Settings.SerialPortName = deviceId;
                        bestGuessResult = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (!bestGuessResult)
            {
                // Takes the first matching name in the order the system returns them, without
                // sorting.
                string[] existingPorts = SerialPort.GetPortNames();
                if (existingPorts.Length > 0)
                {
                    //08 Jul 2016. Sometimes this picks a serial port that cannot initialise.
                    string[] possiblePorts = existingPorts.Where(port => port.Contains("COM")).ToArray();
                    if (possiblePorts.Length > 0)
                    {
                        WtaSettings.Settings.SerialPortName = possiblePorts[0];
                        bestGuessResult = true;
                    }
                }
            }
            return bestGuessResult;
        }
    }
}
