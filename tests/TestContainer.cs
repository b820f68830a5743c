using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CodeWrights.JobManager;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.MWC25M.Dtm;

// The DTM's job context is one for the process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The frame's services as the tests need them: records what the DTM reports.</summary>
    public class TestContainer : IFdtContainer, IDtmEvents
    {
        private readonly List<string> m_Errors = new List<string>();
        /// <summary>A copy: the DTM reports from other threads.</summary>
        public List<string> Errors { get { lock (m_Errors) return new List<string>(m_Errors); } }
        public readonly List<string> Messages = new List<string>();
        public readonly List<int> OpenedFunctions = new List<int>();
        public readonly List<string> Prints = new List<string>();
        /// <summary>The button a message box answers with; -1 takes the default button.</summary>
        public int Answer = -1;

        public void OnErrorMessage(string systemTag, string message) { lock (m_Errors) m_Errors.Add(message); }
        public void OnPrint(string systemTag, string functionCall) { Prints.Add(functionCall); }
        public int OnMessageBox(string systemTag, string message, int type, int buttons, int defaultButton)
        {
            Messages.Add(message);
            return Answer >= 0 ? Answer : defaultButton;
        }
        public void OnOpenFunction(string systemTag, int functionId, bool modal) { OpenedFunctions.Add(functionId); }

        /// <summary>
        /// Runs the DTM's jobs on this thread while a test pumps it (Application.DoEvents), as the
        /// frame runs them on its window's thread; disposing puts them back on the pool.
        /// </summary>
        public static IDisposable JobsOnThisThread()
        {
            return new ThreadJobs();
        }
        private class ThreadJobs : SynchronizationContext, IDisposable
        {
            private readonly Control m_Control = new Control();
            public ThreadJobs()
            {
                m_Control.Handle.ToInt64();
                clsAsyncJob.SetContext(this);
            }
            public override void Post(SendOrPostCallback d, object state) { m_Control.BeginInvoke(d, state); }
            public void Dispose() { clsAsyncJob.SetContext(null); }
        }

        /// <summary>Waits for done while the thread's window messages (and posted jobs) run.</summary>
        public static void Wait(Func<bool> done, string what = "")
        {
            for (int i = 0; i < 500 && !done(); i++) { Application.DoEvents(); Thread.Sleep(20); }
            Xunit.Assert.True(done(), "timed out: " + what);
        }
        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (T t in Find<T>(c)) yield return t;
            }
        }

        /// <summary>The button of an action variable.</summary>
        internal static BaseButton Button(Control root, VAR var) { return Find<BaseButton>(root).Single(b => b.VariableName == var.ToString()); }

        /// <summary>Raises a control's protected On… event method, as the user's input does.</summary>
        public static void Raise(Control c, string method, EventArgs e)
        {
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        /// <summary>The control of a ProgId, docked into a shown window and initialised, as the frame opens a function.</summary>
        public static Control Open(DtmMain dtm, string progid, int function)
        {
            Type type = typeof(DtmMain).Assembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false)
                .Cast<ProgIdAttribute>().Any(p => p.Value == progid));
            var ctrl = (Control)Activator.CreateInstance(type);
            var form = new Form { Size = new System.Drawing.Size(1000, 700) };
            ctrl.Dock = DockStyle.Fill;
            form.Controls.Add(ctrl);
            Xunit.Assert.True(((IDtmActiveXControl)ctrl).Init(dtm, function));
            form.FormClosing += (s, e) => ((IDtmActiveXControl)ctrl).PrepareToRelease();
            form.Show();
            return ctrl;
        }
        public static ctrlBaseContainerWithTree OpenConfiguration(DtmMain dtm)
        {
            return (ctrlBaseContainerWithTree)Open(dtm, DtmConsts.CGUI_PROGID_CONFIGURATION, 100);
        }
        /// <summary>Selects the tree node of the captions' path, as the user clicks it; gives what shows it.</summary>
        public static Control Show(ctrlBaseContainerWithTree ctrl, params string[] path)
        {
            TreeNodeCollection nodes = Find<TreeView>(ctrl).Single().Nodes;
            TreeNode node = null;
            foreach (string caption in path)
            {
                node = nodes.Cast<TreeNode>().Single(n => n.Text == caption);
                nodes = node.Nodes;
            }
            node.TreeView.SelectedNode = node;
            return ctrl.DisplayControl;
        }

        /// <summary>Clicks a button that opens a file dialog; the file name is typed into the dialog and confirmed.</summary>
        public static void ClickWithFile(Button button, string file)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                if (dialog == null) return;
                timer.Stop();
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            button.PerformClick();
            timer.Dispose();
        }

        /// <summary>A DTM started by the frame for the shipped device.</summary>
        public static DtmMain StartDtm(TestContainer container)
        {
            var dtm = new DtmMain();
            ((IDtm2)dtm).Environment2("Test.1", container, "");
            ((IDtm2)dtm).SetSystemGuiLabel("Test");
            Xunit.Assert.True(((IDtm)dtm).InitNew("MWC25M-L2M-B16-V15"));
            return dtm;
        }
    }
}
