// Stands in for the maker's framework (Torlavex): the device facts its analytics reports.
using System;
using System.Management;

namespace Torlavex.Analysis
{
    public static class DeviceHelper
    {
        /// <summary>The computer's maker as Windows reports it; empty when it can't be read.</summary>
        public static string GetBrand()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer FROM Win32_ComputerSystem"))
                {
                    foreach (var item in searcher.Get())
                    {
                        return item["Manufacturer"]?.ToString()?.Trim() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
