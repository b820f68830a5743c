// Stand-in of the FDT frame application: it does the frame's part and no more. It creates the DTM,
// gives it its environment, lists its functions, opens a function's user interface by its ProgId,
// shows the DTM's messages, keeps the DTM's data in a project file, hands the DTM the CAN channel
// (with the MWC25M sensor stand-in behind it) and asks it to go online or offline.
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using CodeWrights.JobManager;
using Jigfdt.Fdt100;
using SELBERO.PF.MWC25M.Dtm;

namespace FrameStandIn
{
    public class FrameWindow : Form, IFdtContainer, IDtmEvents
    {
        private readonly DtmMain m_Dtm;
        private readonly string m_DeviceType;
        private readonly ListBox m_Functions = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox m_Log = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, ReadOnly = true };
        private readonly FlowLayoutPanel m_Buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        private readonly MWC25MSensor m_Sensor = new MWC25MSensor();
        private readonly CanChannel m_Channel;

        public FrameWindow(string deviceType, string projectFile)
        {
            Text = "FDT frame stand-in";
            Size = new Size(760, 520);
            m_DeviceType = deviceType;
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 200 };
            split.Panel1.Controls.Add(m_Functions);
            split.Panel2.Controls.Add(m_Log);
            Controls.Add(split);
            Controls.Add(m_Buttons);
            AddButton("Save project", SaveProject);
            AddButton("Load project", LoadProject);
            AddButton("Connect", () => Log("Connect request: " + ((IDtm)m_Dtm).ConnectRequest()));
            AddButton("Disconnect", () => Log("Disconnect: " + ((IDtm)m_Dtm).PrepareToReleaseCommunication()));
            AddButton("Upload", () => m_Dtm.BOModule.PerformUpload());
            AddButton("Download", () => m_Dtm.BOModule.PerformDownload());
            AddButton("Scan", () => Log("Scan request: " + ((IFdtChannelScan)m_Channel).ScanRequest("scan",
                "<FDT xmlns=\"x-schema:FDTScanSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><ScanMode fdt:busCategory=\"DFD23F87-1FFD-445E-90E0-E0BDB6E480D2\"/></FDT>")));
            AddButton("Raise EMCY", () => m_Channel.RaiseEmcy(0x5000, 0x01, new byte[] { 0x12, 0x34 }));
            AddButton("Parameters", () => Log(((IDtmParameter)m_Dtm).GetParameters("")));
            AddButton("Identification", () => Log(((IDtmInformation2)m_Dtm).GetDeviceIdentificationInformation(
                "<FDT xmlns=\"x-schema:FDTDeviceTypeIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType><fdt:VersionInformation name=\"" + m_DeviceType + "\"/></fdt:DtmDeviceType></FDT>",
                "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2")));
            m_Functions.DoubleClick += (s, e) => OpenFunction(m_Functions.SelectedItem as FunctionEntry, false);

            // Jobs of the DTM (answers, cyclic reads) run on this window's thread.
            CreateHandle();
            clsAsyncJob.SetContext(System.Threading.SynchronizationContext.Current);

