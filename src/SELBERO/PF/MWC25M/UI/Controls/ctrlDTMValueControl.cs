/*
 * Shows one variable as a fixed row of two labels bound by the same name: the left label shows the
 * variable's label and the right one its value from the chosen dataset. A static helper stacks
 * such rows 26 pixels apart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;

namespace SELBERO.PF.MWC25M.UI.Controls
{
    /// <summary>
    /// One DTM variable in a row, read-only: its label and its value of Dataset (the device value
    /// unless set otherwise).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDTMValueControl : BaseControl
    {
        private BaseLabel lblLabel;
        private BaseLabel lblValue;

        public ctrlDTMValueControl()
        {
            InitializeComponent();
        }

        public string VariableName
        {
            get { return lblValue.VariableName; }
            set
            {
                // Both labels observe the same variable; null becomes "".
                lblLabel.VariableName = value ?? "";
                lblValue.VariableName = value ?? "";
            }
        }
        public enumDataset Dataset
        {
            get { return lblValue.Dataset; }
            set { lblValue.Dataset = value; }
        }

        /// <summary>Adds a row for each variable to parent, one below the other from location.</summary>
        public static void AddRows(Control parent, Point location, enumDataset dataset, params Enum[] variables)
        {
            foreach (Enum variable in variables)
            {
                parent.Controls.Add(new ctrlDTMValueControl { Name = "ctrl" + variable, VariableName = variable.ToString(), Dataset = dataset, Location = location });
                // Point is a struct, so this moves only the local copy for the next row. The step
                // of 26 equals the row height, so rows touch.
                location.Y += 26;
            }
        }

        /// <summary>
        /// lblLabel is added after lblValue so it docks first and takes the left 200 pixels, and
        /// lblValue fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLabel = new BaseLabel();
            this.lblValue = new BaseLabel();
            this.SuspendLayout();
            this.lblLabel.AutoEllipsis = true;
            this.lblLabel.Dock = DockStyle.Left;
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.lblLabel.UseMnemonic = false;
            this.lblLabel.Width = 200;
            this.lblValue.AutoEllipsis = true;
            this.lblValue.BackColor = SystemColors.Window;
            this.lblValue.BorderStyle = BorderStyle.FixedSingle;
            this.lblValue.Dataset = enumDataset.Online;
            this.lblValue.Dock = DockStyle.Fill;
            this.lblValue.LabelType = EnumBaseLabelType.Value;
            this.lblValue.Name = "lblValue";
            this.lblValue.TextAlign = ContentAlignment.MiddleLeft;
            this.lblValue.UseMnemonic = false;
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblLabel);
            this.Name = "ctrlDTMValueControl";
            this.Size = new Size(400, 26);
            this.ResumeLayout(false);
        }
    }
}
