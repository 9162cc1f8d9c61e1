using System.IO;

namespace TalvaRel.Data
{
	/// <summary>
	/// The Visual Basic field parser, with its field type given as the project's FieldType.
	/// </summary>
	public class TextFieldParser : Microsoft.VisualBasic.FileIO.TextFieldParser
	{
		public TextFieldParser(TextReader reader)
			: base(reader)
		{
		}

		public new FieldType TextFieldType
		{
			get { return (FieldType)(int)base.TextFieldType; }
			set { base.TextFieldType = (Microsoft.VisualBasic.FileIO.FieldType)(int)value; }
		}
	}
}
