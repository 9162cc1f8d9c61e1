/*
 * Defines the event data and handler signature for item-change notifications, carrying the changed
 * item's index alongside the property name inherited from PropertyChangedEventArgs.
 */
using System;
using System.ComponentModel;


namespace TalvaRel.ComponentModel
{
    public delegate void ItemChangedEventHandler(object sender, ItemChangedEventArgs e);


    public class ItemChangedEventArgs : PropertyChangedEventArgs
    {
        private int index;


        public ItemChangedEventArgs(int index, String propertyName) : base(propertyName)
        {
            this.index = index;
        }


        public int Index
        {
            get
            {
                return this.index;
            }
        }
    }
}
