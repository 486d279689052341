/*
 * Builds a per-machine identifier by reading processor, motherboard, BIOS and disk values through
 * WMI. It joins them and hashes the text with MD5 into a 32-character lowercase hex string. The
 * result is cached in the static DeviceId, so hardware is queried only until the first successful
 * call. The processor and board values are required, while the BIOS and disk values are folded in
 * as whatever their readers return. Each reader stops at the first instance it can use.
 */
using Torlavex.Common;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 获取设备ID helper
    /// </summary>
    internal class DeviceIdHelper
    {
        public static string DeviceId { get; private set; }

        public static string GenerateIdentifier()
        {
            if (!string.IsNullOrEmpty(DeviceId))
            {
                return DeviceId;
            }

            string cpuId = GetCpuId();
            string baseBoardId = GetBaseBoardId();
            string biosVersion = GetBiosVersion();
            string diskSerialNumber = GetDiskSerialNumber();

            // The processor and board readers swallow WMI errors and return empty text, so a
            // failure surfaces here as an exception instead of a weaker identifier. A null disk
            // serial concatenates as empty text.
            if (string.IsNullOrEmpty(cpuId) || string.IsNullOrEmpty(baseBoardId))
            {
                throw new InvalidOperationException("无法获取必要的硬件信息。");
            }

            // 拼接所有硬件信息
            string combinedIdentifier = cpuId + baseBoardId + biosVersion + diskSerialNumber;

            // 使用 MD5 哈希算法加密硬件特性
            using (MD5 md5 = MD5.Create())
            {
                // The text is encoded as UTF-8 before hashing. The 16 hash bytes become 32 hex
                // digits, because each byte prints as two uppercase digits that are then
                // lowercased.
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedIdentifier));
                StringBuilder builder = new StringBuilder();
                foreach (var t in hashBytes)
                {
                    builder.Append(t.ToString("X2"));
                }
                DeviceId = builder.ToString().ToLower();
                return DeviceId;
            }
        }

        // 获取CPU ID
        private static string GetCpuId()
        {
            string cpuId = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_Processor")))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        cpuId = mo["ProcessorId"].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取CPU ID时出错: " + ex.Message);
            }
            return cpuId;
        }

        // 获取主板ID
        private static string GetBaseBoardId()
        {
            string baseBoardId = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_BaseBoard")))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        baseBoardId = mo["SerialNumber"].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取主板 ID 时出错: " + ex.Message);
            }
            return baseBoardId;
        }

        // 获取 BIOS 版本
        private static string GetBiosVersion()
        {
            string biosVersion = string.Empty;
            // This query has no try/catch, so a WMI failure here propagates out of
            // GenerateIdentifier.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Version FROM Win32_BIOS"))
            {
                foreach (ManagementObject mo in searcher.Get())
                {
                    biosVersion = mo["Version"].ToString();
                    break;
                }
            }
            return biosVersion;
        }

        // 获取磁盘序列号
        private static string GetDiskSerialNumber()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject disk in searcher.Get())
                {
                    // Disks without a serial are skipped. The first non-null serial is trimmed and
                    // returned, and null comes back when none is found or the query fails.
                    var serialNumber = disk["SerialNumber"];
                    if (serialNumber != null)
                    {
                        // 打印磁盘序列号
                        return serialNumber.ToString().Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }

            return null;
        }
    }
}
