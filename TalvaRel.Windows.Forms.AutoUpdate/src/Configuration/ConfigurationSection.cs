/*
 * Reads and writes a named configuration section that holds three string settings. The static
 * constructor loads the stored section once and caches it. Each new instance copies its values
 * from that cache, so a caller can create one, edit it and call Save to replace the stored
 * section. Load and save errors are rethrown, wrapped with a message.
 */
using System;
using System.Configuration;

namespace TalvaRel.Windows.Forms.AutoUpdate.Configuration
{
	public class ConfigurationSection : System.Configuration.ConfigurationSection
	{
		private static string sectionName;
		private static ConfigurationSection section;

		#region Constructors

		static ConfigurationSection()
		{
			sectionName = "TalvaRel.AutoUpdate";
			// If GetSection throws here, the error surfaces as a TypeInitializationException on
			// first use of the type.
			section = GetSection();
		}

		public ConfigurationSection()
		{
			// section is null when nothing is stored under Name or the stored entry fails the
			// as-cast, so the properties keep their empty-string defaults.
			if (section != null)
			{
				Title = section.Title;
				UpgradeCode = section.UpgradeCode;
				UpdateUrl = section.UpdateUrl;
			}
		}

		#endregion

		#region Properties

		public static string Name { get { return sectionName; } }

		/// <summary>
		/// Holds the instance read at type load; Save does not refresh it.
		/// </summary>
		public static ConfigurationSection Section { get { return section; } }

		[ConfigurationProperty("Title", DefaultValue = "")]
		public string Title
		{
			get { return (string) this["Title"]; }
			set { this["Title"] = value; }
		}

		[ConfigurationProperty("UpdateUrl", DefaultValue = "")]
		public string UpdateUrl
		{
			get { return (string) this["UpdateUrl"]; }
			set { this["UpdateUrl"] = value; }
		}

		[ConfigurationProperty("UpgradeCode", DefaultValue = "")]
		public string UpgradeCode
		{
			get { return (string) this["UpgradeCode"]; }
			set { this["UpgradeCode"] = value; }
		}

		#endregion

		public static ConfigurationSection GetSection()
		{
			try
			{
				return TalvaRel.Configuration.ConfigurationManager.GetConfiguration().Sections.Get(Name) as ConfigurationSection;
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to get the ConfigurationSection, make sure the App.config exists in the application directory. " + ex.Message, ex);
			}
		}

		public void Save()
		{
			try
			{
				var configuration = TalvaRel.Configuration.ConfigurationManager.GetConfiguration();
				// Adding a name that is already present throws, so any existing entry is removed
				// first.
				if (configuration.Sections.Get(Name) != null)
					configuration.Sections.Remove(Name);

				configuration.Sections.Add(Name, this);
				TalvaRel.Configuration.ConfigurationManager.Save(configuration, ConfigurationSaveMode.Modified, null);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to get the ConfigurationSection, make sure the App.config exists in the application directory. " + ex.Message, ex);
			}
		}
	}
}
