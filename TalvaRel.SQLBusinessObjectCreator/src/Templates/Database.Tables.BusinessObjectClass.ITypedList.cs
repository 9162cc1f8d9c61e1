       #region ITypedList Members
       /// <summary>
       /// Returns the column properties of the Entity, in column order.
       /// </summary>
       public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
       {
           return Bindings.Binder.GetColumnProperties(typeof(Entity));
       }
       /// <summary>
       /// Returns the Table Name.
       /// </summary>
       public string GetListName(PropertyDescriptor[] listAccessors)
       {
           return this.Name;
       }
       #endregion ITypedList Members
