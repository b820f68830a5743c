using System;
using System.Collections.Generic;
using System.Drawing;
using SELBERO.Chart.Classes.Internal;

namespace SELBERO.Chart.Classes
{
	/// <summary>
	/// Follow: the range keeps its width and moves forward to a new value beyond its end.
	/// Linear: the range spans all values of the axis' datasets and the SetRange range.
	/// Fixed: the range stays where SetRange put it.
	/// </summary>
	public enum enumChartScaleMode { Follow, Linear, Fixed }

	public enum enumChartLegendPosition { Horizontal }

	public enum enumYAxisPosition { Left, Right }

	public enum enumChartType { Curve }

	public class ChartXAxisDateTime
	{
		private DateTime m_MinValue = DateTime.Now;
		private DateTime m_MaxValue = DateTime.Now.AddMinutes(2);
		private int m_NumberOfTickmarks = 5;
		private bool m_ShowTickLines;
		private bool m_Visible = true;
		private enumChartScaleMode m_ScaleMode = enumChartScaleMode.Fixed;
		internal List<ChartDataset> m_Datasets = new List<ChartDataset>();

		public ChartXAxisDateTime(string name) { }

		public DateTime MinValue { get { DateTime min, max; GetRange(out min, out max); return min; } }

		public DateTime MaxValue { get { DateTime min, max; GetRange(out min, out max); return max; } }

		public void SetRange(DateTime min, DateTime max)
		{
			if (max < min) { DateTime t = min; min = max; max = t; }
			if (min != m_MinValue || max != m_MaxValue)
			{
				m_MinValue = min;
				m_MaxValue = max;
				OnChanged();
			}
		}

		public int NumberOfTickmarks { get { return m_NumberOfTickmarks; } set { m_NumberOfTickmarks = value; OnChanged(); } }

		public bool ShowTickLines { get { return m_ShowTickLines; } set { m_ShowTickLines = value; OnChanged(); } }

		public bool Visible { get { return m_Visible; } set { m_Visible = value; OnChanged(); } }

