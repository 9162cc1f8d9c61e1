using System.Configuration;

namespace TalvaRel.Configuration
{
	/// <summary>
	/// The configuration file of the running application (App.config beside the executable).
	/// </summary>
	public static class ConfigurationManager
	{
		public static System.Configuration.Configuration GetConfiguration()
		{
			return System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
		}

		/// <summary>
		/// Saves the configuration to its own file, or to fileName when one is given.
		/// </summary>
		public static void Save(System.Configuration.Configuration configuration, ConfigurationSaveMode saveMode, string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				configuration.Save(saveMode);
			else
				configuration.SaveAs(fileName, saveMode);
		}
	}
}
