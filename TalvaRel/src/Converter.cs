using System.Reflection;

namespace TalvaRel
{
    public static class Converter
    {
        /// <summary>
        /// Copies every public readable and settable instance property of source onto target.
        /// Indexers are skipped.
        /// </summary>
        public static void PopulateEntity<T>(T target, T source)
        {
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                if (property.GetSetMethod() == null || property.GetGetMethod() == null)
                    continue;

                property.SetValue(target, property.GetValue(source, null), null);
            }
        }
    }
}
