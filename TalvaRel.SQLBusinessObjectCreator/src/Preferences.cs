using TalvaRel.SQLBusinessObjectCreator.Data;
using TalvaRel.Xml;

namespace TalvaRel.SQLBusinessObjectCreator
{
    /// <summary>
    /// The user's settings, read at start and written on exit as Preferences.sdo in the user's
    /// application data folder; one entry per connection in Databases.
    /// </summary>
    public class Preferences : Serializer<Preferences>
    {
        public Preferences()
        {
            this.Databases = new Databases();
        }

        public Databases Databases { get; set; }
    }
}
