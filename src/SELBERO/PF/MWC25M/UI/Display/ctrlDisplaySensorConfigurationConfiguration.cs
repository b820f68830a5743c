/*
 * Shows one DTM variable, the LED configuration, as a drop-down list that writes a new choice
 * immediately, inside a scrollable panel built on the base display control.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SELBERO.PF.MWC25M.Dtm;

using SELBERO.PF.BaseUi.UI.Display;

namespace SELBERO.PF.MWC25M.UI.Display
{
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplaySensorConfigurationConfiguration : ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;

        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarLEDConfiguration;
        private int m_BeamWidthId = 0;
        public ctrlDisplaySensorConfigurationConfiguration() : base(VAR.DisplaySensorConfigurationConfiguration.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplayConfigurationLED.html";
            // Bound after InitializeComponent because only that call creates the child control;
            // assigning it earlier would dereference a null field.
            ctrlVarLEDConfiguration.VariableName = VAR.VarLEDConfiguration.ToString();
        }   

        protected override void Dispose(bool disposing)
        {
            // Child controls are released by the base disposal; only the designer container is
            // handled here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.ctrlVarLEDConfiguration = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.SuspendLayout();
            // 
            // ctrlVarLEDConfiguration
            // 
            this.ctrlVarLEDConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarLEDConfiguration.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarLEDConfiguration.LabelWidth = 220;
            this.ctrlVarLEDConfiguration.Location = new System.Drawing.Point(3, 7);
            this.ctrlVarLEDConfiguration.Name = "ctrlVarLEDConfiguration";
            this.ctrlVarLEDConfiguration.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarLEDConfiguration.ShowToBeWrittenState = false;
            this.ctrlVarLEDConfiguration.Size = new System.Drawing.Size(335, 26);
            this.ctrlVarLEDConfiguration.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarLEDConfiguration.TabIndex = 0;
            this.ctrlVarLEDConfiguration.Text = "#LEDConfiguration#";
            this.ctrlVarLEDConfiguration.UnitsValue = "#ms#";
            this.ctrlVarLEDConfiguration.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.ctrlVarLEDConfiguration.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlDisplaySensorConfigurationConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.ctrlVarLEDConfiguration);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplaySensorConfigurationConfiguration";
            this.Size = new System.Drawing.Size(349, 44);
            this.Controls.SetChildIndex(this.ctrlVarLEDConfiguration, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
