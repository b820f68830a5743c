using System.Drawing;
using System.Resources;

namespace SELBERO.PF.BaseUi.Properties
{
    /// <summary>The images of Resources.resx.</summary>
    internal static class Resources
    {
        private static ResourceManager m_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_ResourceManager == null)
                {
                    m_ResourceManager = new ResourceManager("SELBERO.PF.BaseUi.Properties.Resources", typeof(Resources).Assembly);
                }
                return m_ResourceManager;
            }
        }

        internal static Bitmap ArrowRight
        {
            get { return (Bitmap)ResourceManager.GetObject("ArrowRight"); }
        }
    }
}
