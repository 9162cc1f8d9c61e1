/*
 * Non-generic list of view models that reports its own changes: Add, Insert and AddRange subscribe
 * to each item's PropertyChanged, and Clear unsubscribes. An item's property change is forwarded
 * as a ListChanged of type ItemChanged, followed by an ItemChanged event.
 */
#region Using Statements
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
#endregion

namespace TalvaRel.ComponentModel
{
	[DebuggerStepThrough]
	public abstract class ViewModelCollectionBase : CollectionBase, IViewModelCollectionBase, IRaiseItemChangedEvents, INotifyPropertyChanged
	{
		protected ArrayList ArrayList
		{
			get
			{
				return InnerList;
			}
		}

		public bool RaisesItemChangedEvents
		{
			get
			{
				return true;
			}
		}

		protected void OnListChanged(ListChangedEventArgs e)
		{
			var handler = ListChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void OnItemChanged(ItemChangedEventArgs e)
		{
			var handler = ItemChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			var handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void Add<T>(T item)
		{
			// The index is read before the add, so it equals the new item's position, e.g. 3 when
			// the list already held 3 items.
			var index = List.Count;

			List.Add(item);

			if (item is INotifyPropertyChanged)
			{
				(item as INotifyPropertyChanged).PropertyChanged += Item_PropertyChanged;
			}

			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		public void Insert<T>(int index, T item)
		{
			List.Insert(index, item);

			if (item is INotifyPropertyChanged)
			{
				(item as INotifyPropertyChanged).PropertyChanged += Item_PropertyChanged;
			}

			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		public void AddRange<T>(IEnumerable<T> collection)
		{
			var index = List.Count;

			// One ItemAdded is raised per item rather than a single reset, and the index advances
			// with each add.
			foreach (var item in collection)
			{
				var value = (object)item;

				List.Add(value);

				if (value is INotifyPropertyChanged)
				{
					(value as INotifyPropertyChanged).PropertyChanged += Item_PropertyChanged;
				}

				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));

				index++;
			}
		}

		/// <summary>
		/// Hides CollectionBase.Clear. Handlers are detached from every item before the list is
		/// emptied, so cleared items no longer raise events here, and then one Reset with index -1
		/// is raised.
		/// </summary>
		public new void Clear()
		{
			foreach (var item in InnerList)
			{
				if (item is INotifyPropertyChanged)
				{
					(item as INotifyPropertyChanged).PropertyChanged -= Item_PropertyChanged;
				}
			}

			base.Clear();

			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		public int IndexOf<T>(T item)
		{
			return List.IndexOf(item);
		}

		public override string ToString()
		{
			return string.Format("Count: {0}", List.Count);
		}

		#region Event Handlers

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The sender's position is looked up on every change; if the item is no longer in the
			// list, IndexOf returns -1.
			var index = List.IndexOf(sender);

			try
			{
				var propertyDescriptor = TypeDescriptor.GetProperties(sender)[e.PropertyName];

				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index, propertyDescriptor));
			}
			finally
			{
				// Placed in finally, so ItemChanged is still raised if the property lookup or a
				// ListChanged handler throws.
				OnItemChanged(new ItemChangedEventArgs(index, e.PropertyName));
			}
		}

		#endregion

		#region Events

		public event ListChangedEventHandler ListChanged;

		public event ItemChangedEventHandler ItemChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
