/*
 * Lazily builds one ResourceManager over this assembly's Properties.Resources data and reads the
 * Form_Win32 bitmap through it on every access.
 */
using System.Drawing;
using System.Resources;

namespace TalvaRel.SQLBusinessObjectCreator.Properties
{
    /// <summary>
    /// The images of Properties\Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on first access, then reused for every later lookup.
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("TalvaRel.SQLBusinessObjectCreator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static Bitmap Form_Win32
        {
            // A missing resource yields null; a non-bitmap resource makes the cast throw.
            get { return (Bitmap)ResourceManager.GetObject("Form_Win32"); }
        }
    }
}
