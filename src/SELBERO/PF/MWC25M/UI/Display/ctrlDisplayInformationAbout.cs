/*
 * Shows three DTM values (device group, DTM version, build date) as rows at the top of the page,
 * with four bound buttons in one row below them. The constructor builds the controls first and
 * only then binds the rows and buttons to their VAR names, since the button fields stay null until
 * InitializeComponent runs.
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
	/// Display page about the DTM: device group, version and build date (the DTM's values), and
	/// the buttons that save and load the device data, print and open the help.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayInformationAbout : ctrlBaseDisplayControl
    {
        private BaseButton btSaveData;
        private BaseButton btLoadData;
        private BaseButton btPrint;
        private BaseButton btHelp;

        public ctrlDisplayInformationAbout() : base(VAR.DisplayInformationAbout.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplayInformationAbout.html";

            // The rows are read from the Variable dataset, and the buttons at y 100 sit below
            // them.
            ctrlDTMValueControl.AddRows(this, new Point(3, 7), enumDataset.Variable, VAR.VarDeviceGroup, VAR.VarDtmVersion, VAR.VarDtmBuildDate);
            btSaveData.VariableName = VAR.ButtonSaveData.ToString();
            btLoadData.VariableName = VAR.ButtonLoadData.ToString();
            btPrint.VariableName = VAR.ButtonPrint.ToString();
            btHelp.VariableName = VAR.ButtonHelp.ToString();
        }

        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.btSaveData = new BaseButton();
            this.btLoadData = new BaseButton();
            this.btPrint = new BaseButton();
            this.btHelp = new BaseButton();
            this.SuspendLayout();
            this.btSaveData.Location = new Point(3, 100);
            this.btSaveData.Name = "btSaveData";
            this.btSaveData.Size = new Size(135, 32);
            this.btSaveData.Text = "#Save data#";
            this.btLoadData.Location = new Point(144, 100);
            this.btLoadData.Name = "btLoadData";
            this.btLoadData.Size = new Size(135, 32);
            this.btLoadData.Text = "#Load data#";
            this.btPrint.Location = new Point(285, 100);
            this.btPrint.Name = "btPrint";
            this.btPrint.Size = new Size(135, 32);
            this.btPrint.Text = "#Print#";
            this.btHelp.Location = new Point(426, 100);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new Size(135, 32);
            this.btHelp.Text = "#Help#";
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.btSaveData);
            this.Controls.Add(this.btLoadData);
            this.Controls.Add(this.btPrint);
            this.Controls.Add(this.btHelp);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplayInformationAbout";
            this.Size = new Size(570, 140);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
