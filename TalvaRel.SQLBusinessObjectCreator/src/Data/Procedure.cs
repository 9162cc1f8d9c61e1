/*
 * Plain model of a stored procedure: name, schema, parameter list and source text.
 */
namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Procedure
    {
        public enum Types
        {
            StoredProcedure
        }

        public Procedure()
        {
            // Parameters is created here and has a private setter, so callers add to this list
            // rather than replace it; HelpText starts empty but may be replaced.
            this.Parameters = new Parameters();
            this.HelpText = new HelpText();
        }

        public string Name { get; set; }
        public string Schema { get; set; }
        public Types Type { get; set; }
        public Parameters Parameters { get; private set; }
        public HelpText HelpText { get; set; }

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(this.Schema) ? this.Name : this.Schema + "." + this.Name; }
        }
    }
}
