namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// The table writer on the views template, so the class lands in "…Database.Views"; Generate
    /// leaves out the insert, update and delete members for a view.
    /// </summary>
    public class ViewClassCodeWriter : TableClassCodeWriter
    {
        public ViewClassCodeWriter(CodeWriter codeWriter, string defaultNameSpace)
            : base(new CodeTemplate("Database.Views.BusinessObjectClass.cs", codeWriter.AccessModifier, defaultNameSpace), codeWriter) { }
    }
}
