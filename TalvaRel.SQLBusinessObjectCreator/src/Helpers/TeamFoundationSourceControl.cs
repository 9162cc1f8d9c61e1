/*
 * Plain data holders for source-control records: workspace folder mappings, labels, changesets and
 * work items, with list types for several of them. Two subclasses link the records both ways, a
 * changeset carrying its work items and a work item carrying its changesets. Each ToString gives a
 * one-line summary for display.
 */
using System;
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
	public class TeamFoundationWorkspaceFolder
	{
		public string ServerPath{
			get;
			set;
		}
		public string LocalPath{
			get;
			set;
		}
		public override string ToString(){
			return ServerPath + " -> " + LocalPath;
		}
	}
	public class TeamFoundationWorkspaceFolders:List<TeamFoundationWorkspaceFolder>{
	}
	public class TeamFoundationLabel
	{
		public int LabelId{
			get;
			set;
		}
		public Uri ArtifactUri{
			get;
			set;
		}
		public string Name{
			get;
			set;
		}
		public string Comment{
			get;
			set;
		}
		public DateTime LastModifiedDate{
			get;
			set;
		}
		public override string ToString(){
			// Example: id 12 and name Release give "Label #12: ", then the date in the current
			// culture's default format, then " Release".
			return string.Format("Label #{0}: {1} {2}",LabelId,LastModifiedDate, Name);
		}
	}
	public class TeamFoundationChangeset
	{
		public int ChangesetId{
			get;
			set;
		}
		public Uri ArtifactUri{
			get;
			set;
		}
		public string Comment{
			get;
			set;
		}
		public string Committer{
			get;
			set;
		}
		public DateTime CreationDate{
			get;
			set;
		}
		public override string ToString(){
			return string.Format("Changeset #{0}: {1} {2}",ChangesetId,CreationDate,Comment);
		}
	}
	public class TeamFoundationChangesets:List<TeamFoundationChangeset>{
	}
	public class TeamFoundationChangesetWorkItems:TeamFoundationChangeset
	{
		/// <summary>
		/// Unlike Changesets on TeamFoundationWorkItemChangeset, this starts null.
		/// </summary>
		public IEnumerable<TeamFoundationWorkItem> WorkItems{
			get;
			set;
		}
	}
	public class TeamFoundationWorkItem
	{
		public int Id{
			get;
			set;
		}
		public Uri ArtifactUri{
			get;
			set;
		}
		public string Title{
			get;
			set;
		}
		public string State{
			get;
			set;
		}
		public string WorkItemType{
			get;
			set;
		}
		public string AreaPath{
			get;
			set;
		}
		public string AssignedTo{
			get;
			set;
		}
		public override string ToString(){
			// Example: type Bug, id 7, title Crash, state Active gives "Bug #7: Crash (Active)".
			return string.Format("{0} #{1}: {2} ({3})",WorkItemType, Id, Title, State);
		}
	}
	public class TeamFoundationWorkItems:List<TeamFoundationWorkItem>{
	}
	public class TeamFoundationWorkItemChangeset:TeamFoundationWorkItem
	{
		/// <summary>
		/// Starts with an empty list so Changesets is not null after construction.
		/// </summary>
		public TeamFoundationWorkItemChangeset()
		{
			Changesets = new TeamFoundationChangesets();
		}
		public TeamFoundationChangesets Changesets{
			get;
			set;
		}
	}
}
