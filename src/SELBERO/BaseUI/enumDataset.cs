namespace SELBERO.BaseUI
{
    /// <summary>
    /// Which data object of a variable a control watches and writes. The pages use two naming
    /// schemes; names that mean the same dataset share its value. Online is the device value
    /// (DATASET0), Variable the DTM value (DATASET1).
    /// </summary>
    public enum enumDataset
    {
        Online = 0,
        Variable = 1,
        DATASET_ONLINE = Online,
        SPSValue = Online,
        DATASET_OFFLINE = Variable,
        DtmLocal = Variable
    }
}
