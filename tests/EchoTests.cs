using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.GenericControl;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.General;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.Dtm.DataItems;
using SELBERO.PF.MWC25M.UI.Controls;
using SELBERO.PF.MWC25M.UI.Display;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // J9: the Analysis page samples, shows, saves and loads the sensor's echoes.
    public class EchoTests
    {
        private static BaseButton Button(Control page, VAR var) { return Find<BaseButton>(page).Single(b => b.VariableName == var.ToString()); }
        private static void Invoke(object target, Type type, string method, object arg) { type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new[] { arg }); }
        private static DtmBo Connect(DtmMain dtm, MWC25MSensor sensor)
        {
            ((IDtm)dtm).SetCommunication(CanChannel.Create(sensor));
            Assert.True(((IDtm)dtm).ConnectRequest());
            Wait(() => dtm.BOModule.IsOnline, "online");
            return (DtmBo)dtm.BOModule;
        }
        // Save / Load: the file name typed into the dialog and confirmed.
        private static void ClickWithFile(Button button, string file)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                if (dialog == null) return;
                timer.Stop();
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            button.PerformClick();
            timer.Dispose();
        }

        [Fact]
        public void J9_SampleSelectSaveAndLoadEchoes()
        {
            using (TestContainer.JobsOnThisThread())
            {
                SampleSelectSaveAndLoadEchoes();
            }
        }
        private void SampleSelectSaveAndLoadEchoes()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            var ctrl = (ctrlBaseContainerWithTree)Activator.CreateInstance(typeof(DtmMain).Assembly.GetType("SELBERO.PF.MWC25M.UI.ctrlConfiguration"));
            var form = new Form { Size = new System.Drawing.Size(1000, 700) };
            form.Controls.Add(ctrl);
            ctrl.Dock = DockStyle.Fill;
            Assert.True(((IDtmActiveXControl)ctrl).Init(dtm, 100));
            form.Show();
            ctrl.ShowDisplay(ctrl.DisplayItemList.Single(i => i.Caption == "Analysis"));
            var page = Find<ctrlDisplaySensorAnalysis>(ctrl).Single();
            Assert.Equal("html\\DisplaySensorAnalysis.html", ctrl.HelpContextId);
            BaseButton start = Button(page, VAR.ButtonEchoSampleStart), stop = Button(page, VAR.ButtonEchoSampleStop), load = Button(page, VAR.ButtonEchoLoadFile);
            ComboBox mode = Find<ctrlDTMVariableControl>(page).Single().Controls.OfType<ComboBox>().Single();

            var sensor = new MWC25MSensor();
            int reads = 0;
            sensor.Accessed += a => { if (a.StartsWith("Read 0x4100/31 =")) Interlocked.Increment(ref reads); };
            var bo = Connect(dtm, sensor);
            var reader = bo.CyclicEchoArrayReader;
            Wait(() => start.Enabled, "online");
            for (int m = 0; m <= 2; m++)
            {
                mode.SelectedIndex = m;
                Invoke(mode, typeof(ComboBox), "OnSelectionChangeCommitted", EventArgs.Empty);
                Assert.Equal(m, bo.GetDataItem<int>(VAR.VarEchoSampleMode).Value);
                reads = 0;
                start.PerformClick();
                if (m < 2)
                {
                    // the mode's count of reads, then the reader stops
                    Wait(() => !reader.Enabled && start.Visible && page.SampleCount > 0, "mode " + m);
                    Thread.Sleep(100);
                    Assert.Equal(m == 0 ? 1 : 50, reads);
                    Assert.InRange(page.SampleCount, 1, reads);
                    Assert.InRange(new EchoArray(bo.GetDataItem<string>(VAR.VarEchoArray).ValueOnline).EchoList.Count, 2, 4);
                }
            }
            // continuous: Stop shows, sampling goes on until Stop / disconnect
            Wait(() => stop.Visible && !start.Visible && page.SampleCount > 60, "continuous");
            stop.PerformClick();
            Wait(() => !reader.Enabled && start.Visible && !stop.Visible, "stopped");
            start.PerformClick();
            Wait(() => page.SampleCount > 5, "again");
            ((IDtm)dtm).PrepareToReleaseCommunication();
            Wait(() => !bo.IsOnline && !reader.Enabled && start.Visible && !stop.Visible, "disconnect");

            // accumulated per echo, with min .. max amplitude
            int samples = page.SampleCount;
            Assert.InRange(page.EchoList.Sum(e => e.EchoInfoCount), 2 * samples, 4 * samples);
            Assert.Contains(page.EchoList, e => e.EchoInfoCount > 1 && e.MinAmplitude < e.MaxAmplitude);

            // a click next to an echo shows its values
            int x = (int)Math.Round(page.XPos(page.EchoList.Last().Distance));
            Invoke(Find<PictureBox>(page).Single(), typeof(Control), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, 50, 0));
            EchoInfoCalc selected = page.EchoList[int.Parse(bo.GetDataItem<string>(VAR.VarSelectedEchoIndex).Value) - 1];
            Assert.InRange(Math.Abs(page.XPos(selected.Distance) - x), 0, 6);
            Assert.StartsWith(selected.Velocity + " " + selected.Amplitude, bo.GetDataItem<string>(VAR.VarSelectedEchoFrequency).Value + " " + bo.GetDataItem<string>(VAR.VarSelectedEchoAmpltude).Value);
            Wait(() => Find<BaseLabel>(page).Any(l => l.Text == selected.Distance.ToString()), "shown");

            // Save writes the echo data and clears it; Load shows it again
            string file = Path.GetTempPath() + Guid.NewGuid() + ".csv";
            Func<string> shown = () => string.Join(";", page.EchoList.Select(e => e.Distance + " " + e.MinAmplitude + " " + e.MaxAmplitude));
            string saved = shown();
            ClickWithFile(Button(page, VAR.ButtonEchoSaveFile), file);
            Assert.StartsWith("VarEchoArray;", File.ReadAllText(file));
            Wait(() => page.SampleCount == 0 && page.EchoList.Count == 0 && load.Enabled, "cleared");
            ClickWithFile(load, file);
            Wait(() => page.SampleCount == samples, "loaded");
            Assert.Equal(saved, shown());

            File.WriteAllText(file, "VarDistance;1\n");
            ClickWithFile(load, file);
            Assert.Contains("The file contains no echo data.", c.Errors);
            Wait(() => page.SampleCount == 0, "not loaded");
            File.Delete(file);
            form.Dispose();
        }

        [Fact]
        public void J9_EchoArrayParsingAccumulationAndFileRoundTrip()
        {
            var array = new EchoArray("2|100|0.5|30|200|-7|12");
            Assert.Equal("100 0.5 30|200 -7 12", string.Join("|", array.EchoList.Select(e => e.Distance + " " + e.Velocity + " " + e.Amplitude)));
            Assert.Equal("2|100|0.5|30|200|-7|12|", array.ToString());
            Assert.Single(new EchoArray("3|100|0|5|200|0").EchoList);
            // the page's echo data: records in a row
            Assert.Equal(new[] { 2, 1, 0 }, ctrlDisplaySensorAnalysis.ParseSamples("2|100|0|30|200|0|12|1|105|0|40|0|").Select(s => s.EchoList.Count));

            var calc = new EchoInfoCalc(array.EchoList[0]);
            calc.AddEchoInfo(new EchoArray("1|110|2|50").EchoList[0]);
            calc.AddEchoInfo(new EchoArray("1|90|3|10").EchoList[0]);
            Assert.Equal("100 10 50 10 3 3", string.Join(" ", calc.Distance, calc.MinAmplitude, calc.MaxAmplitude, calc.Amplitude, calc.Velocity, calc.EchoInfoCount));

            // export / import of the echo data
            var c = new TestContainer();
            var bo = TestContainer.StartDtm(c).BOModule;
            var echo = bo.GetDataItem<string>(VAR.VarEchoArray);
            echo.Value = "1|100|0|30|";
            string file = Path.GetTempFileName();
            var helper = new ExportImportDeviceData(bo);
            helper.ExportToFile(file, enumExportType.Csv, "VarEchoArray");
            Assert.Equal("VarEchoArray;1|100|0|30|", File.ReadAllText(file).Trim());
            echo.Value = "";
            Assert.True(helper.ImportFromFile(file, "VarEchoArray", "VarEchoArray", "no echo"));
            File.WriteAllText(file, "VarDistance;5");
            Assert.False(helper.ImportFromFile(file, "VarEchoArray", "VarEchoArray", "no echo"));
            Assert.Equal("no echo|1|100|0|30|", string.Join("|", c.Errors) + "|" + echo.Value);
            File.Delete(file);
        }
    }
}
