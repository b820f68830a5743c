using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI.Classes;

namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>A control that its display binds to DTM variables through a display manager.</summary>
    internal interface IBaseVariableControl
    {
        void Initialize(IBaseDisplayManager displaymanager);
    }

    /// <summary>
    /// A user control bound to DTM variables. Initialising it gives it its display manager, lets
    /// it register its variables (OnInitialised) and then initialises the bound controls inside
    /// it; writes go through the display manager.
    /// </summary>
    public class BaseControl : UserControl, IBaseVariableControl
    {
        /// <summary>Back colour of a value that is to be written to the device.</summary>
        internal static readonly Color CCOLOR_TOBEWRITTEN = Color.FromArgb(255, 226, 160);

        public IBaseDisplayManager DisplayManager { get; private set; }

        void IBaseVariableControl.Initialize(IBaseDisplayManager displaymanager)
        {
            Initialize(displaymanager);
        }

        /// <summary>Only the first call binds the control.</summary>
        internal void Initialize(IBaseDisplayManager displaymanager)
        {
            if (DisplayManager == null)
            {
                DisplayManager = displaymanager;
                OnInitialised();
                InitializeControls(Controls, displaymanager);
            }
        }
        private static void InitializeControls(Control.ControlCollection controls, IBaseDisplayManager displaymanager)
        {
            foreach (Control ctrl in controls)
            {
                IBaseVariableControl variablecontrol = ctrl as IBaseVariableControl;
                if (variablecontrol != null)
                {
                    variablecontrol.Initialize(displaymanager);
                }
                else
                {
                    InitializeControls(ctrl.Controls, displaymanager);
                }
            }
        }

        /// <summary>The control registers its variables with DisplayManager here.</summary>
        protected virtual void OnInitialised()
        {
        }

        public bool WriteVariable(enumDataset dataset, string variable, object value)
        {
            return DisplayManager != null && WriteVariable(dataset, DisplayManager.WriteMenuName, variable, value);
        }
        public bool WriteVariable(enumDataset dataset, string menuname, string variable, object value)
        {
            return DisplayManager != null && DisplayManager.WriteVariable(dataset, menuname, variable, value);
        }

        /// <summary>A control follows its variable's handling (read-only: disabled) and validity (visibility).</summary>
        internal static void ShowHandlingAndValidity(Control ctrl, UIDataItem item, enumVarAttribute attribute)
        {
            if (attribute == enumVarAttribute.Handling)
            {
                ctrl.Enabled = item.Handling == enumHandling.ReadWrite;
            }
            else if (attribute == enumVarAttribute.IsVisible)
            {
                ctrl.Visible = item.IsVisible;
            }
        }

        /// <summary>Shows a variable's label as the control's text or tool tip.</summary>
        internal static void ShowLabel(Control ctrl, enumLabelUsage usage, ref ToolTip tooltip, string label)
        {
            if (usage == enumLabelUsage.ToolTip)
            {
                if (tooltip == null)
                {
                    tooltip = new ToolTip();
                }
                tooltip.SetToolTip(ctrl, label);
            }
            else
            {
                ctrl.Text = label;
            }
        }
    }
}
