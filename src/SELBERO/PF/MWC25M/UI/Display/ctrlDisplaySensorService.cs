/*
 * Places two 240 by 40 buttons one under the other and, once InitializeComponent has created them,
 * binds each to its button variable by name.
 */
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Display page of the service actions: restore the factory settings (of the device online, of
	/// the DTM offline) and open the product web site.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplaySensorService : ctrlBaseDisplayControl
    {
        private BaseButton btRestoreFactorySettings;
        private BaseButton btProductWebSite;

        /// <summary>
        /// The base receives the page's variable name, the same one ctrlConfiguration uses for this
        /// tree item.
        /// </summary>
        public ctrlDisplaySensorService() : base(VAR.DisplaySensorService.ToString())
        {
            InitializeComponent();
            HelpContextId = "html\\DisplaySensorService.html";

            btRestoreFactorySettings.VariableName = VAR.ButtonRestoreFactorySettings.ToString();
            btProductWebSite.VariableName = VAR.ButtonProductWebSite.ToString();
        }

        #region Vom Komponenten-Designer generierter Code
        private void InitializeComponent()
        {
            this.btRestoreFactorySettings = new BaseButton();
            this.btProductWebSite = new BaseButton();
            this.SuspendLayout();
            this.btRestoreFactorySettings.Location = new Point(3, 7);
            this.btRestoreFactorySettings.Name = "btRestoreFactorySettings";
            this.btRestoreFactorySettings.Size = new Size(240, 40);
            this.btRestoreFactorySettings.Text = "#Restore factory settings#";
            this.btProductWebSite.Location = new Point(3, 53);
            this.btProductWebSite.Name = "btProductWebSite";
            this.btProductWebSite.Size = new Size(240, 40);
            this.btProductWebSite.Text = "#Product web site#";
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.btRestoreFactorySettings);
            this.Controls.Add(this.btProductWebSite);
            this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplaySensorService";
            this.Size = new Size(250, 100);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
