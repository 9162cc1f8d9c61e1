/*
 * Wraps one OpenFileDialog so the user can pick either an existing file or a folder. ShowDialog
 * seeds the starting folder from the previous path, then prefills the name box with "Folder
 * Selection.". With name validation and the file-exists check turned off, the user can press Open
 * inside a folder and accept that name. Afterwards FileName and FolderName inspect the returned
 * path to tell the two cases apart, and SelectedPath prefers the folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// This class allows you to display a file browser dialog and get a file or folder
	/// path back from the user.
	/// </summary>
	[ToolboxItem(true)]
	[DesignerCategory("TalvaRel")]
	[DefaultProperty("SelectedPath")]
	[DefaultEvent("FileOk")]
	[ToolboxBitmap(typeof(OpenFileDialog))]
	public class FileFolderBrowserDialog : CommonDialog
	{
		private OpenFileDialog openFileDialog;

		public FileFolderBrowserDialog()
		{
			openFileDialog = new OpenFileDialog();
			// ValidateNames and CheckFileExists are off so the nonexistent placeholder name with a
			// trailing dot is accepted. CheckPathExists still requires a real folder, and
			// AddExtension is off so no extension is appended.
			openFileDialog.ValidateNames = false;
			openFileDialog.CheckFileExists = false;
			openFileDialog.CheckPathExists = true;
			openFileDialog.AddExtension = false;
			openFileDialog.DefaultExt = null;
		}

		public OpenFileDialog OpenFileDialog
		{
			get { return this.openFileDialog; }
		}

		public string Filter
		{
			get { return this.openFileDialog.Filter; }
			set { this.openFileDialog.Filter = value; }
		}
		
		/// <summary>
		/// Returns FolderName if set, otherwise FileName, otherwise null. The setter's value is
		/// only read by ShowDialog to choose the starting folder.
		/// </summary>
		public string SelectedPath
		{
			get 
			{ 
				if (!string.IsNullOrEmpty(FolderName))
				{
					return FolderName;
				}
				if (!string.IsNullOrEmpty(FileName))
				{
					return FileName;
				}
				return null;
			}
			set { this.openFileDialog.FileName = value; }
		}
		
		/// <summary>
		/// For an existing "C:\Docs\report.txt" this returns that path. For "C:\Docs\Folder
		/// Selection." the name without extension is "Folder Selection" and no such file exists, so
		/// it returns null.
		/// </summary>
		public string FileName
		{
			get 
			{ 
				if (string.IsNullOrEmpty(this.openFileDialog.FileName))
				{
					return null;
				}
				if (Path.GetFileNameWithoutExtension(Path.GetFileName(this.openFileDialog.FileName)).StartsWith("Folder Selection")
				    && File.Exists(this.openFileDialog.FileName) == false)
				{
					return null;
				}
				if (Directory.Exists(this.openFileDialog.FileName))
				{
					return null;
				}
				
				return Path.Combine(Path.GetDirectoryName(this.openFileDialog.FileName), Path.GetFileName(this.openFileDialog.FileName));
			}
			set { this.openFileDialog.FileName = value; }
		}

		public string[] FileNames
		{
			get { return this.openFileDialog.FileNames; }
		}

		/// <summary>
		/// For "C:\Docs\Folder Selection." this returns "C:\Docs". It returns null when the path
		/// names an existing file or a directory.
		/// </summary>
		public string FolderName
		{
			get 
			{ 
				if (string.IsNullOrEmpty(this.openFileDialog.FileName))
				{
					return null;
				}
				if (Path.GetFileNameWithoutExtension(Path.GetFileName(this.openFileDialog.FileName)).StartsWith("Folder Selection.") == false
				    && File.Exists(this.openFileDialog.FileName))
				{
					return null;
				}
				if (Directory.Exists(this.openFileDialog.FileName))
				{
					return null;
				}
				
				return Path.GetDirectoryName(this.openFileDialog.FileName);
			}
		}

		protected override Boolean RunDialog(IntPtr hwndOwner)
		{
			return true;
		}
		
		public DialogResult ShowDialog()
		{
			return this.ShowDialog((IWin32Window)null);
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			// Any exception from the path checks is swallowed, leaving InitialDirectory as it was.
			try
			{
				if (this.openFileDialog.FileName != null && this.openFileDialog.FileName != "")
				{
					if (Directory.Exists(this.openFileDialog.FileName))
					{
						this.openFileDialog.InitialDirectory = this.openFileDialog.FileName;
					}
					else
					{
						this.openFileDialog.InitialDirectory = Path.GetDirectoryName(this.openFileDialog.FileName);
					}
				}
			}
			catch (Exception)
			{}
			// This must come after the block above, which reads the previous FileName before it is
			// overwritten.
			this.openFileDialog.FileName = "Folder Selection.";

			if (owner == null)
			{
				return this.openFileDialog.ShowDialog();
			}
			else
			{
				return this.openFileDialog.ShowDialog(owner);
			}
		}

		public override void Reset()
		{
			this.openFileDialog.Reset();
		}
	}
}
