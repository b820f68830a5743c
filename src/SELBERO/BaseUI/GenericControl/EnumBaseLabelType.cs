namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>What a BaseLabel shows of its variable: the label or the value.</summary>
    public enum EnumBaseLabelType
    {
        Label,
        Value
    }
}
