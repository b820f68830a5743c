/*
 * Builds one page with two groups. Under a general heading come device identity rows read from the
 * Online dataset and three editable tag fields. Under a detail heading come revision, product and
 * operation-hour rows. InitializeComponent places the headings and tag controls at fixed
 * positions, and the constructor binds them to VAR names and inserts the value rows at fixed
 * points between them.
 */
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Display page of the sensor information, grouped as the print tree groups it: the general
	/// information (identity read from the device, and the tags, which are DTM values written to
	/// the device) and the details.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplaySensorInformation : ctrlBaseDisplayControl
    {
        private BaseLabel lblGeneralInformation;
        private ctrlDTMVariableControl ctrlVarFunctionTag;
        private ctrlDTMVariableControl ctrlVarLocationTag;
        private ctrlDTMVariableControl ctrlVarApplicationTag;
        private BaseLabel lblDetailInformation;

        public ctrlDisplaySensorInformation() : base(VAR.DisplaySensorInformation.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplaySensorInformation.html";

            lblGeneralInformation.VariableName = VAR.LabelGeneralInformation.ToString();
            ctrlDTMValueControl.AddRows(this, new Point(3, 32), enumDataset.Online,
                VAR.VarDeviceManufacturer, VAR.VarDeviceName, VAR.VarDeviceFamily, VAR.VarDevicePartNumber, VAR.VarDeviceSerial);
            // The tags are text boxes at y 162, 188 and 214, below the first group's rows;
            // positions are fixed, so more rows above mean moving them.
            ctrlVarFunctionTag.VariableName = VAR.VarFunctionTag.ToString();
            ctrlVarLocationTag.VariableName = VAR.VarLocationTag.ToString();
            ctrlVarApplicationTag.VariableName = VAR.VarApplicationTag.ToString();
            lblDetailInformation.VariableName = VAR.LabelDetailInformation.ToString();
            ctrlDTMValueControl.AddRows(this, new Point(3, 277), enumDataset.Online,
                VAR.VarHardwareRevision, VAR.VarFirmwareRevision, VAR.VarProductDetails, VAR.VarOperationHours);
        }

        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.lblGeneralInformation = new BaseLabel();
            this.ctrlVarFunctionTag = new ctrlDTMVariableControl();
            this.ctrlVarLocationTag = new ctrlDTMVariableControl();
            this.ctrlVarApplicationTag = new ctrlDTMVariableControl();
            this.lblDetailInformation = new BaseLabel();
            this.SuspendLayout();
            this.lblGeneralInformation.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblGeneralInformation.Location = new Point(3, 7);
            this.lblGeneralInformation.Name = "lblGeneralInformation";
            this.lblGeneralInformation.Size = new Size(420, 22);
            this.lblGeneralInformation.Text = "#GeneralInformation#";
            this.ctrlVarFunctionTag.LabelWidth = 200;
            this.ctrlVarFunctionTag.Location = new Point(3, 162);
            this.ctrlVarFunctionTag.Name = "ctrlVarFunctionTag";
            this.ctrlVarFunctionTag.StatusVisible = enumStatusVisibilty.NotVisible;
            this.ctrlVarFunctionTag.Text = "#FunctionTag#";
            this.ctrlVarFunctionTag.VariableControlType = enumVariableControlType.TextBox;
            this.ctrlVarLocationTag.LabelWidth = 200;
            this.ctrlVarLocationTag.Location = new Point(3, 188);
            this.ctrlVarLocationTag.Name = "ctrlVarLocationTag";
            this.ctrlVarLocationTag.StatusVisible = enumStatusVisibilty.NotVisible;
            this.ctrlVarLocationTag.Text = "#LocationTag#";
            this.ctrlVarLocationTag.VariableControlType = enumVariableControlType.TextBox;
            this.ctrlVarApplicationTag.LabelWidth = 200;
            this.ctrlVarApplicationTag.Location = new Point(3, 214);
            this.ctrlVarApplicationTag.Name = "ctrlVarApplicationTag";
            this.ctrlVarApplicationTag.StatusVisible = enumStatusVisibilty.NotVisible;
            this.ctrlVarApplicationTag.Text = "#ApplicationTag#";
            this.ctrlVarApplicationTag.VariableControlType = enumVariableControlType.TextBox;
            this.lblDetailInformation.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDetailInformation.Location = new Point(3, 252);
            this.lblDetailInformation.Name = "lblDetailInformation";
            this.lblDetailInformation.Size = new Size(420, 22);
            this.lblDetailInformation.Text = "#DetailInformation#";
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.lblGeneralInformation);
            this.Controls.Add(this.ctrlVarFunctionTag);
            this.Controls.Add(this.ctrlVarLocationTag);
            this.Controls.Add(this.ctrlVarApplicationTag);
            this.Controls.Add(this.lblDetailInformation);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplaySensorInformation";
            this.Size = new Size(430, 390);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
