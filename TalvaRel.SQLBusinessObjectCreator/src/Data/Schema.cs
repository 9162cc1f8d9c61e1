/*
 * Holds a schema name and its help text; its text form is the name alone.
 */
namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Schema
    {
        public Schema() { }

        public Schema(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }

        public HelpText HelpText { get; set; }

        public override string ToString()
        {
            // Returns null if Name was never set, as after the parameterless constructor.
            return this.Name;
        }
    }
}
