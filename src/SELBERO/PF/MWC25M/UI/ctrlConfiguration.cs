/*
 * Builds the tree of the configuration window from display items. OnCreateDisplayTree adds the
 * top-level items to itemlist. Each page item names its page class by type, and that class's
 * constructor passes the same VAR name to its base. Group items hold children attached with
 * AddChild. Some items also carry tile descriptions, each naming a variable, the dataset it is
 * read from and which parts of it a tile shows.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SELBERO.BaseUI;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Display;

namespace SELBERO.PF.MWC25M.UI
{
    /// <summary>
    /// The configuration window (function 100). Its tree follows the DTM's print tree: sensor
    /// information, configuration with the sensor configuration tabs, analysis, observation,
    /// service and information. Items without a page class show a plain page.
    /// </summary>
    [ComVisible(true)]
    [Guid(DtmConsts.CGUI_CLASSID_CONFIGURATION)]
    [ProgId(DtmConsts.CGUI_PROGID_CONFIGURATION)]
    public class ctrlConfiguration : ctrlBaseContainerWithTree
    {
        public ctrlConfiguration()
        {
            Name = "ctrlConfiguration";
        }

        protected override void OnCreateDisplayTree(List<clsDisplayItem> itemlist)
        {
            // Flags combined bitwise: text tiles show the label and enum value, and row tiles add
            // the unit.
            const enumTileItemValueType text = enumTileItemValueType.Label | enumTileItemValueType.ValueEnum;
            const enumTileItemValueType row = text | enumTileItemValueType.Unit;

            itemlist.Add(new clsDisplayItem(VAR.DisplaySensorInformation.ToString(), enumTreeSymbol.SensorInformation, typeof(ctrlDisplaySensorInformation)));

            var configuration = new clsDisplayItem(VAR.LabelConfiguration.ToString(), enumTreeSymbol.Configuration);
            // Children of this item show as tabs. sensorconfiguration holds what the last
            // AddTileDescription returns, and the three tab pages are added to it below; its tiles
            // read four settings with units from the Variable dataset.
            var sensorconfiguration = configuration.AddChild(new clsDisplayItem(VAR.LabelSensorConfiguration.ToString(), enumTreeSymbol.SensorConfiguration) { ShowChildrenAsTabs = true })
                .AddTileDescription(VAR.VarTransmitPGN.ToString(), enumDataset.Variable, row)
                .AddTileDescription(VAR.VarMeasurementMode.ToString(), enumDataset.Variable, row)
                .AddTileDescription(VAR.VarMeasurementRate.ToString(), enumDataset.Variable, row)
                .AddTileDescription(VAR.VarLEDConfiguration.ToString(), enumDataset.Variable, row);
            // Tab pages get no tree symbol.
            sensorconfiguration.AddChild(new clsDisplayItem(VAR.DisplaySensorConfigurationJ1938PGN.ToString(), enumTreeSymbol.None, typeof(ctrlDisplaySensorConfigurationJ1938PGN)));
            sensorconfiguration.AddChild(new clsDisplayItem(VAR.DisplaySensorConfigurationEvaluation.ToString(), enumTreeSymbol.None, typeof(ctrlDisplaySensorConfigurationEvaluation)));
            sensorconfiguration.AddChild(new clsDisplayItem(VAR.DisplaySensorConfigurationConfiguration.ToString(), enumTreeSymbol.None, typeof(ctrlDisplaySensorConfigurationConfiguration)));
            itemlist.Add(configuration);

            // Analysis, observation and service are leaves directly under the root list.
            itemlist.Add(new clsDisplayItem(VAR.DisplaySensorAnalysis.ToString(), enumTreeSymbol.Analysis, typeof(ctrlDisplaySensorAnalysis)));
            itemlist.Add(new clsDisplayItem(VAR.DisplaySensorObservationTrend.ToString(), enumTreeSymbol.Observe, typeof(ctrlDisplaySensorObservationTrend)));
            itemlist.Add(new clsDisplayItem(VAR.DisplaySensorService.ToString(), enumTreeSymbol.Maintanance, typeof(ctrlDisplaySensorService)));

            var information = new clsDisplayItem(VAR.DisplayInformation.ToString(), enumTreeSymbol.Information);
            // These tiles read the Online dataset, where the page shows the same ids; the hex
            // variants are not among the tiles.
            information.AddChild(new clsDisplayItem(VAR.DisplayInformationJ1939.ToString(), enumTreeSymbol.None, typeof(ctrlDisplayInformationJ1939)))
                .AddTileDescription(VAR.VarJ1939VendorId.ToString(), enumDataset.Online, text)
                .AddTileDescription(VAR.VarJ1939ProductCode.ToString(), enumDataset.Online, text)
                .AddTileDescription(VAR.VarJ1939SerialNumber.ToString(), enumDataset.Online, text);
            // These tiles read the Variable dataset, matching the rows ctrlDisplayInformationAbout
            // shows.
            information.AddChild(new clsDisplayItem(VAR.DisplayInformationAbout.ToString(), enumTreeSymbol.None, typeof(ctrlDisplayInformationAbout)))
                .AddTileDescription(VAR.VarDeviceGroup.ToString(), enumDataset.Variable, text)
                .AddTileDescription(VAR.VarDtmVersion.ToString(), enumDataset.Variable, text)
                .AddTileDescription(VAR.VarDtmBuildDate.ToString(), enumDataset.Variable, text);
            // Added after its two children are attached.
            itemlist.Add(information);
        }
    }
}
