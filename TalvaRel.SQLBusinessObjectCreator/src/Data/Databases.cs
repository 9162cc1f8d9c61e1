using System.Collections.ObjectModel;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// The per-connection preferences, keyed by the connection's display name.
    /// </summary>
    public class Databases : KeyedCollection<string, Database>
    {
        protected override string GetKeyForItem(Database item)
        {
            return item.Name;
        }
    }
}
