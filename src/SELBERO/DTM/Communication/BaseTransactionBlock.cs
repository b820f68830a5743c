/*
 * A transaction block that also records an enumBaseBlockType. All other arguments go unchanged to
 * the base block, and BlockType can only be set by this constructor.
 */
namespace SELBERO.DTM.Communication
{
    public class BaseTransactionBlock : CWGenericBase.TransactionBlock
    {
        public enumBaseBlockType BlockType { get; private set; }

        public BaseTransactionBlock(enumBaseBlockType blocktype, CWGenericBase.TransactionQueue transactions,
                CWGenericBase.ITransactionCallback TCallback, CWBaseDefinitions.TRANSACTION_TYPE type, CWBaseDefinitions.TRANSACTION_PRIORITY nPriority,
                CWBaseDefinitions.TBLOCK_ATTRIBUTES attributes, string invokeId, string strProgressLabel) :
                base(transactions, TCallback, type, nPriority, attributes, invokeId, strProgressLabel)
        {
            BlockType = blocktype;
        }
    }
}
