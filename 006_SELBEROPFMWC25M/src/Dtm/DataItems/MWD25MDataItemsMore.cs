using System;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.PF.MWC25M.Dtm.DataItems
{
    /// <summary>The device's serial number as read from it; "-/-" until read.</summary>
    class DataItemSerialNumber : DataItem<string>
    {
        public DataItemSerialNumber(BaseBo bo, Enum variable)
            : base(variable, "-/-", false)
        {
            ResetOnlineValueOnDisconnect = true;
            ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue;
            ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue;
        }
    }

    class DataItemLogStart : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemLogStart(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }
    }

    class DataItemLogStop : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemLogStop(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }
    }

    class DataItemTrendSave : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemTrendSave(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }
    }

    class DataItemTrendOpen : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemTrendOpen(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }
    }
}
