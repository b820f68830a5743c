using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.General;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;

namespace SELBERO.PF.MWC25M.UI
{
    /// <summary>
    /// The log settings dialog (function 400), which the log settings button opens modally after
    /// it saved the settings. Its page shows the log variables in a column; a field the log mode
    /// hides leaves no gap. OK keeps the values, Cancel restores the saved ones, and both close the
    /// dialog window.
    /// </summary>
    [ComVisible(true)]
    [Guid(DtmConsts.CGUI_CLASSID_LOGSETTINGS)]
    [ProgId(DtmConsts.CGUI_PROGID_LOGSETTINGS)]
    public class ctrlLogSettings : FDTCWSDKGuiContainer
    {
        private ctrlBaseDisplayControl m_Page;
        private FlowLayoutPanel panelVariables;
        private FlowLayoutPanel panelButtons;

        public ctrlLogSettings()
        {
            Name = "ctrlLogSettings";
            BackColor = UiConsts.CCOLOR_BACKCOLOR;
            Font = new Font("Arial", 9.75F);
            m_Page = new ctrlBaseDisplayControl(VAR.DisplayLogSettings.ToString()) { Dock = DockStyle.Fill };
            panelVariables = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(6) };
            panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 46, Padding = new Padding(6, 3, 6, 3) };

            AddVariable(VAR.VarLogFilename, enumVariableControlType.TextBox);
            AddVariable(VAR.VarLogMode, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogDateMode, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogTimeInterval, enumVariableControlType.NumericUpDown);
            AddVariable(VAR.VarLogToleranceMode, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogToleranceValue, enumVariableControlType.NumericUpDown);
            AddVariable(VAR.VarLogToleranceUnit, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogLimitMode, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogLimitValue, enumVariableControlType.NumericUpDown);
            AddVariable(VAR.VarLogLimitTrigger, enumVariableControlType.ComboBox);
            AddVariable(VAR.VarLogBefore, enumVariableControlType.NumericUpDown);
            AddVariable(VAR.VarLogAfter, enumVariableControlType.NumericUpDown);
            // Right to left: Cancel is the outer button.
            AddButton(VAR.ButtonLogCancel);
            AddButton(VAR.ButtonLogOK);

            m_Page.Controls.Add(panelVariables);
            m_Page.Controls.Add(panelButtons);
            Controls.Add(m_Page);
        }

        /// <summary>A row whose entry is written to the DTM value as soon as it is complete.</summary>
        private void AddVariable(VAR var, enumVariableControlType type)
        {
            panelVariables.Controls.Add(new ctrlDTMVariableControl
            {
                Name = "ctrl" + var,
                VariableName = var.ToString(),
                Text = "#" + var + "#",
                VariableControlType = type,
                LabelWidth = 220,
                Size = new Size(520, 26),
                Margin = new Padding(3, 3, 3, 6),
                StatusVisible = enumStatusVisibilty.NotVisible,
                ShowToBeWrittenState = false,
                UnitsVisible = true,
                WriteValueMode = enumWriteValueMode.wvmImmediately
            });
        }

        private void AddButton(VAR var)
        {
            var button = new BaseButton { Name = "bt" + var, VariableName = var.ToString(), Text = "#" + var + "#", Size = new Size(110, 34), BackColor = Color.White, UseVisualStyleBackColor = false };
            button.Click += new EventHandler(button_Click);
            panelButtons.Controls.Add(button);
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            ((IBaseVariableManager)m_Page).InitializeControl(this);
            ((IBaseVariableManager2)m_Page).OnConnectionStatusChange(Connected);
            ((IBaseVariableManager2)m_Page).OnLanguageIdChange(CurrentLanguageId);
        }

        /// <summary>
        /// The button writes its action variable after its Click handlers, so the window closes
        /// once that is done.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(CloseForm));
        }

        private void CloseForm()
        {
            Form form = FindForm();
            if (form != null)
            {
                form.Close();
            }
        }
    }
}