		public enumChartScaleMode ScaleMode
		{
			get { return m_ScaleMode; }
			set
			{
				// Switching to Follow jumps to the newest value if it lies beyond the end.
				DateTime min, max;
				if (value == enumChartScaleMode.Follow && GetDataRange(out min, out max)) Follow(max);
				m_ScaleMode = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Range to draw. Values are stored in time order, so only the ends of each list are read.
		/// </summary>
		internal void GetRange(out DateTime min, out DateTime max)
		{
			min = m_MinValue;
			max = m_MaxValue;
			DateTime dmin, dmax;
			if (m_ScaleMode == enumChartScaleMode.Linear && GetDataRange(out dmin, out dmax))
			{
				if (dmin < min) min = dmin;
				if (dmax > max) max = dmax;
			}
		}

		private bool GetDataRange(out DateTime min, out DateTime max)
		{
			min = DateTime.MaxValue;
			max = DateTime.MinValue;
			foreach (ChartDataset dataset in m_Datasets)
			{
				List<object> list = dataset.ValueList;
				if (list.Count == 0) continue;
				DateTime a = ((ChartValue)list[0]).X;
				DateTime b = ((ChartValue)list[list.Count - 1]).X;
				if (a < min) min = a;
				if (b > max) max = b;
			}
			return max >= min;
		}

		internal void ValueAdded(DateTime t)
		{
			if (m_ScaleMode == enumChartScaleMode.Follow) Follow(t);
		}

		/// <summary>
		/// Forward only: a value just before a new range (e.g. the first record) leaves the range where it starts.
		/// </summary>
		private void Follow(DateTime t)
		{
			if (t > m_MaxValue) SetRange(t - (m_MaxValue - m_MinValue), t);
		}

		internal event EventHandler ItemChanged;

		private void OnChanged()
		{
			if (ItemChanged != null) ItemChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Value axis. With ScrollArea set it shows ScrollMinValue..ScrollMaxValue, else MinValue..MaxValue.
	/// </summary>
	public class ChartYAxis
	{
		private float m_MinValue = 0;
		private float m_MaxValue = 100;
		private float m_ScrollMinValue = 0;
		private float m_ScrollMaxValue = 100;
		private float m_TickmarkOffset;
		private bool m_ShowTickMarks = true;
		private bool m_ShowTickLines;
		private bool m_TickmarkRotateText;
		private bool m_ScrollArea;
		private bool m_Visible = true;
		private string m_Legend = "";
		private enumChartLegendPosition m_LegendPosition = enumChartLegendPosition.Horizontal;
		private int m_AxisWidth = 40;
		private enumYAxisPosition m_AxisPosition = enumYAxisPosition.Left;
		private Color m_Color = Color.Black;
		private Dictionary<float, string> m_AxisTickmarks;

		public event EventHandler Changed;

		public ChartYAxis(string name) { }

		/// <summary>
		/// Lower limit; raising it above ScrollMinValue raises ScrollMinValue too.
		/// </summary>
		public float MinValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_ScrollMinValue < value) m_ScrollMinValue = value;
				Set(ref m_MinValue, value);
			}
		}

		/// <summary>
		/// Upper limit; lowering it below ScrollMaxValue lowers ScrollMaxValue too.
		/// </summary>
		public float MaxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_ScrollMaxValue > value) m_ScrollMaxValue = value;
				Set(ref m_MaxValue, value);
			}
		}

		public float ScrollMinValue { get { return m_ScrollMinValue; } set { Set(ref m_ScrollMinValue, value); } }

		public float ScrollMaxValue { get { return m_ScrollMaxValue; } set { Set(ref m_ScrollMaxValue, value); } }

		/// <summary>
		/// Width of the shown value range.
		/// </summary>
		public float ScrollRange { get { return ShownMax - ShownMin; } }

		private bool UseScroll { get { return m_ScrollArea && m_ScrollMaxValue > m_ScrollMinValue; } }

		internal float ShownMin { get { return UseScroll ? m_ScrollMinValue : m_MinValue; } }

		internal float ShownMax { get { return UseScroll ? m_ScrollMaxValue : m_MaxValue; } }

		/// <summary>
		/// Distance between two numeric tickmarks; 0 = automatic.
		/// </summary>
		public float TickmarkOffset { get { return m_TickmarkOffset; } set { Set(ref m_TickmarkOffset, value); } }

		public bool ShowTickMarks { get { return m_ShowTickMarks; } set { Set(ref m_ShowTickMarks, value); } }

		public bool ShowTickLines { get { return m_ShowTickLines; } set { Set(ref m_ShowTickLines, value); } }

		/// <summary>
		/// Tickmark labels turned by 90 degrees, along the axis.
		/// </summary>
		public bool TickmarkRotateText { get { return m_TickmarkRotateText; } set { Set(ref m_TickmarkRotateText, value); } }

		public bool ScrollArea { get { return m_ScrollArea; } set { Set(ref m_ScrollArea, value); } }

		public bool Visible { get { return m_Visible; } set { Set(ref m_Visible, value); } }

		public string Legend { get { return m_Legend; } set { Set(ref m_Legend, value ?? ""); } }

		public enumChartLegendPosition LegendPosition { get { return m_LegendPosition; } set { Set(ref m_LegendPosition, value); } }

		public int AxisWidth { get { return m_AxisWidth; } set { Set(ref m_AxisWidth, Math.Max(0, value)); } }

		public enumYAxisPosition AxisPosition { get { return m_AxisPosition; } set { Set(ref m_AxisPosition, value); } }

		public Color Color { get { return m_Color; } set { Set(ref m_Color, value); } }

		/// <summary>
		/// Text labels at fixed values, drawn instead of the numeric tickmarks; null = numeric.
		/// </summary>
		public Dictionary<float, string> AxisTickmarks
		{
			get { return m_AxisTickmarks; }
			set { m_AxisTickmarks = value; OnChanged(); }
		}

		private void Set<T>(ref T field, T value)
		{
			if (!EqualityComparer<T>.Default.Equals(field, value)) { field = value; OnChanged(); }
		}

		private void OnChanged()
		{
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A curve of ChartValue points in time order.
	/// </summary>
	public class ChartDataset
	{
		private string m_Name;
		private ChartXAxisDateTime m_XAxis;
		private ChartYAxis m_YAxis;
		private List<object> m_ValueList = new List<object>();
		private Color m_Color = Color.Black;
		private enumChartType m_ChartType = enumChartType.Curve;
		private bool m_Visible = true;

		public ChartDataset(string name, ChartXAxisDateTime x, ChartYAxis y)
		{
			m_Name = name;
			m_XAxis = x;
			m_YAxis = y;
			m_XAxis.m_Datasets.Add(this);
		}

		internal string Name { get { return m_Name; } }

		internal ChartXAxisDateTime XAxis { get { return m_XAxis; } }

		internal ChartYAxis YAxis { get { return m_YAxis; } }

		public List<object> ValueList { get { return m_ValueList; } }

		public void AddValue(DateTime t, float v)
		{
			m_ValueList.Add(new ChartValue(t, v));
			m_XAxis.ValueAdded(t);
			OnChanged();
		}

		/// <summary>
		/// Takes over the given list itself (no copy), e.g. the list of another dataset.
		/// </summary>
		public void SetValueList(List<object> values)
		{
			m_ValueList = values ?? new List<object>();
			OnChanged();
		}

		public void ClearValues()
		{
			m_ValueList = new List<object>();
			OnChanged();
		}

		public Color Color { get { return m_Color; } set { m_Color = value; OnChanged(); } }

		public enumChartType ChartType { get { return m_ChartType; } set { m_ChartType = value; OnChanged(); } }

		public bool Visible { get { return m_Visible; } set { m_Visible = value; OnChanged(); } }

		internal event EventHandler ItemChanged;

		private void OnChanged()
		{
			if (ItemChanged != null) ItemChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Time range the user drags along its axis. Only a drag raises RangeChanged, SetRange does not.
	/// </summary>
	public class ChartScrollXArea
	{
		private ChartXAxisDateTime m_Axis;
		private DateTime m_MinValue;
		private DateTime m_MaxValue;
		private bool m_Visible = true;

		public event EventHandler RangeChanged;

		public ChartScrollXArea(string name, ChartXAxisDateTime axis)
		{
			m_Axis = axis;
			m_MinValue = axis.MinValue;
			m_MaxValue = axis.MaxValue;
		}

		internal ChartXAxisDateTime Axis { get { return m_Axis; } }

		public DateTime MinValue { get { return m_MinValue; } }

		public DateTime MaxValue { get { return m_MaxValue; } }

		public void SetRange(DateTime min, DateTime max)
		{
			if (max < min) { DateTime t = min; min = max; max = t; }
			if (min != m_MinValue || max != m_MaxValue)
			{
				m_MinValue = min;
				m_MaxValue = max;
				OnChanged();
			}
		}

		public bool Visible { get { return m_Visible; } set { m_Visible = value; OnChanged(); } }

		/// <summary>
		/// Moves the area to start at min (width kept, inside the axis range); raises RangeChanged.
		/// </summary>
		internal void MoveTo(DateTime min)
		{
			TimeSpan width = m_MaxValue - m_MinValue;
			DateTime amin, amax;
			m_Axis.GetRange(out amin, out amax);
			if (min + width > amax) min = amax - width;
			if (min < amin) min = amin;
			if (min != m_MinValue)
			{
				SetRange(min, min + width);
				if (RangeChanged != null) RangeChanged(this, EventArgs.Empty);
			}
		}

		internal event EventHandler ItemChanged;

		private void OnChanged()
		{
			if (ItemChanged != null) ItemChanged(this, EventArgs.Empty);
		}
	}
}

namespace SELBERO.Chart.Classes.Internal
{
	/// <summary>
	/// One point of a ChartDataset.
	/// </summary>
	public class ChartValue
	{
		public DateTime X;
		public float Y;

		public ChartValue(DateTime x, float y)
		{
			X = x;
			Y = y;
		}
	}
}
