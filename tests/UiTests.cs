/*
 * Tests that start a DTM through TestContainer, open its configuration window and drive the tree,
 * tiles, tab pages and variable controls the way a user would. They check that values entered in
 * the UI land in the DTM's data items, and that changes to those items show up in the controls.
 * The private helpers find the single page being shown, a variable control by its VAR name, that
 * control's label, and the tab buttons in left-to-right order. Each test builds its own DTM and
 * window, so the tests share no state. Private painting and shape members are reached by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.DTM.DataItems;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.BaseUi.UI.Controls;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Controls;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // The configuration window as the frame opens it, its pages and the UI library calls.
    public class UiTests
    {
        /// <summary>
        /// Single throws unless exactly one display control is present, so a test fails right away
        /// if the old page was not removed after a tab or node change.
        /// </summary>
        private static ctrlBaseDisplayControl Page(ctrlBaseContainerWithTree ctrl) { return Find<ctrlBaseDisplayControl>(ctrl).Single(); }
        /// <summary>
        /// Matches VariableName against the enum member's name; Single throws if the page lacks the
        /// variable or shows it twice.
        /// </summary>
        private static ctrlDTMVariableControl VarControl(Control page, VAR var) { return Find<ctrlDTMVariableControl>(page).Single(v => v.VariableName == var.ToString()); }
        /// <summary>
        /// The caption is the label docked left; the unit label is docked right, which the
        /// measurement-rate check below relies on.
        /// </summary>
        private static string LabelOf(ctrlDTMVariableControl v) { return v.Controls.OfType<Label>().Single(l => l.Dock == DockStyle.Left).Text; }
        /// <summary>
        /// Sorting by Left makes index 0 the leftmost tab, whatever the order of the child
        /// controls.
        /// </summary>
        private static IEnumerable<ctrlSelectionButton> Tabs(Control ctrl) { return Find<ctrlSelectionButton>(ctrl).OrderBy(b => b.Left); }
        private static void Select(ctrlBaseContainerWithTree ctrl, int tab)
        {
            // Only Checked is set, with no click; the tests below rely on that alone to switch the
            // page and the help context.
            Tabs(ctrl).ElementAt(tab).Checked = true;
        }

        [Fact]
        public void TreeTilesTabsAndHelpContextIds()
        {
            var ctrl = OpenConfiguration(TestContainer.StartDtm(new TestContainer()));
            // The root nodes are compared in order, and the page of the first node is the one
            // shown on open.
            Assert.Equal(new[] { "Sensor information", "Configuration", "Analysis", "Observe", "Service", "Information" }, Find<TreeView>(ctrl).Single().Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("DisplaySensorInformation", Page(ctrl).DisplayName);

            Show(ctrl, "Configuration");
            ctrlTileButton tile = Find<ctrlTileButton>(ctrl.DisplayControl).Single();
            Assert.Equal("Sensor configuration", tile.DisplayItem.Caption);
            clsTileDescriptionItem row = tile.DisplayItem.TileDescriptionItemList[0];
            // The PGN is shown in decimal with its hex form: 65280 is 0xFF00.
            Assert.Equal(new[] { "Transmit PGN", "65280 (0xFF00)" }, new[] { row.Label, row.DisplayValue });
            Assert.Equal("1 Hz", tile.DisplayItem.TileDescriptionItemList[2].DisplayValue);
            // Clicking the tile's button selects its display item and replaces the display with a
            // tab view, as the next lines assert.
            tile.Controls.OfType<Button>().Single().PerformClick();

            Assert.Same(tile.DisplayItem, ctrl.SelectedItem);
            Assert.IsType<ctrlTabViewContainer>(ctrl.DisplayControl);
            Assert.Equal(new[] { "Transmit PGN", "Evaluation", "LED configuration" }, Tabs(ctrl).Select(b => b.Text));
            Assert.Equal("html\\DisplayConfigurationCANJ1939.html", ctrl.HelpContextId);
            ctrlBaseDisplayControl first = Page(ctrl);
            // Switching to tab 1 disposes the page shown before, so any reference kept to it is
            // dead afterwards.
            Select(ctrl, 1);
            Assert.Equal("html\\DisplayConfigurationSensor.html", ctrl.HelpContextId);
            Assert.True(first.IsDisposed);
            Select(ctrl, 2);
            Assert.Equal("html\\DisplayConfigurationLED.html", ctrl.HelpContextId);
            ctrlBaseDisplayControl shown = Page(ctrl);
            Assert.Equal("DisplaySensorConfigurationConfiguration", shown.DisplayName);

            Show(ctrl, "Observe");
            // Leaving the tree node also disposes the page that was inside the tab view.
            Assert.True(shown.IsDisposed);
            Assert.Equal("html\\DisplaySensorObservationTrend.html", ctrl.HelpContextId);
            Show(ctrl, "Information");
            Assert.Equal(new[] { "J1939", "About" }, Find<ctrlTileButton>(ctrl).Select(t => t.DisplayItem.Caption));
            // "-/-" is shown because no online value exists while nothing is connected.
            Assert.Equal("-/-", Find<ctrlTileButton>(ctrl).First().DisplayItem.TileDescriptionItemList[0].DisplayValue);
            Assert.True(((IDtmActiveXControl)ctrl).PrepareToRelease());
        }

        [Fact]
        public void ConnectionAndLanguageReachThePages()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var ctrl = OpenConfiguration(dtm);
            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            // The connection completes asynchronously, so the loop pumps messages for at most 200
            // × 20 ms, about 4 s, before asserting.
            for (int i = 0; i < 200 && !ctrl.Connected; i++) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(ctrl.Connected);
            Show(ctrl, "Configuration", "Sensor configuration");
            // online, a changed value goes to the device at once
            ComboBox pgn = VarControl(Page(ctrl), VAR.VarTransmitPGN).Controls.OfType<ComboBox>().Single();
            // Setting SelectedIndex alone does not commit; the protected
            // OnSelectionChangeCommitted has to be raised as well. Index 1 maps to 65281.
            pgn.SelectedIndex = 1;
            Raise(pgn, "OnSelectionChangeCommitted", EventArgs.Empty);
            DataItem item = dtm.BOModule.GetDataItem(VAR.VarTransmitPGN);
            // HasToBeWritten going false means the write reached the device, after which
            // ValueObjectOnline holds 65281.
            for (int i = 0; i < 200 && item.HasToBeWritten; i++) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.Equal(65281, item.ValueObjectOnline);

            // 1031 is the German locale id; the open window takes over the new language.
            dtm.SetLanguage(1031);
            Assert.Equal(1031, ctrl.CurrentLanguageId);
            ((IDtm)dtm).PrepareToReleaseCommunication();
        }

        [Fact]
        public void PagesShowLabelsValueListsAndWriteTheDtmValue()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var ctrl = OpenConfiguration(dtm);
            Show(ctrl, "Configuration", "Sensor configuration");
            ctrlDTMVariableControl pgn = VarControl(Page(ctrl), VAR.VarTransmitPGN);
            ComboBox combo = pgn.Controls.OfType<ComboBox>().Single();
            Assert.Equal("Transmit PGN", LabelOf(pgn));
            // Index 2 gives 65282 below, so the four entries run 65280 + index.
            Assert.Equal(4, combo.Items.Count);
            Assert.Equal("65280 (0xFF00)", combo.Text);
            combo.SelectedIndex = 2;
            Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
            DataItem item = dtm.BOModule.GetDataItem(VAR.VarTransmitPGN);
            Assert.Equal(65282, item.ValueObject);
            // With no connection the new value stays pending, flagged HasToBeWritten.
            Assert.True(item.HasToBeWritten);

            Select(ctrl, 1);
            ctrlDTMVariableControl rate = VarControl(Page(ctrl), VAR.VarMeasurementRate);
            TextBox text = rate.Controls.OfType<TextBox>().Single();
            // Only the visible right-docked label is taken as the unit, because the filter on
            // Visible keeps any hidden right-docked labels out of the match.
            Assert.Equal(new[] { "Measurement rate", "1", "Hz" }, new[] { LabelOf(rate), text.Text, rate.Controls.OfType<Label>().Single(l => l.Dock == DockStyle.Right && l.Visible).Text });
            Assert.Equal("Mode 0", VarControl(Page(ctrl), VAR.VarFilterMode).Controls.OfType<ComboBox>().Single().Text);
            text.Text = "50";
            // The value is committed only on Enter, and only then written to the data item as the
            // integer 50.
            Raise(text, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(50, dtm.BOModule.GetDataItem(VAR.VarMeasurementRate).ValueObject);
            Assert.True(dtm.BOModule.GetDataItem(VAR.VarMeasurementRate).HasToBeWritten);
            // Text that does not parse is rejected, and the box goes back to the last accepted
            // value "50".
            text.Text = "fifty";
            Raise(text, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal("50", text.Text);

            Select(ctrl, 2);
            ctrlDTMVariableControl led = Find<ctrlDTMVariableControl>(Page(ctrl)).Single();
            Assert.Equal(new[] { "LED configuration", "LED mode 0" }, new[] { LabelOf(led), led.Controls.OfType<ComboBox>().Single().Text });
        }

        [Fact]
        public void ReadOnlyHandlingAndVisibilityShowInTheControls()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var ctrl = OpenConfiguration(dtm);
            Show(ctrl, "Configuration", "Sensor configuration");
            Select(ctrl, 1);
            ComboBox mode = VarControl(Page(ctrl), VAR.VarMeasurementMode).Controls.OfType<ComboBox>().Single();
            TextBox rate = VarControl(Page(ctrl), VAR.VarMeasurementRate).Controls.OfType<TextBox>().Single();
            Assert.True(mode.Enabled);
            Assert.False(rate.ReadOnly);
            // Setting ReadOnlyOffline on the data items updates the existing controls at once. The
            // combo box becomes disabled, while the text box becomes read-only instead.
            dtm.BOModule.GetDataItem(VAR.VarMeasurementMode).ReadOnlyOffline = enumReadOnlyHandling.ReadOnly;
            dtm.BOModule.GetDataItem(VAR.VarMeasurementRate).ReadOnlyOffline = enumReadOnlyHandling.ReadOnly;
            Assert.False(mode.Enabled);
            Assert.True(rate.ReadOnly);
            dtm.BOModule.GetDataItem(VAR.VarMeasurementRate).IsVisible = false;
            // Hiding the data item hides its variable control.
            Assert.False(VarControl(Page(ctrl), VAR.VarMeasurementRate).Visible);
        }

        [Fact]
        public void SelectionButtonsAndArrow()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var ctrl = OpenConfiguration(dtm);
            DataItem led = dtm.BOModule.GetDataItem(VAR.VarLEDConfiguration);
            // The container is built by hand for VarLEDConfiguration; Initialize with the window's
            // display manager produces one button per enum entry.
            var buttons = new ctrlSelectionButtonContainer("Display", VAR.VarLEDConfiguration.ToString());
            ctrl.Controls.Add(buttons);
            buttons.Initialize(ctrl.DisplayManager);
            // Sorting by Id makes the list index equal to the enum value.
            List<ctrlSelectionButton> list = buttons.Controls.OfType<ctrlSelectionButton>().OrderBy(b => b.Id).ToList();
            Assert.Equal(new[] { "LED mode 0", "LED mode 1", "LED mode 2", "LED mode 3" }, list.Select(b => b.Text));
            Assert.True(list[0].Checked);
            // The data item value drives the checked state: value 2 checks only the third button.
            led.ValueObject = 2;
            Assert.Equal(new[] { false, false, true, false }, list.Select(b => b.Checked));
            // Checking a button writes its Id back to the data item and unchecks the button that
            // was checked before.
            list[3].Checked = true;
            Assert.Equal(3, led.ValueObject);
            Assert.False(list[2].Checked);

            var arrow = new ctrlArrow { Size = new Size(48, 48) };
            // The shape is read from the private path field. The same object is tested after the
            // rotation, so the path is changed in place. In the 48×48 control, point (24,8) near
            // the top centre lies inside before rotating and outside after, and (40,24) on the
            // right lies inside after.
            var path = (System.Drawing.Drawing2D.GraphicsPath)typeof(ctrlArrow).GetField("m_GraphicsPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(arrow);
            Assert.True(path.IsVisible(24, 8));
            Assert.False(path.IsVisible(8, 40));
            arrow.Rotation = enumArrowRotation.Rotate90;
            Assert.True(path.IsVisible(40, 24));
            Assert.False(path.IsVisible(24, 8));

            // tile rows without a label column are drawn one below the other
            var item = new clsDisplayItem("Tile", enumTreeSymbol.None)
                .AddTileDescription(VAR.VarTransmitPGN.ToString(), enumDataset.Variable, enumTileItemValueType.Value)
                .AddTileDescription(VAR.VarMeasurementRate.ToString(), enumDataset.Variable, enumTileItemValueType.Value);
            // The display item has to be initialized with a display manager before the tile can
            // show its values.
            item.Initialize(ctrl.DisplayManager);
            var tile = new ctrlTileButton();
            tile.Initialize(item);
            var ink = new List<int>();
            using (var bitmap = new Bitmap(300, 200))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var valueFont = new Font(tile.Font.FontFamily, 8))
            {
                // OnPaint is invoked by reflection to draw into a 300×200 bitmap without a visible
                // window.
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tile, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 300, 200)) });
                // Rows 57 to 194 are scanned; a row counts as inked if any pixel from x = 5 to 239
                // is not transparent, and the break records each row once.
                for (int y = 57; y < 195; y++)
                    for (int x = 5; x < 240; x++)
                        if (bitmap.GetPixel(x, y).A > 0) { ink.Add(y); break; }
                // If the inked rows span more than one 8-point line height, the two description
                // rows were drawn one above the other rather than side by side.
                Assert.True(ink.Max() - ink.Min() > valueFont.Height);
            }
        }

        [Fact]
        public void UIDataItemReportsChangesAndParsesValueLists()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var ctrl = OpenConfiguration(dtm);
            var seen = new List<enumVarAttribute>();
            // The callback gets the item and the changed attribute; adding the item reports the
            // requested attributes once at once.
            UIDataItem item = ctrl.DisplayManager.AddUIDataItem(enumDataset.Variable, VAR.VarFilterMode.ToString(), (i, a) => seen.Add(a),
                enumVarAttribute.Label, enumVarAttribute.EnumItemList, enumVarAttribute.Value, enumVarAttribute.HasToBeWritten);
            // An attribute with value 0 is printed as "Value". HasToBeWritten is requested but not
            // reported when the item is added.
            Assert.Equal("Label,EnumItemList,Value", string.Join(",", seen.Select(a => (int)a == 0 ? "Value" : a.ToString())));
            Assert.Equal("Filter mode", item.Label);
            // EnumItems is the raw "id=text" list joined by "|"; EnumItemList is that list parsed
            // into entries.
            Assert.Equal("0=Mode 0|1=Mode 1|2=Mode 2|3=Mode 3", item.EnumItems);
            Assert.Equal(new[] { 2, 3 }, item.EnumItemList.Skip(2).Select(e => e.Id));
            Assert.Equal("Mode 3", item.EnumItemList[3].Text);
            seen.Clear();
            dtm.BOModule.GetDataItem(VAR.VarFilterMode).ValueObject = 2;
            // Changing the value reports attributes 0 and 5; they are sorted because the order
            // they arrive in is not asserted.
            Assert.Equal(new[] { 0, 5 }, seen.Select(a => (int)a).OrderBy(a => a));
            Assert.Equal(2, item.Value);
            Assert.True(item.HasToBeWritten);
        }

        [Fact]
        public void DisplayManagerScopesAndLanguageChange()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            // The manager is built directly from the module's language data, locale 1033 and the
            // SDK manager component.
            var manager = new BaseDisplayManager(dtm.BOModule.Language, 1033, (SDKTYPELIBLib.ISDKManager)dtm.Components.GetComponent("SDKManager"));
            BaseDisplayManager scope = manager.CreateScope();
            var seen = new List<enumVarAttribute>();
            // "GLOBAL" is passed as the menu name for this online variable.
            UIDataItem item = scope.AddUIDataItem(enumDataset.Online, VAR.VarDeviceName.ToString(), "GLOBAL", (i, a) => seen.Add(a), enumVarAttribute.Label, enumVarAttribute.Value);
            Assert.Equal(new object[] { "Device name", "-/-" }, new object[] { item.Label, item.Value });
            manager.OnLanguageChange(1031);
            // Adding the item reported Label (3) and Value (0); the language change reports Label
            // again, giving 3, 0, 3.
            Assert.Equal(new[] { 3, 0, 3 }, seen.Select(a => (int)a));
            // WriteVariable returns true for a known variable and stores the value; it returns
            // false for an unknown name.
            Assert.True(scope.WriteVariable(enumDataset.Variable, scope.WriteMenuName, VAR.VarFunctionTag.ToString(), "Tank 1"));
            Assert.Equal("Tank 1", dtm.BOModule.GetDataItem(VAR.VarFunctionTag).ValueObject);
            Assert.False(scope.WriteVariable(enumDataset.Variable, scope.WriteMenuName, "NoSuchVariable", 1));
            // After the scope is disposed, neither the online value change nor the next language
            // change reaches the callback, so the count stays at 3.
            scope.Dispose();
            dtm.BOModule.GetDataItem(VAR.VarDeviceName).ValueObjectOnline = "MWC25M";
            manager.OnLanguageChange(1033);
            Assert.Equal(3, seen.Count);

            // without language data the texts stay empty
            var bare = new BaseDisplayManager(null, 1033, (SDKTYPELIBLib.ISDKManager)dtm.Components.GetComponent("SDKManager"));
            UIDataItem led = bare.AddUIDataItem(enumDataset.Variable, VAR.VarLEDConfiguration.ToString(), (i, a) => { }, enumVarAttribute.Label, enumVarAttribute.ValidEnumItemList);
            bare.OnLanguageChange(1031);
            // Joining both strings checks in one assert that the label and the valid enum items
            // are both empty.
            Assert.Equal("", led.Label + led.ValidEnumItems);
        }
    }
}
