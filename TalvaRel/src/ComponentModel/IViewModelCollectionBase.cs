/*
 * Declares a collection contract for view models that raises list-level and per-item change events
 * and supports adding single items, adding ranges and clearing.
 */
using System.Collections.Generic;
using System.ComponentModel;


namespace TalvaRel.ComponentModel
{
    public interface IViewModelCollectionBase : IRaiseItemChangedEvents, INotifyPropertyChanged
    {
        event ListChangedEventHandler ListChanged;
        event ItemChangedEventHandler ItemChanged;


        int Count { get; }


        void Add<T>(T item);
        void AddRange<T>(IEnumerable<T> collection);
        void Clear();
    }
}
