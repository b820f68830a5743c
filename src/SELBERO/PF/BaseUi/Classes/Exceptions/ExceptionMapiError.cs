/*
 * Exception for a failed MAPI call that keeps the numeric error code and text apart from the
 * prefixed message.
 */
using System;

namespace SELBERO.PF.BaseUi.Classes.Exceptions
{
    public class ExceptionMapiError : Exception
    {
        public ExceptionMapiError(int errorcode, string errortext)
            : base("MAPI error: " + errortext)
        {
            ErrorCode = errorcode;
            ErrorText = errortext;
        }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }
    }
}
