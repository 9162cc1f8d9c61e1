using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Database.Tables.Interface
{
    /// <summary>
    /// A record of a table, with its columns reachable by name and by index.
    /// </summary>
    internal interface IEntity : IXmlSerializable, ITypedList
    {
        object this[string columnName] { get; set; }

        object this[int columnIndex] { get; set; }

        int ToColumnIndex(string columnName);

        string ToColumnName(int columnIndex);
    }

    /// <summary>
    /// The data access class of a table: its records are TEntity, a list of them TEntities.
    /// </summary>
    internal interface IBusinessObject<TEntity, TEntities> : IEnumerable, IDisposable, ITypedList
        where TEntity : IEntity
    {
        string Schema { get; }

        string Name { get; }

        string[] Columns { get; }

        Command Command { get; }

        string SelectExpression { get; set; }

        string FilterExpression { get; set; }

        string SortExpression { get; set; }

        long Count { get; }

        TEntities List { get; }

        TEntities Select();

        TEntity SelectOne();

        long SelectCount();

        bool Exists();

        TEntities SelectByPage(int startRowIndex, int maximumRows);
    }
}
