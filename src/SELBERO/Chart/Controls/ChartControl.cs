/*
 * Draws time-series curves over a time axis with Windows Forms and GDI+, and lets the user drag
 * highlighted time ranges. Axes, datasets and user areas are registered through the Add methods,
 * which subscribe to their change events so that any change only invalidates the control. Each
 * paint first works out the chart area from the visible y axes' widths and legends and from the
 * main x axis. It then draws the x axis, the y-axis strips outward from the area, the legends, and
 * last the clipped user areas and curves. A left press on a user area starts a drag kept in the
 * m_Drag fields; mouse moves turn the pixel offset into ticks and move the area, and releasing any
 * button ends the drag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SELBERO.Chart.Classes;
using SELBERO.Chart.Classes.Internal;

namespace SELBERO.Chart.Controls
{
	/// <summary>
	/// Line chart over a time axis, drawn with GDI+: y axes left and right of the chart area,
	/// legends above it, time labels below it. User areas are dragged with the left mouse button.
	/// </summary>
	public class ChartControl : UserControl
	{
		/// <summary>
		/// Length in pixels of a tickmark line; GetChartArea also reserves this height below the
		/// area for the time labels.
		/// </summary>
		private const int CTICK = 4;

		private Color m_ChartAreaBackColor = Color.Empty;
		private List<ChartXAxisDateTime> m_XAxes = new List<ChartXAxisDateTime>();
		private List<ChartYAxis> m_YAxes = new List<ChartYAxis>();
		private List<ChartDataset> m_DatasetList = new List<ChartDataset>();
		private List<ChartScrollXArea> m_UserAreas = new List<ChartScrollXArea>();

		/// <summary>
		/// Non-null only between a left press on a visible user area and the next mouse up;
		/// OnMouseMove then drags instead of updating the cursor.
		/// </summary>
		private ChartScrollXArea m_DragArea;
		private int m_DragStartX;
		private DateTime m_DragStartMin;
		/// <summary>
		/// Axis ticks per pixel, fixed at the press, so a given mouse offset always gives the same
		/// time offset during one drag, even if the axis range changes meanwhile.
		/// </summary>
		private double m_DragTicksPerPixel;

		public ChartControl()
		{
			// UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw
			// everything without flicker; ResizeRedraw repaints the whole control on a resize,
			// because the layout depends on ClientSize.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
					 ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;
		}

		/// <summary>
		/// Background of the chart area; Color.Empty = white.
		/// </summary>
		public Color ChartAreaBackColor
		{
			get { return m_ChartAreaBackColor; }
			set { m_ChartAreaBackColor = value; Invalidate(); }
		}

		public List<ChartDataset> DatasetList
		{
			get { return m_DatasetList; }
		}

		public void AddXAxis(ChartXAxisDateTime axis)
		{
			m_XAxes.Add(axis);
			// From here on every change of the axis only invalidates; adding the same axis twice
			// subscribes the handler twice.
			axis.ItemChanged += new EventHandler(Item_Changed);
			Invalidate();
		}

		public void AddYAxis(ChartYAxis axis)
		{
			m_YAxes.Add(axis);
			axis.Changed += new EventHandler(Item_Changed);
			Invalidate();
		}

		public void AddDataset(ChartDataset dataset)
		{
			m_DatasetList.Add(dataset);
			dataset.ItemChanged += new EventHandler(Item_Changed);
			Invalidate();
		}

		public void AddUserArea(ChartScrollXArea area)
		{
			m_UserAreas.Add(area);
			area.ItemChanged += new EventHandler(Item_Changed);
			Invalidate();
		}

		public ChartDataset GetDataset(string name)
		{
			// Null when no dataset has the name; with duplicate names the first one added is
			// returned.
			return m_DatasetList.Find(delegate(ChartDataset d) { return d.Name == name; });
		}

		private void Item_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		private ChartXAxisDateTime MainXAxis()
		{
			// The first visible x axis in add order provides the time labels; each dataset still
			// maps its points with its own XAxis range. With no visible x axis the label band
			// below the area is dropped.
			return m_XAxes.Find(delegate(ChartXAxisDateTime a) { return a.Visible; });
		}

		/// <summary>
		/// Margins: each side gets the summed AxisWidth of its visible y axes (at least 4 px), the
		/// top gets one font height plus 6 when any visible axis has a legend, and the bottom gets
		/// room for time labels. Example: client 300x200, font height 13, two left axes of 40, a
		/// legend, an x axis: left 80, right 4, top 19, bottom 21 gives (80, 19, 215, 159). The -1
		/// keeps the right and bottom border lines, which DrawRectangle draws one pixel past the
		/// size, inside the client.
		/// </summary>
		private Rectangle GetChartArea()
		{
			int fh = this.Font.Height;
			int left = 0, right = 0, top = 6;
			foreach (ChartYAxis axis in m_YAxes)
			{
				if (!axis.Visible) continue;
				if (axis.AxisPosition == enumYAxisPosition.Left) left += axis.AxisWidth;
				else right += axis.AxisWidth;
				if (axis.Legend.Length > 0) top = fh + 6;
			}
			left = Math.Max(4, left);
			right = Math.Max(4, right);
			int bottom = (MainXAxis() != null) ? fh + CTICK + 4 : 4;
			return new Rectangle(left, top, ClientSize.Width - left - right - 1,
								 ClientSize.Height - top - bottom - 1);
		}

		private static double TimeToX(DateTime t, DateTime min, DateTime max, Rectangle area)
		{
			// An empty or reversed range maps everything to the left edge instead of dividing by
			// zero. Example: 12:00:00..12:02:00, Left 80, Width 215, t 12:01:00 gives 80 + 0.5 *
			// 215 = 187.5; times outside the range map outside the area.
			double range = (max - min).Ticks;
			if (range <= 0) return area.Left;
			return area.Left + (t - min).Ticks / range * area.Width;
		}

		private static double ValueToY(double v, ChartYAxis axis, Rectangle area)
		{
			// ShownMin maps to Bottom and ShownMax to Top, since screen y grows downward. Example:
			// 0..100, Bottom 178, Height 159, v 25 gives 178 - 0.25 * 159 = 138.25.
			double min = axis.ShownMin;
			double range = axis.ShownMax - min;
			if (range <= 0) return area.Bottom;
			return area.Bottom - (v - min) / range * area.Height;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle area = GetChartArea();
			// With less than 4 px either way nothing but the base background is painted.
			if (area.Width < 4 || area.Height < 4) return;

			Color back = m_ChartAreaBackColor.IsEmpty ? Color.White : m_ChartAreaBackColor;
			using (SolidBrush brush = new SolidBrush(back)) g.FillRectangle(brush, area);

			ChartXAxisDateTime xAxis = MainXAxis();
			if (xAxis != null) DrawXAxis(g, xAxis, area);

			// These walk outward: each further left axis gets the strip just left of the previous
			// one, so the first axis added sits next to the chart area.
			int left = area.Left;
			int right = area.Right;
			foreach (ChartYAxis axis in m_YAxes)
			{
				if (!axis.Visible) continue;
				Rectangle strip;
				if (axis.AxisPosition == enumYAxisPosition.Left)
				{
					strip = new Rectangle(left - axis.AxisWidth, area.Top, axis.AxisWidth, area.Height);
					left -= axis.AxisWidth;
				}
				else
				{
					strip = new Rectangle(right, area.Top, axis.AxisWidth, area.Height);
					right += axis.AxisWidth;
				}
				DrawYAxis(g, axis, strip, area);
			}
			DrawLegends(g);

			// Clipping keeps user areas and curves beyond the axis range off the axis strips; the
			// extra pixel keeps the border line. Restoring the state also turns antialiasing off
			// again for the border.
			GraphicsState state = g.Save();
			g.SetClip(new Rectangle(area.Left, area.Top, area.Width + 1, area.Height + 1));
			foreach (ChartScrollXArea userArea in m_UserAreas) if (userArea.Visible) DrawUserArea(g, userArea, area);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			foreach (ChartDataset dataset in m_DatasetList) if (dataset.Visible) DrawDataset(g, dataset, area);
			g.Restore(state);

			// Drawn last so it stays on top of user-area and curve edges.
			g.DrawRectangle(Pens.Gray, area);
		}

		private void DrawXAxis(Graphics g, ChartXAxisDateTime axis, Rectangle area)
		{
			DateTime min, max;
			axis.GetRange(out min, out max);
			// At least two ticks keep the n - 1 divisor non-zero; ticks are evenly spaced with the
			// first at min and the last at max, e.g. 5 ticks over 2 minutes give one every 30 s.
			int n = Math.Max(2, axis.NumberOfTickmarks);
			double range = (max - min).Ticks;
			using (Pen gridPen = new Pen(Color.LightGray))
			using (SolidBrush brush = new SolidBrush(ForeColor))
			{
				gridPen.DashStyle = DashStyle.Dash;
				for (int i = 0; i < n; i++)
				{
					DateTime t = min.AddTicks((long)(range * i / (n - 1)));
					int x = (int)Math.Round(TimeToX(t, min, max, area));
					// The first and last positions coincide with the area border, so only inner
					// ticks get a grid line.
					if (axis.ShowTickLines && i > 0 && i < n - 1) g.DrawLine(gridPen, x, area.Top, x, area.Bottom);
					g.DrawLine(Pens.Gray, x, area.Bottom, x, area.Bottom + CTICK);
					// Only the time of day is shown, so ranges crossing midnight or spanning days
					// show no date.
					string text = t.ToString("HH:mm:ss");
					SizeF size = g.MeasureString(text, Font);
					// Each label is centred under its tick but clamped into the client width, so
					// the outer labels are not cut off.
					float tx = Math.Max(0, Math.Min(ClientSize.Width - size.Width, x - size.Width / 2));
					g.DrawString(text, Font, brush, tx, area.Bottom + CTICK + 1);
				}
			}
		}

		private void DrawYAxis(Graphics g, ChartYAxis axis, Rectangle strip, Rectangle area)
		{
			bool isLeft = (axis.AxisPosition == enumYAxisPosition.Left);
			// The axis line lies on the strip side facing the chart area; dir makes tickmarks and
			// labels point away from it.
			int lineX = isLeft ? strip.Right : strip.Left;
			int dir = isLeft ? -1 : 1;

			using (Pen pen = new Pen(axis.Color))
			using (Pen gridPen = new Pen(Color.FromArgb(70, axis.Color)))
			using (SolidBrush brush = new SolidBrush(axis.Color))
			using (StringFormat format = new StringFormat())
			{
				gridPen.DashStyle = DashStyle.Dash;
				g.DrawLine(pen, lineX, strip.Top, lineX, strip.Bottom);

				foreach (KeyValuePair<float, string> tick in GetTicks(axis))
				{
					// The small tolerance keeps ticks at the very ends that float rounding moves
					// just outside; this filter also applies to AxisTickmarks labels.
					if (tick.Key < axis.ShownMin - 1e-4 || tick.Key > axis.ShownMax + 1e-4) continue;
					float y = (float)ValueToY(tick.Key, axis, area);
					g.DrawLine(pen, lineX, y, lineX + dir * CTICK, y);
					if (axis.ShowTickLines) g.DrawLine(gridPen, area.Left, y, area.Right, y);
					SizeF size = g.MeasureString(tick.Value, Font);
					if (axis.TickmarkRotateText)
					{
						// A rotated label is at most as long as the area is high, its centre is
						// clamped so it stays within the area vertically, and it sits beside the
						// tickmark at half its text height.
						float len = Math.Min(size.Width, area.Height);
						float cy = Math.Max(area.Top + len / 2, Math.Min(area.Bottom - len / 2, y));
						float cx = lineX + dir * (CTICK + 2 + size.Height / 2);
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Center;
						GraphicsState state = g.Save();
						g.TranslateTransform(cx, cy);
						// -90 degrees makes the text read from bottom to top.
						g.RotateTransform(-90);
						g.DrawString(tick.Value, Font, brush,
									 new RectangleF(-len / 2, -size.Height / 2, len, size.Height), format);
						g.Restore(state);
					}
					else
					{
						// An upright label is centred on its tick and clamped into the area;
						// left-axis labels are right-aligned against the axis line.
						float ty = Math.Max(area.Top, Math.Min(area.Bottom - size.Height, y - size.Height / 2));
						format.Alignment = isLeft ? StringAlignment.Far : StringAlignment.Near;
						g.DrawString(tick.Value, Font, brush, new RectangleF(isLeft ? strip.Left : lineX + CTICK + 2,
									 ty, strip.Width - CTICK - 2, size.Height), format);
					}
				}
			}
		}

		/// <summary>
		/// Tickmarks of an axis: the AxisTickmarks labels, or numeric ticks every TickmarkOffset.
		/// </summary>
		private static List<KeyValuePair<float, string>> GetTicks(ChartYAxis axis)
		{
			List<KeyValuePair<float, string>> ticks = new List<KeyValuePair<float, string>>();
			// AxisTickmarks wins even when ShowTickMarks is false, because this check comes first.
			if (axis.AxisTickmarks != null)
			{
				ticks.AddRange(axis.AxisTickmarks);
				return ticks;
			}
			if (!axis.ShowTickMarks) return ticks;

			double min = axis.ShownMin;
			double range = axis.ShownMax - min;
			if (range <= 0) return ticks;
			double step = axis.TickmarkOffset;
			// TickmarkOffset is also ignored when it would give more than 50 ticks. Example: range
			// 100 gives raw 20, pow 10, ratio 2, step 20: ticks 0, 20 … 100; range 7 gives raw
			// 1.4, pow 1, step 1.
			if (step <= 0 || range / step > 50)
			{
				// Automatic: 1, 2 or 5 times a power of ten, about 5 ticks.
				double raw = range / 5;
				double pow = Math.Pow(10, Math.Floor(Math.Log10(raw)));
				step = (raw / pow >= 5) ? 5 * pow : (raw / pow >= 2) ? 2 * pow : pow;
			}
			// The first tick is the smallest multiple of step at or above min; the 1e-6 keeps a
			// min that is a multiple despite rounding. Example: min -3, step 2 gives ceiling(-1.5)
			// = -1, so the first tick is -2.
			double first = Math.Ceiling(min / step - 1e-6) * step;
			for (int i = 0; first + i * step <= axis.ShownMax + step * 1e-6; i++)
			{
				double v = first + i * step;
				// Accumulated rounding near zero is snapped, so the zero tick is exactly 0.
				if (Math.Abs(v) < step * 1e-6) v = 0;
				// Labels keep up to three decimals, e.g. 0.25 stays "0.25" and 1.0 becomes "1".
				ticks.Add(new KeyValuePair<float, string>((float)v, v.ToString("0.###")));
			}
			return ticks;
		}

		private void DrawLegends(Graphics g)
		{
			// Outermost axis first, moving inwards: left legends from the left edge, right
			// legends from the right edge.
			float leftX = 2;
			float rightX = ClientSize.Width - 2;
			// Walking from the last axis added to the first; legends go in the band GetChartArea
			// reserved at the top, 8 px apart.
			for (int i = m_YAxes.Count - 1; i >= 0; i--)
			{
				ChartYAxis axis = m_YAxes[i];
				if (!axis.Visible || axis.Legend.Length == 0) continue;
				float width = g.MeasureString(axis.Legend, Font).Width;
				bool isLeft = (axis.AxisPosition == enumYAxisPosition.Left);
				// The x of DrawString is the left edge, so a right legend's width is taken off
				// before drawing.
				if (!isLeft) rightX -= width;
				using (SolidBrush brush = new SolidBrush(axis.Color))
				{
					g.DrawString(axis.Legend, Font, brush, isLeft ? leftX : rightX, 2);
				}
				if (isLeft) leftX += width + 8;
				else rightX -= 8;
			}
		}

		private void DrawUserArea(Graphics g, ChartScrollXArea userArea, Rectangle area)
		{
			DateTime min, max;
			userArea.Axis.GetRange(out min, out max);
			// Ends are clamped to 2 px beyond the area; x2 < x1 only when the user area lies
			// wholly left or right of the axis range. The drawn width is at least 2 px, so a
			// zero-length area stays visible.
			float x1 = (float)Math.Max(area.Left - 2, TimeToX(userArea.MinValue, min, max, area));
			float x2 = (float)Math.Min(area.Right + 2, TimeToX(userArea.MaxValue, min, max, area));
			if (x2 < x1) return;
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(60, 0, 120, 215)))
			using (Pen pen = new Pen(Color.FromArgb(180, 0, 120, 215)))
			{
				g.FillRectangle(brush, x1, area.Top, Math.Max(2, x2 - x1), area.Height);
				g.DrawRectangle(pen, x1, area.Top, Math.Max(2, x2 - x1), area.Height);
			}
		}

		private void DrawDataset(Graphics g, ChartDataset dataset, Rectangle area)
		{
			List<object> list = dataset.ValueList;
			if (list.Count == 0) return;
			DateTime min, max;
			dataset.XAxis.GetRange(out min, out max);

			// Values are in time order: start one point before the visible range, stop one after.
			int start = Math.Max(0, FindFirst(list, min) - 1);
			int end = start;
			while (end < list.Count - 1 && ((ChartValue)list[end]).X <= max) end++;

			List<PointF> points = new List<PointF>();
			// Values in one pixel column are reduced to their lowest and highest point.
			int column = int.MinValue;
			float low = 0, high = 0;
			for (int i = start; i <= end; i++)
			{
				ChartValue value = (ChartValue)list[i];
				// Far-off points are limited to a range that GDI+ still draws correctly.
				double x = TimeToX(value.X, min, max, area);
				double y = ValueToY(value.Y, dataset.YAxis, area);
				// Far-off coordinates are clamped to one million pixels beyond the area.
				int px = (int)Math.Max(area.Left - 1e6, Math.Min(area.Right + 1e6, Math.Round(x)));
				float fy = (float)Math.Max(area.Top - 1e6, Math.Min(area.Bottom + 1e6, y));
				// Every new pixel column adds two equal points; later values in the same column
				// overwrite them with the lowest and highest y. Example: y 50, 40, 60 in column
				// 100 end as (100,40) and (100,60).
				if (px == column)
				{
					low = Math.Min(low, fy);
					high = Math.Max(high, fy);
					points[points.Count - 2] = new PointF(px, low);
					points[points.Count - 1] = new PointF(px, high);
					continue;
				}
				column = px;
				low = high = fy;
				points.Add(new PointF(px, fy));
				points.Add(new PointF(px, fy));
			}

			using (Pen pen = new Pen(dataset.Color, 1.5f))
			{
				// Since each column adds two points there are at least two; a single column with
				// one y draws a small circle instead, since a line between equal points would not
				// show.
				if (points.Count > 2 || points[0] != points[1]) g.DrawLines(pen, points.ToArray());
				else g.DrawEllipse(pen, points[0].X - 1, points[0].Y - 1, 2, 2);
			}
		}

		/// <summary>
		/// Index of the first value at or after t (binary search); Count if none.
		/// </summary>
		private static int FindFirst(List<object> list, DateTime t)
		{
			// Lower-bound search. Example: times 1, 3, 3, 5 with t 3 returns 1; t 6 returns 4
			// (Count), and DrawDataset's -1 then still draws the last point.
			int lo = 0;
			int hi = list.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (((ChartValue)list[mid]).X < t) lo = mid + 1;
				else hi = mid;
			}
			return lo;
		}

		private ChartScrollXArea HitUserArea(Point p, Rectangle area)
		{
			// Points outside the chart area hit nothing; inside, a 3 px margin widens each area,
			// and the first visible area in add order wins when they overlap.
			if (!area.Contains(p)) return null;
			foreach (ChartScrollXArea userArea in m_UserAreas)
			{
				if (!userArea.Visible) continue;
				DateTime min, max;
				userArea.Axis.GetRange(out min, out max);
				double x1 = TimeToX(userArea.MinValue, min, max, area);
				double x2 = TimeToX(userArea.MaxValue, min, max, area);
				if (p.X >= x1 - 3 && p.X <= x2 + 3) return userArea;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			Rectangle area = GetChartArea();
			ChartScrollXArea userArea = HitUserArea(e.Location, area);
			// The width check guards the division below.
			if (userArea != null && area.Width > 0)
			{
				DateTime min, max;
				userArea.Axis.GetRange(out min, out max);
				m_DragArea = userArea;
				m_DragStartX = e.X;
				m_DragStartMin = userArea.MinValue;
				// Example: a 2-minute range (1.2e9 ticks) over 215 px gives about 5.58e6 ticks,
				// roughly 0.56 s, per pixel.
				m_DragTicksPerPixel = (double)(max - min).Ticks / area.Width;
				// Capture keeps mouse moves coming while the pointer is outside the control during
				// the drag.
				this.Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_DragArea != null)
			{
				// The offset is taken from the press point, not the previous move, so rounding
				// does not add up; MoveTo keeps the area within the axis range and raises
				// RangeChanged only when its start moves.
				long delta = (long)((e.X - m_DragStartX) * m_DragTicksPerPixel);
				m_DragArea.MoveTo(m_DragStartMin.AddTicks(delta));
			}
			else
			{
				// Outside a drag the cursor becomes a horizontal resize arrow over a draggable
				// area; it is assigned only when it differs.
				Cursor cursor = (HitUserArea(e.Location, GetChartArea()) != null) ? Cursors.SizeWE : Cursors.Default;
				if (this.Cursor != cursor) this.Cursor = cursor;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Releasing any button ends a drag.
			m_DragArea = null;
			this.Capture = false;
		}
	}
}
