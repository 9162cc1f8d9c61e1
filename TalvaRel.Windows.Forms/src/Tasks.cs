#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using TalvaRel.ComponentModel;

#endregion

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Provides functionaliy to manage a collection of task.
	/// </summary>
	public class Tasks : ViewModelCollectionBase
	{
		#region Constructors

		/// <summary>
		/// <see cref="Tasks"/>
		/// </summary>
		public Tasks()
			:
			base()
		{
			// Counts are recomputed on every list change, so they hold only for the moment after
			// the event.
			this.ListChanged += new ListChangedEventHandler(Tasks_ListChanged);
			this.ItemChanged += new TalvaRel.ComponentModel.ItemChangedEventHandler(Tasks_ItemChanged);
		}

		#endregion

		#region Proeprties

		/// <summary>
		/// Gets the pointer to the Task at the specified index.
		/// </summary>
		public Task this[int index]
		{
			get { return (Task)this.List[index];}
		}

		/// <summary>
		/// Gets the pointer to the Task with the specified action.
		/// </summary>
		public Task this[System.Enum action]
		{
			get 
			{
				for (int cnt = 0; cnt < this.List.Count; cnt++)
				{
					// Matches by member name, so members with the same name in different enum
					// types are treated as equal; the first match wins.
					if (((Task)this.List[cnt]).Action.ToString().Equals(action.ToString()))
					{
						return (Task)this.List[cnt];
					}
				}
				// A missing action yields null rather than an exception.
				return null; 
			}
		}

		private int initializing;
		/// <summary>
		/// Gets the count of Initializing actions.
		/// </summary>
		public int CountInitializing
		{
			get { return initializing; }
		}

		private int awaiting;
		/// <summary>
		/// Gets the count of Awaiting actions.
		/// </summary>
		public int CountAwaiting
		{
			get { return awaiting; }
		}

		private int processing;
		/// <summary>
		/// Gets the count of Processing actions.
		/// </summary>
		public int CountProcessing
		{
			get { return processing; }
		}

		private int success;
		/// <summary>
		/// Gets the count of Success actions.
		/// </summary>
		public int CountSuccess
		{
			get { return success; }
		}

		private int warning;
		/// <summary>
		/// Gets the count of Warning actions.
		/// </summary>
		public int CountWarning
		{
			get { return warning; }
		}

		private int failure;
		/// <summary>
		/// Gets the count of Failure actions.
		/// </summary>
		public int CountFailure
		{
			get { return failure; }
		}

		#endregion

		#region Private Methods

		private void GetCount(out int initializing, out int awaiting, out int processing, 
			out int success, out int warning, out int failure)
		{
			// Every count starts at zero, so an empty list reports all zeros.
			initializing = awaiting = processing = success = warning = failure = 0;

			for (int cnt = 0; cnt < this.Count; cnt++)
			{
				// A status not listed here, such as Aborting, is counted in none of the totals.
				switch (this[cnt].Status)
				{
					case TaskStatus.Initializing:
						initializing++;
						break;

					case TaskStatus.Awaiting:
						awaiting++;
						break;

					case TaskStatus.Processing:
						processing++;
						break;

					case TaskStatus.Success:
						success++;
						break;

					case TaskStatus.Warning:
						warning++;
						break;

					case TaskStatus.Failure:
						failure++;
						break;
				}
			}
		}

		#endregion
	
		#region Event Handlers

		void Tasks_ListChanged(object sender, ListChangedEventArgs e)
		{
			// The fields are passed by reference and overwritten with a full recount rather than
			// adjusted step by step.
			GetCount(out this.initializing, out this.awaiting, out this.processing,
				out this.success, out this.warning, out this.failure);
		}

		void Tasks_ItemChanged(object sender, TalvaRel.ComponentModel.ItemChangedEventArgs e)
		{
			#region Event Handler: Task Action Status Changed
			// Only Status changes raise TaskStatusChanged; Message changes do not.
			if (e.PropertyName == "Status")
			{
				if (this.TaskStatusChanged != null)
				{
					this.TaskStatusChanged(this, new TaskStatusChangedEventArgs(this[e.Index]));
				}
			}
			#endregion
		}

		#endregion
	
		#region Public Method

		/// <summary>
		/// Provides functionality to add the Task to the collection.
		/// </summary>
		/// <param name="action">Action Enumeration Value.</param>
		/// <param name="status">Status Enumeration Value.</param>
		/// <param name="message">Detail Details.</param>
		public void Add(Enum action, TaskStatus status, string message)
		{
			// Using the current count as the ID keeps IDs unique only while no task is removed;
			// after a removal the next ID can repeat an existing one.
			this.Add<Task>(new Task(List.Count, action, status, message));
		}

		#endregion

		#region Events & Delegates

		/// <summary>
		/// Represents the method the will run once the event is invoked.
		/// </summary>
		public event TaskStatusChangedEventHandler TaskStatusChanged;

		#endregion
	}

	/// <summary>
	/// Provides event data setting Event Arguments.
	/// </summary>
	public class TaskStatusChangedEventArgs
		:
		System.EventArgs
	{
		#region Constructors

		public TaskStatusChangedEventArgs(Task task)
		{
			this.task = task;
		}

		#endregion

		#region Properties

		private Task task;
		/// <summary>
		/// Gets the Task.
		/// </summary>
		public Task Task
		{
			get{ return task;}
		}

		#endregion
	}
}
