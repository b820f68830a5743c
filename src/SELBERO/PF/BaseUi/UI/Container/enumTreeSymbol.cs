/*
 * Symbols for tree nodes, one per section, plus None for a node without a symbol.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace SELBERO.PF.BaseUi.UI.Container
{
    /// <summary>
    /// Keeps this enum hidden from COM clients.
    /// </summary>
    [ComVisible(false)]

    public enum enumTreeSymbol
    {
        SensorInformation,
        Configuration,
        SensorConfiguration,
        OutputConfiguration,
        Analysis,
        Observe,
        Information,
        Maintanance,
        None
    }
}
