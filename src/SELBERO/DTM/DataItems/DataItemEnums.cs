namespace SELBERO.DTM.DataItems
{
    /// <summary>
    /// When an item's value is read-only (see DataItem.ReadOnlyOffline / ReadOnlyOnline). Names that
    /// mean the same rule share its value; AllowReadOnlyValue is none of the read-only rules and so
    /// leaves the value writable.
    /// </summary>
    public enum enumReadOnlyHandling
    {
        ReadWrite = 0,
        ReadOnly = 1,
        ReadOnlyOffline = 2,
        ReadOnlyOnline = 3,
        AllowReadOnlyValue = 4,
        Never = ReadWrite,
        Default = ReadWrite,
        Always = ReadOnlyOffline,
        Inverted = ReadOnlyOnline
    }

    /// <summary>Roles an item can play for the DTM base besides being a variable.</summary>
    public enum enumExtensionVariable
    {
        None,
        /// <summary>The bus address (user-defined bus information) of the device.</summary>
        FlatDevice_UserdefinedBusinformation
    }

    public enum enumSingleDataAccess
    {
        None
    }

    public enum enumExportType
    {
        Csv
    }

    public enum enumOnlineValidationAction
    {
        None,
        Upload,
        Download,
        Disconnect
    }
}
