/*
 * Lists the three visibility states a status can report.
 */
namespace SELBERO.BaseUI.GenericControl
{
    public enum enumStatusVisibilty
    {
        Visible,
        VisibleNotSupported,
        NotVisible
    }
}
