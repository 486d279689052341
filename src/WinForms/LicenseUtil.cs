using System;
using System.Management;
using System.Text;

namespace PDFConverter
{
    /// <summary>
    /// Hardware ids for the machine code, and the hex form the machine and register codes are kept in.
    /// </summary>
    class LicenseUtil
    {
        /// <summary>
        /// The first processor's ProcessorId, or "" where WMI does not answer (as under Mono).
        /// </summary>
        public static string GetCpuID()
        {
            return ReadWmi("Win32_Processor", "ProcessorId");
        }

        /// <summary>
        /// The main board's SerialNumber, or "" where WMI does not answer (as under Mono).
        /// </summary>
        public static string GetBoardID()
        {
            return ReadWmi("Win32_BaseBoard", "SerialNumber");
        }

        private static string ReadWmi(string className, string propertyName)
        {
            try
            {
                using (ManagementClass managementClass = new ManagementClass(className))
                {
                    foreach (ManagementObject managementObject in managementClass.GetInstances())
                    {
                        object value = managementObject.Properties[propertyName].Value;
                        if (value != null)
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// The UTF-8 bytes of the text as upper-case hex, two digits a byte.
        /// </summary>
        public static string ConvertStringToHex(string text)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// The text whose UTF-8 bytes the hex spells, or "" when it is not hex of whole bytes.
        /// </summary>
        public static string ConvertHexToString(string hex)
        {
            if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0)
            {
                return "";
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                {
                    return "";
                }
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
