/*
 * Lists the device variables whose DTM and device values differ. It watches VarValidateVariable, a
 * ';'-separated list of names. Each new name gets a label subscription in m_LabelList and a
 * clsValue in m_ValueList, and every list, label or value update rebuilds the list view from
 * scratch. A row shows only while its clsValue reports the two values unequal and its label item
 * is known. A button writes its Tag to VarConnectUpdownload and closes the containing form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.BaseUI.GenericControl;
using SELBERO.DTM.DataItems;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Display page of the connect data validation: the device variables the DTM found different
	/// (VarValidateVariable) with their DTM and device values, as long as they differ. The buttons
	/// answer through VarConnectUpdownload (read from the device, write to the device, or
	/// disconnect) and close the dialog window.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayConnectUpDownload : ctrlBaseDisplayControl
    {
        private BaseLabel lblConnectUpDownload;
        private ListView lvValues;
        private Panel panelButtons;
        private BaseButton btConnectUpload;
        private BaseButton btConnectDownload;
        private BaseButton btDisconnect;

        /// <summary>
        /// Kept in the order names first appear; entries are only ever added.
        /// </summary>
        private readonly List<clsValue> m_ValueList = new List<clsValue>();
        /// <summary>
        /// Keyed by variable name; it also records which names are already watched, so a repeated
        /// name is not subscribed twice.
        /// </summary>
        private readonly Dictionary<string, UIDataItem> m_LabelList = new Dictionary<string, UIDataItem>();

        public ctrlDisplayConnectUpDownload() : base(VAR.DisplayConnectUpDownload.ToString())
        {
            InitializeComponent();

            lblConnectUpDownload.VariableName = VAR.LabelConnectUpDownload.ToString();
            // The buttons only show their labels; a press writes VarConnectUpdownload.
            btConnectUpload.VariableName = VAR.ButtonConnectUpload.ToString();
            btConnectDownload.VariableName = VAR.ButtonConnectDownload.ToString();
            btDisconnect.VariableName = VAR.ButtonCancel.ToString();
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            DisplayManager.AddUIDataItem(enumDataset.Variable, VAR.VarValidateVariable.ToString(), ValidateVariable_Update, enumVarAttribute.Value);
        }

        /// <summary>Each variable of the ';' list is watched on both sides.</summary>
        private void ValidateVariable_Update(UIDataItem item, enumVarAttribute attribute)
        {
            foreach (string name in Convert.ToString(item.Value).Split(';'))
            {
                // Empty names from "a;;b" or a trailing ';' are skipped: "a;b;" yields "a", "b"
                // and an empty entry that is dropped.
                if (name != "" && !m_LabelList.ContainsKey(name))
                {
                    m_LabelList[name] = DisplayManager.AddUIDataItem(enumDataset.Variable, name, Label_Update, enumVarAttribute.Label, enumVarAttribute.EnumItemList);
                    var value = new clsValue(name);
                    // The handler is attached before Initialize, so any update Initialize raises
                    // already reaches ShowValues.
                    value.ValueUpdated += new EventHandler(Value_ValueUpdated);
                    m_ValueList.Add(value);
                    value.Initialize(DisplayManager);
                }
            }
            ShowValues();
        }

        private void Label_Update(UIDataItem item, enumVarAttribute attribute)
        {
            ShowValues();
        }

        private void Value_ValueUpdated(object sender, EventArgs e)
        {
            ShowValues();
        }

        private void ShowValues()
        {
            // Updates can arrive after disposal, when the list view may no longer be used.
            if (IsDisposed)
            {
                return;
            }
            // Redrawing is held off while the rows are cleared and refilled.
            lvValues.BeginUpdate();
            lvValues.Items.Clear();
            foreach (clsValue value in m_ValueList)
            {
                UIDataItem label;
                if (!value.Equal && m_LabelList.TryGetValue(value.VariableName, out label))
                {
                    // The columns are label, offline (DTM) value and online (device) value.
                    lvValues.Items.Add(new ListViewItem(new[] { label.Label, ValueText(label, value.OfflineValue), ValueText(label, value.OnlineValue) }));
                }
            }
            lvValues.EndUpdate();
        }

        /// <summary>The text of the value list entry, else the value.</summary>
        private static string ValueText(UIDataItem label, object value)
        {
            string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            // An empty EnumItems means there is no list, so the raw text shows. Otherwise a value
            // of 2 shows the text of the entry with Id 2, or "2" if no entry matches.
            if (label.EnumItems != "")
            {
                foreach (EnumItem entry in label.EnumItemList)
                {
                    if (entry.Id.ToString() == text)
                    {
                        return entry.Text;
                    }
                }
            }
            return text;
        }

        /// <summary>A button answers with the action in its Tag and closes the dialog window.</summary>
        private void btAnswer_Click(object sender, EventArgs e)
        {
            // The Tag holds an enumOnlineValidationAction, so the member name, such as "Upload",
            // is written before the form closes.
            WriteVariable(enumDataset.Variable, VAR.VarConnectUpdownload.ToString(), ((Control)sender).Tag.ToString());
            Form form = FindForm();
            if (form != null)
            {
                // Without a containing form the answer is still written, but nothing closes.
                form.Close();
            }
        }

        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.lblConnectUpDownload = new BaseLabel();
            this.lvValues = new ListView();
            this.panelButtons = new Panel();
            this.btConnectUpload = new BaseButton();
            this.btConnectDownload = new BaseButton();
            this.btDisconnect = new BaseButton();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            this.lblConnectUpDownload.Dock = DockStyle.Top;
            this.lblConnectUpDownload.Name = "lblConnectUpDownload";
            this.lblConnectUpDownload.Size = new Size(600, 48);
            this.lblConnectUpDownload.Text = "#ConnectUpDownload#";
            this.lblConnectUpDownload.TextAlign = ContentAlignment.MiddleLeft;
            this.lvValues.Columns.Add("Parameter", 220);
            this.lvValues.Columns.Add("DTM", 180);
            this.lvValues.Columns.Add("Device", 180);
            this.lvValues.Dock = DockStyle.Fill;
            this.lvValues.FullRowSelect = true;
            this.lvValues.Name = "lvValues";
            this.lvValues.View = View.Details;
            this.panelButtons.Controls.Add(this.btConnectUpload);
            this.panelButtons.Controls.Add(this.btConnectDownload);
            this.panelButtons.Controls.Add(this.btDisconnect);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Size = new Size(600, 50);
            this.btConnectUpload.Location = new Point(3, 8);
            this.btConnectUpload.Name = "btConnectUpload";
            this.btConnectUpload.OnlyLabelObserver = true;
            this.btConnectUpload.Size = new Size(180, 34);
            this.btConnectUpload.Text = "#Read from device#";
            this.btConnectUpload.Tag = enumOnlineValidationAction.Upload;
            this.btConnectUpload.Click += new EventHandler(this.btAnswer_Click);
            this.btConnectDownload.Location = new Point(189, 8);
            this.btConnectDownload.Name = "btConnectDownload";
            this.btConnectDownload.OnlyLabelObserver = true;
            this.btConnectDownload.Size = new Size(180, 34);
            this.btConnectDownload.Text = "#Write to device#";
            this.btConnectDownload.Tag = enumOnlineValidationAction.Download;
            this.btConnectDownload.Click += new EventHandler(this.btAnswer_Click);
            this.btDisconnect.Location = new Point(375, 8);
            this.btDisconnect.Name = "btDisconnect";
            this.btDisconnect.OnlyLabelObserver = true;
            this.btDisconnect.Size = new Size(180, 34);
            this.btDisconnect.Text = "#Cancel#";
            this.btDisconnect.Tag = enumOnlineValidationAction.Disconnect;
            this.btDisconnect.Click += new EventHandler(this.btAnswer_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.Controls.Add(this.lvValues);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.lblConnectUpDownload);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ctrlDisplayConnectUpDownload";
            this.Size = new Size(600, 300);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
