/*
 * Checks after connecting that the device is the expected one by reading its identity object over
 * SDO. GetValidationTransactions builds the queue of reads and resets the shared error and
 * read-identity fields. OnTransactionResponse fills those fields as each response arrives and
 * hands other indexes to the additional-reads callback. OnTransactionBlockStateChange compares
 * them once the block finishes, disconnects and reports on a mismatch, and tells the base class
 * the outcome through OnValidateFinished. The overrides rely on that call order for each run, and
 * each skips its work once the object is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using SELBERO.DTM.Communication;
using SELBERO.DTM.General;
using CWGenericBase;
using CWBaseDefinitions;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanConnectValidator : ConnectValidator
    {
        #region construction
        /// <summary>
        /// A vendor id or product code of 0 turns that check off, and a null or empty revision list
        /// turns the revision check off. The identity index selects which object the three identity
        /// reads target.
        /// </summary>
        public CanConnectValidator(
            CWBaseDTM dtm,
            UInt32 vendorid,
            UInt32 productcode,
            List<UInt32> revisionidlist,
            ushort[] additionalreads,
            ITransactionCallback additionalreadscallback,
            ushort identityindex = CanConsts.CINDEX_IDENTITY) :
            base(dtm)
        {
            m_Dtm = dtm;
            m_AdditionalReads = additionalreads;
            m_AdditionalReadsCallback = additionalreadscallback;
            m_VendorId = vendorid;
            m_ProductCode = productcode;
            m_RevisionIdList = revisionidlist;
            m_IdentityIndex = identityindex;
        }

        /// <summary>
        /// Forwards to the first constructor with CanConsts.CINDEX_IDENTITY, the same value as that
        /// constructor's default.
        /// </summary>
        public CanConnectValidator(
            CWBaseDTM dtm,
            UInt32 vendorid,
            UInt32 productcode,
            List<UInt32> revisionidlist,
            ushort[] additionalreads,
            ITransactionCallback additionalreadscallback) :
            this(
                dtm,
                vendorid,
                productcode,
                revisionidlist,
                additionalreads,
                additionalreadscallback,
                CanConsts.CINDEX_IDENTITY)
        {
        }
        #endregion

        #region overrides for ConnectValidator
        protected override bool Dispose(bool disposing)
        {
            Boolean ret = false;

            if (disposing)
            {
                try
                {
                    ret = true;
                }
                catch
                { }
            }
            else
            {
                ret = true;
            }

            // Drops the references to the DTM, the additional reads and their callback; the other
            // overrides check IsDisposed before they use them.
            if (ret)
            {
                m_Dtm = null;
                m_AdditionalReads = null;
                m_AdditionalReadsCallback = null;
            }

            return ret;
        }

        /// <summary>
        /// Returns null once disposed. Otherwise it queues identity subindexes 1 to 3 first, then
        /// the additional reads at subindex 0, and resets the error state and read identity for
        /// this run.
        /// </summary>
        public override TransactionQueue GetValidationTransactions()
        {
            TransactionQueue ret = null;

            // After disposal no queue is built and the caller gets null.
            if (!IsDisposed)
            {
                // read identity
                string commref = m_Dtm.CommModule.CommunicationReference;

                ret = new TransactionQueue();
                // Subindexes 1, 2 and 3 are matched in OnTransactionResponse to vendor id, product
                // code and revision id respectively.
                ret.Enqueue(CanSDOUploadTransactionInfo.MakeTransaction(commref, m_IdentityIndex, 1));
                ret.Enqueue(CanSDOUploadTransactionInfo.MakeTransaction(commref, m_IdentityIndex, 2));
                ret.Enqueue(CanSDOUploadTransactionInfo.MakeTransaction(commref, m_IdentityIndex, 3));

                // anything additional ?
                if (m_AdditionalReadsCallback != null)
                {
                    if (m_AdditionalReads != null &&
                        m_AdditionalReads.Length > 0)
                    {
                        for (int i = 0; i < m_AdditionalReads.Length; i++)
                        {
                            ret.Enqueue(CanSDOUploadTransactionInfo.MakeTransaction(commref, m_AdditionalReads[i], 0));
                        }
                    }
                }

                // Clears any error and identity left from an earlier validation so they cannot
                // decide this one.
                m_CommError = CCOMMERROR_NONE;
                m_ErrorInfo = "";
                m_ReadVendorId = 0;
                m_ReadProductCode = 0;
                m_ReadRevisionId = 0;
            }

            return ret;
        }

        /// <summary>
        /// if the validation TBlock has been finished, we can do the
        /// informational post processing and inform our base class.
        /// </summary>
        public override void OnTransactionBlockStateChange(
            TransactionBlock TBlock,
            TBLOCK_STATE blockState)
        {
            if (!IsDisposed)
            {
                // Other block states are ignored, so the comparison runs once, on the finished
                // block.
                if (blockState == TBLOCK_STATE.TBLOCK_STATE_FINISHED)
                {
                    string errorMessage = "";
                    // first check for error
                    if (m_CommError != CCOMMERROR_NONE)
                    {
                        if (!String.IsNullOrEmpty(m_ErrorInfo))
                        {
                            errorMessage = "Communication error: " + m_ErrorInfo;
                        }
                        else
                        {
                            errorMessage = "Communication error: " + m_CommError.ToString();
                        }
                    }
                    else
                    {
                        // then check the read identity against the expected identity
                        if ((m_VendorId > 0) && (m_VendorId != m_ReadVendorId))
                        {
                            errorMessage = "Vendor ID(" + m_ReadVendorId.ToString() + "/0x" + m_ReadVendorId.ToString("X") + ") invalid";
                        }
                        else if ((m_ProductCode > 0) && (m_ProductCode != m_ReadProductCode))
                        {
                            errorMessage = "Productcode(" + m_ReadProductCode.ToString() + "/0x" + m_ReadProductCode.ToString("X") + ") invalid";
                        }
                        else if (m_RevisionIdList != null && m_RevisionIdList.Count > 0)
                        {
                            // The message is set first and cleared on any match. Example: list {2,
                            // 3} with read revision 3 clears it, while read revision 4 keeps
                            // "Revision ID(4/0x4) invalid".
                            errorMessage = "Revision ID(" + m_ReadRevisionId.ToString() + "/0x" + m_ReadRevisionId.ToString("X") + ") invalid";
                            foreach (UInt32 revid in m_RevisionIdList)
                            {
                                if (revid == m_ReadRevisionId)
                                {
                                    errorMessage = "";
                                    break;
                                }
                            }
                        }
                    }

                    if (errorMessage != "")
                    {
                        string msg = "";
                        // The resource key doubles as the default label, and the device name and
                        // the error text are passed joined by "|".
                        msg = ToolFunctions.GetLabel(m_Dtm.Resource, "GLOBAL", CanConsts.CMSG_DEVICENOTCOMPATIBLE, CanConsts.CMSG_DEVICENOTCOMPATIBLE, m_Dtm.DtmDeviceName + "|" + errorMessage, false);
                        // The device is disconnected before the error event is raised.
                        m_Dtm.CommModule.DisconnectRequest();
                        m_Dtm.Events.OnErrorMessage(msg);
                    }
                    // Called in every finished case; true only when no error text was produced.
                    OnValidateFinished(errorMessage == "");
                }
            }
        }

        /// <summary>
        /// Intercept sdo response from identity and redirect all others to the
        /// additional reads callback.
        /// </summary>
        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (TInfo is CanSDOUploadTransactionInfo)
                    {
                        CanSDOUploadTransactionInfo info = TInfo as CanSDOUploadTransactionInfo;
                        // Each failed response overwrites the stored error, and later successful
                        // ones do not clear it. So a single failure fails the run, and the last
                        // failure's details are the ones reported.
                        if (info.CommError != CCOMMERROR_NONE)
                        {
                            m_CommError = info.CommError;
                            m_ErrorInfo = info.ErrorInfo;
                        }
                        else
                        {
                            // An additional read aimed at the identity index also lands here; with
                            // subindex 0 it matches no case and is dropped without reaching the
                            // callback.
                            if (info.Index == m_IdentityIndex)
                            {
                                switch (info.SubIndex)
                                {
                                    case 1:
                                        // BitConverter reads the first four bytes in the machine's
                                        // byte order. A shorter response leaves the value at 0,
                                        // and a null DataResponse throws, which the catch below
                                        // records as a remote error.
                                        if (info.DataResponse.Length >= 4)
                                        {
                                            m_ReadVendorId = BitConverter.ToUInt32(info.DataResponse, 0);
                                        }
                                        break;
                                    case 2:
                                        if (info.DataResponse.Length >= 4)
                                        {
                                            m_ReadProductCode = BitConverter.ToUInt32(info.DataResponse, 0);
                                        }
                                        break;
                                    case 3:
                                        if (info.DataResponse.Length >= 4)
                                        {
                                            m_ReadRevisionId = BitConverter.ToUInt32(info.DataResponse, 0);
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                if (m_AdditionalReadsCallback != null)
                                {
                                    m_AdditionalReadsCallback.OnTransactionResponse(TInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any transaction other than an SDO upload counts as a communication
                        // failure for this validation.
                        m_CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
                        m_ErrorInfo = "CanConnectValidator->OnTransactionResponse: Unsupported Transaction type.";
                    }
                }
                catch (Exception E)
                {
                    // Exceptions are recorded rather than rethrown, so they surface as a failed
                    // validation once the block finishes.
                    m_CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
                    m_ErrorInfo = "CanConnectValidator->OnTransactionResponse Exception: " + E.Message;
                }
            }
        }
        #endregion

        private enum CONNECTSTATE
        {
            IDLE = 0,
            START = 1,
            ACTIVE = 2,
            FINISHED = 3
        };

        #region data members
        private const COMMUNICATION_ERROR CCOMMERROR_NONE = CommunicationError.COMMUNICATIONERROR_NONE;

        private UInt32 m_VendorId;
        private UInt32 m_ProductCode;
        private List<UInt32> m_RevisionIdList;

        /// <summary>
        /// Filled by OnTransactionResponse and reset to 0 each time a new validation queue is
        /// built.
        /// </summary>
        private UInt32 m_ReadVendorId = 0;
        private UInt32 m_ReadProductCode = 0;
        private UInt32 m_ReadRevisionId = 0;

        private CWBaseDTM m_Dtm;
        private ushort[] m_AdditionalReads;
        private ITransactionCallback m_AdditionalReadsCallback;
        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        private ushort m_IdentityIndex = CanConsts.CINDEX_IDENTITY;

        /// <summary>
        /// Together with m_ErrorInfo, this holds the last failure seen in the current run.
        /// </summary>
        COMMUNICATION_ERROR m_CommError = CCOMMERROR_NONE;
        string m_ErrorInfo = "";
        #endregion
    }
}
