using System.Drawing;
using System.Resources;

namespace SELBERO.PF.BaseUi.Properties
{
    /// <summary>The images of Resources.resx.</summary>
    internal static class Resources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("SELBERO.PF.BaseUi.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_ResourceManager;
            }
        }

        internal static Bitmap ArrowRight
        {
            get { return (Bitmap)ResourceManager.GetObject("ArrowRight"); }
        }
    }
}
