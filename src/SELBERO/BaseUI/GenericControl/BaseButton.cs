using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI.Classes;
using SELBERO.DTM.General;

namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>
    /// A button for an action variable: a press writes the variable even when its value is
    /// unchanged, so the DTM runs the action each time. It shows the label as text or tool tip
    /// and follows handling and visibility; with OnlyLabelObserver it only shows the label.
    /// </summary>
    public class BaseButton : Button, IBaseVariableControl
    {
        #region Variables
        private IBaseDisplayManager m_DisplayManager;
        private UIDataItem m_Item;
        private ToolTip m_ToolTip;
        private Color m_BackColor;
        #endregion

        #region Properties
        public string VariableName { get; set; } = "";
        public enumLabelUsage LabelUsage { get; set; } = enumLabelUsage.Text;
        public bool OnlyLabelObserver { get; set; }
        /// <summary>Back colour while the variable is read-only (Empty: unchanged).</summary>
        public Color ReadOnlyColor { get; set; } = Color.Empty;
        /// <summary>Back colour while the variable's value is not 0 (Empty: unchanged).</summary>
        public Color ValueColor { get; set; } = Color.Empty;
        #endregion

        void IBaseVariableControl.Initialize(IBaseDisplayManager displaymanager)
        {
            if (VariableName == "" || m_DisplayManager != null)
            {
                return;
            }
            m_DisplayManager = displaymanager;
            m_BackColor = BackColor;
            var attributelist = new List<enumVarAttribute> { enumVarAttribute.Label };
            if (!OnlyLabelObserver)
            {
                attributelist.AddRange(new[] { enumVarAttribute.Value, enumVarAttribute.Handling, enumVarAttribute.IsVisible });
            }
            m_Item = displaymanager.AddUIDataItem(enumDataset.Variable, VariableName, UIDataItem_Update, attributelist.ToArray());
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            if (IsDisposed)
            {
                return;
            }
            BaseControl.ShowHandlingAndValidity(this, item, attribute);
            if (attribute == enumVarAttribute.Label)
            {
                BaseControl.ShowLabel(this, LabelUsage, ref m_ToolTip, item.Label);
            }
            else if (attribute == enumVarAttribute.Value || attribute == enumVarAttribute.Handling)
            {
                Color color = m_BackColor;
                if (item.Handling == enumHandling.ReadOnly && ReadOnlyColor != Color.Empty)
                {
                    color = ReadOnlyColor;
                }
                else if (item.Value.ToInt() != 0 && ValueColor != Color.Empty)
                {
                    color = ValueColor;
                }
                BackColor = color;
            }
        }

        /// <summary>The page's Click handlers run first, then the action variable is written.</summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_Item != null && !OnlyLabelObserver)
            {
                m_DisplayManager.WriteVariable(enumDataset.Variable, m_DisplayManager.WriteMenuName, VariableName, m_Item.Value ?? 0);
            }
        }
    }
}
