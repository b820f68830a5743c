/*
 * Exercises the Analysis page on a WinForms control tree: the sample mode combo box, Start and
 * Stop buttons, the cyclic echo reader of DtmBo, CSV save and load of samples, and picking an echo
 * by clicking the picture box. The UI test runs inside the scope returned by
 * TestContainer.JobsOnThisThread, and state changes are awaited with the shared Wait helper
 * because reads run in the background. The second test checks the pipe-separated EchoArray format,
 * how ParseSamples splits records placed in a row, and how EchoInfoCalc merges echoes of several
 * samples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.Dtm.DataItems;
using SELBERO.PF.MWC25M.UI.Controls;
using SELBERO.PF.MWC25M.UI.Display;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // The Analysis page samples, shows, saves and loads the sensor's echoes.
    public class EchoTests
    {
        /// <summary>
        /// The sample count is read from the page's label text, so the tests see what the user
        /// sees.
        /// </summary>
        private static int Samples(Control page) { return int.Parse(page.Controls.Find("lblSampleCountValue", true).Single().Text); }
        private static DtmBo Connect(DtmMain dtm, MWC25MSensor sensor)
        {
            ((IDtm)dtm).SetCommunication(CanChannel.Create(sensor));
            Assert.True(((IDtm)dtm).ConnectRequest());
            Wait(() => dtm.BOModule.IsOnline, "online");
            return (DtmBo)dtm.BOModule;
        }

        [Fact]
        public void SampleSelectSaveAndLoadEchoes()
        {
            // The scope is disposed even when a step fails.
            using (TestContainer.JobsOnThisThread())
            {
                SampleSelectSaveAndLoadEchoesSteps();
            }
        }
        private void SampleSelectSaveAndLoadEchoesSteps()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            var ctrl = OpenConfiguration(dtm);
            var page = (ctrlDisplaySensorAnalysis)Show(ctrl, "Analysis");
            Assert.Equal("html\\DisplaySensorAnalysis.html", ctrl.HelpContextId);
            BaseButton start = Button(page, VAR.ButtonEchoSampleStart), stop = Button(page, VAR.ButtonEchoSampleStop), load = Button(page, VAR.ButtonEchoLoadFile);
            // The only combo box in the page's variable control selects the sample mode.
            ComboBox mode = Find<ctrlDTMVariableControl>(page).Single().Controls.OfType<ComboBox>().Single();

            var sensor = new MWC25MSensor();
            int reads = 0;
            // Counts reads of index 0x4100 subindex 31, the echo array, from the sensor's access
            // log; Interlocked because the handler runs on the reader's thread.
            sensor.Accessed += a => { if (a.StartsWith("Read 0x4100/31 =")) Interlocked.Increment(ref reads); };
            var bo = Connect(dtm, sensor);
            var reader = bo.CyclicEchoArrayReader;
            Wait(() => start.Enabled, "online");
            for (int m = 0; m <= 2; m++)
            {
                mode.SelectedIndex = m;
                // Setting SelectedIndex alone does not commit the mode, so the committed event is
                // raised by hand.
                Raise(mode, "OnSelectionChangeCommitted", EventArgs.Empty);
                Assert.Equal(m, bo.GetDataItem<int>(VAR.VarEchoSampleMode).Value);
                reads = 0;
                start.PerformClick();
                if (m < 2)
                {
                    // the mode's count of reads, then the reader stops
                    Wait(() => !reader.Enabled && start.Visible && Samples(page) > 0, "mode " + m);
                    // A short pause so that a read after stopping would still show up in the
                    // count.
                    Thread.Sleep(100);
                    // Mode 0 reads once and mode 1 fifty times.
                    Assert.Equal(m == 0 ? 1 : 50, reads);
                    Assert.InRange(Samples(page), 1, reads);
                    Assert.InRange(new EchoArray(bo.GetDataItem<string>(VAR.VarEchoArray).ValueOnline).EchoList.Count, 2, 4);
                }
            }
            // continuous: Stop shows, sampling goes on until Stop / disconnect
            Wait(() => stop.Visible && !start.Visible && Samples(page) > 60, "continuous");
            stop.PerformClick();
            Wait(() => !reader.Enabled && start.Visible && !stop.Visible, "stopped");
            start.PerformClick();
            Wait(() => Samples(page) > 5, "again");
            ((IDtm)dtm).PrepareToReleaseCommunication();
            // Disconnecting must stop the reader and restore the buttons just as Stop does.
            Wait(() => !bo.IsOnline && !reader.Enabled && start.Visible && !stop.Visible, "disconnect");

            // Save writes the samples shown and clears them; Load shows them again
            int samples = Samples(page);
            string file = Path.GetTempPath() + Guid.NewGuid() + ".csv";
            ClickWithFile(Button(page, VAR.ButtonEchoSaveFile), file);
            string saved = File.ReadAllText(file);
            // The saved file starts with the item name, and the samples follow after the first
            // ";".
            Assert.StartsWith("VarEchoArray;", saved);
            // Saving clears the shown samples; Load must bring back exactly as many.
            Wait(() => Samples(page) == 0 && load.Enabled, "cleared");
            ClickWithFile(load, file);
            Wait(() => Samples(page) == samples, "loaded");

            // a click next to a saved echo selects it and shows its values; echoes of several samples
            // are one, its amplitude shown with min .. max
            var amplitudes = new List<string>();
            // Every echo of every saved sample is clicked once at its own x position.
            foreach (EchoInfo echo in ctrlDisplaySensorAnalysis.ParseSamples(saved.Split(';')[1].Trim()).SelectMany(s => s.EchoList))
            {
                float x = page.XPos(echo.Distance);
                Raise(Find<PictureBox>(page).Single(), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(x), 50, 0));
                // The selected echo's distance must map to within 7 pixels of the click.
                Assert.InRange(Math.Abs(page.XPos(int.Parse(bo.GetDataItem<string>(VAR.VarSelectedEchoDistance).Value)) - x), 0, 7);
                amplitudes.Add(bo.GetDataItem<string>(VAR.VarSelectedEchoAmpltude).Value);
            }
            // At least one selection merges echoes of several samples, so its amplitude text shows
            // a min .. max range.
            Assert.Contains(amplitudes, a => a.Contains(" .. "));
            Wait(() => Find<BaseLabel>(page).Any(l => l.Text == amplitudes.Last()), "shown");

            // A file with a valid line but no echo array is refused with an error, and no samples
            // are shown.
            File.WriteAllText(file, "VarDistance;1\n");
            ClickWithFile(load, file);
            Assert.Contains("The file contains no echo data.", c.Errors);
            Wait(() => Samples(page) == 0, "not loaded");
            File.Delete(file);
            // Disposing the form closes the configuration window opened for this test.
            ctrl.FindForm().Dispose();
        }

        [Fact]
        public void EchoArrayParsingAndAccumulation()
        {
            // Count 2, then triples of distance, velocity and amplitude.
            var array = new EchoArray("2|100|0.5|30|200|-7|12");
            Assert.Equal("100 0.5 30|200 -7 12", string.Join("|", array.EchoList.Select(e => e.Distance + " " + e.Velocity + " " + e.Amplitude)));
            // ToString writes the same fields with a trailing "|".
            Assert.Equal("2|100|0.5|30|200|-7|12|", array.ToString());
            // The count says 3 but only one full triple follows, and only complete triples become
            // echoes.
            Assert.Single(new EchoArray("3|100|0|5|200|0").EchoList);
            // the page's echo data: records in a row
            Assert.Equal(new[] { 2, 1, 0 }, ctrlDisplaySensorAnalysis.ParseSamples("2|100|0|30|200|0|12|1|105|0|40|0|").Select(s => s.EchoList.Count));

            var calc = new EchoInfoCalc(array.EchoList[0]);
            calc.AddEchoInfo(new EchoArray("1|110|2|50").EchoList[0]);
            calc.AddEchoInfo(new EchoArray("1|90|3|10").EchoList[0]);
            // Distances 100, 110 and 90 give 100, which is also their mean; amplitudes 30, 50 and
            // 10 give min 10 and max 50; amplitude 10 and velocity 3 match the last echo added;
            // three echoes were merged.
            Assert.Equal("100 10 50 10 3 3", string.Join(" ", calc.Distance, calc.MinAmplitude, calc.MaxAmplitude, calc.Amplitude, calc.Velocity, calc.EchoInfoCount));
        }
    }
}
