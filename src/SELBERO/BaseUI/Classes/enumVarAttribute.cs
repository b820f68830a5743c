namespace SELBERO.BaseUI.Classes
{
    /// <summary>
    /// The attributes of a variable a UIDataItem reports. VarAttribute_VALUE and
    /// VarAttribute_VISIBILITY_VALIDITY are other names of Value and IsVisible.
    /// </summary>
    public enum enumVarAttribute
    {
        Value,
        Handling,
        IsVisible,
        Label,
        Unit,
        HasToBeWritten,
        EnumItemList,
        ValidEnumItemList,
        VarAttribute_VALUE = Value,
        VarAttribute_VISIBILITY_VALIDITY = IsVisible
    }
}
