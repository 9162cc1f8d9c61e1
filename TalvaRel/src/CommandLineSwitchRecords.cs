/*
 * An internal List of CommandLineSwitchRecord items that adds no members of its own.
 */
using System.Collections.Generic;

namespace TalvaRel {
	internal class CommandLineSwitchRecords:
		List<CommandLineSwitchRecord> {
		#region constructors
		public CommandLineSwitchRecords() {
		}
		#endregion
	}
}
