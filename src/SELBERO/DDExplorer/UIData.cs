namespace SELBERO.DDExplorer
{
    /// <summary>What a UIDataItem needs: the language data, the language and the SDK manager.</summary>
    public class UIData
    {
        public SELBERO.Language.DianavLoc DianavLoc { get; set; }
        public int LangId { get; set; }
        public SDKTYPELIBLib.ISDKManager Manager { get; set; }
    }
}
