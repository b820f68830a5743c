/*
 * Binds a check box to a variable through the display manager. Initialize registers one
 * UIDataItem, and UIDataItem_Update then sets Checked, the label, handling, visibility and the
 * to-be-written flag from it. A user change reaches OnCheckedChanged, which can write 1 or 0. The
 * m_Updating flag keeps changes that come from the variable from being written back.
 * UpdateBackColor picks the colour from the flag and the checked state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI.Classes;
using SELBERO.DTM.General;

namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>
    /// A check box for a 0/1 variable: checked while the value is not 0; with WriteValueMode
    /// wvmImmediately a user change writes 1 or 0 at once. It shows the label as text or tool tip,
    /// follows handling and visibility and can show the to-be-written state.
    /// </summary>
    public class BaseCheckBox : CheckBox, IBaseVariableControl
    {
        #region Variables
        private IBaseDisplayManager m_DisplayManager;
        private ToolTip m_ToolTip;
        private Color m_BackColor;
        /// <summary>
        /// While set, this flag overrides both the checked and the unchecked colour.
        /// </summary>
        private bool m_HasToBeWritten;
        /// <summary>
        /// True only while Checked is being set from the variable, so that OnCheckedChanged does
        /// not write it back.
        /// </summary>
        private bool m_Updating;
        #endregion

        #region Properties
        public string VariableName { get; set; } = "";
        /// <summary>Back colour while checked (Empty: unchanged).</summary>
        public Color CheckedBackColor { get; set; } = Color.Empty;
        /// <summary>Back colour while not checked (Empty: unchanged).</summary>
        public Color UncheckedBackColor { get; set; } = Color.Empty;
        public bool ShowToBeWrittenState { get; set; } = true;
        public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.wvmImmediately;
        public enumLabelUsage LabelUsage { get; set; } = enumLabelUsage.Text;
        #endregion

        void IBaseVariableControl.Initialize(IBaseDisplayManager displaymanager)
        {
            // A control without a variable is never bound, and a second Initialize call is
            // ignored.
            if (VariableName == "" || m_DisplayManager != null)
            {
                return;
            }
            m_DisplayManager = displaymanager;
            // The designer colour is restored whenever the matching colour property is Empty.
            m_BackColor = BackColor;
            // The to-be-written state is observed only when ShowToBeWrittenState is set.
            displaymanager.AddUIDataItem(enumDataset.Variable, VariableName, UIDataItem_Update,
                ShowToBeWrittenState
                    ? new[] { enumVarAttribute.Value, enumVarAttribute.Label, enumVarAttribute.Handling, enumVarAttribute.IsVisible, enumVarAttribute.HasToBeWritten }
                    : new[] { enumVarAttribute.Value, enumVarAttribute.Label, enumVarAttribute.Handling, enumVarAttribute.IsVisible });
            UpdateBackColor();
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            if (IsDisposed)
            {
                return;
            }
            BaseControl.ShowHandlingAndValidity(this, item, attribute);
            switch (attribute)
            {
                case enumVarAttribute.Value:
                    m_Updating = true;
                    // Any non-zero value checks the box. For example, a value of 2 shows as
                    // checked and a user click then writes 0.
                    Checked = item.Value.ToInt() != 0;
                    m_Updating = false;
                    break;
                case enumVarAttribute.Label:
                    BaseControl.ShowLabel(this, LabelUsage, ref m_ToolTip, item.Label);
                    break;
                case enumVarAttribute.HasToBeWritten:
                    m_HasToBeWritten = item.HasToBeWritten;
                    UpdateBackColor();
                    break;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            UpdateBackColor();
            // Changes before Initialize and changes made by the variable update are not written,
            // and neither is any change unless WriteValueMode is wvmImmediately.
            if (!m_Updating && m_DisplayManager != null && WriteValueMode == enumWriteValueMode.wvmImmediately)
            {
                m_DisplayManager.WriteVariable(enumDataset.Variable, m_DisplayManager.WriteMenuName, VariableName, Checked ? 1 : 0);
            }
        }

        private void UpdateBackColor()
        {
            // Before Initialize, the designer's colours are left untouched.
            if (m_DisplayManager == null)
            {
                return;
            }
            Color color = Checked ? CheckedBackColor : UncheckedBackColor;
            // The to-be-written colour comes first, then the checked or unchecked colour, then the
            // original colour.
            BackColor = m_HasToBeWritten ? BaseControl.CCOLOR_TOBEWRITTEN : (color != Color.Empty ? color : m_BackColor);
        }
    }
}
