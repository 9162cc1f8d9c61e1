#region Using Directives

using System;
using System.Windows.Forms;
using System.ComponentModel;
using TalvaRel.ComponentModel;

#endregion

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Provides functionaliy to manage a task.
	/// </summary>
	public class Task : ViewModelBase
	{
		#region Contructors

		/// <summary>
		/// <see cref="Task"/>
		/// </summary>
		public Task()
		{
		}

		/// <summary>
		/// <see cref="Task"/>
		/// </summary>
		public Task(int id, Enum action, TaskStatus status, string message)
			:
			this()
		{
			// The ID doubles as the list row key; Tasks.Add passes the current count, so the first
			// task is 0.
			this.id = id;
			this.action = action;
			this.status = status;
			this.message = message;
		}

		#endregion

		#region Properties

		private int id;
		/// <summary>
		/// Gets the ID.
		/// </summary>
		public int ID
		{
			get { return id; }
		}

		private Enum action;
		/// <summary>
		/// Gets the Action.
		/// </summary>
		public Enum Action
		{
			get { return action; }
		}

		/// <summary>
		/// Gets the Action Description.
		/// </summary>
		public string ActionDescription
		{
			get { return GetActionDescription(action); }
		}

		private TaskStatus status;
		/// <summary>
		/// Gets or Sets the Status.
		/// </summary>
		public TaskStatus Status
		{
			get { return status; }
			set 
			{ 
				bool raise = false;

				#region Rule: Value Must Not be the same as the current value.
				// Setting the same status raises no PropertyChanged, so the form's labels and
				// counts are not refreshed for it.
				if (value != status)
				{
					raise = true;
				}
				#endregion

				if (!raise) return;

				status = value;

				OnPropertyChanged(new PropertyChangedEventArgs("Status"));
			}
		}

		private string message;
		/// <summary>
		/// Gets or Sets the Message.
		/// </summary>
		public string Message
		{
			get { return message; }
			set 
			{ 
				bool raise = false;

				#region Rule: Value Must Not be the same as the current value.
				// String inequality compares by value, so assigning an equal message raises
				// nothing.
				if (value != message)
				{
					raise = true;
				}
				#endregion

				if (!raise) return;

				message = value;

				OnPropertyChanged(new PropertyChangedEventArgs("Message"));
			}
		}

		#endregion
	
		#region Internal Methods

		/// <summary>
		/// Writes both fields before raising either event, so a listener for Message already sees
		/// the new Status; both events fire even when nothing changed.
		/// </summary>
		public void ChangeStatus(TaskStatus status, string message)
		{
			this.message = message;
			this.status = status;

			OnPropertyChanged(new PropertyChangedEventArgs("Message"));
			OnPropertyChanged(new PropertyChangedEventArgs("Status"));
		}

		/// <summary>
		/// Returns the DescriptionAttribute text of the enum member, or the member name when it has
		/// none.
		/// </summary>
		private static string GetActionDescription(Enum value)
		{
			if (value == null) throw new ArgumentNullException("value");
			string ret = value.ToString();
			// GetField finds no field for a value that is not a single named member, such as a
			// combination of flags.
			System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(ret).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
			if (attributes != null && attributes.Length > 0) ret = attributes[0].Description;
			return ret;
		}

		#endregion
	
		/// <summary>
		/// Provides a string representation of the instance.
		/// </summary>
		/// <returns>string</returns>
		public override string ToString()
		{
			// Pads the ID to two digits, so task 7 of action Copy prints as "07: Copy".
			return string.Format("{0:00}: {1}", id, action);
		}
	}
}
