/*
 * Draws a clickable tile for one display item: a bold caption beside a small arrow button,
 * followed by rows taken from the item's tile description list. Initialize binds the tile to an
 * item and subscribes to its ItemUpdated event so the tile repaints on changes. Dispose removes
 * that subscription. Hovering switches between the highlight colours and the normal colours. A
 * click on the arrow button is raised as the tile's own Click, so whoever listens to the tile
 * receives both kinds of click.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.General;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public class ctrlTileButton : ctrlUIBase
    {
        #region Private fields

        #region GUI & System.ComponentModel.Container

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btShowDisplay;

        #endregion

        private clsDisplayItem m_DisplayItem = null;
        private Color m_ParentForeColor = Color.Black;

        /// <summary>
        /// Stored once so that the same delegate can be removed from the item in Initialize and in
        /// Dispose.
        /// </summary>
        private EventHandler m_DlgtTileButtonItemUpdated;

        #endregion

        #region COnstructor, Destructor

        public ctrlTileButton()
            : base(true)
        {
            InitializeComponent();
            // Sets the normal colours before the tile is first shown.
            SetHighlight(false);
            // Forwards the inner button's click as this control's Click, so containers need to
            // subscribe only to the tile.
            btShowDisplay.Click += new EventHandler(btShowDisplay_Click);
            m_DlgtTileButtonItemUpdated = new EventHandler(DisplayItem_ItemUpdated);            
        }

        protected override void Dispose(bool disposing)
        {
            //Clean up any resources being used.
            if (disposing)
            {
                if (components != null) components.Dispose();
                // Removing the handler stops the item from reaching, and trying to repaint, a
                // disposed tile.
                if (m_DisplayItem != null) m_DisplayItem.ItemUpdated -= m_DlgtTileButtonItemUpdated;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region GUI

        private void InitializeComponent()
        {
            this.btShowDisplay = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btShowDisplay
            // 
            this.btShowDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btShowDisplay.BackColor = System.Drawing.Color.Transparent;
            this.btShowDisplay.FlatAppearance.BorderSize = 0;
            this.btShowDisplay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btShowDisplay.Image = global::SELBERO.PF.BaseUi.Properties.Resources.ArrowRight;
            this.btShowDisplay.Location = new System.Drawing.Point(251, 12);
            this.btShowDisplay.Name = "btShowDisplay";
            this.btShowDisplay.Size = new System.Drawing.Size(32, 32);
            this.btShowDisplay.TabIndex = 10;
            this.btShowDisplay.UseVisualStyleBackColor = false;
            // 
            // ctrlTileButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btShowDisplay);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlTileButton";
            this.Size = new System.Drawing.Size(300, 200);
            this.ResumeLayout(false);

        }

        #endregion

        #region Public functions

        /// <summary>
        /// The tile follows the ItemUpdated event of the last item given, and repaints whenever
        /// that item changes.
        /// </summary>
        public void Initialize(clsDisplayItem item)
        {
            // The previous item is released first, so calling Initialize again leaves only the new
            // item attached. A null item throws on the subscription line, after m_DisplayItem has
            // already been cleared.
            if (m_DisplayItem != null) m_DisplayItem.ItemUpdated -= m_DlgtTileButtonItemUpdated;
            m_DisplayItem = item;
            item.ItemUpdated += m_DlgtTileButtonItemUpdated;
        }

        public clsDisplayItem DisplayItem
        {
            get
            {
                return m_DisplayItem;
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Invalidate makes the tile repaint with the new ForeColor, which the caption brush reads.
        /// </summary>
        private void SetHighlight(Boolean flag)
        {
            if (flag)
            {
                this.ForeColor = UiConsts.CCOLOR_HIGHLIGHTTEXTCOLOR;
                this.BackColor = UiConsts.CCOLOR_HIGHLIGHTBACKCOLOR;
            }
            else
            {
                this.ForeColor = UiConsts.CCOLOR_TEXTCOLOR;
                this.BackColor = UiConsts.CCOLOR_BACKCOLOR;
            }
            this.Invalidate();
        }

        #region Eventhandlers

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            SetHighlight(true);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHighlight(false);
        }

        /// <summary>
        /// The caption uses ForeColor, which follows the hover highlight. The description rows use
        /// m_ParentForeColor, taken from the parent.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);            
            // The border is drawn even when no item is bound yet.
            ControlPaint.DrawBorder(e.Graphics, new Rectangle(0, 0, this.Width, this.Height), UiConsts.CCOLOR_BORDERCOLOR, ButtonBorderStyle.Solid);

            if (m_DisplayItem != null)
            {
                Graphics g = e.Graphics;

                StringFormat format = new StringFormat();
                // The caption band runs from x = 10 to the left edge of the arrow button and is as
                // tall as the button plus twice its top offset. With the designer values (Left
                // 251, Top 12, height 32) this is 10,0,241,56. Because the button is anchored
                // Top|Right, the band widens with the tile.
                Rectangle drawRect = new Rectangle(10, 0, this.btShowDisplay.Left - 10, btShowDisplay.Height + 2 * btShowDisplay.Top);
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Near;                                
                using (SolidBrush forebrush = new SolidBrush(this.ForeColor))
                {
                    using (Font headerfont = new Font(this.Font.FontFamily, 12, FontStyle.Bold))
                    {
                        g.DrawString(m_DisplayItem.Caption, headerfont, forebrush, drawRect, format);
                    }
                }
                if (m_DisplayItem.TileDescriptionItemList.Count > 0)
                {
                    Font labelFont = null;
                    Font valueFont = null;
                    Brush forebrush = null;              
                    try
                    {
                        labelFont = new Font(this.Font.FontFamily, 11, FontStyle.Regular);
                        valueFont = new Font(this.Font.FontFamily, 8, FontStyle.Regular);
                        forebrush = new SolidBrush(m_ParentForeColor);
                        
                        // The height of one line is measured with "X" for each font and used as
                        // the fixed row height for that font.
                        SizeF sizef = g.MeasureString("X", labelFont);
                        float labelheight = sizef.Height + 0;
                        sizef = g.MeasureString("X", valueFont);
                        float valueheight = sizef.Height + 0;
                        // Rows start directly below the caption band, at 56 pixels with the
                        // designer layout.
                        float top = drawRect.Height;
                        Int32 labelcount = 0;
                        foreach (clsTileDescriptionItem item in m_DisplayItem.TileDescriptionItemList)
                        {
                            if (item.IsVisible)
                            {
                                if (item.ShowTitleLabel)
                                {
                                    // Every title label except the first gets a 15 pixel gap above
                                    // it.
                                    if (labelcount > 0) top += 15;
                                    //TitleLabel in der ersten Spalte
                                    RectangleF dr = new RectangleF(10, top, this.btShowDisplay.Left + this.btShowDisplay.Width, labelheight);
                                    g.DrawString(item.Label, labelFont, forebrush, dr, format);
                                    top += labelheight;
                                    labelcount++;
                                }
                                if (item.LabelValueType != enumTileItemValueType.None)
                                {
                                    RectangleF dr;
                                    Int32 left = 0;
                                    float hpos = 0;
                                    // When the Label flag is set, the label is split at '\n' and
                                    // drawn one line per row in a column of ColumnWidth, and the
                                    // value moves right by that width. Example: label "A\nB" with
                                    // a row height of 13 gives hpos 26, so top advances by max(26,
                                    // 13) = 26.
                                    if ((item.LabelValueType & enumTileItemValueType.Label) != 0)
                                    {
                                        String[] teile = item.Label.Split('\n');
                                        foreach (String teil in teile)
                                        {
                                            dr = new RectangleF(10, top + hpos, item.ColumnWidth, valueheight);
                                            g.DrawString(teil, valueFont, forebrush, dr, format);
                                            hpos += valueheight;
                                        }
                                        left += item.ColumnWidth;
                                    }
                                    dr = new RectangleF(10 + left, top, this.btShowDisplay.Left + this.btShowDisplay.Width - left, valueheight);
                                    g.DrawString(item.DisplayValue, valueFont, forebrush, dr, format);
                                    top += Math.Max(hpos, valueheight);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // These fonts and the brush are created inside the try block, so each one
                        // is disposed only if it was actually created.
                        if (labelFont != null) labelFont.Dispose();
                        if (valueFont != null) valueFont.Dispose();
                        if (forebrush != null) forebrush.Dispose();
                    }
                }
                format.Dispose();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.Parent != null)
            {
                // The row colour is captured only when the parent changes. A later change to the
                // parent's ForeColor is not picked up until the tile is re-parented.
                m_ParentForeColor = this.Parent.ForeColor;
            }
        }

        private void btShowDisplay_Click(Object sender, EventArgs e)
        {            
            this.OnClick(e);
        }

        private void DisplayItem_ItemUpdated(Object sender, EventArgs e)
        {
            this.Invalidate();
        }

        #endregion

        #endregion
    }
}
