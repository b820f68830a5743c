/*
 * Tests data logging end to end: the log settings dialog, the Observe page's start and stop
 * buttons against a simulated sensor, the fields shown for each log mode, the snapshot that Cancel
 * restores, the tolerance and limit filters, and the errors when logging can't start. Most tests
 * drive the DTM's data items directly, setting values with Set and firing action items with Press,
 * then read the log file back. Values set with Set stay on the DTM, so a second Log call in one
 * test keeps every setting it does not set again. Only the first test connects and pumps window
 * messages, so only it runs inside JobsOnThisThread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // Data logging: the log settings dialog (function 400), the Observe page's buttons and the log file.
    public class LogTests
    {

        /// <summary>
        /// A new GUID-named temp path, so no test starts on a file that already exists; the
        /// start-error test creates its file on purpose.
        /// </summary>
        private static string NewFile() { return Path.Combine(Path.GetTempPath(), "log" + Guid.NewGuid().ToString("N") + ".txt"); }
        /// <summary>
        /// Variables and values come in pairs; an odd count makes the last values[i + 1] read past
        /// the array.
        /// </summary>
        private static void Set(DtmMain dtm, params object[] values)
        {
            for (int i = 0; i < values.Length; i += 2) dtm.BOModule.GetDataItem((VAR)values[i]).ValueObject = values[i + 1];
        }
        /// <summary>
        /// Fires the item's UI change notification directly, in place of clicking the action
        /// variable's button.
        /// </summary>
        private static void Press(DtmMain dtm, VAR var) { dtm.BOModule.GetDataItem(var).OnUIItemChanged(); }
        /// <summary>
        /// The tests expect 1 while logging runs, and 0 after a stop or after a start that failed.
        /// </summary>
        private static int Active(DtmMain dtm) { return dtm.BOModule.GetDataItem<int>(VAR.VarLogActive).Value; }

        /// <summary>
        /// Single throws unless exactly one variable control carries the name, so a missing or
        /// duplicated field fails the test here.
        /// </summary>
        private static ctrlDTMVariableControl Field(Control root, VAR var) { return Find<ctrlDTMVariableControl>(root).Single(v => v.VariableName == var.ToString()); }
        private static void Enter(Control root, VAR var, string text)
        {
            // The text is set first and then confirmed with an Enter key raised through the
            // protected OnKeyDown, as a user confirms a field.
            TextBox box = Field(root, var).Controls.OfType<TextBox>().Single();
            box.Text = text;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }
        /// <summary>
        /// GetField returns null for an unknown name, so a renamed field fails here with a
        /// NullReferenceException.
        /// </summary>
        private static object Private(Control page, string name) { return page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page); }
        private static bool Flashing(Control page) { return ((System.Windows.Forms.Timer)Private(page, "timerLoggingStop")).Enabled; }

        // Logs live records (as the distance command writes them) of these distances; gives the logged ones.
        private static string[] Log(DtmMain dtm, params int[] distances)
        {
            string file = NewFile();
            Set(dtm, VAR.VarLogFilename, file);
            Press(dtm, VAR.ButtonLogStart);
            // Every record has velocity 0, quality 3 and the same time stamp, so only the distance
            // tells the logged records apart.
            foreach (int d in distances) dtm.BOModule.GetDataItem(VAR.VarTrendData).ValueObjectOnline = "2024/01/01 00:00:00.000|" + d + "|0|3";
            Press(dtm, VAR.ButtonLogStop);
            // Skips the header line and keeps column 1 of each ';'-separated line, which the
            // header checked in the first test names Distance.
            string[] logged = File.ReadAllLines(file).Skip(1).Select(l => l.Split(';')[1]).ToArray();
            File.Delete(file);
            return logged;
        }

        [Fact]
        public void SettingsDialogThenLoggingFromTheObservePage()
        {
            // While this context is active, DTM jobs run on this thread as Wait pumps messages;
            // disposing it hands them back to the pool before the next test.
            using (TestContainer.JobsOnThisThread())
            {
                SettingsDialogThenLoggingFromTheObservePageSteps();
            }
        }
        private void SettingsDialogThenLoggingFromTheObservePageSteps()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            // Wait polls up to 500 times at 20 ms, about 10 s, before it fails.
            Wait(() => dtm.BOModule.IsOnline);
            Control page = Show(OpenConfiguration(dtm), "Observe");

            Button(page, VAR.ButtonLogSettings).PerformClick();
            // The container only records the requested function, so the test opens the dialog
            // itself with the same function id 400.
            Assert.Contains(400, c.OpenedFunctions);
            Control dialog = Open(dtm, DtmConsts.CGUI_PROGID_LOGSETTINGS, 400);
            string file = NewFile();
            Enter(dialog, VAR.VarLogFilename, file);
            ComboBox mode = Field(dialog, VAR.VarLogMode).Controls.OfType<ComboBox>().Single();
            mode.SelectedIndex = 1; // Continuous
            // WinForms raises SelectionChangeCommitted only for user input, not for setting
            // SelectedIndex, so it is raised by hand to commit the mode.
            Raise(mode, "OnSelectionChangeCommitted", EventArgs.Empty);
            // The final check expects gaps of 0.9 to 2.1 s between records for this interval of 1.
            Enter(dialog, VAR.VarLogTimeInterval, "1");
            // Taken before OK, which closes the dialog, so the wait below can watch the form get
            // disposed.
            Form form = dialog.FindForm();
            Button(dialog, VAR.ButtonLogOK).PerformClick();
            Wait(() => form.IsDisposed);

            BaseButton stop = Button(page, VAR.ButtonLogStop);
            int records = 0;
            // Counts the live records so the log holds at least five before it is stopped.
            dtm.BOModule.GetDataItem(VAR.VarTrendData).OnlineItemChanged += i => records++;
            Button(page, VAR.ButtonLogStart).PerformClick();
            Assert.Equal(1, Active(dtm));
            Assert.True(stop.Visible);
            Assert.True(((Label)Private(page, "lblLoggingActiveHint")).Visible);
            Assert.True(Flashing(page));
            Wait(() => records >= 5);
            stop.PerformClick();
            Assert.Equal(0, Active(dtm));
            Assert.True(Button(page, VAR.ButtonLogStart).Visible);
            Assert.False(Flashing(page));

            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Time;Distance;Velocity;Signal quality", lines[0]);
            DateTime[] times = lines.Skip(1).Select(l => DateTime.ParseExact(l.Split(';')[0], "yyyy/MM/dd HH:mm:ss.fff", null)).ToArray();
            Assert.True(times.Length >= 2);
            // Zip pairs each time stamp with the one before it, so every gap is b minus a; two
            // records give one gap.
            Assert.All(times.Skip(1).Zip(times, (b, a) => (b - a).TotalSeconds), s => Assert.InRange(s, 0.9, 2.1));
            ((IDtm)dtm).PrepareToReleaseCommunication();
            File.Delete(file);
        }

        [Fact]
        public void FieldsFollowTheLogMode()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            Control dialog = Open(dtm, DtmConsts.CGUI_PROGID_LOGSETTINGS, 400);
            VAR[] fields = { VAR.VarLogTimeInterval, VAR.VarLogToleranceMode, VAR.VarLogToleranceValue, VAR.VarLogToleranceUnit,
                VAR.VarLogLimitMode, VAR.VarLogLimitValue, VAR.VarLogLimitTrigger, VAR.VarLogBefore, VAR.VarLogAfter };
            // Modes 1, 3 and 4 each show their own fields, plus Before and After; mode 0 shows
            // none of them. The join keeps the order of the fields array.
            var shown = new[]
            {
                Tuple.Create(1, "VarLogTimeInterval,VarLogBefore,VarLogAfter"),
                Tuple.Create(3, "VarLogToleranceMode,VarLogToleranceValue,VarLogToleranceUnit,VarLogBefore,VarLogAfter"),
                Tuple.Create(4, "VarLogLimitMode,VarLogLimitValue,VarLogLimitTrigger,VarLogBefore,VarLogAfter"),
                Tuple.Create(0, ""),
            };
            foreach (var mode in shown)
            {
                Set(dtm, VAR.VarLogMode, mode.Item1);
                Assert.Equal(mode.Item2, string.Join(",", fields.Where(f => dtm.BOModule.GetDataItem(f).IsVisible)));
                // The same list is checked on the data items and on the dialog's controls, so
                // model and UI must agree.
                Assert.Equal(mode.Item2, string.Join(",", fields.Where(f => Field(dialog, f).Visible)));
            }
            Assert.True(Field(dialog, VAR.VarLogFilename).Visible);
        }

        [Fact]
        public void CancelRestoresTheSnapshotOkKeeps()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            // Opening the settings takes the snapshot that Cancel restores.
            Press(dtm, VAR.ButtonLogSettings);
            Set(dtm, VAR.VarLogFilename, "a.txt", VAR.VarLogMode, 3, VAR.VarLogToleranceValue, 2.5f);
            Press(dtm, VAR.ButtonLogCancel);
            // A new DTM's values come back, and with mode 0 the tolerance value is hidden again.
            Assert.Equal(new object[] { "", 0, 0f }, new[] { VAR.VarLogFilename, VAR.VarLogMode, VAR.VarLogToleranceValue }.Select(v => dtm.BOModule.GetDataItem(v).ValueObject));
            Assert.False(dtm.BOModule.GetDataItem(VAR.VarLogToleranceValue).IsVisible);

            Press(dtm, VAR.ButtonLogSettings);
            Set(dtm, VAR.VarLogFilename, "b.txt", VAR.VarLogAfter, 4);
            Press(dtm, VAR.ButtonLogOK);
            // OK used up the snapshot, so this Cancel leaves "b.txt" and 4 in place.
            Press(dtm, VAR.ButtonLogCancel); // no snapshot left
            Assert.Equal(new object[] { "b.txt", 4 }, new[] { VAR.VarLogFilename, VAR.VarLogAfter }.Select(v => dtm.BOModule.GetDataItem(v).ValueObject));
        }

        [Fact]
        public void ToleranceLogsLeavingTheBandWithBeforeAndAfter()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            Set(dtm, VAR.VarLogMode, 3, VAR.VarLogToleranceValue, 100f, VAR.VarLogBefore, 1, VAR.VarLogAfter, 1);
            Assert.Equal(new[] { "1000", "1050", "1120", "1200", "1210" }, Log(dtm, 1000, 1050, 1100, 1120, 1200, 1210, 1250, 1300));
            // 10 % around the start value, which stays the reference
            Set(dtm, VAR.VarLogToleranceMode, 1, VAR.VarLogToleranceUnit, 1, VAR.VarLogToleranceValue, 10f, VAR.VarLogBefore, 0, VAR.VarLogAfter, 0);
            // With 10 % of 1000 the band is 900 to 1100: 1090 and 1060 stay inside and are
            // dropped, while 1150 and 1180 leave it and are logged after the first record.
            Assert.Equal(new[] { "1000", "1150", "1180" }, Log(dtm, 1000, 1090, 1150, 1060, 1180));
        }

        [Fact]
        public void LimitLogsTheCrossingInTheTriggersDirection()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            Set(dtm, VAR.VarLogMode, 4, VAR.VarLogLimitValue, 500f, VAR.VarLogBefore, 1, VAR.VarLogAfter, 1);
            // 450 to 520 is the rising crossing: 520 is logged with 450 before and 530 after. 450
            // to 510 crosses again and is not logged.
            Assert.Equal(new[] { "450", "520", "530" }, Log(dtm, 400, 450, 520, 530, 540, 450, 510, 560)); // rising, once
            Set(dtm, VAR.VarLogLimitMode, 1, VAR.VarLogLimitTrigger, 1, VAR.VarLogBefore, 0, VAR.VarLogAfter, 0);
            // The limit stays 500 from above: 600 to 480 and 520 to 490 are falling crossings,
            // while 470 and 300 stay below it.
            Assert.Equal(new[] { "480", "490" }, Log(dtm, 600, 480, 470, 520, 490, 300)); // every falling crossing
        }

        [Fact]
        public void NoFileNameExistingFileAndWriteErrorAreReported()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            Press(dtm, VAR.ButtonLogStart);
            string file = NewFile();
            File.WriteAllText(file, "kept");
            Set(dtm, VAR.VarLogFilename, file);
            Press(dtm, VAR.ButtonLogStart);
            Set(dtm, VAR.VarLogFilename, Path.Combine(file + ".missing", "log.txt"));
            Press(dtm, VAR.ButtonLogStart);
            // The three failed starts report in this order: no file name, an existing file, then a
            // path whose directory does not exist.
            Assert.Equal(new[] { "Logging could not be started: choose a log file first.", "The log file " + file + " already exists.", "The log file could not be written." }, c.Errors);
            Assert.Equal(0, Active(dtm));
            // The existing file is left untouched.
            Assert.Equal("kept", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}
