/*
 * Describes an SDO read of an object index and subindex, with the response bytes filled in later
 * by SetDataResponse. CanConnectValidator builds these with the three-argument factory and reads
 * Index, SubIndex and DataResponse back when each response comes in. The upload flag is only
 * stored here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanSDOUploadTransactionInfo : CanTransactionInfo
    {
        public static CanSDOUploadTransactionInfo MakeTransaction(
            string commref,
            ushort readindex,
            byte readsubindex)
        {
            // Passes true, matching the field initializer, so both factories agree when no flag is
            // given.
            return new CanSDOUploadTransactionInfo(
                commref,
                readindex,
                readsubindex,
                true);
        }

        public static CanSDOUploadTransactionInfo MakeTransaction(
            string commref,
            ushort readindex,
            byte readsubindex,
            bool uploadflag)
        {
            return new CanSDOUploadTransactionInfo(
                commref,
                readindex,
                readsubindex,
                uploadflag);
        }

        protected CanSDOUploadTransactionInfo(
            string commref,
            ushort readindex,
            byte readsubindex,
            bool uploadflag)
        {
            CommRef = commref;
            m_Index = readindex;
            m_SubIndex = readsubindex;
            m_UploadFlag = uploadflag;
        }

        public void SetDataResponse(byte[] dataresponse)
        {
            m_DataResponse = dataresponse;
        }

        public ushort Index
        {
            get { return m_Index; }
        }

        public byte SubIndex
        {
            get { return m_SubIndex; }
        }

        public byte[] DataResponse
        {
            // Null until SetDataResponse is called; callers that read Length on it must handle
            // that case.
            get { return m_DataResponse; }
        }

        public string DataResponseString
        {
            get
            {
                string ret = "";
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    // Bytes are decoded as UTF-8, and null or empty data gives "".
                    ret = new UTF8Encoding().GetString(m_DataResponse);
                }
                return ret;
            }
        }

        public Byte DataResponseByte
        {
            get
            {
                Byte ret = 0;
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    // Returns 0 for null or empty data, the same as for a first byte of 0.
                    ret = m_DataResponse[0];
                }
                return ret;
            }
        }

        public Boolean UploadFlag
        {
            get { return m_UploadFlag; }
        }

        #region data members
        private ushort m_Index;
        private byte m_SubIndex;
        private byte[] m_DataResponse;
        private bool m_UploadFlag = true;
        #endregion
    }
}
