namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>Where a control shows its variable's label: as its text or as its tool tip.</summary>
    public enum enumLabelUsage
    {
        Text,
        ToolTip
    }
}
