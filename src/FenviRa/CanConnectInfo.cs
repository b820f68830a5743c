/*
 * Carries the callback, invoke id and request document of a connect request together with the
 * target address. That address is either a CAN node id byte or a J1939 address, each set by its
 * own constructor, so the other keeps its default.
 */
using Jigfdt.Fdt100;
using CWGenericBase;

namespace FenviRa
{
    public class CanConnectInfo : BaseConnectInfo
    {
        #region construction
        internal CanConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string strConnectRequestDoc, byte nodeid) :
            base(callBack, invokeId, strConnectRequestDoc)
        {
            NodeId = nodeid;
        }

        internal CanConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string strConnectRequestDoc, CanJ1939AddressInfo addressInfo) :
            base(callBack, invokeId, strConnectRequestDoc)
        {
            AddressInfo = addressInfo;
        }
        #endregion

        #region properties

        public byte NodeId { get; set; }

        public CanJ1939AddressInfo AddressInfo { get; private set; }
        #endregion
    }
}
