using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Database.Bindings
{
    /// <summary>
    /// Marks an Entity property as the column at Index, named ColumnName in the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    internal class PropertyAttribute : Attribute
    {
        public PropertyAttribute(int index, string columnName)
        {
            this.Index = index;
            this.ColumnName = columnName;
        }

        public int Index { get; private set; }

        public string ColumnName { get; private set; }
    }

    /// <summary>
    /// Shows an Entity's column properties, in column order, wherever a type converter is asked
    /// for properties (e.g. a PropertyGrid).
    /// </summary>
    internal class PropertyConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return Binder.GetColumnProperties(value.GetType());
        }
    }

    /// <summary>
    /// A list of entities for complex data binding; its item properties are the entity's columns.
    /// </summary>
    internal class Binder : List<object>, ITypedList
    {
        private readonly Type itemType;

        public Binder(Type itemType)
        {
            this.itemType = itemType;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return Binder.GetColumnProperties(this.itemType);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return this.itemType.Name;
        }

        /// <summary>
        /// The properties of the type that carry a PropertyAttribute, ordered by its Index.
        /// </summary>
        public static PropertyDescriptorCollection GetColumnProperties(Type type)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                if (property.Attributes[typeof(PropertyAttribute)] != null)
                    properties.Add(property);
            }
            properties.Sort((a, b) => ((PropertyAttribute)a.Attributes[typeof(PropertyAttribute)]).Index.CompareTo(((PropertyAttribute)b.Attributes[typeof(PropertyAttribute)]).Index));
            return new PropertyDescriptorCollection(properties.ToArray());
        }
    }
}
