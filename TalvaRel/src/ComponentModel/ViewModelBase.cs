/*
 * Base for view models: subclasses call OnPropertyChanged to raise PropertyChanged, which is
 * skipped when nothing is subscribed.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace TalvaRel.ComponentModel
{
	[DebuggerStepThrough]
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			var handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
