/*
 * Names the two ways a control can be laid out.
 */
namespace SELBERO.BaseUI.GenericControl
{
    public enum enumControlOrientation
    {
        Horizontal,
        Vertical
    }
}