            m_Channel = CanChannel.Create(m_Sensor);
            m_Channel.ScanFinished += xml => Log("Scan result: " + xml);
            m_Dtm = new DtmMain();
            ((IDtm2)m_Dtm).Environment2("MWC25M.1", this, "<FDT/>");
            ((IDtm2)m_Dtm).SetSystemGuiLabel("MWC25M sensor");
            if (((IDtm)m_Dtm).InitNew(deviceType))
            {
                ((IDtm)m_Dtm).SetCommunication(m_Channel);
                Log("DTM started: " + ((IDtm)m_Dtm).GetInformation(""));
                ListFunctions();
                if (projectFile != null)
                {
                    LoadProject(projectFile);
                }
            }
            else
            {
                Log("The DTM could not start its device " + deviceType + ".");
            }
        }

        private void AddButton(string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log(text + " failed: " + ex.Message);
                }
            };
            m_Buttons.Controls.Add(button);
        }

        private void Log(string text)
        {
            text = DateTime.Now.ToString("HH:mm:ss") + " " + text;
            m_Log.AppendText(text + Environment.NewLine);
            Console.WriteLine(text);
        }

        private class FunctionEntry
        {
            public int Id;
            public string Label;
            public string ProgId;
            public override string ToString() { return Id + "  " + Label + (ProgId != "" ? "  (" + ProgId + ")" : ""); }
        }

        /// <summary>Lists the visible functions of the DTM's function XML.</summary>
        private void ListFunctions()
        {
            var doc = new XmlDocument();
            doc.LoadXml(((IDtm)m_Dtm).GetFunctions(""));
            m_Functions.Items.Clear();
            foreach (XmlElement f in doc.SelectNodes("//Function"))
            {
                if (f.GetAttribute("visible") == "1")
                {
                    m_Functions.Items.Add(Entry(f));
                }
            }
        }
        private static FunctionEntry Entry(XmlElement f)
        {
            return new FunctionEntry { Id = int.Parse(f.GetAttribute("functionId")), Label = f.GetAttribute("label"), ProgId = f.GetAttribute("progId") };
        }

        /// <summary>A function with a ProgId opens its control in a window of its own; another is invoked.</summary>
        private void OpenFunction(FunctionEntry function, bool modal)
        {
            if (function == null)
            {
                return;
            }
            if (function.ProgId == "")
            {
                Log("Function " + function.Id + ": " + ((IDtm)m_Dtm).InvokeFunctionRequest("f" + function.Id,
                    "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"" + function.Id + "\"/></FDT>"));
                return;
            }
            // Finds the control class by its ProgId attribute in the DTM's own assembly and
            // creates it directly. An FDT frame would instead create the user interface as an
            // ActiveX control through COM by that ProgId.
            Type type = typeof(DtmMain).Assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == function.ProgId));
            if (type == null)
            {
                Log("No control with ProgId " + function.ProgId);
                return;
            }
            var control = (Control)Activator.CreateInstance(type);
            var form = new Form { Text = function.Label, Size = new Size(900, 640) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            (control as IDtmActiveXControl)?.Init(m_Dtm, function.Id);
            form.FormClosing += (s, e) => (control as IDtmActiveXControl)?.PrepareToRelease();
            if (modal)
            {
                form.ShowDialog(this);
            }
            else
            {
                form.Show(this);
            }
        }

        #region Project file: the DTM's persistent data
        private void SaveProject()
        {
            using (var dialog = new SaveFileDialog { Filter = "Frame project (*.fproj)|*.fproj", DefaultExt = "fproj" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    var doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("FrameProject");
                    root.SetAttribute("deviceType", m_DeviceType);
                    root.InnerXml = ((IPersistXML)m_Dtm).SaveToXml();
                    doc.AppendChild(root);
                    doc.Save(dialog.FileName);
                    Log("Project saved: " + dialog.FileName);
                }
            }
        }
        private void LoadProject()
        {
            using (var dialog = new OpenFileDialog { Filter = "Frame project (*.fproj)|*.fproj" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    LoadProject(dialog.FileName);
                }
            }
        }
        private void LoadProject(string filename)
        {
            var doc = new XmlDocument();
            doc.Load(filename);
            Log("Project loaded: " + ((IPersistXML)m_Dtm).LoadFromXml(doc.DocumentElement.InnerXml));
        }
        #endregion

        #region Frame services the DTM calls
        public void OnErrorMessage(string systemTag, string message)
        {
            Log("Error from " + systemTag + ": " + message);
            MessageBox.Show(this, message, systemTag, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>Shows the DTM's document of the function to print.</summary>
        public void OnPrint(string systemTag, string functionCall)
        {
            string document = ((IDtmDocumentation)m_Dtm).GetDocumentation(functionCall);
            Log("Print request from " + systemTag + ": " + document.Length + " characters");
            var form = new Form { Text = "Print preview", Size = new Size(700, 600) };
            var text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, ReadOnly = true, Text = document.Replace("\n", Environment.NewLine) };
            form.Controls.Add(text);
            form.Show(this);
        }
        public int OnMessageBox(string systemTag, string message, int type, int buttons, int defaultButton)
        {
            Log("Message from " + systemTag + ": " + message);
            if (buttons == 1)
            {
                return MessageBox.Show(this, message, systemTag, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    defaultButton == 2 ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1) == DialogResult.Yes ? 1 : 2;
            }
            MessageBox.Show(this, message, systemTag);
            return 0;
        }
        public void OnOpenFunction(string systemTag, int functionId, bool modal)
        {
            var doc = new XmlDocument();
            doc.LoadXml(((IDtm)m_Dtm).GetFunctions(""));
            var f = doc.SelectSingleNode("//Function[@functionId='" + functionId + "']") as XmlElement;
            if (f != null)
            {
                OpenFunction(Entry(f), modal);
            }
        }
        #endregion
    }
}
