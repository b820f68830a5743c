/*
 * Lists the kinds of control a variable can be shown with, or none.
 */
namespace SELBERO.BaseUI.GenericControl
{
    public enum enumVariableControlType
    {
        None,
        TextBox,
        ComboBox,
        Label,
        Button,
        MultilineTextBox,
        CheckBox,
        LinkLabel,
        NumericUpDown
    }
}
