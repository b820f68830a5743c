/*
 * Describes an SDO write of data to an object index and subindex on the connection named by the
 * communication reference. The factories take the data either as bytes or as a string encoded to
 * UTF-8. The private constructor keeps DataRequest non-null at creation, though its public setter
 * can replace it later.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanSDODownloadTransactionInfo : CanTransactionInfo
    {
        public static CanSDODownloadTransactionInfo MakeTransaction(
            string commref,
            ushort index,
            byte subindex,
            byte[] datarequest)
        {
            return new CanSDODownloadTransactionInfo(
                commref,
                index,
                subindex,
                datarequest);
        }

        public static CanSDODownloadTransactionInfo MakeTransaction(
            string commref,
            ushort index,
            byte subindex,
            string datarequest)
        {
            // A null string makes GetBytes throw ArgumentNullException, whereas null bytes in the
            // other factory become an empty array.
            return new CanSDODownloadTransactionInfo(
                commref,
                index,
                subindex,
                new UTF8Encoding().GetBytes(datarequest));
        }


        private CanSDODownloadTransactionInfo(
            string commref,
            ushort index,
            byte subindex,
            byte[] writerequest)
        {
            CommRef = commref;
            m_Index = index;
            m_SubIndex = subindex;
            // Example: MakeTransaction(commref, index, 1, (byte[])null) produces a DataRequest of
            // length 0.
            if (writerequest == null)
            {
                m_DataRequest = new byte[0];
            }
            else
            {
                m_DataRequest = writerequest;
            }
        }

        public ushort Index
        {
            get { return m_Index; }
        }

        public byte SubIndex
        {
            get { return m_SubIndex; }
        }

        public byte[] DataRequest
        {
            get { return m_DataRequest; }
            // The setter stores any value, including null, without the constructor's substitution.
            set { m_DataRequest = value; }
        }

        #region data members
        private ushort m_Index;
        private byte m_SubIndex;
        private byte[] m_DataRequest;
        #endregion
    }
}
