namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Kind of object a <see cref="Table"/> describes; views share the table model.
    /// </summary>
    public enum EntityType
    {
        Table,
        View
    }
}
