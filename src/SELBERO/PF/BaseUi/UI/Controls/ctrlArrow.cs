/*
 * Draws a filled arrow in ForeColor, pointing up, right, down or left as set by Rotation, on a
 * panel whose background is left unpainted so what lies behind it shows through. RefreshArrow
 * turns the current size and rotation into eight corner offsets around the control's centre and
 * rebuilds one GraphicsPath from them. OnPaint only fills that stored path, so the path must be
 * rebuilt before each repaint that follows a size or rotation change. Rotation's setter and
 * OnResize both call RefreshArrow and then Refresh, in that order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    [DesignerAttribute(typeof(ctrlArrowDesigner)), DescriptionAttribute("Arrow Control")]
	public class ctrlArrow : Panel
	{
		
		#region Constructor, Destructor, GUI form

        private const Int32 MINSIZE = 24;

        #region GUI

        private System.ComponentModel.Container components = null;

		#endregion

        /// <summary>
        /// Since this is a non-rectangular shape, we'll create a member to store the graphics path.
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath m_GraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

        /// <summary>
        /// InitializeComponent runs first so that the path is built for the 48 x 48 default size
        /// rather than for an empty control.
        /// </summary>
        public ctrlArrow() : base()
		{
			//
			// Required by the Win Form Designer
			//
			InitializeComponent();

            RefreshArrow();			
            
            //Disable the background drawing so we can see the border.
            //Normally you wont need to do this if you are drawing all of your own pixels.
            SetStyle(ControlStyles.Opaque, true);
            //Make sure our background color shows through
            this.BackColor = Color.Transparent;            
		}

        private void InitializeComponent()
        {
            this.Name = "ArrowButton";
            this.Size = new System.Drawing.Size(48, 48);

        }

		#endregion

        /// <summary>
        /// The setter rebuilds the path before the synchronous Refresh, so the repaint already uses
        /// the new direction.
        /// </summary>
        [DefaultValue(enumArrowRotation.Rotate0), DescriptionAttribute("Pointing direction"), CategoryAttribute("Arrow")]
        public enumArrowRotation Rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
                RefreshArrow();
                this.Refresh();
            }
        }

        /// <summary>
        /// The path holds absolute pixel coordinates taken from Width and Height, so it is stale
        /// after any size change until it is rebuilt here.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshArrow();
            this.Refresh();            
        }

        /// <summary>
        /// Standard Win32 extended window style for a transparent window: siblings beneath are
        /// painted first, so they stay visible outside the arrow.
        /// </summary>
        private const Int32 WS_EX_TRANSPARENT = 0x20;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                 cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }		

        /// <summary>
        /// Only the arrow shape is filled; nothing paints the rest of the client area, because
        /// ControlStyles.Opaque suppresses background painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {            
            using (SolidBrush painter = new SolidBrush(this.ForeColor))
            {
                // In design mode the clip is not narrowed to the path; the fill itself is the same
                // in both modes.
                if (!this.DesignMode) e.Graphics.SetClip(this.m_GraphicsPath);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPath(painter, this.m_GraphicsPath);
            }            
        }

        /// <summary>
        /// Offsets from m_CntPnt, not screen points; they are rebuilt on every RefreshArrow call.
        /// </summary>
        private System.Drawing.Point[] m_Points;
        /// <summary>
        /// Centre of the full client size, while the offsets use the size reduced by 3, which
        /// leaves a small margin on every side.
        /// </summary>
        private System.Drawing.Point m_CntPnt;
        private enumArrowRotation m_Rotation;

        /// <summary>
        /// Example for 48 x 48 with Rotate0: w = h = 45, n = 11, centre (24,24), giving (13,46),
        /// (35,46), (35,24), (46,24), tip (24,2), (2,24), (13,24). The tip is at the top and the
        /// shaft at the bottom, and every point stays inside 0..47. Rotate90 puts the tip at (+w/2,
        /// 0), pointing right. Rotate180 puts it at (0, +h/2), pointing down. Rotate270 puts it at
        /// (-w/2, 0), pointing left.
        /// </summary>
        private void RefreshArrow()
        {                        
            int w, h;
            int n;

            // Each arrow reaches w/2 and h/2 from the centre, so subtracting 3 keeps the outermost
            // points inside the client area.
            w = this.Width - 3;
            h = this.Height - 3;
            n = 0;
            m_Points = new System.Drawing.Point[8];
            m_CntPnt = new System.Drawing.Point(this.Width / 2, this.Height / 2);

            switch (m_Rotation)
            {
                case enumArrowRotation.Rotate0:
                    // Shaft half-width for the upward arrow is a quarter of the width. The other
                    // directions use w/4 or h/4 inline.
                    n = w / 4;

                    m_Points[0] = new System.Drawing.Point(-n, h / 2);
                    m_Points[1] = new System.Drawing.Point(n, h / 2);
                    m_Points[2] = new System.Drawing.Point(n, 0);
                    m_Points[3] = new System.Drawing.Point(w / 2, 0);
                    m_Points[4] = new System.Drawing.Point(0, -h / 2);
                    m_Points[5] = new System.Drawing.Point(-w / 2, 0);
                    m_Points[6] = new System.Drawing.Point(-n, 0);
                    m_Points[7] = new System.Drawing.Point(-n, h / 2);

                    break;

                case enumArrowRotation.Rotate90:
                    m_Points[0] = new System.Drawing.Point(-w / 2, h / 4);
                    m_Points[1] = new System.Drawing.Point(w / 4, h / 4);
                    m_Points[2] = new System.Drawing.Point(w / 4, h / 2);
                    m_Points[3] = new System.Drawing.Point(w / 2, 0);
                    m_Points[4] = new System.Drawing.Point(w / 4, -h / 2);
                    m_Points[5] = new System.Drawing.Point(w / 4, -h / 4);
                    m_Points[6] = new System.Drawing.Point(-w / 2, -h / 4);
                    m_Points[7] = new System.Drawing.Point(-w / 2, h / 4);

                    break;

                case enumArrowRotation.Rotate180:
                    m_Points[0] = new System.Drawing.Point(-w / 4, -h / 2);
                    m_Points[1] = new System.Drawing.Point(w / 4, -h / 2);
                    m_Points[2] = new System.Drawing.Point(w / 4, 0);
                    m_Points[3] = new System.Drawing.Point(w / 2, 0);
                    m_Points[4] = new System.Drawing.Point(0, h / 2);
                    m_Points[5] = new System.Drawing.Point(-w / 2, 0);
                    m_Points[6] = new System.Drawing.Point(-w / 4, 0);
                    m_Points[7] = new System.Drawing.Point(-w / 4, -h / 2);

                    break;

                case enumArrowRotation.Rotate270:
                    m_Points[0] = new System.Drawing.Point(w / 2, h / 4);
                    m_Points[1] = new System.Drawing.Point(-w / 4, h / 4);
                    m_Points[2] = new System.Drawing.Point(-w / 4, h / 2);
                    m_Points[3] = new System.Drawing.Point(-w / 2, 0);
                    m_Points[4] = new System.Drawing.Point(-w / 4, -h / 2);
                    m_Points[5] = new System.Drawing.Point(-w / 4, -h / 4);
                    m_Points[6] = new System.Drawing.Point(w / 2, -h / 4);
                    m_Points[7] = new System.Drawing.Point(w / 2, h / 4);

                    break;
            }

            // The same path object is reused for the control's whole lifetime, so its old figure
            // must be cleared before the new segments are added.
            m_GraphicsPath.Reset();

            // This adds segments from point 0 to point 6. FillPath closes the open figure from
            // point 6 back to point 0, which is the same edge that point 7 repeats.
            for (int i = 0; i < m_Points.Length - 2; i++)
			{
                m_GraphicsPath.AddLine(m_CntPnt.X + m_Points[i].X, m_CntPnt.Y + m_Points[i].Y, m_CntPnt.X + m_Points[i + 1].X, m_CntPnt.Y + m_Points[i + 1].Y);
			}
        }

        #region EVENTHANDLERS

        /// <summary>
        /// The graphics path is owned by this control and released only on an explicit dispose, not
        /// during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			if (disposing) m_GraphicsPath.Dispose();

			base.Dispose(disposing);
		}

#endregion
	}
}
