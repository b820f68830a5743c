/*
 * Plots a trend of three measured signals (distance, velocity and signal quality) against time on
 * a main chart, with a smaller overview chart beneath it. Values arrive through update callbacks
 * registered in OnInitialised, and UIDataItem_Update dispatches each one by variable name. Some
 * updates change curve visibility, axis labels and limits, or the sampling interval. Others pass a
 * "|"-separated record to AddDataToTrend, which throttles live samples and appends each value to
 * both charts. Accepted raw records are kept in m_TrendList for saving. Loading file contents
 * replaces the trend, and the next live record clears it again through m_DataFromFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.BaseUI.GenericControl;
using SELBERO.Chart.Classes;
using SELBERO.Chart.Classes.Internal;
using SELBERO.Chart.Controls;
using SELBERO.DTM.General;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.UI.Controls;


namespace SELBERO.PF.MWC25M.UI.Display
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ctrlDisplaySensorObservationTrend : ctrlBaseDisplayControl
	{
		#region Variablen
		/// <summary>
		/// Time axis of the main chart. Follow mode switches its scale mode between Follow and
		/// Fixed, and the overview's scroll area sets its range.
		/// </summary>
		private ChartXAxisDateTime m_XAxis;
		/// <summary>
		/// Time axis of the overview chart, which m_ScrollArea is bound to. Whenever the trend is
		/// cleared or restarted, its range is set to match m_XAxis.
		/// </summary>
		private ChartXAxisDateTime m_ScrollXAxis;

		/// <summary>
		/// Hidden distance axis of the overview chart. Unlike the velocity and quality overview
		/// axes, it is kept as a field so that a VarTrendMax update can set its MaxValue.
		/// </summary>
		private ChartYAxis m_ScrollYAxisDistance;

		private ChartYAxis m_YAxisDistance;
		private ChartYAxis m_YAxisVelocity;
		private ChartYAxis m_YAxisSignalQuality;

		/// <summary>
		/// Draggable range in the overview chart. It is hidden while the trend is empty, and its
		/// RangeChanged event sets the main X axis.
		/// </summary>
		private ChartScrollXArea m_ScrollArea;

		/// <summary>
		/// Set after file contents were loaded, so that the next live VarTrendData update clears
		/// the loaded trend before plotting.
		/// </summary>
		private bool m_DataFromFile;

		/// <summary>
		/// Minimum spacing in milliseconds between plotted live samples, set from
		/// VarTrendCycleTime. With 500, samples at x.000 s, x.300 s and x.600 s give: accepted,
		/// dropped (300 &lt; 500), accepted.
		/// </summary>
		private int m_TimeIntervall;

		/// <summary>
		/// CCURVE_DISTANCE
		/// </summary>
		private const string CCURVE_DISTANCE = "Distance";
		/// <summary>
		/// CCURVE_VELOCITY
		/// </summary>
		private const string CCURVE_VELOCITY = "Velocity";
		/// <summary>
		/// CCURVE_SIGNALQUALITY
		/// </summary>
		private const string CCURVE_SIGNALQUALITY = "SignalQuality";

		private int m_MeasurementMaxDistance;
		/// <summary>
		/// Last raw VarTrendData string. An update carrying the same string again adds no point.
		/// </summary>
		private string m_LastTrendData = "";
		/// <summary>
		/// Raw records that were plotted, in arrival order. btSave_Click joins them with newlines,
		/// which is the format the file-load branch splits.
		/// </summary>
		private List<String> m_TrendList;
		/// <summary>
		/// Timestamp of the last accepted live sample. Resetting it to MinValue lets the next
		/// sample through the interval check, because its distance from MinValue is always large
		/// enough.
		/// </summary>
		private DateTime m_LastUpdate = DateTime.MinValue;

		private double m_MaxDistanceValue = 0;
		/// <summary>
		/// Selects which of the two stop images the blink timer shows; toggled on each tick.
		/// </summary>
		private bool m_LoggingStopHiglight = true;
		#endregion

		#region Controls
		private IContainer components;
		private Panel panelDistance;
		private BaseLabel lblDistance;
		private Panel panelButtons;
		private BaseCheckBox chkTrendSignalQuality;
		private BaseCheckBox chkTrendVelocity;
		private ctrlDTMVariableControl ctrlVarMeasureCycle;
		private BaseButton btDelete;
		private BaseCheckBox chkTrendMeasurementValue;
		private BaseButton btOpen;
		private BaseButton btSave;
		private BaseCheckBox chkFollowMode;
		private BaseButton btLoggingStop;
		private BaseButton btLoggingStart;
		private BaseButton btLoggingSettings;
		private Timer timerHintUnload;
		private BaseLabel lblLoggingActiveHint;
		private Timer timerLoggingStop;
		private ChartControl chartScrollXControl;
		private ChartControl chartControl;
		#endregion

		#region Constructor
		/// <summary>
		/// ctrlDisplaySensorObservationTrend
		/// </summary>
		public ctrlDisplaySensorObservationTrend() : base(SELBERO.PF.MWC25M.Dtm.VAR.DisplaySensorObservationTrend.ToString())
		{
			// Must run first, because every following line sets properties on the child controls
			// it creates.
			InitializeComponent();
			//
			// Help context id
			//
			this.HelpContextId = "html\\DisplaySensorObservationTrend.html";
                       
			//
			// Variables / widgets initialisation
			//
			btLoggingSettings.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonLogSettings.ToString();
			btLoggingStart.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonLogStart.ToString();
			btLoggingStop.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonLogStop.ToString();

			chkTrendMeasurementValue.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDISTANCE.ToString();
			chkTrendVelocity.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarTrendVelocity.ToString();
			chkTrendSignalQuality.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarTrendSignalQuality.ToString();

			btSave.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonTrendSave.ToString();
			btOpen.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonTrendOpen.ToString();
			chkFollowMode.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarTrendFollowMode.ToString();
			// The follow-mode toggle acts locally: CheckedChanged switches the main X axis scale
			// mode.
			chkFollowMode.WriteValueMode = enumWriteValueMode.None;
			chkFollowMode.CheckedChanged += new EventHandler(chkFollowMode_CheckedChanged);
			btDelete.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.ButtonTrendDelete.ToString();

			ctrlVarMeasureCycle.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarTrendCycleTime.ToString();
			ctrlVarMeasureCycle.ShowEnumItems = enumSDKShowEnumItems.OnlyTextValue;
			ctrlVarMeasureCycle.WriteValueMode = enumWriteValueMode.wvmImmediately;

			lblDistance.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.VarDistanceText.ToString();
			lblLoggingActiveHint.VariableName = SELBERO.PF.MWC25M.Dtm.VAR.LabelLoggingActive.ToString();

			//
			// Event handler
			//
                       btSave.Click += new EventHandler(btSave_Click);

			//
			// Init variabvles
			//
			m_TrendList = new List<String>();

			// m_TrendList must exist before this call, because InitChart ends with ClearTrend,
			// which empties the list.
			InitChart();

			// Showing or hiding the stop button starts or stops its blink timer and the logging
			// hint.
			this.btLoggingStop.VisibleChanged += btLoggingStop_VisibleChanged;
		}
		#endregion

		#region Init
		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ctrlDisplaySensorObservationTrend));
			this.panelDistance = new Panel();
			this.lblDistance = new BaseLabel();
			this.panelButtons = new Panel();
			this.chkTrendSignalQuality = new BaseCheckBox();
			this.chkTrendVelocity = new BaseCheckBox();
			this.ctrlVarMeasureCycle = new ctrlDTMVariableControl();
			this.btDelete = new BaseButton();
			this.chkTrendMeasurementValue = new BaseCheckBox();
			this.btOpen = new BaseButton();
			this.btSave = new BaseButton();
			this.chkFollowMode = new BaseCheckBox();
			this.btLoggingStop = new BaseButton();
			this.btLoggingStart = new BaseButton();
			this.btLoggingSettings = new BaseButton();
			this.timerHintUnload = new Timer(this.components);
			this.lblLoggingActiveHint = new BaseLabel();
			this.timerLoggingStop = new Timer(this.components);
			this.chartScrollXControl = new ChartControl();
			this.chartControl = new ChartControl();
			this.panelDistance.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			//
			// panelDistance
			//
			this.panelDistance.Controls.Add(this.lblDistance);
			this.panelDistance.Dock = DockStyle.Bottom;
			this.panelDistance.Location = new Point(0, 401);
			this.panelDistance.Name = "panelDistance";
			this.panelDistance.Size = new Size(733, 51);
			this.panelDistance.TabIndex = 153;
			//
			// lblDistance
			//
			this.lblDistance.BackColor = Color.FromArgb(77, 177, 192);
			this.lblDistance.BorderStyle = BorderStyle.FixedSingle;
			this.lblDistance.Dataset = enumDataset.SPSValue;
			this.lblDistance.Font = new Font("Arial", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblDistance.LabelType = EnumBaseLabelType.Value;
			this.lblDistance.Location = new Point(25, 5);
			this.lblDistance.Name = "lblDistance";
			this.lblDistance.Size = new Size(329, 41);
			this.lblDistance.TabIndex = 0;
			this.lblDistance.TextAlign = ContentAlignment.MiddleCenter;
			this.lblDistance.UseMnemonic = false;
			//
			// panelButtons
			//
			this.panelButtons.BackColor = Color.White;
			this.panelButtons.Controls.Add(this.chkTrendSignalQuality);
			this.panelButtons.Controls.Add(this.chkTrendVelocity);
			this.panelButtons.Controls.Add(this.ctrlVarMeasureCycle);
			this.panelButtons.Controls.Add(this.btDelete);
			this.panelButtons.Controls.Add(this.chkTrendMeasurementValue);
			this.panelButtons.Controls.Add(this.btOpen);
			this.panelButtons.Controls.Add(this.btSave);
			this.panelButtons.Controls.Add(this.chkFollowMode);
			this.panelButtons.Controls.Add(this.btLoggingStop);
			this.panelButtons.Controls.Add(this.btLoggingStart);
			this.panelButtons.Controls.Add(this.btLoggingSettings);
			this.panelButtons.Dock = DockStyle.Top;
			this.panelButtons.Location = new Point(0, 1);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new Size(733, 68);
			this.panelButtons.TabIndex = 160;
			//
			// chkTrendSignalQuality
			//
			this.chkTrendSignalQuality.BackColor = Color.White;
			this.chkTrendSignalQuality.CheckedBackColor = Color.Empty;
			this.chkTrendSignalQuality.Font = new Font("Arial Narrow", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.chkTrendSignalQuality.ImageAlign = ContentAlignment.MiddleRight;
			this.chkTrendSignalQuality.Location = new Point(266, 42);
			this.chkTrendSignalQuality.Name = "chkTrendSignalQuality";
			this.chkTrendSignalQuality.ShowToBeWrittenState = false;
			this.chkTrendSignalQuality.Size = new Size(129, 20);
			this.chkTrendSignalQuality.TabIndex = 171;
			this.chkTrendSignalQuality.Text = "Signal quality";
			this.chkTrendSignalQuality.UncheckedBackColor = Color.Empty;
			this.chkTrendSignalQuality.UseVisualStyleBackColor = false;
			this.chkTrendSignalQuality.WriteValueMode = enumWriteValueMode.wvmImmediately;
			//
			// chkTrendVelocity
			//
			this.chkTrendVelocity.BackColor = Color.White;
			this.chkTrendVelocity.CheckedBackColor = Color.Empty;
			this.chkTrendVelocity.Font = new Font("Arial Narrow", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.chkTrendVelocity.ImageAlign = ContentAlignment.MiddleRight;
			this.chkTrendVelocity.Location = new Point(127, 42);
			this.chkTrendVelocity.Name = "chkTrendVelocity";
			this.chkTrendVelocity.ShowToBeWrittenState = false;
			this.chkTrendVelocity.Size = new Size(133, 20);
			this.chkTrendVelocity.TabIndex = 170;
			this.chkTrendVelocity.Text = "Velocity";
			this.chkTrendVelocity.UncheckedBackColor = Color.Empty;
			this.chkTrendVelocity.UseVisualStyleBackColor = false;
			this.chkTrendVelocity.WriteValueMode = enumWriteValueMode.wvmImmediately;
			//
			// ctrlVarMeasureCycle
			//
			this.ctrlVarMeasureCycle.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ctrlVarMeasureCycle.Font = new Font("Arial Narrow", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.ctrlVarMeasureCycle.LabelWidth = 90;
			this.ctrlVarMeasureCycle.Location = new Point(127, 5);
			this.ctrlVarMeasureCycle.Name = "ctrlVarMeasureCycle";
			this.ctrlVarMeasureCycle.ShowEnumItems = enumSDKShowEnumItems.OnlyTextValue;
			this.ctrlVarMeasureCycle.ShowToBeWrittenState = false;
			this.ctrlVarMeasureCycle.Size = new Size(212, 26);
			this.ctrlVarMeasureCycle.StatusVisible = enumStatusVisibilty.NotVisible;
			this.ctrlVarMeasureCycle.TabIndex = 169;
			this.ctrlVarMeasureCycle.Text = "#MeasureCycle#";
			this.ctrlVarMeasureCycle.UnitsValue = "Units";
			this.ctrlVarMeasureCycle.VariableControlType = enumVariableControlType.ComboBox;
			this.ctrlVarMeasureCycle.WriteValueMode = enumWriteValueMode.wvmImmediately;
			//
			// btDelete
			//
			this.btDelete.BackColor = Color.White;
			this.btDelete.Image = ((Image)(resources.GetObject("btDelete.Image")));
			this.btDelete.LabelUsage = enumLabelUsage.ToolTip;
			this.btDelete.Location = new Point(93, 3);
			this.btDelete.Name = "btDelete";
			this.btDelete.OnlyLabelObserver = true;
			this.btDelete.ReadOnlyColor = Color.Empty;
			this.btDelete.Size = new Size(28, 28);
			this.btDelete.TabIndex = 168;
			this.btDelete.TabStop = false;
			this.btDelete.UseVisualStyleBackColor = false;
			this.btDelete.ValueColor = Color.Empty;
			this.btDelete.Click += new EventHandler(this.btDelete_Click);
			//
			// chkTrendMeasurementValue
			//
			this.chkTrendMeasurementValue.BackColor = Color.White;
			this.chkTrendMeasurementValue.CheckedBackColor = Color.Empty;
			this.chkTrendMeasurementValue.Font = new Font("Arial Narrow", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.chkTrendMeasurementValue.ImageAlign = ContentAlignment.MiddleRight;
			this.chkTrendMeasurementValue.Location = new Point(5, 42);
			this.chkTrendMeasurementValue.Name = "chkTrendMeasurementValue";
			this.chkTrendMeasurementValue.ShowToBeWrittenState = false;
			this.chkTrendMeasurementValue.Size = new Size(102, 20);
			this.chkTrendMeasurementValue.TabIndex = 1;
			this.chkTrendMeasurementValue.Text = "Distance";
			this.chkTrendMeasurementValue.UncheckedBackColor = Color.Empty;
			this.chkTrendMeasurementValue.UseVisualStyleBackColor = false;
			this.chkTrendMeasurementValue.WriteValueMode = enumWriteValueMode.wvmImmediately;
			//
			// btOpen
			//
			this.btOpen.BackColor = Color.White;
			this.btOpen.Image = ((Image)(resources.GetObject("btOpen.Image")));
			this.btOpen.LabelUsage = enumLabelUsage.ToolTip;
			this.btOpen.Location = new Point(63, 3);
			this.btOpen.Name = "btOpen";
			this.btOpen.ReadOnlyColor = Color.Empty;
			this.btOpen.Size = new Size(28, 28);
			this.btOpen.TabIndex = 164;
			this.btOpen.TabStop = false;
			this.btOpen.UseVisualStyleBackColor = false;
			this.btOpen.ValueColor = Color.Empty;
			//
			// btSave
			//
			this.btSave.BackColor = Color.White;
			this.btSave.Image = ((Image)(resources.GetObject("btSave.Image")));
			this.btSave.LabelUsage = enumLabelUsage.ToolTip;
			this.btSave.Location = new Point(34, 3);
			this.btSave.Name = "btSave";
			this.btSave.ReadOnlyColor = Color.Empty;
			this.btSave.Size = new Size(28, 28);
			this.btSave.TabIndex = 162;
			this.btSave.TabStop = false;
			this.btSave.UseVisualStyleBackColor = false;
			this.btSave.ValueColor = Color.Empty;
			//
			// chkFollowMode
			//
			this.chkFollowMode.Appearance = Appearance.Button;
			this.chkFollowMode.CheckedBackColor = Color.FromArgb(192, 255, 192);
			this.chkFollowMode.Image = ((Image)(resources.GetObject("chkFollowMode.Image")));
			this.chkFollowMode.LabelUsage = enumLabelUsage.ToolTip;
			this.chkFollowMode.Location = new Point(5, 3);
			this.chkFollowMode.Name = "chkFollowMode";
			this.chkFollowMode.Size = new Size(28, 28);
			this.chkFollowMode.TabIndex = 163;
			this.chkFollowMode.TabStop = false;
			this.chkFollowMode.TextImageRelation = TextImageRelation.ImageAboveText;
			this.chkFollowMode.UncheckedBackColor = Color.Empty;
			this.chkFollowMode.UseVisualStyleBackColor = false;
			//
			// btLoggingStop
			//
			this.btLoggingStop.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btLoggingStop.BackColor = Color.White;
			this.btLoggingStop.Image = ((Image)(resources.GetObject("btLoggingStop.Image")));
			this.btLoggingStop.ImageAlign = ContentAlignment.MiddleLeft;
			this.btLoggingStop.Location = new Point(416, 3);
			this.btLoggingStop.Name = "btLoggingStop";
			this.btLoggingStop.ReadOnlyColor = Color.Empty;
			this.btLoggingStop.Size = new Size(178, 40);
			this.btLoggingStop.TabIndex = 156;
			this.btLoggingStop.TabStop = false;
			this.btLoggingStop.Text = "#Stop logging#";
			this.btLoggingStop.TextAlign = ContentAlignment.MiddleRight;
			this.btLoggingStop.UseVisualStyleBackColor = false;
			this.btLoggingStop.ValueColor = Color.Empty;
			this.btLoggingStop.Visible = false;
			//
			// btLoggingStart
			//
			this.btLoggingStart.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btLoggingStart.BackColor = Color.White;
			this.btLoggingStart.Image = ((Image)(resources.GetObject("btLoggingStart.Image")));
			this.btLoggingStart.ImageAlign = ContentAlignment.MiddleLeft;
			this.btLoggingStart.Location = new Point(416, 3);
			this.btLoggingStart.Name = "btLoggingStart";
			this.btLoggingStart.ReadOnlyColor = Color.Empty;
			this.btLoggingStart.Size = new Size(178, 40);
			this.btLoggingStart.TabIndex = 152;
			this.btLoggingStart.TabStop = false;
			this.btLoggingStart.Text = "#Start logging#";
			this.btLoggingStart.TextAlign = ContentAlignment.MiddleRight;
			this.btLoggingStart.UseVisualStyleBackColor = false;
			this.btLoggingStart.ValueColor = Color.Empty;
			this.btLoggingStart.Visible = false;
			//
			// btLoggingSettings
			//
			this.btLoggingSettings.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btLoggingSettings.BackColor = Color.White;
			this.btLoggingSettings.Location = new Point(595, 3);
			this.btLoggingSettings.Name = "btLoggingSettings";
			this.btLoggingSettings.ReadOnlyColor = Color.Empty;
			this.btLoggingSettings.Size = new Size(135, 40);
			this.btLoggingSettings.TabIndex = 151;
			this.btLoggingSettings.TabStop = false;
			this.btLoggingSettings.Text = "#Settings for data logging#";
			this.btLoggingSettings.UseVisualStyleBackColor = false;
			this.btLoggingSettings.ValueColor = SystemColors.Control;
			this.btLoggingSettings.Visible = false;
			//
			// timerHintUnload
			//
			this.timerHintUnload.Interval = 1500;
			this.timerHintUnload.Tick += new EventHandler(this.timerHintUnload_Tick);
			//
			// lblLoggingActiveHint
			//
			this.lblLoggingActiveHint.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.lblLoggingActiveHint.BackColor = SystemColors.Info;
			this.lblLoggingActiveHint.BorderStyle = BorderStyle.FixedSingle;
			this.lblLoggingActiveHint.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblLoggingActiveHint.Location = new Point(0, 72);
			this.lblLoggingActiveHint.Name = "lblLoggingActiveHint";
			this.lblLoggingActiveHint.Size = new Size(730, 54);
			this.lblLoggingActiveHint.TabIndex = 166;
			this.lblLoggingActiveHint.Text = "#MeasureCycle#";
			this.lblLoggingActiveHint.TextAlign = ContentAlignment.MiddleCenter;
			this.lblLoggingActiveHint.UseHandling = true;
			this.lblLoggingActiveHint.UseMnemonic = false;
			this.lblLoggingActiveHint.UseValidity = false;
			this.lblLoggingActiveHint.Visible = false;
			//
			// timerLoggingStop
			//
			this.timerLoggingStop.Interval = 1000;
			this.timerLoggingStop.Tick += new EventHandler(this.timerLoggingStop_Tick);
			//
			// chartScrollXControl
			//
			this.chartScrollXControl.BackgroundImageLayout = ImageLayout.None;
			this.chartScrollXControl.ChartAreaBackColor = Color.Empty;
			this.chartScrollXControl.Dock = DockStyle.Bottom;
			this.chartScrollXControl.Location = new Point(0, 312);
			this.chartScrollXControl.Margin = new Padding(0);
			this.chartScrollXControl.Name = "chartScrollXControl";
			this.chartScrollXControl.Size = new Size(733, 89);
			this.chartScrollXControl.TabIndex = 167;
			//
			// chartControl
			//
			this.chartControl.BackgroundImageLayout = ImageLayout.None;
			this.chartControl.ChartAreaBackColor = Color.Empty;
			this.chartControl.Dock = DockStyle.Fill;
			this.chartControl.Location = new Point(0, 69);
			this.chartControl.Margin = new Padding(0);
			this.chartControl.Name = "chartControl";
			this.chartControl.Size = new Size(733, 243);
			this.chartControl.TabIndex = 168;
			//
			// ctrlDisplaySensorObservationTrend
			//
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScroll = true;
			this.Controls.Add(this.chartControl);
			this.Controls.Add(this.chartScrollXControl);
			this.Controls.Add(this.lblLoggingActiveHint);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.panelDistance);
			this.Margin = new Padding(3, 4, 3, 4);
			this.Name = "ctrlDisplaySensorObservationTrend";
			this.Size = new Size(733, 452);
			this.Controls.SetChildIndex(this.panelDistance, 0);
			this.Controls.SetChildIndex(this.panelButtons, 0);
			this.Controls.SetChildIndex(this.lblLoggingActiveHint, 0);
			this.Controls.SetChildIndex(this.chartScrollXControl, 0);
			this.Controls.SetChildIndex(this.chartControl, 0);
			this.panelDistance.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// InitChart
		/// </summary>
		private void InitChart()
		{
			//
			// Create chart axes and datasets
			//
			m_XAxis = new ChartXAxisDateTime("XAxis");
			// The main axis starts in Follow scale mode with ten tick marks.
			m_XAxis.NumberOfTickmarks = 10;
			m_XAxis.ShowTickLines = true;
			m_XAxis.Visible = true;
			m_XAxis.ScaleMode = enumChartScaleMode.Follow;
			chartControl.AddXAxis(m_XAxis);

			// Shares the name "XAxis" with the main axis but belongs to the other chart control.
			// Its Linear mode keeps the whole range in view.
			m_ScrollXAxis = new ChartXAxisDateTime("XAxis");
			m_ScrollXAxis.ShowTickLines = false;
			m_ScrollXAxis.Visible = true;
			m_ScrollXAxis.ScaleMode = enumChartScaleMode.Linear;
			chartScrollXControl.AddXAxis(m_ScrollXAxis);       


			// The full range is 0..50000 and the visible scroll range 0..25000.
			// YAxisDistance_Changed adapts the tick spacing when the scroll range changes.
			m_YAxisDistance = new ChartYAxis("YAxisDistance");
			m_YAxisDistance.TickmarkOffset = 5000;
			m_YAxisDistance.ShowTickMarks = true;
			m_YAxisDistance.Legend = CCURVE_DISTANCE;
			m_YAxisDistance.LegendPosition = enumChartLegendPosition.Horizontal;
			m_YAxisDistance.TickmarkRotateText = true;
			m_YAxisDistance.MinValue = 0;
			m_YAxisDistance.MaxValue = 50000;
			m_YAxisDistance.ScrollMinValue = 0;
			m_YAxisDistance.ScrollMaxValue = 25000;
			m_YAxisDistance.ScrollArea = true;
			m_YAxisDistance.Color = Color.FromArgb(0, 153, 255);
			m_YAxisDistance.AxisWidth = 40;
			m_YAxisDistance.Changed += new EventHandler(YAxisDistance_Changed);
			chartControl.AddYAxis(m_YAxisDistance);

			// Each curve is added twice under the same name: once to the main chart on m_XAxis and
			// once to the overview chart on m_ScrollXAxis. AddDataToTrend looks up both by that
			// name.
			ChartDataset chartDataset = new ChartDataset(CCURVE_DISTANCE, m_XAxis, m_YAxisDistance);
			chartDataset.Color = m_YAxisDistance.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartControl.AddDataset(chartDataset);




			// The hidden overview axis copies the limits and colour of the main axis, so the
			// overview curve is scaled like the full main range.
			m_ScrollYAxisDistance = new ChartYAxis("YAxisDistance");
			m_ScrollYAxisDistance.Visible = false;
			m_ScrollYAxisDistance.MinValue = m_YAxisDistance.MinValue;
			m_ScrollYAxisDistance.MaxValue = m_YAxisDistance.MaxValue;
			m_ScrollYAxisDistance.Color = m_YAxisDistance.Color;
			chartScrollXControl.AddYAxis(m_ScrollYAxisDistance);

			chartDataset =
				new ChartDataset(CCURVE_DISTANCE, m_ScrollXAxis,
								 m_ScrollYAxisDistance);
			chartDataset.Color = m_YAxisDistance.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartScrollXControl.AddDataset(chartDataset);



			// Right-hand axis with a full range of 0..8000 and a visible scroll range of 0..1000.
			m_YAxisVelocity = new ChartYAxis("YAxisVelocity");
			m_YAxisVelocity.TickmarkOffset = 500;
			m_YAxisVelocity.ShowTickMarks = true;
			m_YAxisVelocity.Legend = CCURVE_VELOCITY;
			m_YAxisVelocity.LegendPosition = enumChartLegendPosition.Horizontal;
			m_YAxisVelocity.TickmarkRotateText = true;
			m_YAxisVelocity.MinValue = 0;
			m_YAxisVelocity.MaxValue = 8000;
			m_YAxisVelocity.ScrollMinValue = 0;
			m_YAxisVelocity.ScrollMaxValue = 1000;
			m_YAxisVelocity.ScrollArea = true;
			m_YAxisVelocity.ShowTickLines = true;
			m_YAxisVelocity.Color = Color.FromArgb(0, 102, 0);
			m_YAxisVelocity.AxisWidth = 40;
			m_YAxisVelocity.AxisPosition = enumYAxisPosition.Right;
			m_YAxisVelocity.Changed += new EventHandler(YAxisVelocity_Changed);
			chartControl.AddYAxis(m_YAxisVelocity);

			chartDataset = new ChartDataset(CCURVE_VELOCITY, m_XAxis, m_YAxisVelocity);
			chartDataset.Color = m_YAxisVelocity.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartControl.AddDataset(chartDataset);

			// Reused as a local for each hidden overview axis, since only the distance overview
			// axis is reached later.
			ChartYAxis scrollYAxis = new ChartYAxis("YAxisVelocity");
			scrollYAxis.Visible = false;
			scrollYAxis.MinValue = m_YAxisVelocity.MinValue;
			scrollYAxis.MaxValue = m_YAxisVelocity.MaxValue;
			scrollYAxis.Color = m_YAxisVelocity.Color;
			chartScrollXControl.AddYAxis(scrollYAxis);

			chartDataset =
				new ChartDataset(CCURVE_VELOCITY, m_ScrollXAxis, scrollYAxis);
			chartDataset.Color = m_YAxisVelocity.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartScrollXControl.AddDataset(chartDataset);


			// Ticks sit at the four levels 0..3. The range -0.5..3.5 leaves half a step beyond the
			// lowest and highest level, so those points are not drawn on the border. SetAxisValues
			// may replace the labels.
			m_YAxisSignalQuality = new ChartYAxis("YAxisSignalQuality");
			m_YAxisSignalQuality.AxisTickmarks = new Dictionary<float, String>() { 
				{ 0, "Insufficient" }, { 1, "Acceptable" }, { 2, "Good" }, 
				{ 3, "Excellent" }
			};
			m_YAxisSignalQuality.Legend = "Signal quality";
			m_YAxisSignalQuality.LegendPosition = enumChartLegendPosition.Horizontal;
			m_YAxisSignalQuality.TickmarkRotateText = true;
			m_YAxisSignalQuality.MinValue = -0.5f;
			m_YAxisSignalQuality.MaxValue = 3.5f;
			m_YAxisSignalQuality.Color = Color.FromArgb(255, 0, 255);
			m_YAxisSignalQuality.AxisWidth = 40;
			m_YAxisSignalQuality.AxisPosition = enumYAxisPosition.Right;
			m_YAxisSignalQuality.ShowTickLines = true;
			chartControl.AddYAxis(m_YAxisSignalQuality);

			chartDataset =
				new ChartDataset(CCURVE_SIGNALQUALITY, m_XAxis,
								 m_YAxisSignalQuality);
			chartDataset.Color = m_YAxisSignalQuality.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartControl.AddDataset(chartDataset);


			scrollYAxis = new ChartYAxis("YAxisSignal2");
			scrollYAxis.Visible = false;
			scrollYAxis.MinValue = m_YAxisSignalQuality.MinValue;
			scrollYAxis.MaxValue = m_YAxisSignalQuality.MaxValue;
			scrollYAxis.Color = m_YAxisSignalQuality.Color;
			chartScrollXControl.AddYAxis(scrollYAxis);

			chartDataset =
				new ChartDataset(CCURVE_SIGNALQUALITY, m_ScrollXAxis,
								 scrollYAxis);
			chartDataset.Color = m_YAxisSignalQuality.Color;
			chartDataset.ChartType = enumChartType.Curve;
			chartScrollXControl.AddDataset(chartDataset);


			//
			// ScrollArea
			//
			chartScrollXControl.ChartAreaBackColor = Color.FromArgb(240, 240, 240);

			// Stays hidden until the first point is plotted or a file is loaded.
			m_ScrollArea = new ChartScrollXArea("ScrollArea", m_ScrollXAxis);
			m_ScrollArea.Visible = false;
			chartScrollXControl.AddUserArea(m_ScrollArea);

			m_ScrollArea.RangeChanged += new EventHandler(ScrollArea_RangeChanged);

			//
			// Clear trend
			//
			ClearTrend();


		}

		/// <summary>
		/// SetAxisValues
		/// </summary>
		/// <param name="name"></param>
		/// <param name="list"></param>
		private void SetAxisValues(String name, List<EnumItem> list)
		{
			// For each enum item, the label whose key equals the item Id is replaced; for example,
			// Id 2 relabels the tick "Good". Ids that are not tick keys add nothing. A copy is
			// edited because the inner loop enumerates the current dictionary, and changing that
			// dictionary during enumeration would throw.
			foreach (EnumItem item in list)
			{
				Dictionary<float, String> values = new Dictionary<float, string>(m_YAxisSignalQuality.AxisTickmarks);
				foreach (KeyValuePair<float, String> kvp in m_YAxisSignalQuality.AxisTickmarks)
				{
					if (kvp.Key == item.Id)
					{
						values[kvp.Key] = item.Text;
						break;
					}
				}
				m_YAxisSignalQuality.AxisTickmarks = values;
				chartControl.Invalidate();
			}            
		}

		#endregion

		#region Methoden

		/// <summary>
		/// AddDataToTrend
		/// </summary>
		/// <param name="data"></param>
		/// <param name="fromfile"></param>
		/// <returns></returns>
		private DateTime AddDataToTrend(String data, bool fromfile)
		{
			// Expects "timestamp|distance|velocity|quality", with the timestamp as yyyy/MM/dd
			// HH:mm:ss.fff and numbers in invariant culture, such as "…|1234.5|12|2". Returns the
			// parsed timestamp even when the sample was throttled or a value failed; the file
			// loader uses it for the range. Returns MinValue when the line has fewer than two
			// fields or the timestamp does not parse.
			DateTime result = DateTime.MinValue;
			String[] values = data.Split('|');
			if (values.Length >= 2)
			{
				result = DateTime.MinValue;
				try
				{
					// On a format mismatch ParseExact throws; the empty catch leaves MinValue, so
					// the line is skipped.
					result = DateTime.ParseExact(values[0], "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
				}
				catch { }
				if (result > DateTime.MinValue)
				{
					bool updateTrend = true;

					// File lines are not throttled. A live sample with the same timestamp as the
					// last accepted one also passes without the check. Example with 1000 ms: last
					// at t, sample at t+0.4 s is dropped, sample at t+1.2 s is accepted and
					// becomes the new m_LastUpdate.
					if (!fromfile && m_LastUpdate != result)
					{
						//
						// Check if the intervall is reached
						//
						if (result.Subtract(m_LastUpdate).TotalMilliseconds < m_TimeIntervall)
						{
							updateTrend = false;
						}
						else
						{
							m_LastUpdate = result;
						}
					}

					if (updateTrend)
					{
						// n is both the field index and the curve: 1 distance, 2 velocity, 3
						// signal quality.
						for (int n = 1; n <= 3; n++)
						{
							String name = "";
							switch (n)
							{
								case 1:
									name = CCURVE_DISTANCE;
									break;
								case 2:
									name = CCURVE_VELOCITY;
									break;
								case 3:
									name = CCURVE_SIGNALQUALITY;
									break;
								default:
									updateTrend = false;
									break;
							}

							if (!updateTrend)
							{
								break;
							}
							float value = 0;
							try
							{
								// Invariant format, so the decimal separator is ".". A value that
								// fails stops the loop, and the record is then not stored in
								// m_TrendList.
								value = float.Parse(values[n], CultureInfo.InvariantCulture.NumberFormat);
							}
							catch
							{
								updateTrend = false;
								break;
							}

							ChartDataset chartDataset = chartControl.GetDataset(name);
							ChartDataset chartDatasetScroll = chartScrollXControl.GetDataset(name);

							// The first point of an empty curve sets both X axes and the scroll
							// area to now..now+2 minutes and shows the scroll area. This uses the
							// local clock, not the sample time; for file loads the loader sets the
							// range afterwards.
							if (chartDataset.ValueList.Count == 0)
							{
								//
								// Initial values, set xaxis range of 2 minutes
								//
								DateTime now = DateTime.Now;
								m_XAxis.SetRange(now, now.AddMinutes(2));
								m_ScrollXAxis.SetRange(m_XAxis.MinValue, m_XAxis.MaxValue);
								m_ScrollArea.SetRange(now, now.AddMinutes(2));
								m_ScrollArea.Visible = true;
							}

							// Captured before AddValue. If adding the point moved the main axis
							// maximum, the scroll area is moved to the new main range.
							DateTime end_time = m_XAxis.MaxValue;

							chartDataset.AddValue(result, value);
							// Keeps the overview curve in step with the main curve after every
							// point.
							chartDatasetScroll.SetValueList(chartDataset.ValueList);

							if (end_time < m_XAxis.MaxValue)
							{
								//
								// Update scroll area 
								//
								m_ScrollArea.SetRange(m_XAxis.MinValue, m_XAxis.MaxValue);
							}
						}

						if (updateTrend)
						{
							// Stored only when all three values parsed, so saved files contain
							// complete records only.
							m_TrendList.Add(data);
						}
					}

				}
			}
			return result;
		}

		/// <summary>
		/// ClearTrend
		/// </summary>
		private void ClearTrend()
		{
			// Clears the datasets of both charts and resets both X axes to now..now+2 minutes. It
			// hides the scroll area and empties m_TrendList. m_LastUpdate and m_LastTrendData are
			// left unchanged, so an unchanged live string is still not re-added.
			foreach (ChartDataset chartDataset in this.chartControl.DatasetList)
			{
				chartDataset.ClearValues();
			}

			foreach (ChartDataset chartDataset in this.chartScrollXControl.DatasetList)
			{
				chartDataset.ClearValues();
			}

			DateTime now = DateTime.Now;
			m_XAxis.SetRange(now, now.AddMinutes(2));
			m_ScrollXAxis.SetRange(m_XAxis.MinValue, m_XAxis.MaxValue);
			m_ScrollArea.Visible = false;

			m_TrendList.Clear();

			m_MaxDistanceValue = 0;
		}

		#endregion

		#region Events
		/// <summary>
		/// OnConnectionStatusChange
		/// </summary>
		/// <param name="connected"></param>
		protected override void OnConnectionStatusChange(bool connected)
		{
			base.OnConnectionStatusChange(connected);

			// After a disconnect the trend is emptied, so a reconnect starts a fresh plot.
			if (!connected)
			{
				ClearTrend();
			}
		}

		/// <summary>
		/// OnResize
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			//
			// Bei Größenänderung Panel panelDistance bündig an den unteren Rand anbinden
			//
			if (this.panelDistance != null)
			{
				// When the control is shorter than its scroll minimum, the panel goes to the
				// bottom of the scrollable area instead. For example, Height 400 with
				// AutoScrollMinSize.Height 600 and a 51-pixel panel gives Top 549.
				if (this.Height > this.AutoScrollMinSize.Height)
				{
					this.panelDistance.Top = (this.Height - this.panelDistance.Height);
				}
				else
				{
					this.panelDistance.Top = (this.AutoScrollMinSize.Height -
											  this.panelDistance.Height);
				}
			}

			base.OnResize(e);

		}

		/// <summary>
		/// OnInitialise
		/// DisplayManager muss später initialisiert werden, daher jetzt erst die Eventhändler zuweisen
		/// ACHTUNG - andere Funktionen müssen hier NICHT aufgerufen werden, da nicht gesichert ist ob die 
		/// Verbindung schon vorhanden ist - die Funktion wird IMMER aufgerufen, ob nun die Verbindung zur SPSteht 
		/// oder nicht
		/// </summary>
		protected override void OnInitialised()
		{
			base.OnInitialised();
			//
			// Register update events for variables of this display
			//
			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDISTANCE.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value, SELBERO.BaseUI.Classes.enumVarAttribute.Label);

			// All registrations share one callback that dispatches by variable name. Each
			// registration lists the attributes whose changes it reacts to.
			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendVelocity.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value, SELBERO.BaseUI.Classes.enumVarAttribute.Label);

			// EnumItemList is also requested here so the quality axis tick labels follow the
			// variable's enum texts.
			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendSignalQuality.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value, SELBERO.BaseUI.Classes.enumVarAttribute.Label, SELBERO.BaseUI.Classes.enumVarAttribute.EnumItemList);

			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendCycleTime.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value);

			// Only this variable comes from the SPSValue dataset; it carries the live record
			// string.
			base.DisplayManager.AddUIDataItem(enumDataset.SPSValue,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendData.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value);

			// Carries whole file contents as newline-separated records.
			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDataLoad.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value);

			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarTrendMax.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value);

			base.DisplayManager.AddUIDataItem(enumDataset.DtmLocal,
				SELBERO.PF.MWC25M.Dtm.VAR.VarRangeMax.ToString(), new SELBERO.BaseUI.General.Action<SELBERO.BaseUI.Classes.UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update),
				SELBERO.BaseUI.Classes.enumVarAttribute.Value);
		}

		/// <summary>
		/// UIDataItem_Update
		/// </summary>
		/// <param name="item"></param>
		/// <param name="attribute"></param>
		private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
		{
			// Callbacks can still arrive after disposal; they are ignored then.
			if (!this.IsDisposed)
			{
				// Callbacks may come from another thread. BeginInvoke queues the same call on the
				// UI thread and returns immediately.
				if (this.InvokeRequired)
				{
					BeginInvoke(new SELBERO.BaseUI.General.Action<UIDataItem, enumVarAttribute>(UIDataItem_Update), item, attribute);
					return;
				}

				if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDISTANCE.ToString())
				{
					switch (attribute)
					{
						case enumVarAttribute.Value:
							// Any nonzero value shows the curve in both charts and its axis; 0
							// hides them. A value of 1 also resets m_LastUpdate, so the next live
							// sample is plotted at once.
							int value = item.Value.ToInt();
							this.chartControl.GetDataset(CCURVE_DISTANCE).Visible = (value != 0);
							this.chartScrollXControl.GetDataset(CCURVE_DISTANCE).Visible = (value != 0);
							this.m_YAxisDistance.Visible = (value != 0);

							if (value == 1)
							{
								//
								// Allways update
								//
								m_LastUpdate = DateTime.MinValue;
							}
							break;

						case enumVarAttribute.Label:
							this.m_YAxisDistance.Legend = item.Label;
							break;
					}
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendVelocity.ToString())
				{
					switch (attribute)
					{
						case enumVarAttribute.Value:
							int value = item.Value.ToInt();
							this.chartControl.GetDataset(CCURVE_VELOCITY).Visible = (value != 0);
							this.chartScrollXControl.GetDataset(CCURVE_VELOCITY).Visible = (value != 0);
							this.m_YAxisVelocity.Visible = (value != 0);

							if (value == 1)
							{
								//
								// Allways update
								//
								m_LastUpdate = DateTime.MinValue;
							}
							break;

						case enumVarAttribute.Label:
							this.m_YAxisVelocity.Legend = item.Label;
							break;
					}
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendSignalQuality.ToString())
				{
					switch (attribute)
					{
						case enumVarAttribute.Value:
							int value = item.Value.ToInt();
							this.chartControl.GetDataset(CCURVE_SIGNALQUALITY).Visible = (value != 0);
							this.chartScrollXControl.GetDataset(CCURVE_SIGNALQUALITY).Visible = (value != 0);
							this.m_YAxisSignalQuality.Visible = (value != 0);

							if (value == 1)
							{
								//
								// Allways update
								//
								m_LastUpdate = DateTime.MinValue;
							}
							break;

						case enumVarAttribute.Label:
							this.m_YAxisSignalQuality.Legend = item.Label;
							break;
						// Replaces the quality tick labels by the enum item texts.
						case enumVarAttribute.EnumItemList:
							SetAxisValues(CCURVE_SIGNALQUALITY, item.EnumItemList);
							break;
					}
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendCycleTime.ToString())
				{
					// Maps the cycle-time index to milliseconds: 0 is 100, 3 is 1000 and 9 is
					// 3600000 (one hour). Any other index gives 0, which lets every new timestamp
					// through. m_LastUpdate is then reset so the new interval counts from the next
					// sample.
					switch (item.Value.ToInt())
					{
						case 0:
							m_TimeIntervall = 100;
							break;
						case 1:
							m_TimeIntervall = 250;
							break;
						case 2:
							m_TimeIntervall = 500;
							break;
						case 3:
							m_TimeIntervall = 1000;
							break;
						case 4:
							m_TimeIntervall = 10000;
							break;
						case 5:
							m_TimeIntervall = 20000;
							break;
						case 6:
							m_TimeIntervall = 60000;
							break;
						case 7:
							m_TimeIntervall = 600000;
							break;
						case 8:
							m_TimeIntervall = 1800000;
							break;
						case 9:
							m_TimeIntervall = 3600000;
							break;
						default:
							m_TimeIntervall = 0;
							break;
					}
					m_LastUpdate = DateTime.MinValue;
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendData.ToString())
				{
					String value = item.Value.ToString();
					// The first live update after a file load clears the loaded trend. It does so
					// even when the string equals m_LastTrendData and adds nothing.
					if (m_DataFromFile)
					{
						m_DataFromFile = false;
						ClearTrend();
					}
					// Repeated notifications of the same record would otherwise add duplicate
					// points.
					if (value != m_LastTrendData)
					{
						m_LastTrendData = value;
						AddDataToTrend(value, false);
					}
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDataLoad.ToString())
				{
					String value = item.Value.ToString();
					// An empty string means there is nothing to load. Writing "" back consumes the
					// request, and a callback carrying that empty value, if one arrives, is
					// ignored here.
					if (value != "")
					{
						WriteVariable(enumDataset.DtmLocal, SELBERO.PF.MWC25M.Dtm.VAR.VarTrendDataLoad.ToString(), "");
						//
						// File
						//
						String[] lines = value.Split('\n');

						// result_min takes the first parsed timestamp and result_max the last one,
						// so the range assumes lines in time order. Lines whose values failed
						// still count, as long as the timestamp parsed.
						DateTime result = DateTime.MinValue;
						DateTime result_min = DateTime.MinValue;
						DateTime result_max = DateTime.MinValue;
						m_DataFromFile = true;
						ClearTrend();
						foreach (String line in lines)
						{
							result = AddDataToTrend(line, true);
							if (result != DateTime.MinValue)
							{
								if (result_min == DateTime.MinValue)
								{
									result_min = result;
								}
								result_max = result;
							}
						}
						// If no line had a valid timestamp, the axes keep the now..now+2 minutes
						// range set by ClearTrend.
						if (result_min != DateTime.MinValue && result_max != DateTime.MinValue)
						{
							m_XAxis.SetRange(result_min, result_max);
							m_ScrollXAxis.SetRange(result_min, result_max);
							m_ScrollArea.SetRange(result_min, result_max);
							m_ScrollArea.Visible = true;
						}
					}
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarRangeMax.ToString())
				{
					int value = item.Value.ToInt();
					// The scroll maximum is saved and written back, so a new full maximum leaves
					// the visible distance range as it was.
					float scrollmaxvalue = m_YAxisDistance.ScrollMaxValue;
					m_YAxisDistance.MaxValue = value;
					m_YAxisDistance.ScrollMaxValue = scrollmaxvalue;
				}
				else if (item.VariableName == SELBERO.PF.MWC25M.Dtm.VAR.VarTrendMax.ToString())
				{
					// Sets the visible upper limit of the main distance axis and the maximum of
					// the hidden overview axis, so both charts scale distance to the same limit.
					int value = item.Value.ToInt();
					m_YAxisDistance.ScrollMaxValue = value;
					m_ScrollYAxisDistance.MaxValue = value;
				}
			}
		}

		#region Button Properties / Trend
		/// <summary>
		/// btSave_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btSave_Click(object sender, EventArgs e)
		{
			// Joins the records with "\n" and no trailing newline, then writes the text to
			// VarTrendData in the DtmLocal dataset.
			StringBuilder builder = new StringBuilder();
			foreach (String data in m_TrendList)
			{
				if (builder.Length > 0)
				{
					builder.Append("\n");
				}
				builder.Append(data);
			}
			base.WriteVariable(enumDataset.DtmLocal, this.DisplayManager.WriteMenuName, SELBERO.PF.MWC25M.Dtm.VAR.VarTrendData.ToString(), builder.ToString());
		}

		/// <summary>
		/// btDelete_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btDelete_Click(object sender, EventArgs e)
		{
			// Clears the plot and m_TrendList. The last live string is kept, so an unchanged value
			// is not plotted again.
			ClearTrend();
		}

		/// <summary>
		/// btLoggingStop_VisibleChanged
		/// </summary>
		private void btLoggingStop_VisibleChanged(object sender, EventArgs e)
		{
			// Every visibility change restarts from the coloured Stop image, so blinking always
			// begins highlighted.
			btLoggingStop.Image = SELBERO.PF.MWC25M.Properties.Resources.Stop;
			m_LoggingStopHiglight = true;
			timerLoggingStop.Enabled = btLoggingStop.Visible;
			// The hint shows over the chart when logging starts, until timerHintUnload hides it.
			lblLoggingActiveHint.Visible = btLoggingStop.Visible;
			// The hint label overlaps the chart area and must sit above it in z-order.
			lblLoggingActiveHint.BringToFront();
			timerHintUnload.Enabled = btLoggingStop.Visible;
		}


		#endregion

		#region Other events
		/// <summary>
		/// chkFollowMode_CheckedChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkFollowMode_CheckedChanged(object sender, EventArgs e)
		{
			// Follow lets the main axis track new data; Fixed keeps the chosen range.
			if (chkFollowMode.Checked)
			{
				m_XAxis.ScaleMode = enumChartScaleMode.Follow;
			}
			else
			{
				m_XAxis.ScaleMode = enumChartScaleMode.Fixed;
			}
		}

		/// <summary>
		/// timerHintUnload_Tick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timerHintUnload_Tick(object sender, EventArgs e)
		{
			try
			{
				// Disabling first makes the timer one-shot: the hint disappears 1500 ms after it
				// appeared.
				this.timerHintUnload.Enabled = false;
				this.lblLoggingActiveHint.Visible = false;
			}
			catch
			{ }
		}

		/// <summary>
		/// timerLoggingStop_Tick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timerLoggingStop_Tick(object sender, EventArgs e)
		{
			// Runs every 1000 ms, so the image alternates each second and a full blink takes two
			// seconds.
			m_LoggingStopHiglight = !m_LoggingStopHiglight;
			if (m_LoggingStopHiglight)
			{
				this.btLoggingStop.Image = SELBERO.PF.MWC25M.Properties.Resources.Stop;
			}
			else
			{
				this.btLoggingStop.Image = SELBERO.PF.MWC25M.Properties.Resources.StopGray;
			}
		}
		/// <summary>
		/// ScrollArea_RangeChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ScrollArea_RangeChanged(object sender, EventArgs e)
		{
			// Unchecking fixes the main axis through chkFollowMode_CheckedChanged before the range
			// is applied, so the chosen range stays in place.
			chkFollowMode.Checked = false;
			m_XAxis.SetRange(m_ScrollArea.MinValue, m_ScrollArea.MaxValue);
			Invalidate();
		}

		/// <summary>
		/// YAxisVelocity_Changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void YAxisVelocity_Changed(object sender, EventArgs e)
		{
			// Tick spacing follows the visible range: above 4000 it is 1000, above 2000 it is 500,
			// otherwise 250. The initial 0..1000 range gives 250, which is four intervals.
			if (m_YAxisVelocity.ScrollRange > 4000)
			{
				m_YAxisVelocity.TickmarkOffset = 1000;
			}
			else if (m_YAxisVelocity.ScrollRange > 2000)
			{
				m_YAxisVelocity.TickmarkOffset = 500;
			}
			else
			{
				m_YAxisVelocity.TickmarkOffset = 250;
			}
		}

		/// <summary>
		/// YAxisDistance_Changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void YAxisDistance_Changed(object sender, EventArgs e)
		{
			// Above a visible range of 40000 the ticks are 10000 apart, otherwise 5000. The
			// initial 0..25000 range gives five intervals.
			if (m_YAxisDistance.ScrollRange > 40000)
			{
				m_YAxisDistance.TickmarkOffset = 10000;
			}
			else
			{
				m_YAxisDistance.TickmarkOffset = 5000;
			}

		}

		#endregion

		#endregion
	}
}
