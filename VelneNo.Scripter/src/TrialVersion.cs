using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;

namespace VelneNo.Scripter
{
	/// <summary>
	/// Evaluation build: the library runs for EvaluationDays from the first use recorded for the
	/// current user, and refuses after that.
	/// </summary>
	internal static class TrialVersion
	{
		public const int EvaluationDays = 30;
		public const string RegistryKey = @"Software\VelneNo Software Inc.\VelneNo Scripter Component";
		public const string FirstUseValue = "FirstUse";

		/// <summary>
		/// The first call records the first use. A recorded date that cannot be read, lies in the
		/// future or is older than the evaluation period throws a LicenseException.
		/// </summary>
		public static void CheckTrialVersion()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
			{
				DateTime now = DateTime.UtcNow;
				object value = key.GetValue(FirstUseValue);
				if (value == null)
					key.SetValue(FirstUseValue, now.ToString("o", CultureInfo.InvariantCulture));
				else
				{
					DateTime firstUse;
					if (!DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out firstUse)
						|| firstUse.ToUniversalTime() > now || now - firstUse.ToUniversalTime() > TimeSpan.FromDays(EvaluationDays))
						throw new LicenseException(typeof(ScriptRun), null,
							"The evaluation period of VelneNo Scripter has expired.");
				}
			}
		}
	}
}
