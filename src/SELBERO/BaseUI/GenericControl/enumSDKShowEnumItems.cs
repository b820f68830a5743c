namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>
    /// How a drop-down shows a value list. The pages name the one way two ways: each item shows
    /// its text from the language data as it stands.
    /// </summary>
    public enum enumSDKShowEnumItems
    {
        OnlyTextValue,
        sdkseiNoTranslation = OnlyTextValue
    }
}
