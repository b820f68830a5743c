/*
 * Lays out eight device-variable editors for measurement evaluation on one scrollable page.
 * InitializeComponent creates and places them, and the constructor then binds each one to a device
 * variable by name. The three selection controls use 587-pixel rows at the top. The five numeric
 * fields sit in pairs at x 3 and x 428 from y 115 down, except the rate, which stands alone at y
 * 191. Each numeric field accepts at most 8 typed characters and shows its units.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SELBERO.PF.MWC25M.Dtm;

using SELBERO.PF.BaseUi.UI.Display;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Display page for measurement evaluation. Every control writes immediately, so each edit
	/// reaches the device without a separate apply step.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplaySensorConfigurationEvaluation : ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Field order is not screen order: TabIndex runs 0 to 7 as mode, filter mode, filter
        /// strength, foreground, background, minimum velocity, maximum velocity, then rate.
        /// </summary>
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarForegroundSuppression;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarFilterMode;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarMeasurementRate;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarBackgroundSuppression;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarFilterStrength;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarMaxVelocitySuppression;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarMinVelocitySuppression;
        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl ctrlVarMeasurementMode;
 
        /// <summary>
        /// The base receives this page's display name as the enumeration member's text.
        /// </summary>
        public ctrlDisplaySensorConfigurationEvaluation() : base(VAR.DisplaySensorConfigurationEvaluation.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplayConfigurationSensor.html";

            // These bindings depend on InitializeComponent having created the controls first. Each
            // control's VariableName must match a device variable name, which is taken from VAR so
            // it cannot drift from the enumeration. The drop-down controls are mode, filter type
            // and strength; the range and velocity suppression limits and the rate use min/max
            // entry.
            ctrlVarMeasurementMode.VariableName = VAR.VarMeasurementMode.ToString();
            ctrlVarFilterMode.VariableName      = VAR.VarFilterMode.ToString();
            ctrlVarFilterStrength.VariableName  = VAR.VarFilterStrength.ToString();
            ctrlVarForegroundSuppression.VariableName = VAR.VarForegroundSuppression.ToString();
            ctrlVarBackgroundSuppression.VariableName = VAR.VarBackgroundSuppression.ToString();
            ctrlVarMinVelocitySuppression.VariableName = VAR.VarMinVelocitySuppression.ToString();
            ctrlVarMaxVelocitySuppression.VariableName = VAR.VarMaxVelocitySuppression.ToString();
            ctrlVarMeasurementRate.VariableName = VAR.VarMeasurementRate.ToString();
           
        }   

        /// <summary>
        /// The editors live in Controls, so base.Dispose releases them; components is disposed only
        /// when it has been set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// Controls are added in one order and then each is moved to child index 0 in reverse
        /// order. This leaves them in their add order but ahead of any child controls already on
        /// the page. Layout stays suspended until all eight are configured.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrlVarMeasurementMode = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarForegroundSuppression = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarFilterMode = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarMeasurementRate = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarBackgroundSuppression = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarFilterStrength = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarMaxVelocitySuppression = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.ctrlVarMinVelocitySuppression = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.SuspendLayout();
            // 
            // ctrlVarMeasurementMode
            // 
            this.ctrlVarMeasurementMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarMeasurementMode.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarMeasurementMode.LabelWidth = 220;
            this.ctrlVarMeasurementMode.Location = new System.Drawing.Point(3, 9);
            this.ctrlVarMeasurementMode.Name = "ctrlVarMeasurementMode";
            this.ctrlVarMeasurementMode.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarMeasurementMode.ShowToBeWrittenState = false;
            this.ctrlVarMeasurementMode.Size = new System.Drawing.Size(587, 26);
            this.ctrlVarMeasurementMode.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarMeasurementMode.TabIndex = 0;
            this.ctrlVarMeasurementMode.Text = "#MeasurementMode#";
            this.ctrlVarMeasurementMode.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.ctrlVarMeasurementMode.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarForegroundSuppression
            // 
            this.ctrlVarForegroundSuppression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarForegroundSuppression.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarForegroundSuppression.LabelWidth = 220;
            this.ctrlVarForegroundSuppression.Location = new System.Drawing.Point(3, 115);
            this.ctrlVarForegroundSuppression.MaxLength = 8;
            this.ctrlVarForegroundSuppression.Name = "ctrlVarForegroundSuppression";
            this.ctrlVarForegroundSuppression.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarForegroundSuppression.ShowToBeWrittenState = false;
            this.ctrlVarForegroundSuppression.Size = new System.Drawing.Size(354, 32);
            this.ctrlVarForegroundSuppression.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarForegroundSuppression.TabIndex = 3;
            this.ctrlVarForegroundSuppression.Text = "#ForegroundSuppression#";
            this.ctrlVarForegroundSuppression.UnitsVisible = true;
            this.ctrlVarForegroundSuppression.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.NumericUpDown;
            this.ctrlVarForegroundSuppression.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarFilterMode
            // 
            this.ctrlVarFilterMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarFilterMode.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarFilterMode.LabelWidth = 220;
            this.ctrlVarFilterMode.Location = new System.Drawing.Point(3, 41);
            this.ctrlVarFilterMode.Name = "ctrlVarFilterMode";
            this.ctrlVarFilterMode.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarFilterMode.ShowToBeWrittenState = false;
            this.ctrlVarFilterMode.Size = new System.Drawing.Size(587, 26);
            this.ctrlVarFilterMode.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarFilterMode.TabIndex = 1;
            this.ctrlVarFilterMode.Text = "#FilterMode#";
            this.ctrlVarFilterMode.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.ctrlVarFilterMode.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarMeasurementRate
            // 
            this.ctrlVarMeasurementRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarMeasurementRate.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarMeasurementRate.LabelWidth = 220;
            this.ctrlVarMeasurementRate.Location = new System.Drawing.Point(3, 191);
            this.ctrlVarMeasurementRate.MaxLength = 8;
            this.ctrlVarMeasurementRate.Name = "ctrlVarMeasurementRate";
            this.ctrlVarMeasurementRate.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarMeasurementRate.ShowToBeWrittenState = false;
            this.ctrlVarMeasurementRate.Size = new System.Drawing.Size(354, 32);
            this.ctrlVarMeasurementRate.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarMeasurementRate.TabIndex = 7;
            this.ctrlVarMeasurementRate.Text = "#MeasurementRate#";
            this.ctrlVarMeasurementRate.UnitsVisible = true;
            this.ctrlVarMeasurementRate.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.NumericUpDown;
            this.ctrlVarMeasurementRate.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarBackgroundSuppression
            // 
            this.ctrlVarBackgroundSuppression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarBackgroundSuppression.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarBackgroundSuppression.LabelWidth = 220;
            this.ctrlVarBackgroundSuppression.Location = new System.Drawing.Point(428, 115);
            this.ctrlVarBackgroundSuppression.MaxLength = 8;
            this.ctrlVarBackgroundSuppression.Name = "ctrlVarBackgroundSuppression";
            this.ctrlVarBackgroundSuppression.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarBackgroundSuppression.ShowToBeWrittenState = false;
            this.ctrlVarBackgroundSuppression.Size = new System.Drawing.Size(350, 32);
            this.ctrlVarBackgroundSuppression.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarBackgroundSuppression.TabIndex = 4;
            this.ctrlVarBackgroundSuppression.Text = "#BackgroundSuppression#";
            this.ctrlVarBackgroundSuppression.UnitsVisible = true;
            this.ctrlVarBackgroundSuppression.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.NumericUpDown;
            this.ctrlVarBackgroundSuppression.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarFilterStrength
            // 
            this.ctrlVarFilterStrength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarFilterStrength.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarFilterStrength.LabelWidth = 220;
            this.ctrlVarFilterStrength.Location = new System.Drawing.Point(3, 73);
            this.ctrlVarFilterStrength.Name = "ctrlVarFilterStrength";
            this.ctrlVarFilterStrength.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarFilterStrength.ShowToBeWrittenState = false;
            this.ctrlVarFilterStrength.Size = new System.Drawing.Size(587, 26);
            this.ctrlVarFilterStrength.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarFilterStrength.TabIndex = 2;
            this.ctrlVarFilterStrength.Text = "#FilterStrength#";
            this.ctrlVarFilterStrength.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.ctrlVarFilterStrength.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarMaxVelocitySuppression
            // 
            this.ctrlVarMaxVelocitySuppression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarMaxVelocitySuppression.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarMaxVelocitySuppression.LabelWidth = 220;
            this.ctrlVarMaxVelocitySuppression.Location = new System.Drawing.Point(428, 153);
            this.ctrlVarMaxVelocitySuppression.MaxLength = 8;
            this.ctrlVarMaxVelocitySuppression.Name = "ctrlVarMaxVelocitySuppression";
            this.ctrlVarMaxVelocitySuppression.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarMaxVelocitySuppression.ShowToBeWrittenState = false;
            this.ctrlVarMaxVelocitySuppression.Size = new System.Drawing.Size(350, 32);
            this.ctrlVarMaxVelocitySuppression.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarMaxVelocitySuppression.TabIndex = 6;
            this.ctrlVarMaxVelocitySuppression.Text = "#MaxVelocitySuppression#";
            this.ctrlVarMaxVelocitySuppression.UnitsVisible = true;
            this.ctrlVarMaxVelocitySuppression.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.NumericUpDown;
            this.ctrlVarMaxVelocitySuppression.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlVarMinVelocitySuppression
            // 
            this.ctrlVarMinVelocitySuppression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarMinVelocitySuppression.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlVarMinVelocitySuppression.LabelWidth = 220;
            this.ctrlVarMinVelocitySuppression.Location = new System.Drawing.Point(3, 153);
            this.ctrlVarMinVelocitySuppression.MaxLength = 8;
            this.ctrlVarMinVelocitySuppression.Name = "ctrlVarMinVelocitySuppression";
            this.ctrlVarMinVelocitySuppression.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.ctrlVarMinVelocitySuppression.ShowToBeWrittenState = false;
            this.ctrlVarMinVelocitySuppression.Size = new System.Drawing.Size(354, 32);
            this.ctrlVarMinVelocitySuppression.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.ctrlVarMinVelocitySuppression.TabIndex = 5;
            this.ctrlVarMinVelocitySuppression.Text = "#MinVelocitySuppression#";
            this.ctrlVarMinVelocitySuppression.UnitsVisible = true;
            this.ctrlVarMinVelocitySuppression.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.NumericUpDown;
            this.ctrlVarMinVelocitySuppression.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlDisplaySensorConfigurationEvaluation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.ctrlVarMaxVelocitySuppression);
            this.Controls.Add(this.ctrlVarMinVelocitySuppression);
            this.Controls.Add(this.ctrlVarFilterStrength);
            this.Controls.Add(this.ctrlVarBackgroundSuppression);
            this.Controls.Add(this.ctrlVarMeasurementRate);
            this.Controls.Add(this.ctrlVarForegroundSuppression);
            this.Controls.Add(this.ctrlVarMeasurementMode);
            this.Controls.Add(this.ctrlVarFilterMode);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplaySensorConfigurationEvaluation";
            this.Size = new System.Drawing.Size(781, 240);
            this.Controls.SetChildIndex(this.ctrlVarFilterMode, 0);
            this.Controls.SetChildIndex(this.ctrlVarMeasurementMode, 0);
            this.Controls.SetChildIndex(this.ctrlVarForegroundSuppression, 0);
            this.Controls.SetChildIndex(this.ctrlVarMeasurementRate, 0);
            this.Controls.SetChildIndex(this.ctrlVarBackgroundSuppression, 0);
            this.Controls.SetChildIndex(this.ctrlVarFilterStrength, 0);
            this.Controls.SetChildIndex(this.ctrlVarMinVelocitySuppression, 0);
            this.Controls.SetChildIndex(this.ctrlVarMaxVelocitySuppression, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
