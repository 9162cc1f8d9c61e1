using System.Drawing;
using System.Text.RegularExpressions;

namespace TalvaRel.Windows.Forms.Win32.SyntaxingTextbox
{
    /// <summary>
    /// Describes one piece of syntax the <see cref="SyntaxingTextbox"/> colours: how it is
    /// recognised, how far it reaches, and its colour and font.
    /// </summary>
    public class SyntaxDescriptor
    {
        private Regex regex;

        public SyntaxDescriptor(SyntaxRecognition recognition, string token, SyntaxType type, string closeToken, Color color, Font font, bool useForAutoComplete)
        {
            this.Recognition = recognition;
            this.Token = token;
            this.Type = type;
            this.CloseToken = closeToken;
            this.Color = color;
            this.Font = font;
            this.UseForAutoComplete = useForAutoComplete;
        }

        public SyntaxRecognition Recognition { get; private set; }
        /// <summary>The word, the open token or the regular expression.</summary>
        public string Token { get; private set; }
        public SyntaxType Type { get; private set; }
        /// <summary>The close token of a Block open/close descriptor; null otherwise.</summary>
        public string CloseToken { get; private set; }
        public Color Color { get; private set; }
        /// <summary>The font of the found text; null keeps the text box's font.</summary>
        public Font Font { get; private set; }
        /// <summary>Whether the token is offered in the auto-complete list.</summary>
        public bool UseForAutoComplete { get; private set; }

        internal Regex Regex
        {
            get
            {
                if (this.regex == null) this.regex = new Regex(this.Token, RegexOptions.Multiline);
                return this.regex;
            }
        }
    }
}
