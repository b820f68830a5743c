using System.IO;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;

namespace SELBERO.DTM.Dtm
{
    /// <summary>A device DTM built from its communication module and business object.</summary>
    public abstract class DeviceDTM : CWBaseDTM
    {
        public new BaseBo BOModule
        {
            get { return (BaseBo)base.BOModule; }
        }
        /// <summary>
        /// The DTM's folder, where its device list and language data lie (the original one, also
        /// when the host runs a shadow copy of the assembly).
        /// </summary>
        public string DtmDataPath
        {
            get { return Path.GetDirectoryName(new System.Uri(GetType().Assembly.CodeBase).LocalPath); }
        }

        public bool InitializeComponents(DeviceComm comm, BaseBo bo)
        {
            if (comm == null || bo == null)
            {
                return false;
            }
            CommModule = comm;
            base.BOModule = bo;
            comm.DTMModule = this;
            bo.DTMModule = this;
            Resource = bo.Language;
            return true;
        }

        public virtual string GetUserDefinedBusAddressInfo()
        {
            return "";
        }
    }

    /// <summary>A communication DTM: its channels reach the devices through its communication module.</summary>
    public class CommDTM : CWBaseDTM
    {
        public CommDTM(CommunicationComm comm, BaseBo bo)
        {
            CommModule = comm;
            base.BOModule = bo;
            comm.DTMModule = this;
        }
        public new CommunicationComm CommModule
        {
            get { return (CommunicationComm)base.CommModule; }
            private set { base.CommModule = value; }
        }
        public new BaseBo BOModule
        {
            get { return (BaseBo)base.BOModule; }
        }
    }
}
