/*
 * Lays out two groups under bold headings: the J1939 identification rows, each id followed by its
 * hex form, and one row for the node identity number. InitializeComponent creates the headings,
 * and the constructor then binds them to label variables and adds the value rows at fixed points
 * beneath each heading.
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
	/// Display page of the J1939 identification read from the device, each id decimal and hex,
	/// and of the node identity number the DTM connects with.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayInformationJ1939 : ctrlBaseDisplayControl
    {
        private BaseLabel lblJ1939Identification;
        private BaseLabel lblJ1939CommunicationParameter;

        public ctrlDisplayInformationJ1939() : base(VAR.DisplayInformationJ1939.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplayInformationJ1939.html";

            lblJ1939Identification.VariableName = VAR.LabelJ1939Identification.ToString();
            // Online rows come from the device, unlike the Variable row below, and start at y 32
            // under the heading placed at y 7.
            ctrlDTMValueControl.AddRows(this, new Point(3, 32), enumDataset.Online,
                VAR.VarJ1939VendorId, VAR.VarJ1939VendorIdHex, VAR.VarJ1939ProductCode, VAR.VarJ1939ProductCodeHex,
                VAR.VarJ1939RevisionNumber, VAR.VarJ1939RevisionNumberHex, VAR.VarJ1939SerialNumber, VAR.VarJ1939SerialNumberHex);
            // Positions are fixed: this heading is at y 250 and its row at 275, so rows added
            // above mean moving both down.
            lblJ1939CommunicationParameter.VariableName = VAR.LabelJ1939CommunicationParameter.ToString();
            // No command reads the identity number: it is the DTM's value, as printed.
            ctrlDTMValueControl.AddRows(this, new Point(3, 275), enumDataset.Variable, VAR.VarNodeIdentityNumber);
        }

        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.lblJ1939Identification = new BaseLabel();
            this.lblJ1939CommunicationParameter = new BaseLabel();
            this.SuspendLayout();
            this.lblJ1939Identification.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblJ1939Identification.Location = new Point(3, 7);
            this.lblJ1939Identification.Name = "lblJ1939Identification";
            this.lblJ1939Identification.Size = new Size(420, 22);
            this.lblJ1939Identification.Text = "#J1939Identification#";
            this.lblJ1939CommunicationParameter.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblJ1939CommunicationParameter.Location = new Point(3, 250);
            this.lblJ1939CommunicationParameter.Name = "lblJ1939CommunicationParameter";
            this.lblJ1939CommunicationParameter.Size = new Size(420, 22);
            this.lblJ1939CommunicationParameter.Text = "#J1939CommunicationParameter#";
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.lblJ1939Identification);
            this.Controls.Add(this.lblJ1939CommunicationParameter);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplayInformationJ1939";
            this.Size = new Size(430, 310);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
