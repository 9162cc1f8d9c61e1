#region Using Directives

using System.Drawing;
using TalvaRel.ComponentModel;

#endregion

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Provides functionaliy to manage the images shown per task status.
	/// </summary>
	public class StatusImages : ViewModelCollectionBase
	{
		#region Properties

		/// <summary>
		/// Gets the pointer to the StatusImage at the specified index.
		/// </summary>
		public StatusImage this[int index]
		{
			get { return (StatusImage)this.List[index]; }
		}

		#endregion

		#region Public Method

		/// <summary>
		/// Adds the image for a status; listeners get ListChanged with the new index.
		/// </summary>
		/// <param name="status">Status Enumeration Value.</param>
		/// <param name="image">Image shown for the status.</param>
		public void Add(TaskStatus status, Image image)
		{
			this.Add<StatusImage>(new StatusImage(status, image));
		}

		#endregion
	}

	/// <summary>
	/// An image shown for a task status.
	/// </summary>
	public class StatusImage
	{
		#region Contructors

		public StatusImage(TaskStatus status, Image image)
		{
			this.status = status;
			this.image = image;
		}

		#endregion

		#region Properties

		private TaskStatus status;
		/// <summary>
		/// Gets the Status.
		/// </summary>
		public TaskStatus Status
		{
			get { return status; }
		}

		private Image image;
		/// <summary>
		/// Gets the Image.
		/// </summary>
		public Image Image
		{
			get { return image; }
		}

		#endregion
	}
}
