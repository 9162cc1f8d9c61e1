           #region ITypedList Members
           /// <summary>
           /// Returns the column properties of the Entity, in column order.
           /// </summary>
           public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
           {
               return Bindings.Binder.GetColumnProperties(this.GetType());
           }
           /// <summary>
           /// Returns the name of the Entity's type.
           /// </summary>
           public string GetListName(PropertyDescriptor[] listAccessors)
           {
               return this.GetType().Name;
           }
           #endregion ITypedList Members
