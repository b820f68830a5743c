/*
 * Tests the Observe page's live trend against a simulated sensor: curve check boxes, saving and
 * reopening trend files, throttling by cycle time, follow mode and the scroll area. It then tests
 * the chart library's axis and scroll-area rules on their own. Records reach the page as
 * time|distance|velocity|quality strings in VarTrendData, written by the connected sensor or by
 * Record. The page turns them into points of a Fill-docked main chart and a Bottom-docked scroll
 * chart, and the helpers tell the two apart by dock. Only the first test connects and waits on
 * window messages, so only it runs inside JobsOnThisThread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CWBaseDefinitions;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.GenericControl;
using SELBERO.Chart.Classes;
using SELBERO.Chart.Classes.Internal;
using SELBERO.Chart.Controls;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;
using SELBERO.PF.MWC25M.UI.Display;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // The Observe page (trend, distance text, save and open) and the chart library rules.
    public class TrendTests
    {
        /// <summary>
        /// The time stamp format of trend records and files. With the invariant culture, '/' and
        /// ':' come out literally.
        /// </summary>
        private const string CFORMAT = "yyyy/MM/dd HH:mm:ss.fff";
        private const BindingFlags CPRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;

        // The configuration window as the frame opens it, showing the Observe page.
        private static ctrlDisplaySensorObservationTrend OpenObserve(DtmMain dtm)
        {
            return (ctrlDisplaySensorObservationTrend)Show(OpenConfiguration(dtm), "Observe");
        }
        /// <summary>
        /// Single throws unless exactly one chart on the page has that dock.
        /// </summary>
        private static ChartControl Chart(Control page, DockStyle dock) { return Find<ChartControl>(page).Single(c => c.Dock == dock); }
        private static ChartControl Main(Control page) { return Chart(page, DockStyle.Fill); }
        private static ChartControl Scroll(Control page) { return Chart(page, DockStyle.Bottom); }
        /// <summary>
        /// Counts only the Distance dataset of the main chart.
        /// </summary>
        private static int Points(Control page) { return Main(page).GetDataset("Distance").ValueList.Count; }
        private static void Record(DtmMain dtm, DateTime t, string values)
        {
            dtm.BOModule.GetObject(DATASET.DATASET0, (int)VAR.VarTrendData).Value = t.ToString(CFORMAT, CultureInfo.InvariantCulture) + "|" + values;
        }

        [Fact]
        public void ObserveLiveTrendSaveDisconnectAndOpen()
        {
            using (TestContainer.JobsOnThisThread())
            {
                ObserveLiveTrendSaveDisconnectAndOpenSteps();
            }
        }
        private void ObserveLiveTrendSaveDisconnectAndOpenSteps()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            var page = OpenObserve(dtm);
            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            // Live points arrive through posted jobs, so the test waits while messages are pumped.
            Wait(() => Points(page) >= 3, "live points");
            Assert.EndsWith(" mm", Find<BaseLabel>(page).Single(l => l.VariableName == VAR.VarDistanceText.ToString()).Text);

            // a curve check box hides and shows the curve and its axis
            BaseCheckBox velocity = Find<BaseCheckBox>(page).Single(b => b.VariableName == VAR.VarTrendVelocity.ToString());
            velocity.Checked = false;
            // The curve hides through the message loop, so the test waits; the data item, the main
            // chart's axis and the scroll chart's curve must follow.
            Wait(() => !Main(page).GetDataset("Velocity").Visible, "curve hidden");
            Assert.Equal(0, dtm.BOModule.GetDataItem<int>(VAR.VarTrendVelocity).Value);
            Assert.False(Main(page).GetDataset("Velocity").YAxis.Visible);
            Assert.False(Scroll(page).GetDataset("Velocity").Visible);
            velocity.Checked = true;
            Wait(() => Main(page).GetDataset("Velocity").YAxis.Visible, "curve shown");

            // Save: the page puts its records into VarTrendData, the save item writes them
            string path = Path.GetTempPath() + Guid.NewGuid() + ".trd";
            ClickWithFile(Button(page, VAR.ButtonTrendSave), path);
            string[] lines = File.ReadAllText(path).Split('\n');
            Assert.True(lines.Length >= 3);
            // Each line must be time|integer distance|signed integer velocity|quality 0 to 3. $
            // does not match before '\r', and an empty last piece fails the pattern, so the file
            // must use bare '\n' separators and no final newline.
            Assert.All(lines, l => Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3}\|\d+\|-?\d+\|[0-3]$", l));

            Assert.True(((IDtm)dtm).PrepareToReleaseCommunication());
            // Disconnecting empties the chart, so the points counted next come only from the file.
            Wait(() => Points(page) == 0, "disconnect clears");

            BaseButton open = Button(page, VAR.ButtonTrendOpen);
            ClickWithFile(open, path);
            Wait(() => Points(page) == lines.Length, "file shown");
            ChartXAxisDateTime x = Main(page).GetDataset("Distance").XAxis;
            // Concatenating both ends lets one assert check that the axis spans exactly the file's
            // first and last time stamps.
            Assert.Equal(lines[0].Split('|')[0] + lines.Last().Split('|')[0], x.MinValue.ToString(CFORMAT, CultureInfo.InvariantCulture) + x.MaxValue.ToString(CFORMAT, CultureInfo.InvariantCulture));
            Assert.Equal("", dtm.BOModule.GetDataItem<string>(VAR.VarTrendDataLoad).Value);

            // a file without a valid record changes nothing
            File.WriteAllText(path, "no trend\r\n2024/01/01 10:00:00.000|1|x|2\r\n2024/13/01 10:00:00.000|1|2|3");
            // Every line is rejected: no time stamp, a non-numeric velocity, and month 13.
            ClickWithFile(open, path);
            Assert.Contains("The file contains no trend data.", c.Errors);
            // Posted updates run here first, so an unchanged count shows the file really was
            // ignored.
            Application.DoEvents();
            Assert.Equal(lines.Length, Points(page));
            File.Delete(path);
        }

        [Fact]
        public void RecordsAreParsedAndThrottledByTheCycleTime()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var page = OpenObserve(dtm);
            ComboBox cycle = Find<ctrlDTMVariableControl>(page).Single(v => v.VariableName == VAR.VarTrendCycleTime.ToString()).Controls.OfType<ComboBox>().Single();
            Assert.Equal("500 ms", cycle.Text);
            // Index 3 is the cycle the records below treat as 1 s.
            cycle.SelectedIndex = 3;
            Raise(cycle, "OnSelectionChangeCommitted", EventArgs.Empty);
            Assert.Equal(3, dtm.BOModule.GetDataItem<int>(VAR.VarTrendCycleTime).Value);

            DateTime t0 = DateTime.Now;
            // Cut to whole milliseconds because CFORMAT keeps only .fff; otherwise the parsed
            // times differ from t0 and the exact comparisons below fail.
            t0 = t0.AddTicks(-(t0.Ticks % TimeSpan.TicksPerMillisecond));
            Record(dtm, t0, "1000|5|3");
            Record(dtm, t0.AddMilliseconds(500), "1100|5|3");   // within 1 s: dropped
            Record(dtm, t0.AddMilliseconds(1000), "1200|-5|2");
            Record(dtm, t0.AddMilliseconds(1000), "1200|-5|2"); // the same record again: skipped
            Record(dtm, t0.AddMilliseconds(1500), "1300|5|1");  // dropped
            Record(dtm, t0.AddMilliseconds(2100), "1400.5|5|0");
            Record(dtm, t0.AddMilliseconds(4000), "bad time|1|2|3"); // no time stamp: no point
            Application.DoEvents();
            // Kept at 0, 1000 and 2100 ms. The records at 500 and 1500 ms are less than 1 s after
            // the last kept one, and the repeat at 1000 ms is skipped. Distances parse as floats,
            // so 1400.5 survives.
            Assert.Equal(new[] { 1000f, 1200f, 1400.5f }, Main(page).GetDataset("Distance").ValueList.Cast<ChartValue>().Select(v => v.Y));
            Assert.Equal(new[] { 5f, -5f, 5f }, Main(page).GetDataset("Velocity").ValueList.Cast<ChartValue>().Select(v => v.Y));

            // follow mode: the first window starts at the first record and moves forward with the data
            ChartXAxisDateTime x = Main(page).GetDataset("Distance").XAxis;
            Assert.True(x.MinValue >= t0 && x.MinValue <= t0.AddSeconds(1) && x.MaxValue - x.MinValue == TimeSpan.FromMinutes(2), x.MinValue.ToString(CFORMAT) + " " + t0.ToString(CFORMAT));
            Record(dtm, t0.AddMinutes(5), "2000|0|3");
            Application.DoEvents();
            Assert.Equal(t0.AddMinutes(5), x.MaxValue);
            // The record at +5 min pulls the maximum to it, and the minimum to +3 min, keeping the
            // 2 min width.
            Assert.Equal(t0.AddMinutes(3), x.MinValue);

            // dragging the scroll area picks the shown range and switches follow mode off
            var area = (ChartScrollXArea)page.GetType().GetField("m_ScrollArea", CPRIVATE).GetValue(page);
            Assert.Equal(x.MinValue, area.MinValue);
            ChartControl scroll = Scroll(page);
            // Pressed 20 px inside the right edge, then moved and released 150 px to the left, so
            // the drag shifts the shown range earlier.
            int px = scroll.ClientSize.Width - 20, py = scroll.ClientSize.Height / 2;
            foreach (var m in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
                Raise(scroll, m, new MouseEventArgs(MouseButtons.Left, 1, m == "OnMouseDown" ? px : px - 150, py, 0));
            CheckBox follow = Find<BaseCheckBox>(page).Single(b => b.VariableName == VAR.VarTrendFollowMode.ToString());
            Assert.False(follow.Checked);
            Assert.True(area.MinValue < t0.AddMinutes(3));
            Assert.Equal(area.MinValue, x.MinValue);
            Assert.Equal(area.MaxValue, x.MaxValue);
            Record(dtm, t0.AddMinutes(6), "2100|0|3");
            Application.DoEvents();
            // With follow mode off, the record at +6 min leaves the maximum where the drag put it.
            Assert.Equal(area.MaxValue, x.MaxValue);
            follow.Checked = true;
            // Turning follow mode back on jumps the axis to the newest record.
            Assert.Equal(t0.AddMinutes(6), x.MaxValue);

            // delete clears both charts and hides the scroll area
            Button(page, VAR.ButtonTrendDelete).PerformClick();
            Assert.Equal(0, Points(page));
            Assert.Empty(Scroll(page).GetDataset("Distance").ValueList);
            Assert.False(area.Visible);
        }

        [Fact]
        public void AxisRangesAndScrollArea()
        {
            DateTime t = new DateTime(2024, 1, 1, 10, 0, 0);
            // The axis starts as a 2 min window in follow mode.
            var x = new ChartXAxisDateTime("x") { ScaleMode = enumChartScaleMode.Follow };
            x.SetRange(t, t.AddMinutes(2));
            var data = new ChartDataset("d", x, new ChartYAxis("y"));
            data.AddValue(t.AddMilliseconds(-5), 1);     // just before the range: it stays
            x.ScaleMode = enumChartScaleMode.Follow;
            Assert.Equal(t, x.MinValue);
            data.AddValue(t.AddMinutes(3), 2);           // beyond: moves, width kept
            // +3 min lies past the end, so the window becomes +1 to +3 min.
            Assert.Equal(new[] { t.AddMinutes(1), t.AddMinutes(3) }, new[] { x.MinValue, x.MaxValue });
            x.ScaleMode = enumChartScaleMode.Fixed;
            data.AddValue(t.AddMinutes(4), 3);
            // In fixed mode the axis ignores new values.
            Assert.Equal(t.AddMinutes(3), x.MaxValue);
            x.ScaleMode = enumChartScaleMode.Follow;     // jumps to the newest value
            Assert.Equal(t.AddMinutes(4), x.MaxValue);
            x.ScaleMode = enumChartScaleMode.Linear;     // spans the data and the set range
            x.SetRange(t, t.AddMinutes(1));
            // Linear mode spans both the data and the set range: the union of -5 ms to +4 min and
            // t to +1 min gives -5 ms to +4 min.
            Assert.Equal(new[] { t.AddMilliseconds(-5), t.AddMinutes(4) }, new[] { x.MinValue, x.MaxValue });

            var y = new ChartYAxis("y") { MinValue = 0, MaxValue = 50000, ScrollMaxValue = 25000 };
            // Without a scroll area the range is MaxValue minus MinValue, 50000; with it,
            // ScrollMaxValue minus ScrollMinValue, 25000 minus 0.
            Assert.Equal(50000, y.ScrollRange);
            y.ScrollArea = true;
            Assert.Equal(25000, y.ScrollRange);
            y.MaxValue = 20000;                          // lowers the scroll maximum with it
            Assert.Equal(20000, y.ScrollMaxValue);
            y.MinValue = 1000;
            Assert.Equal(1000, y.ScrollMinValue);

            var area = new ChartScrollXArea("a", x);
            int changed = 0;
            area.RangeChanged += (s, e) => changed++;
            area.SetRange(t.AddMinutes(1), t.AddMinutes(2));
            Assert.Equal(0, changed);                    // only a drag reports
            area.MoveTo(t.AddMinutes(10));               // kept inside the axis
            // The axis now runs from -5 ms to +4 min, so moving to +10 min keeps the 1 min width
            // and is clamped to +3 to +4 min.
            Assert.Equal(new[] { t.AddMinutes(3), t.AddMinutes(4) }, new[] { area.MinValue, area.MaxValue });
            area.MoveTo(t.AddHours(-1));
            // Clamped to the axis minimum.
            Assert.Equal(t.AddMilliseconds(-5), area.MinValue);
            // Each MoveTo reported once, and SetRange reported nothing.
            Assert.Equal(2, changed);
        }
    }
}
