// Stand-in of the FDT frame application (see FrameWindow.cs): the program's start.
using System;
using System.Windows.Forms;

namespace FrameStandIn
{
    static class Program
    {
        /// <summary>Arguments: [--device NAME] [--project FILE] (a project saved by this frame).</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string device = "MWC25M-L2M-B16-V15";
            string project = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--device") device = args[i + 1];
                if (args[i] == "--project") project = args[i + 1];
            }
            Application.Run(new FrameWindow(device, project));
        }
    }
}
