/*
 * Turns a per-user flag on or off under the current user's registry key for the application. Start
 * writes the value 1, and Stop deletes that value when it is present. Both create the key if it is
 * missing, log any exception instead of throwing, and close the subkey in finally.
 */
using Torlavex.Common;
using System;
using System.Linq;
using Microsoft.Win32;
using Torlavex.AppBase;
using System.Management;

namespace PDFConverter.Helper
{
	/// <summary>
	/// 文件关联
	/// </summary>
	class FileAssociationHelper
	{
		const string softRegKeyPath = @"Software\TorlaVex\PDFConverter";
		const string valueName = "SetupFileAssociation";

		public static void Start()
		{
			RegistryKey baseRegistryKey = null;
			try
			{
				using (RegistryKey registry = Registry.CurrentUser)
				{
					baseRegistryKey = registry.OpenSubKey(softRegKeyPath, true);
					if (baseRegistryKey == null)
					{
						baseRegistryKey = registry.CreateSubKey(softRegKeyPath, true);
					}

					baseRegistryKey.SetValue(valueName, 1);
				}
			}
			catch (Exception ex)
			{
				TorlavexDev.Logger.Error(ex, "Start");
			}
			finally
			{
				if (baseRegistryKey != null)
					baseRegistryKey.Close();
			}
		}

		public static void Stop()
		{
			RegistryKey baseRegistryKey = null;
			try
			{
				using (RegistryKey registry = Registry.CurrentUser)
				{
					baseRegistryKey = registry.OpenSubKey(softRegKeyPath, true);
					if (baseRegistryKey == null)
					{
						baseRegistryKey = registry.CreateSubKey(softRegKeyPath, true);
					}

					// Checking the name first keeps DeleteValue from throwing when the value is
					// absent.
					if (baseRegistryKey.GetValueNames().Contains(valueName))
					{
						baseRegistryKey.DeleteValue(valueName);
					}
				}
			}
			catch (Exception ex)
			{
				TorlavexDev.Logger.Error(ex, "Stop");
			}
			finally
			{
				if (baseRegistryKey != null)
					baseRegistryKey.Close();
			}
		}
	}
}
