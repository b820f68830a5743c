/*
 * Creates one ResourceManager for the assembly's Properties.Resources on first use and reads the
 * Stop and StopGray images from it by name.
 */
using System.Drawing;
using System.Resources;

namespace SELBERO.PF.MWC25M.Properties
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
                    m_ResourceManager = new ResourceManager("SELBERO.PF.MWC25M.Properties.Resources", typeof(Resources).Assembly);
                }
                return m_ResourceManager;
            }
        }

        internal static Bitmap Stop
        {
            // The cast throws if the named resource is not a Bitmap.
            get { return (Bitmap)ResourceManager.GetObject("Stop"); }
        }
        internal static Bitmap StopGray
        {
            get { return (Bitmap)ResourceManager.GetObject("StopGray"); }
        }
    }
}
