/*
 * Base for the CAN transaction types: narrows the inherited connect info to CanConnectInfo and
 * exposes its node id, or 0 when none is set.
 */
using System;
using SELBERO.DTM.Communication;

namespace FenviRa
{
    public class CanTransactionInfo : TransactionInfo
    {
        public CanTransactionInfo()
        { }

        public CanConnectInfo ConnectInfo
        {
            // The explicit cast throws InvalidCastException if the base holds another connect info
            // type.
            get { return (CanConnectInfo)base.ConnectInfo; }
        }

        public virtual Byte NodeId
        {
            get
            {
                Byte ret = 0;
                if (ConnectInfo != null)
                {
                    ret = ConnectInfo.NodeId;
                }
                return ret;
            }
        }
    }
}
