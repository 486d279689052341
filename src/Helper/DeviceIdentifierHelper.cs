/*
 * Produces a cached machine identifier by concatenating WMI values for every processor ID, every
 * board serial and the system drive's volume serial. That text is then hashed with MD5 to
 * lowercase hex. DeviceId has a public setter, so callers can preset or clear it, and an empty
 * value forces recomputation on the next call.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 获取设备ID helper
    /// </summary>
    public class DeviceIdentifierHelper
    {
        public static string DeviceId { get; set; }

        public static string GenerateIdentifier()
        {
            if (string.IsNullOrEmpty(DeviceId))
            {
                string hardwareInfo = GetHardwareInfo();

                using (MD5 md5 = MD5.Create())
                {
                    byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(hardwareInfo));
                    StringBuilder builder = new StringBuilder();
                    foreach (var t in hashBytes)
                    {
                        builder.Append(t.ToString("X2"));
                    }

                    DeviceId = builder.ToString().ToLower();
                    return DeviceId;
                }
            }
            else
            {
                return DeviceId;
            }
        }

        private static string GetHardwareInfo()
        {
            StringBuilder info = new StringBuilder();

            // 获取CPU序列号
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        info.Append(obj["ProcessorId"]);
                    }
                }

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        info.Append(obj["SerialNumber"]);
                    }
                }

                // 硬盘序列号
                string systemDrive = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
                // The first two characters of the system folder path give the drive letter and
                // colon, for example "C:". That value selects the matching Win32_LogicalDisk
                // instance.
                using (ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + systemDrive + "\""))
                {
                    disk.Get();
                    info.Append(disk["VolumeSerialNumber"]);
                }
            }
            catch (Exception ex)
            {
            }
            // Any WMI error ends collection early and is ignored. The hash then covers only the
            // values appended before the failure, possibly none.
            return info.ToString();
        }
    }
}
