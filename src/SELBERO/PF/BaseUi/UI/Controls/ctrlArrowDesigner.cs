using System.Windows.Forms.Design;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    /// <summary>
    /// Designer of ctrlArrow: a plain control designer, so the arrow (a Panel) is no container in
    /// the forms designer.
    /// </summary>
    public class ctrlArrowDesigner : ControlDesigner
    {
    }
}
