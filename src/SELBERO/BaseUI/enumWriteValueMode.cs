namespace SELBERO.BaseUI
{
    /// <summary>
    /// None leaves a change in the control only (the page handles it); wvmImmediately writes each
    /// completed change to the variable at once.
    /// </summary>
    public enum enumWriteValueMode
    {
        None,
        wvmImmediately
    }
}
