using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TalvaRel {
	/// <summary>
	/// Base class for command-line options. Each public property of the derived class marked with
	/// [CommandLineSwitch] (and optionally [CommandLineAlias]) is filled from the process's
	/// command line, given as /name:value, -name:value or -name value. A bool switch given without a
	/// value is set to true. /?, -? and /help set Help.
	/// </summary>
	public class CommandLineArguments {
		#region properties
		public bool Help {
			get {
				return (m_help);
			}
		}

		/// <summary>
		/// Usage text listing each switch with its alias, description and, for enums, the
		/// accepted names.
		/// </summary>
		public string HelpText {
			get {
				StringBuilder text = new StringBuilder();
				text.AppendLine("Usage: " + System.IO.Path.GetFileName(System.Environment.GetCommandLineArgs()[0]) + " [/switch:value] ...");
				text.AppendLine();

				foreach (CommandLineSwitchRecord record in m_switches) {
					text.Append("/" + record.Name);
					foreach (string alias in record.Aliases)
						text.Append(", /" + alias);
					text.AppendLine();
					text.AppendLine("\t" + record.Description);

					Type type = Nullable.GetUnderlyingType(record.Type) ?? record.Type;
					if (type.IsEnum)
						text.AppendLine("\tValues: " + string.Join(", ", Enum.GetNames(type)));
				}

				text.AppendLine("/?, /help");
				text.AppendLine("\tShows this help.");
				return (text.ToString());
			}
		}
		#endregion

		#region fields
		private bool m_help = false;
		private CommandLineSwitchRecords m_switches = new CommandLineSwitchRecords();
		#endregion

		#region constructors
		/// <summary>
		/// Parses the process's own command line; the first element (the program) is skipped.
		/// </summary>
		public CommandLineArguments()
			: this(System.Environment.GetCommandLineArgs().Skip(1).ToArray()) {
		}

		protected CommandLineArguments(string[] args) {
			foreach (PropertyInfo property in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				CommandLineSwitchAttribute switchAttribute = (CommandLineSwitchAttribute)Attribute.GetCustomAttribute(property, typeof(CommandLineSwitchAttribute));
				if (switchAttribute == null)
					continue;

				CommandLineSwitchRecord record = new CommandLineSwitchRecord(switchAttribute.Name, switchAttribute.Description, property);
				foreach (CommandLineAliasAttribute aliasAttribute in Attribute.GetCustomAttributes(property, typeof(CommandLineAliasAttribute)))
					record.Aliases.Add(aliasAttribute.Alias);

				m_switches.Add(record);
			}

			Parse(args);
		}
		#endregion

		#region methods
		private void Parse(string[] args) {
			for (int i = 0; i < args.Length; i++) {
				string arg = args[i];
				if (string.IsNullOrEmpty(arg) || (arg[0] != '/' && arg[0] != '-'))
					continue;

				string name = arg.TrimStart('/', '-');
				string value = null;
				int separator = name.IndexOf(':');
				if (separator >= 0) {
					value = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}

				if (name == "?" || string.Equals(name, "help", StringComparison.OrdinalIgnoreCase)) {
					m_help = true;
					continue;
				}

				CommandLineSwitchRecord record = m_switches.Find(item => item.IsMatch(name));
				// "-name value": a switch that needs a value takes the next argument.
				if (record != null && value == null && record.Type != typeof(bool) && i + 1 < args.Length)
					value = args[++i];
				if (record != null)
					record.SetValue(this, value);
			}
		}
		#endregion
	}
}
