using System;
using CWGenericBase;

namespace SELBERO.DTM.BusinessObject
{
    /// <summary>
    /// A device command bound to one or more variables: makes the transaction that reads or writes
    /// them and puts an answer into their values. AddCmd sets what the command takes part in.
    /// </summary>
    public abstract class BaseCmd
    {
        protected BaseCmd(BaseBo bo, params int[] varids)
        {
            Bo = bo;
            VarIds = varids;
        }
        public BaseBo Bo { get; private set; }
        public int[] VarIds { get; private set; }
        /// <summary>Read on upload (and at connect).</summary>
        public bool Upload { get; set; }
        /// <summary>Written on download and on an immediate change while online.</summary>
        public bool Download { get; set; }
        /// <summary>Its variables are compared in the connect data validation.</summary>
        public bool Validate { get; set; }

        public abstract BaseTransactionInfo MakeUploadTransaction(string commref);
        public abstract BaseTransactionInfo MakeDownloadTransaction(string commref);
        public abstract bool IsWrite(BaseTransactionInfo info);
        /// <summary>Takes a good answer of one of this command's transactions; false when it is unusable.</summary>
        public abstract bool HandleResponse(BaseTransactionInfo info);
    }
}
