/*
 * Collects echo samples and merges the echoes of all samples that lie within CECHO_TOLERANCE of
 * each other. It draws the merged echoes as stems and min-max bars over distance, and a click
 * selects one for the info panel. OnInitialised subscribes UIDataItem_Update to the live echo
 * array, the saved or loaded echo array, the range maximum and three labels. Each update runs on
 * the UI thread, changes m_Samples and m_EchoList, and then calls UpdateDisplay. UpdateDisplay
 * writes the selected echo's values to DtmLocal variables and invalidates the diagram, whose Paint
 * handler places the echoes through XRange, XPos and YPos.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.BaseUI.GenericControl;
using SELBERO.DTM.General;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.Dtm.DataItems;
using SELBERO.PF.MWC25M.UI.Controls;

namespace SELBERO.PF.MWC25M.UI.Display
{
	/// <summary>
	/// Echo analysis: sampled echoes accumulated per echo, distance against amplitude. Save puts the
	/// samples shown into the DTM value of VarEchoArray (EchoArray records in a row); loaded data is shown.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ctrlDisplaySensorAnalysis : ctrlBaseDisplayControl
	{
		#region Variablen
		/// <summary>Echoes of different samples closer than this (mm) are one echo.</summary>
		private const int CECHO_TOLERANCE = 50;
		/// <summary>
		/// Top of the amplitude axis: YPos clamps amplitudes to 0..255, and the axis ticks are
		/// fifths of it.
		/// </summary>
		private const int CAMPLITUDE_MAX = 255;

		/// <summary>
		/// Every sample added since the last clear, in order; SampleData concatenates them for
		/// saving, and their count is shown in the info panel.
		/// </summary>
		private readonly List<EchoArray> m_Samples = new List<EchoArray>();
		/// <summary>
		/// Merged echoes, sorted by distance after each AddSample, so XRange can take the first and
		/// last as nearest and farthest.
		/// </summary>
		private readonly List<EchoInfoCalc> m_EchoList = new List<EchoInfoCalc>();
		/// <summary>
		/// May be null; UpdateDisplay shows values only while m_EchoList still contains it.
		/// </summary>
		private EchoInfoCalc m_SelectedEcho;
		private bool m_Zoom;
		/// <summary>
		/// End of the x axis when not zoomed, until a VarRangeMax update replaces it.
		/// </summary>
		private int m_RangeMax = 25000;
		/// <summary>
		/// Texts of label variables, keyed by variable name, filled by UIDataItem_Update for the
		/// Paint handler.
		/// </summary>
		private readonly Dictionary<string, string> m_Labels = new Dictionary<string, string>();
		/// <summary>
		/// Static, so all instances share it; it centers the distance tick texts, the axis title
		/// and the no-echo text.
		/// </summary>
		private static readonly StringFormat m_Center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
		#endregion

		#region Controls
		private Panel panelButtons;
		private BaseLabel lblSensorAnalysis;
		private BaseButton btStart;
		private BaseButton btStop;
		private BaseButton btSave;
		private BaseButton btLoad;
		private BaseButton btClear;
		private BaseButton btZoom;
		private ctrlDTMVariableControl ctrlVarSampleMode;
		private Panel panelInfo;
		private Label lblSampleCountValue;
		private PictureBox diagram;
		#endregion

		public ctrlDisplaySensorAnalysis() : base(VAR.DisplaySensorAnalysis.ToString())
		{
			InitializeComponent();
			this.HelpContextId = "html\\DisplaySensorAnalysis.html";
			lblSensorAnalysis.VariableName = VAR.LabelSensorAnalysis.ToString();
			ctrlVarSampleMode.VariableName = VAR.VarEchoSampleMode.ToString();
		}

		#region Init
		/// <summary>
		/// Start is wired to btClear_Click, so starting empties the diagram; loaded data reaches
		/// the page through the DtmLocal VarEchoArray update, not through a click here.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelButtons = new Panel();
			this.lblSensorAnalysis = new BaseLabel();
			this.btStart = new BaseButton();
			this.btStop = new BaseButton();
			this.btSave = new BaseButton();
			this.btLoad = new BaseButton();
			this.btClear = new BaseButton();
			this.btZoom = new BaseButton();
			this.ctrlVarSampleMode = new ctrlDTMVariableControl();
			this.panelInfo = new Panel();
			this.lblSampleCountValue = new Label();
			this.diagram = new PictureBox();
			this.SuspendLayout();
			//
			// panelButtons (Start and Stop share a place: the items show one of them)
			//
			this.panelButtons.BackColor = Color.White;
			this.panelButtons.Controls.AddRange(new Control[] { lblSensorAnalysis, btStart, btStop, btSave, btLoad, ctrlVarSampleMode, btClear, btZoom });
			this.panelButtons.Dock = DockStyle.Top;
			this.panelButtons.Size = new Size(733, 74);
			this.lblSensorAnalysis.Font = new Font("Arial", 12F, FontStyle.Bold);
			this.lblSensorAnalysis.Location = new Point(5, 8);
			this.lblSensorAnalysis.Size = new Size(300, 24);
			InitButton(this.btStart, VAR.ButtonEchoSampleStart, new Point(330, 4), 120);
			InitButton(this.btStop, VAR.ButtonEchoSampleStop, new Point(330, 4), 120);
			this.btStop.Visible = false;
			InitButton(this.btSave, VAR.ButtonEchoSaveFile, new Point(455, 4), 135);
			InitButton(this.btLoad, VAR.ButtonEchoLoadFile, new Point(595, 4), 135);
			InitButton(this.btClear, VAR.ButtonClearEchoDiagram, new Point(595, 40), 65);
			InitButton(this.btZoom, VAR.ButtonZoomEchoDiagram, new Point(665, 40), 65);
			this.btClear.OnlyLabelObserver = true;
			this.btZoom.OnlyLabelObserver = true;
			this.btStart.Click += new EventHandler(this.btClear_Click);
			this.btSave.Click += new EventHandler(this.btSave_Click);
			this.btClear.Click += new EventHandler(this.btClear_Click);
			this.btZoom.Click += new EventHandler(this.btZoom_Click);
			this.ctrlVarSampleMode.LabelWidth = 110;
			this.ctrlVarSampleMode.Location = new Point(5, 42);
			this.ctrlVarSampleMode.ShowToBeWrittenState = false;
			this.ctrlVarSampleMode.Size = new Size(300, 26);
			this.ctrlVarSampleMode.StatusVisible = enumStatusVisibilty.NotVisible;
			//
			// panelInfo
			//
			this.panelInfo.Dock = DockStyle.Right;
			this.panelInfo.Size = new Size(230, 378);
			this.panelInfo.Controls.Add(new BaseLabel { VariableName = VAR.LabelSelectedEchoInfo.ToString(), Font = new Font("Arial", 9.75F, FontStyle.Bold), Location = new Point(6, 10), Size = new Size(218, 22) });
			AddInfoRow(new BaseLabel(), VAR.VarSelectedEchoIndex, 36);
			AddInfoRow(new BaseLabel(), VAR.VarSelectedEchoDistance, 62);
			AddInfoRow(new BaseLabel(), VAR.VarSelectedEchoAmpltude, 88);
			AddInfoRow(new BaseLabel(), VAR.VarSelectedEchoFrequency, 114);
			this.lblSampleCountValue.Name = "lblSampleCountValue";
			AddInfoRow(this.lblSampleCountValue, VAR.LabelSampleCount, 152);
			//
			// diagram
			//
			this.diagram.BackColor = Color.White;
			this.diagram.Dock = DockStyle.Fill;
			this.diagram.Paint += new PaintEventHandler(this.diagram_Paint);
			this.diagram.MouseClick += new MouseEventHandler(this.diagram_MouseClick);
			this.diagram.Resize += new EventHandler(this.diagram_Resize);
			//
			// ctrlDisplaySensorAnalysis
			//
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScroll = true;
			this.Controls.Add(this.diagram);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.panelButtons);
			this.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new Padding(3, 4, 3, 4);
			this.Name = "ctrlDisplaySensorAnalysis";
			this.Size = new Size(733, 452);
			this.ResumeLayout(false);
		}

		private static void InitButton(BaseButton button, VAR variable, Point location, int width)
		{
			button.VariableName = variable.ToString();
			// Anchored top and right, so the buttons keep their distance to the right edge when
			// the page widens.
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			button.BackColor = Color.White;
			button.Location = location;
			button.Size = new Size(width, 30);
			button.TabStop = false;
			button.UseVisualStyleBackColor = false;
		}

		/// <summary>A row of the info panel: the variable's label, then its value (a BaseLabel shows the variable's value).</summary>
		private void AddInfoRow(Label value, VAR variable, int top)
		{
			// Name column from x 6, 100 wide; the value box follows at x 108.
			panelInfo.Controls.Add(new BaseLabel { VariableName = variable.ToString(), Location = new Point(6, top), Size = new Size(100, 22), TextAlign = ContentAlignment.MiddleLeft });
			value.BorderStyle = BorderStyle.FixedSingle;
			value.BackColor = Color.White;
			value.Location = new Point(108, top);
			value.Size = new Size(116, 22);
			value.TextAlign = ContentAlignment.MiddleLeft;
			// lblSampleCountValue is a plain Label, so it skips this binding and UpdateDisplay
			// sets its text directly.
			BaseLabel valuelabel = value as BaseLabel;
			if (valuelabel != null)
			{
				valuelabel.VariableName = variable.ToString();
				valuelabel.LabelType = EnumBaseLabelType.Value;
			}
			panelInfo.Controls.Add(value);
		}
		#endregion

		#region Methoden
		/// <summary>Echo data of several samples: EchoArray records in a row.</summary>
		internal static List<EchoArray> ParseSamples(string data)
		{
			List<EchoArray> samples = new List<EchoArray>();
			string[] items = data.Split('|');
			int pos = 0;
			// Stops at the end or at a blank item, such as the empty one after a trailing
			// separator; an empty string yields no samples.
			while (pos < items.Length && items[pos].Trim() != "")
			{
				// The first item of a record is its echo count n, and the record spans 1 + 3n
				// items: for items "2",a,b,c,d,e,f,"1",g,h,i the first record takes 7 items and
				// the second 4. A negative count counts as 0, and a count running past the end is
				// cut at the last item.
				int end = Math.Min(items.Length, pos + 1 + 3 * Math.Max(0, items[pos].ToInt()));
				samples.Add(new EchoArray(string.Join("|", items, pos, end - pos)));
				pos = end;
			}
			return samples;
		}

		private string SampleData()
		{
			// string.Concat calls ToString on each EchoArray; UIDataItem_Update compares the
			// DtmLocal value with this string to tell loaded data from what is already shown.
			return string.Concat(m_Samples);
		}

		/// <summary>Each echo goes to the nearest one within CECHO_TOLERANCE, else is a new one.</summary>
		private void AddSample(EchoArray sample)
		{
			m_Samples.Add(sample);
			foreach (EchoInfo echo in sample.EchoList)
			{
				EchoInfoCalc nearest = null;
				foreach (EchoInfoCalc e in m_EchoList)
				{
					// Only echoes within the tolerance count, and the strict < keeps the first of
					// two equally near ones. With merged echoes at 1000 and 1080, a new echo at
					// 1040 is 40 from both and joins 1000, one at 1120 joins 1080, and one at 1200
					// is more than 50 from both and becomes new.
					if (Math.Abs(e.Distance - echo.Distance) <= CECHO_TOLERANCE && (nearest == null || Math.Abs(e.Distance - echo.Distance) < Math.Abs(nearest.Distance - echo.Distance)))
					{
						nearest = e;
					}
				}
				if (nearest == null)
				{
					// New echoes are appended unsorted, and later echoes of the same sample can
					// still merge into them.
					m_EchoList.Add(new EchoInfoCalc(echo));
				}
				else
				{
					nearest.AddEchoInfo(echo);
				}
			}
			// Sorted once per sample, after all its echoes are placed.
			m_EchoList.Sort(CompareDistance);
		}

		private static int CompareDistance(EchoInfoCalc a, EchoInfoCalc b)
		{
			return a.Distance.CompareTo(b.Distance);
		}

		private void ClearDiagram()
		{
			m_Samples.Clear();
			m_EchoList.Clear();
			// UpdateDisplay then shows -/- in all four value rows.
			m_SelectedEcho = null;
		}

		private static string ValueText(object value)
		{
			// Invariant culture keeps number texts the same on every locale; a null value gives
			// "", which UIDataItem_Update treats as an empty echo array.
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Sample count, the selected echo (amplitude with min .. max) and the diagram.</summary>
		private void UpdateDisplay()
		{
			lblSampleCountValue.Text = ValueText(m_Samples.Count);
			EchoInfoCalc echo = m_SelectedEcho;
			string[] values = { "-/-", "-/-", "-/-", "-/-" };
			// Also false while nothing is selected, since the list holds no null.
			if (m_EchoList.Contains(echo))
			{
				// The index is 1-based in list order, which is the rank by distance.
				values = new[] { ValueText(m_EchoList.IndexOf(echo) + 1), ValueText(echo.Distance), ValueText(echo.Amplitude), ValueText(echo.Velocity) };
				// With one echo info, min and max add nothing, so the range is appended only from
				// two on.
				if (echo.EchoInfoCount > 1)
				{
					values[2] += " (" + ValueText(echo.MinAmplitude) + " .. " + ValueText(echo.MaxAmplitude) + ")";
				}
			}
			VAR[] variables = { VAR.VarSelectedEchoIndex, VAR.VarSelectedEchoDistance, VAR.VarSelectedEchoAmpltude, VAR.VarSelectedEchoFrequency };
			for (int n = 0; n < variables.Length; n++)
			{
				// The values and variables arrays must stay in the same order, one entry per info
				// row.
				WriteVariable(enumDataset.DtmLocal, variables[n].ToString(), values[n]);
			}
			diagram.Invalidate();
		}

		private Rectangle DiagramArea()
		{
			// Margins: left 55 for amplitude ticks, top 24 for the axis title, right 20, and
			// bottom 44 for the distance ticks and title. Width and height never drop below 10.
			return new Rectangle(55, 24, Math.Max(10, diagram.Width - 75), Math.Max(10, diagram.Height - 68));
		}

		/// <summary>The x axis: up to the range, or zoomed to the echoes.</summary>
		private int[] XRange()
		{
			if (!m_Zoom || m_EchoList.Count == 0)
			{
				// At least 1, so XPos never divides by zero.
				return new[] { 0, Math.Max(1, m_RangeMax) };
			}
			int first = m_EchoList[0].Distance, last = m_EchoList[m_EchoList.Count - 1].Distance;
			// A tenth of the echo span, but at least 250: echoes at 3000 and 8000 give 2500..8500,
			// and a single echo at 100 gives 0..350. The zoomed width is therefore always at least
			// 250.
			int margin = Math.Max(250, (last - first) / 10);
			return new[] { Math.Max(0, first - margin), last + margin };
		}

		internal float XPos(int distance)
		{
			int[] range = XRange();
			// Linear map onto the area: a range of 0..25000 over 500 px puts 5000 at Left + 100.
			// Distances outside the range land outside the area, and the Paint handler skips them.
			return DiagramArea().Left + (distance - range[0]) * (float)DiagramArea().Width / (range[1] - range[0]);
		}

		private float YPos(float amplitude)
		{
			// Amplitude 0 is at the bottom and 255 at the top: in a 255 px high area, 51 lands at
			// Bottom - 51.
			return DiagramArea().Bottom - Math.Max(0, Math.Min(CAMPLITUDE_MAX, amplitude)) * DiagramArea().Height / CAMPLITUDE_MAX;
		}

		private string GetLabel(VAR var)
		{
			string label;
			// Until the label update arrives, the variable name in # marks is drawn.
			return m_Labels.TryGetValue(var.ToString(), out label) ? label : "#" + var + "#";
		}
		#endregion

		#region Events
		protected override void OnInitialised()
		{
			base.OnInitialised();
			// One callback serves all subscriptions; UIDataItem_Update tells them apart by
			// attribute, variable name and dataset.
			var update = new SELBERO.BaseUI.General.Action<UIDataItem, enumVarAttribute>(UIDataItem_Update);
			DisplayManager.AddUIDataItem(enumDataset.DtmLocal, VAR.VarRangeMax.ToString(), update, enumVarAttribute.Value);
			// SPSValue carries each new live sample, while the DtmLocal entry below carries saved
			// and loaded data.
			DisplayManager.AddUIDataItem(enumDataset.SPSValue, VAR.VarEchoArray.ToString(), update, enumVarAttribute.Value);
			DisplayManager.AddUIDataItem(enumDataset.DtmLocal, VAR.VarEchoArray.ToString(), update, enumVarAttribute.Value);
			foreach (VAR label in new[] { VAR.LabelEchoDistance, VAR.LabelAmplitude, VAR.LabelNoEcho })
			{
				DisplayManager.AddUIDataItem(enumDataset.DtmLocal, label.ToString(), update, enumVarAttribute.Label);
			}
			// Draws once, so the empty diagram and the -/- values show before any update.
			UpdateDisplay();
		}

		private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
		{
			// Updates arriving after disposal are dropped.
			if (this.IsDisposed)
			{
				return;
			}
			if (this.InvokeRequired)
			{
				// Re-posted to the UI thread without waiting, since the lists and controls are
				// touched only there.
				BeginInvoke(new SELBERO.BaseUI.General.Action<UIDataItem, enumVarAttribute>(UIDataItem_Update), item, attribute);
				return;
			}
			string value = ValueText(item.Value);
			if (attribute == enumVarAttribute.Label)
			{
				// Checked first, because the label subscriptions use the same callback.
				m_Labels[item.VariableName] = item.Label;
			}
			else if (item.VariableName == VAR.VarRangeMax.ToString())
			{
				m_RangeMax = item.Value.ToInt();
			}
			else if (item.Dataset == enumDataset.SPSValue)
			{
				// "" at Start and disconnect
				if (value != "")
				{
					// Each non-empty live value is one whole sample, added to what is shown.
					AddSample(new EchoArray(value));
				}
			}
			else if (value == "")
			{
				// cleared after saving and before loading
				ClearDiagram();
			}
			else if (value != SampleData())
			{
				// loaded
				ClearDiagram();
				// A DtmLocal value that differs from the current samples replaces them. A value
				// equal to SampleData(), such as the one btSave_Click writes, leaves the diagram
				// unchanged.
				ParseSamples(value).ForEach(AddSample);
			}
			UpdateDisplay();
		}

		/// <summary>Runs before the save item.</summary>
		private void btSave_Click(object sender, EventArgs e)
		{
			// The written value equals SampleData(), so UIDataItem_Update does not rebuild the
			// diagram from it.
			WriteVariable(enumDataset.DtmLocal, VAR.VarEchoArray.ToString(), SampleData());
		}

		/// <summary>Clear, and Start (the DTM empties its echo buffer too).</summary>
		private void btClear_Click(object sender, EventArgs e)
		{
			ClearDiagram();
			UpdateDisplay();
		}

		private void btZoom_Click(object sender, EventArgs e)
		{
			m_Zoom = !m_Zoom;
			// Light green marks zoom as on.
			btZoom.BackColor = m_Zoom ? Color.FromArgb(192, 255, 192) : Color.White;
			// XRange reads m_Zoom while painting, so the redraw applies the change.
			diagram.Invalidate();
		}

		/// <summary>A click next to an echo selects it.</summary>
		private void diagram_MouseClick(object sender, MouseEventArgs e)
		{
			EchoInfoCalc echo = null;
			float nearest = 0;
			foreach (EchoInfoCalc candidate in m_EchoList)
			{
				// Measured along x only, in pixels at the current zoom.
				float d = Math.Abs(XPos(candidate.Distance) - e.X);
				if (echo == null || d < nearest)
				{
					echo = candidate;
					nearest = d;
				}
			}
			// Selects only within 6 px; a click elsewhere keeps the current selection.
			if (echo != null && Math.Abs(XPos(echo.Distance) - e.X) <= 6)
			{
				m_SelectedEcho = echo;
				UpdateDisplay();
			}
		}

		private void diagram_Resize(object sender, EventArgs e)
		{
			// The drawing scales to the control size, so a resize redraws all of it.
			diagram.Invalidate();
		}

		private void diagram_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle area = DiagramArea();
			int[] range = XRange();
			// Six grid lines per axis, at fifths. Tick texts use integer steps: 0..25000 gives 0,
			// 5000, ..., 25000, and amplitudes give 0, 51, 102, 153, 204, 255.
			for (int n = 0; n <= 5; n++)
			{
				int x = area.Left + n * area.Width / 5;
				int y = area.Bottom - n * area.Height / 5;
				g.DrawLine(Pens.Gainsboro, x, area.Top, x, area.Bottom);
				g.DrawLine(Pens.Gainsboro, area.Left, y, area.Right, y);
				g.DrawString(ValueText(range[0] + n * (range[1] - range[0]) / 5), Font, Brushes.Black, x, area.Bottom + 10, m_Center);
				g.DrawString(ValueText(n * CAMPLITUDE_MAX / 5), Font, Brushes.Black, 20, y - 7);
			}
			g.DrawRectangle(Pens.Gray, area);
			g.DrawString(GetLabel(VAR.LabelEchoDistance), Font, Brushes.Black, area.Left + area.Width / 2, area.Bottom + 30, m_Center);
			g.DrawString(GetLabel(VAR.LabelAmplitude), Font, Brushes.Black, 5, 4);
			// The loop below then draws nothing.
			if (m_EchoList.Count == 0)
			{
				g.DrawString(GetLabel(VAR.LabelNoEcho), Font, Brushes.Gray, area, m_Center);
			}
			foreach (EchoInfoCalc echo in m_EchoList)
			{
				float x = XPos(echo.Distance);
				// Unzoomed, echoes beyond the range maximum are skipped; zoomed, the range covers
				// all echoes.
				if (x < area.Left || x > area.Right)
				{
					continue;
				}
				// stem to the last amplitude, bar from min to max
				using (SolidBrush brush = new SolidBrush(echo == m_SelectedEcho ? Color.Red : Color.FromArgb(0, 153, 255)))
				using (Pen pen = new Pen(brush))
				{
					float top = YPos(echo.MaxAmplitude);
					g.DrawLine(pen, x, area.Bottom, x, YPos(echo.Amplitude));
					// The bar is at least 2 px high, so an echo with a single amplitude still
					// shows a mark.
					g.FillRectangle(brush, x - 3, top, 6, Math.Max(2, YPos(echo.MinAmplitude) - top));
					g.FillEllipse(brush, x - 4, YPos(echo.Amplitude) - 4, 8, 8);
				}
			}
		}
		#endregion
	}
}
