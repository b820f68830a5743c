/*
 * Shows one drop-down editor for the transmitted message group on a 472 by 44 page.
 * InitializeComponent builds and places the editor, and the constructor then only sets the help
 * topic.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SELBERO.PF.MWC25M.Dtm;

using SELBERO.PF.BaseUi.UI.Display;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Display page with a single drop-down that selects the message group the sensor transmits;
	/// any change is written to the device immediately.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplaySensorConfigurationJ1938PGN : ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;

        private SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl VarTransmitPGN;
        private int m_BeamWidthId = 0;
        /// <summary>
        /// Uses the parameterless base constructor, so no display name is handed to the base class
        /// here.
        /// </summary>
        public ctrlDisplaySensorConfigurationJ1938PGN()
        {
            InitializeComponent();
            // Help topic path that the help system opens for this page.
            HelpContextId = "html\\DisplayConfigurationCANJ1939.html";
        }   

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
        /// Builds the editor while layout is suspended, adds it, and moves it to child index 0 so
        /// it sits ahead of any other children. ResumeLayout(false) leaves the layout pass to a
        /// later call.
        /// </summary>
        private void InitializeComponent()
        {
            this.VarTransmitPGN = new SELBERO.PF.MWC25M.UI.Controls.ctrlDTMVariableControl();
            this.SuspendLayout();
            // 
            // VarTransmitPGN
            // 
            this.VarTransmitPGN.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VarTransmitPGN.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VarTransmitPGN.LabelWidth = 220;
            this.VarTransmitPGN.Location = new System.Drawing.Point(3, 7);
            this.VarTransmitPGN.Name = "VarTransmitPGN";
            this.VarTransmitPGN.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.sdkseiNoTranslation;
            this.VarTransmitPGN.ShowToBeWrittenState = false;
            this.VarTransmitPGN.Size = new System.Drawing.Size(459, 26);
            this.VarTransmitPGN.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.NotVisible;
            this.VarTransmitPGN.TabIndex = 0;
            this.VarTransmitPGN.Text = "#TransmitPGN#";
            this.VarTransmitPGN.UnitsValue = "#ms#";
            this.VarTransmitPGN.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.VarTransmitPGN.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmImmediately;
            // 
            // ctrlDisplaySensorConfigurationJ1938PGN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.VarTransmitPGN);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplaySensorConfigurationJ1938PGN";
            this.Size = new System.Drawing.Size(472, 44);
            this.Controls.SetChildIndex(this.VarTransmitPGN, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
