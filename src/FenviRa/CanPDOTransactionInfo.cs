/*
 * Holds a PDO transaction for a communication reference, together with the raw data that
 * SetDataResponse supplies later. DataResponse returns that array itself, while the string and
 * byte views read it as UTF-8 text or as its first byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanPDOTransactionInfo : CanTransactionInfo
    {
        public static CanPDOTransactionInfo MakeTransaction(
            string commref)
        {
            return new CanPDOTransactionInfo(
                commref);
        }

        protected CanPDOTransactionInfo(
            string commref)
        {
            CommRef = commref;
        }

        public void SetDataResponse(byte[] dataresponse)
        {
            m_DataResponse = dataresponse;
        }

        public byte[] DataResponse
        {
            get { return m_DataResponse; }
        }

        public string DataResponseString
        {
            get
            {
                string ret = "";
                // Null or empty data gives "" instead of an exception; by the same rule
                // DataResponseByte returns 0, which is indistinguishable from a first byte of 0.
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    ret = new UTF8Encoding().GetString(m_DataResponse);
                }
                return ret;
            }
        }

        public byte DataResponseByte
        {
            get
            {
                Byte ret = 0;
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    ret = m_DataResponse[0];
                }
                return ret;
            }
        }

        #region data members
        private byte[] m_DataResponse;
        #endregion
    }
}
