using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Serilog;
using Prirarel.ForceDevice.Sdk.Platforms.NETFramework;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Finds USB serial (COM port) devices by vendor and product id through the Windows device
    /// list (WMI, Win32_PnPEntity of the Ports class). Where WMI is not available nothing is found.
    /// </summary>
    public static class USB
    {
        private const string PORTS_CLASS_GUID = "{4d36e978-e325-11ce-bfc1-08002be10318}";

        private class UsbSerialPort
        {
            public string DeviceId;
            public string Port;
            public string Name;
            public string Manufacturer;
        }

        public static List<IDeviceIO> FindConnectedDevices(uint vid, uint pid)
        {
            return FindSerialPorts(vid, pid).Select(p => (IDeviceIO)new SerialDeviceIO(p.Port, new DeviceProperties
            {
                ConnectionType = ConnectionType.USB,
                ConnectionPort = p.Port,
                DeviceName = p.Name,
                DeviceDescription = p.Name,
                DeviceManufacturer = p.Manufacturer ?? String.Empty,
                DevicePath = p.DeviceId
            })).ToList();
        }

        /// <summary>
        /// COM port of the device with the given vendor and product id that has the same USB serial
        /// number as deviceId (a device id found earlier, e.g. before a restart into its
        /// bootloader); on a composite device only the given interface counts. Null when not found.
        /// </summary>
        public static string FindComPortForConnectedDevice(string deviceId, uint vid, uint pid, uint interfaceNumber)
        {
            var ports = FindSerialPorts(vid, pid)
                .Where(p => !p.DeviceId.Contains("&MI_") || p.DeviceId.IndexOf($"&MI_{interfaceNumber:X2}", StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
            var serial = SerialNumberOf(deviceId);
            return (ports.FirstOrDefault(p => serial != null && String.Equals(SerialNumberOf(p.DeviceId), serial, StringComparison.OrdinalIgnoreCase))
                    ?? (ports.Count == 1 ? ports[0] : null))?.Port;
        }

        /// <summary>
        /// The last part of a USB device id "USB\VID_xxxx&amp;PID_xxxx\serial".
        /// </summary>
        private static string SerialNumberOf(string deviceId)
        {
            var parts = deviceId?.Split('\\');
            return parts?.Length == 3 ? parts[2] : null;
        }

        private static List<UsbSerialPort> FindSerialPorts(uint vid, uint pid)
        {
            var ports = new List<UsbSerialPort>();
            var prefix = $"USB\\VID_{vid:X4}&PID_{pid:X4}";
            try
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT DeviceID, Name, Manufacturer FROM Win32_PnPEntity WHERE ClassGuid = '{PORTS_CLASS_GUID}'"))
                {
                    foreach (var device in searcher.Get().Cast<ManagementBaseObject>())
                    {
                        var deviceId = device["DeviceID"] as string;
                        var name = device["Name"] as string;
                        var port = Regex.Match(name ?? "", @"\((COM\d+)\)");
                        if (deviceId == null || !deviceId.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || !port.Success)
                            continue;
                        ports.Add(new UsbSerialPort { DeviceId = deviceId, Port = port.Groups[1].Value, Name = name, Manufacturer = device["Manufacturer"] as string });
                    }
                }
            }
            catch (Exception e) when (e is ManagementException || e is PlatformNotSupportedException || e is NotImplementedException || e is TypeInitializationException || e is System.Runtime.InteropServices.COMException)
            {
                Log.ForContext(typeof(USB)).Warning("USB device enumeration unavailable - {ErrorMessage}", e.Message);
            }
            return ports;
        }
    }
}
