using System.Text;
using System.Text.RegularExpressions;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// An embedded code template (Templates\Database.*), loaded by the end of its resource name.
    /// Templates are written for the root namespace "Database" and internal types; the given
    /// namespace is put in front of "Database" and a Public modifier replaces "internal".
    /// </summary>
    public class CodeTemplate
    {
        #region Data

        private readonly StringBuilder code;

        #endregion

        #region Constructors

        public CodeTemplate(string name, AccessModifier accessModifier, string nameSpace)
        {
            this.AccessModifier = accessModifier;
            this.NameSpace = nameSpace ?? string.Empty;

            string text = Resources.GetText(name, typeof(CodeTemplate).Assembly);
            if (!string.IsNullOrEmpty(this.NameSpace))
            {
                text = Regex.Replace(text, @"(?<=\bnamespace\s+)Database(?=[\s.])", this.NameSpace + ".Database");
            }
            if (accessModifier != AccessModifier.Internal)
            {
                text = Regex.Replace(text, @"\binternal\b", accessModifier.ToString().ToLower());
            }
            this.code = new StringBuilder(text);
        }

        #endregion

        #region Properties

        public StringBuilder Code { get { return this.code; } }
        public AccessModifier AccessModifier { get; private set; }
        public string NameSpace { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Renames a namespace declaration, e.g. "A.Database.Tables" to "A.Database.Tables.dbo";
        /// namespaces that only start with the old name are left alone.
        /// </summary>
        public void ChangeNamespace(string oldNameSpace, string newNameSpace)
        {
            string text = Regex.Replace(this.code.ToString(), @"(?<=\bnamespace\s+)" + Regex.Escape(oldNameSpace) + @"(?=\s)", newNameSpace.Replace("$", "$$"));
            this.code.Clear().Append(text);
        }

        public override string ToString()
        {
            return this.code.ToString();
        }

        #endregion
    }
}
