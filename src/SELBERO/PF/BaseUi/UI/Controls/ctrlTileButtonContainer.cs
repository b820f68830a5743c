/*
 * Lays out one tile for each visible child of a parent display item in a grid, and reports a
 * clicked tile through DisplaySelected together with that tile's display item. Initialize places
 * the tiles row by row, using two columns, or three when there are more than four children. Each
 * tile's Click is routed to one shared handler, which raises the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.Classes.Events;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public class ctrlTileButtonContainer : ctrlUIBase
    {
        private List<ctrlTileButton> m_CtrlList = new List<ctrlTileButton>();

        /// <summary>
        /// Raised with the display item of the tile that was clicked.
        /// </summary>
        public event EventHandler<DisplaySelectedEventArgs> DisplaySelected;

        /// <summary>
        /// One delegate is shared by all tiles.
        /// </summary>
        private System.EventHandler m_DlgtTileButtonClick;

        #region Internal Constructor, Destructor, GUI form

        #region GUI & System.ComponentModel.Container

        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        public ctrlTileButtonContainer()
        {
            InitializeComponent();
            m_DlgtTileButtonClick = new EventHandler(ctrlTileButton_Click);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Repaints the tile bound to this item so that a changed caption is shown. It stops at the
        /// first match.
        /// </summary>
        public void UpdateDisplayItemCaption(clsDisplayItem item)
        {
            foreach (Control ctrl in this.Controls)
            {
                ctrlTileButton button = ctrl as ctrlTileButton;
                if (button.DisplayItem == item)
                {
                    ctrl.Invalidate();
                    return;
                }
            }            
        }           

        /// <summary>
        /// Initialisierung der Klasse nach der Objektererstellung.
        /// </summary>
        public void Initialize(clsDisplayItem parentitem, Size tilebuttonsize)
        {
            // Example: 5 children of 300 x 200 give three columns, with tiles at (0,0), (300,0),
            // (600,0), (0,200) and (300,200). With 4 children the grid is 2 x 2.
            Int32 cols = 2;
            if (parentitem.VisibleChildList.Count > 4) cols = 3;
            Int32 colcnt = 0;
            Int32 cvpos = 0;
            Int32 rvpos = 0;

            foreach (clsDisplayItem item in parentitem.VisibleChildList)
            {
                ctrlTileButton ctrlButton = new ctrlTileButton();
                ctrlButton.Initialize(item);
                ctrlButton.Location = new Point(cvpos, rvpos);
                // Size.Empty keeps the tile's default size. The step to the next position uses the
                // tile's final Width and Height, so tiles of any size butt up against each other.
                if (tilebuttonsize != Size.Empty)
                {
                    ctrlButton.Size = tilebuttonsize;
                }
                colcnt++;
                if (colcnt < cols)
                {
                    cvpos += ctrlButton.Width;
                }
                else
                {
                    colcnt = 0;
                    cvpos = 0;
                    rvpos += ctrlButton.Height;
                }

                ctrlButton.TabStop = true;
                ctrlButton.Visible = true;
                ctrlButton.Click += m_DlgtTileButtonClick;
                this.Controls.Add(ctrlButton);
            }
        }

        #endregion

        private void ctrlTileButton_Click(Object sender, EventArgs e)
        {
            ctrlTileButton button = sender as ctrlTileButton;

            if (button != null)
            {
                // The handler is copied to a local before the null check, so it cannot become null
                // between the check and the call.
                EventHandler<DisplaySelectedEventArgs> handler = this.DisplaySelected;
                if (handler != null) handler(this, new DisplaySelectedEventArgs(button.DisplayItem));
            }
        }

        private void ctrlTileButton_ItemUpdated(Object sender, EventArgs e)
        {
            this.Invalidate();
        }

        #region Destruktor

        protected override void Dispose(bool disposing)
        {
            //Clean up any resources being used.
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region GUI

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ctrlTileButtonContainer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "ctrlTileButtonContainer";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
