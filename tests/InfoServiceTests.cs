/*
 * Covers the dialogs and pages around the parameters: the connect data validation dialog opened as
 * function 500, Service with factory reset online and offline, the Information, J1939 and About
 * pages, saving and loading the CSV data file, printing and help. Helpers find controls by type
 * and name inside the control tree, so assertions read what the controls display. Connect attaches
 * a simulated sensor and waits until the connect upload has filled operation hours; an optional
 * action edits the dataset before that so the connect sees a difference. Message box answers and
 * collected errors come from TestContainer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.General;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // Validation dialog, Service, Information and About pages, data file, print and help.
    public class InfoServiceTests
    {
        private static DataItem<T> Item<T>(DtmMain dtm, VAR var) { return dtm.BOModule.GetDataItem<T>(var); }
        private static DtmMain Connect(TestContainer c, MWC25MSensor sensor, Action<DtmMain> beforeConnect = null)
        {
            var dtm = TestContainer.StartDtm(c);
            beforeConnect?.Invoke(dtm);
            ((IDtm)dtm).SetCommunication(CanChannel.Create(sensor));
            Assert.True(((IDtm)dtm).ConnectRequest());
            // Both online and an uploaded operation hours value are needed before the tests may
            // look at online values.
            Wait(() => dtm.BOModule.IsOnline && Item<string>(dtm, VAR.VarOperationHours).ValueOnline != "-/-", "upload");
            return dtm;
        }
        /// <summary>
        /// Opens the validation dialog by its GUI ProgId as function 500.
        /// </summary>
        private static Control Validation(DtmMain dtm) { return Open(dtm, DtmConsts.CGUI_PROGID_CONNECTDATAVALIDATION, 500); }
        private static Control Page(DtmMain dtm, params string[] path) { return Show(OpenConfiguration(dtm), path); }
        private static Button Button(Control root, string name) { return Find<Button>(root).Single(b => b.Name == name); }
        private static void Click(Control root, string name) { Button(root, name).PerformClick(); }
        private static string[] Values(Control root, params VAR[] vars)
        {
            // Each value control is found by its variable name, and its lblValue label gives the
            // displayed text.
            return vars.Select(v => Find<ctrlDTMValueControl>(root).Single(r => r.VariableName == v.ToString()).Controls["lblValue"].Text).ToArray();
        }
        private static string[] Row(Control dialog)
        {
            // Columns of the first row: name, offline value, online value.
            return Find<ListView>(dialog).Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }
        private static string HelpFile(DtmMain dtm) { return Item<string>(dtm, VAR.VarHelpFile).Value; }

        [Fact]
        public void DifferingValuesOpenTheDialogAndUploadEqualises()
        {
            var c = new TestContainer();
            // A function tag set offline differs from the device's empty tag, so the frame is
            // asked to open function 500.
            var dtm = Connect(c, new MWC25MSensor(), d => Item<string>(d, VAR.VarFunctionTag).Value = "Tank 1");
            Wait(() => c.OpenedFunctions.Contains(500), "500");
            Assert.Equal("VarFunctionTag", Item<string>(dtm, VAR.VarValidateVariable).Value);
            Control dialog = Validation(dtm);
            Assert.Equal(new[] { "Function tag", "Tank 1", "" }, Row(dialog));
            // Connect upload takes the device's value, so the tag becomes empty and is no longer
            // marked for writing; the dialog closes.
            Click(dialog, "btConnectUpload");
            Assert.Equal("", Item<string>(dtm, VAR.VarFunctionTag).Value);
            Assert.False(Item<string>(dtm, VAR.VarFunctionTag).HasToBeWritten);
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void RestoreFactorySettingsOnlineAndOffline()
        {
            // Answer 1 makes the confirmation prompts accept.
            var c = new TestContainer { Answer = 1 };
            var sensor = new MWC25MSensor();
            // Filter strength 3 set on the sensor, so the reset has something to restore to 0.
            sensor.Write(0x4000, 4, new byte[] { 3 }, out _);
            var dtm = Connect(c, sensor);
            Control page = Page(dtm, "Service");
            Click(page, "btRestoreFactorySettings");
            Wait(() => c.Messages.Contains("The factory settings have been restored."), "success");
            // The first message is the confirmation prompt that comes before the reset.
            Assert.StartsWith("Restore the factory settings of the device?", c.Messages[0]);
            Assert.Equal(0, sensor.GetNumber(0x4000, 4));
            // Now the sensor refuses, and the error must say so.
            sensor.RefuseReset = true;
            Click(page, "btRestoreFactorySettings");
            Wait(() => c.Errors.Any(e => e.StartsWith("The factory settings could not be restored.") && e.Contains("refused")), "failure");

            ((IDtm)dtm).PrepareToReleaseCommunication();
            Wait(() => !dtm.BOModule.IsOnline, "offline");
            Item<int>(dtm, VAR.VarFilterStrength).Value = 2;
            // Offline, the button resets the DTM's own values instead of the device, with a
            // different prompt.
            Click(page, "btRestoreFactorySettings");
            Assert.Equal("Reset all DTM values to the factory settings?", c.Messages.Last());
            Assert.Equal(0, Item<int>(dtm, VAR.VarFilterStrength).Value);
        }

        [Fact]
        public void InformationPagesShowUploadedValues()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            Control page = Page(dtm, "Information", "J1939");
            // Before any upload both values show "-/-".
            Assert.Equal(new[] { "-/-", "-/-" }, Values(page, VAR.VarJ1939VendorId, VAR.VarJ1939VendorIdHex));
            page.FindForm().Close();

            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            Wait(() => Item<string>(dtm, VAR.VarJ1939SerialNumberHex).ValueOnline != "-/-", "upload");
            page = Page(dtm, "Sensor information");
            // Values come from the connect upload of the sensor.
            Assert.Equal(new[] { "Example Sensors", "MWC25M-L2M-B16-V15", "1234567", "HW 1.0" },
                Values(page, VAR.VarDeviceManufacturer, VAR.VarDeviceName, VAR.VarDeviceSerial, VAR.VarHardwareRevision));
            page.FindForm().Close();
            page = Page(dtm, "Information", "J1939");
            // 677 and its hex 2A5, the serial number in hex, and identity number 0 from the node
            // address.
            Assert.Equal(new[] { "677", "2A5", "12D687", "0" }, Values(page, VAR.VarJ1939VendorId, VAR.VarJ1939VendorIdHex, VAR.VarJ1939SerialNumberHex, VAR.VarNodeIdentityNumber));
            page.FindForm().Close();
            page = Page(dtm, "Information", "About");
            Assert.Equal(new[] { "MWC25M-L2M-B16-V15", "0.1.0.3" }, Values(page, VAR.VarDeviceGroup, VAR.VarDtmVersion));
            page.FindForm().Close();
            ((IDtm)dtm).PrepareToReleaseCommunication();
        }

        [Fact]
        public void SaveLoadPrintAndHelpButtons()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            Control page = Page(dtm, "Information", "About");
            // The About page lists its four buttons in this order.
            Assert.Equal(new[] { "Save data", "Load data", "Print", "Help" }, Find<Button>(page).Select(b => b.Text));
            Item<int>(dtm, VAR.VarFilterStrength).Value = 2;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            ClickWithFile(Button(page, "btSaveData"), file);
            // Saving writes lines of the form "name;value".
            Assert.Contains("VarFilterStrength;2", File.ReadAllLines(file));
            Item<int>(dtm, VAR.VarFilterStrength).Value = 3;
            // Loading restores the saved 2 over the 3 set after saving.
            ClickWithFile(Button(page, "btLoadData"), file);
            Assert.Equal(2, Item<int>(dtm, VAR.VarFilterStrength).Value);
            File.Delete(file);

            // the frame gets the print request and the document of the print tree
            Click(page, "btPrint");
            // The print click hands exactly one request to the frame; the documentation is built
            // from that request.
            string document = ((IDtmDocumentation)dtm).GetDocumentation(c.Prints.Single());
            Assert.Equal(new[] { "1Parameter", "2Sensor information", "3General information", "3Details", "2J1939", "3J1939 identification",
                "3J1939 communication parameters", "2About", "2Configuration", "2Sensor configuration", "3Transmit PGN", "3Evaluation", "3LED configuration" },
                Regex.Matches(document, "<h(\\d)>([^<]*)</h").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));
            Assert.Contains("<tr><td>DTM version</td><td>0.1.0.3</td></tr>", document);
            Assert.Contains("<tr><td>Filter strength</td><td>Strength 2</td></tr>", document);

            // Help hands the language's help file to the help viewer
            string viewer = Path.GetTempFileName(), shown = viewer + ".out";
            // A shell script that writes its first argument to a file stands in for the help
            // viewer through the MONO_HELP_VIEWER variable.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + shown + "\n");
            // The script must be executable to be started.
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Click(page, "btHelp");
            // The viewer must get exactly the help file path the dataset holds.
            Wait(() => File.Exists(shown) && File.ReadAllText(shown).Trim() == HelpFile(dtm), "help viewer");
            Assert.EndsWith(Path.Combine("html", "Help_409.html"), HelpFile(dtm));
            page.FindForm().Close();
            File.Delete(viewer);
            File.Delete(shown);
        }

        [Fact]
        public void ABadDataFileIsReported()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            Item<string>(dtm, VAR.VarLocationTag).Value = "Hall 2";
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "no separator here\n");
            // A line without a separator makes the whole import fail with one error, and no value
            // changes.
            Assert.False(new ExportImportDeviceData(dtm.BOModule).ImportFromFile(file, "", "", ""));
            Assert.Equal("Invalid file: " + file, c.Errors.Single());
            Assert.Equal("Hall 2", Item<string>(dtm, VAR.VarLocationTag).Value);
            File.Delete(file);
        }

        [Fact]
        public void HelpFileOfTheLanguageElseTheDefault()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            Assert.EndsWith(Path.Combine("html", "Help_409.html"), HelpFile(dtm));
            dtm.SetLanguage(1031);
            // After switching to language 1031 the help file path ends in Help.html, and that file
            // exists.
            Assert.EndsWith(Path.Combine("html", "Help.html"), HelpFile(dtm));
            Assert.True(File.Exists(HelpFile(dtm)));
        }

        [Fact]
        public void ValidationDownloadWritesAndDisconnectGoesOffline()
        {
            var c = new TestContainer();
            var sensor = new MWC25MSensor();
            // LED configuration 2 offline against the device's 0 makes the values differ on
            // connect.
            var dtm = Connect(c, sensor, d => Item<int>(d, VAR.VarLEDConfiguration).Value = 2);
            Wait(() => c.OpenedFunctions.Contains(500), "500");
            Control dialog = Validation(dtm);
            Assert.Equal(new[] { "LED configuration", "LED mode 2", "LED mode 0" }, Row(dialog));
            Click(dialog, "btConnectDownload");
            // Download writes 2 to index 0x4001 subindex 1 and clears the pending write.
            Wait(() => sensor.GetNumber(0x4001, 1) == 2 && !Item<int>(dtm, VAR.VarLEDConfiguration).HasToBeWritten, "download");
            Assert.True(dialog.IsDisposed);

            dialog = Validation(dtm);
            // With the values now equal the dialog lists nothing.
            Assert.Empty(Find<ListView>(dialog).Single().Items);
            // Disconnect from the dialog takes the DTM offline and closes the dialog.
            Click(dialog, "btDisconnect");
            Wait(() => !dtm.BOModule.IsOnline, "offline");
            Assert.True(dialog.IsDisposed);
        }
    }
}
