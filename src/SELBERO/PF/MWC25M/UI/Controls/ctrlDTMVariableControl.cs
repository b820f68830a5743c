/*
 * Binds one row editor to a DTM variable through DisplayManager. On initialisation it subscribes
 * to the variable's attributes, and each reported attribute updates the label, enablement,
 * visibility, unit, item list, value or to-be-written colouring. ShowValue copies the current
 * value into both the text box and the combo while m_Updating is set, so those programmatic
 * changes are never written back. User edits reach WriteValue from a committed combo selection,
 * from Enter in the text box or from leaving it. WriteValue skips unchanged values and redisplays
 * the current value when the write fails. Properties set before initialisation decide which
 * attributes are subscribed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.BaseUI.GenericControl;

namespace SELBERO.PF.MWC25M.UI.Controls
{
    /// <summary>
    /// One DTM variable in a row: its label, a drop-down of its value list (VariableControlType
    /// ComboBox) or a text entry (any other type), its unit and a status field. It shows the DTM
    /// value with its handling, visibility and to-be-written state; with WriteValueMode
    /// wvmImmediately a completed change (a selection, Enter or leaving the entry) is written to
    /// the DTM value at once. Without a VariableName the control's Name is the variable.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDTMVariableControl : BaseControl
    {
        #region Variables
        private Label lblLabel;
        private ComboBox cmbValue;
        private TextBox txtValue;
        private Label lblUnit;
        private Label lblStatus;

        /// <summary>
        /// Null until the first attribute report, and WriteValue does nothing while it is null.
        /// </summary>
        private UIDataItem m_Item;
        private string m_VariableName = "";
        private string m_UnitsValue = "";
        private bool m_UnitsVisible;
        /// <summary>
        /// True while the control itself changes the entries, so WriteValue ignores those changes.
        /// </summary>
        private bool m_Updating;
        private enumVariableControlType m_VariableControlType = enumVariableControlType.ComboBox;
        private enumStatusVisibilty m_StatusVisible = enumStatusVisibilty.Visible;
        #endregion

        public ctrlDTMVariableControl()
        {
            InitializeComponent();
        }

        #region Properties
        public string VariableName
        {
            // An empty or unset name falls back to the control's Name.
            get { return m_VariableName != "" ? m_VariableName : Name; }
            set { m_VariableName = value ?? ""; }
        }
        /// <summary>The label shown until the variable's label arrives.</summary>
        public override string Text
        {
            // lblLabel is null until InitializeComponent runs, so a Text set before then goes to
            // the base control.
            get { return lblLabel != null ? lblLabel.Text : base.Text; }
            set
            {
                if (lblLabel != null)
                {
                    lblLabel.Text = value;
                }
                else
                {
                    base.Text = value;
                }
            }
        }
        public ComboBoxStyle DropDownStyle
        {
            get { return cmbValue.DropDownStyle; }
            set { cmbValue.DropDownStyle = value; }
        }
        public int LabelWidth
        {
            get { return lblLabel.Width; }
            set { lblLabel.Width = value; }
        }
        public enumSDKShowEnumItems ShowEnumItems { get; set; } = enumSDKShowEnumItems.OnlyTextValue;
        /// <summary>Colours the entry while the value is to be written.</summary>
        public bool ShowToBeWrittenState { get; set; } = true;
        /// <summary>The status field shows the to-be-written state (Visible), stays empty (VisibleNotSupported) or is hidden.</summary>
        public enumStatusVisibilty StatusVisible
        {
            get { return m_StatusVisible; }
            set
            {
                m_StatusVisible = value;
                // VisibleNotSupported keeps the field shown, but UIDataItem_Update colours it only
                // for Visible.
                lblStatus.Visible = value != enumStatusVisibilty.NotVisible;
            }
        }
        public enumVariableControlType VariableControlType
        {
            get { return m_VariableControlType; }
            set
            {
                m_VariableControlType = value;
                cmbValue.Visible = value == enumVariableControlType.ComboBox;
                // Exactly one of the two entries is visible at a time.
                txtValue.Visible = !cmbValue.Visible;
            }
        }
        public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.wvmImmediately;
        public int MaxLength
        {
            get { return txtValue.MaxLength; }
            set { txtValue.MaxLength = value; }
        }
        public bool UnitsVisible
        {
            get { return m_UnitsVisible; }
            set
            {
                m_UnitsVisible = value;
                lblUnit.Visible = value;
            }
        }
        /// <summary>The unit shown while the variable has none.</summary>
        public string UnitsValue
        {
            get { return m_UnitsValue; }
            set
            {
                m_UnitsValue = value ?? "";
                lblUnit.Text = m_UnitsValue;
            }
        }
        #endregion

        #region Methods
        protected override void OnInitialised()
        {
            base.OnInitialised();
            // The attribute list is fixed here, so changing VariableControlType or StatusVisible
            // later adds no ValidEnumItemList or HasToBeWritten subscription.
            var attributelist = new List<enumVarAttribute> { enumVarAttribute.Label, enumVarAttribute.Value, enumVarAttribute.Handling, enumVarAttribute.IsVisible, enumVarAttribute.Unit };
            if (m_VariableControlType == enumVariableControlType.ComboBox)
            {
                attributelist.Add(enumVarAttribute.ValidEnumItemList);
            }
            // Either colouring target needs HasToBeWritten, so one flag is enough to subscribe.
            if (ShowToBeWrittenState || m_StatusVisible == enumStatusVisibilty.Visible)
            {
                attributelist.Add(enumVarAttribute.HasToBeWritten);
            }
            DisplayManager.AddUIDataItem(enumDataset.Variable, VariableName, UIDataItem_Update, attributelist.ToArray());
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            // Reports can still arrive after the control is disposed, and touching its child
            // controls then would fail.
            if (IsDisposed)
            {
                return;
            }
            // The first reports come while AddUIDataItem runs, before it returns the item.
            m_Item = item;
            switch (attribute)
            {
                case enumVarAttribute.Label:
                    lblLabel.Text = item.Label;
                    break;
                case enumVarAttribute.ValidEnumItemList:
                    // The list is rebuilt under m_Updating. ShowValue then reselects the current
                    // value, because clearing drops the selection.
                    m_Updating = true;
                    cmbValue.Items.Clear();
                    foreach (EnumItem enumitem in item.ValidEnumItemList)
                    {
                        // Ids are stored as invariant strings so they compare with ValueText of
                        // the value: Id 3 becomes "3", which matches a value of 3.
                        cmbValue.Items.Add(new ComboItem(enumitem.Text, enumitem.Id.ToString(CultureInfo.InvariantCulture)));
                    }
                    m_Updating = false;
                    ShowValue();
                    break;
                case enumVarAttribute.Value:
                    ShowValue();
                    break;
                case enumVarAttribute.Handling:
                    // The combo is enabled only for ReadWrite, while the text box becomes
                    // read-only only for ReadOnly, so any other handling leaves the text box
                    // editable.
                    cmbValue.Enabled = item.Handling == enumHandling.ReadWrite;
                    txtValue.ReadOnly = item.Handling == enumHandling.ReadOnly;
                    break;
                case enumVarAttribute.IsVisible:
                    Visible = item.IsVisible;
                    break;
                case enumVarAttribute.Unit:
                    // An empty unit from the variable falls back to UnitsValue.
                    lblUnit.Text = item.Unit != "" ? item.Unit : m_UnitsValue;
                    break;
                case enumVarAttribute.HasToBeWritten:
                    // The entry colour needs ShowToBeWrittenState and the status colour needs
                    // StatusVisible set to Visible; each is checked separately.
                    Color color = item.HasToBeWritten && ShowToBeWrittenState ? CCOLOR_TOBEWRITTEN : SystemColors.Window;
                    cmbValue.BackColor = color;
                    txtValue.BackColor = color;
                    lblStatus.BackColor = item.HasToBeWritten && m_StatusVisible == enumStatusVisibilty.Visible ? CCOLOR_TOBEWRITTEN : Color.Transparent;
                    break;
            }
        }

        private static string ValueText(object value)
        {
            // Uses the invariant culture so 1.5 gives "1.5" whatever the UI culture is; null gives
            // "".
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private void ShowValue()
        {
            m_Updating = true;
            string value = ValueText(m_Item.Value);
            txtValue.Text = value;
            // Clearing first means a value missing from the list shows no selection rather than
            // the previous one.
            cmbValue.SelectedIndex = -1;
            foreach (ComboItem comboitem in cmbValue.Items)
            {
                if (comboitem.ItemValue == value)
                {
                    cmbValue.SelectedItem = comboitem;
                    break;
                }
            }
            m_Updating = false;
        }

        /// <summary>A value the variable refuses shows the variable's value again.</summary>
        private void WriteValue(string value)
        {
            // Returns when nothing is bound, during programmatic updates, when the mode is not
            // immediate, or when the text equals the current value, such as "5" for a value of 5.
            if (m_Item == null || m_Updating || WriteValueMode != enumWriteValueMode.wvmImmediately || value == ValueText(m_Item.Value))
            {
                return;
            }
            if (!WriteVariable(enumDataset.Variable, VariableName, value))
            {
                // Shows the current value again in place of the rejected entry.
                ShowValue();
            }
        }
        #endregion

        #region Eventhandlers
        private void cmbValue_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboItem comboitem = cmbValue.SelectedItem as ComboItem;
            if (comboitem != null)
            {
                WriteValue(comboitem.ItemValue);
            }
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps Enter from being passed on as a key press after the write.
                e.SuppressKeyPress = true;
                WriteValue(txtValue.Text);
            }
        }

        private void txtValue_Validated(object sender, EventArgs e)
        {
            // Raised when focus leaves and validation succeeds, so moving away from the entry
            // commits it like Enter.
            WriteValue(txtValue.Text);
        }
        #endregion

        #region GUI
        /// <summary>
        /// Docking runs in reverse order of adding. lblLabel docks left first, lblStatus takes the
        /// right edge, lblUnit sits just inside it, and the two entries fill the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLabel = new Label();
            this.cmbValue = new ComboBox();
            this.txtValue = new TextBox();
            this.lblUnit = new Label();
            this.lblStatus = new Label();
            this.SuspendLayout();
            //
            // lblLabel
            //
            this.lblLabel.AutoEllipsis = true;
            this.lblLabel.Dock = DockStyle.Left;
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.lblLabel.UseMnemonic = false;
            this.lblLabel.Width = 150;
            //
            // cmbValue
            //
            this.cmbValue.Dock = DockStyle.Fill;
            this.cmbValue.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbValue.Name = "cmbValue";
            this.cmbValue.SelectionChangeCommitted += new EventHandler(this.cmbValue_SelectionChangeCommitted);
            //
            // txtValue
            //
            this.txtValue.Dock = DockStyle.Fill;
            this.txtValue.Name = "txtValue";
            this.txtValue.Visible = false;
            this.txtValue.KeyDown += new KeyEventHandler(this.txtValue_KeyDown);
            this.txtValue.Validated += new EventHandler(this.txtValue_Validated);
            //
            // lblUnit
            //
            this.lblUnit.Dock = DockStyle.Right;
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Padding = new Padding(4, 0, 0, 0);
            this.lblUnit.TextAlign = ContentAlignment.MiddleLeft;
            this.lblUnit.Visible = false;
            this.lblUnit.Width = 50;
            //
            // lblStatus
            //
            this.lblStatus.Dock = DockStyle.Right;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Width = 12;
            //
            // ctrlDTMVariableControl
            //
            this.Controls.Add(this.cmbValue);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblLabel);
            this.Name = "ctrlDTMVariableControl";
            this.Size = new Size(400, 26);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
