/*
 * Wraps an emergency message as a transaction. The static factory passes the communication
 * reference, error code, error register and additional error bytes to the protected constructor,
 * which stores them in read-only properties. The byte array is stored as given, so a null array
 * stays null.
 */
using System.Runtime.InteropServices;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanEMCYTransactionInfo : CanTransactionInfo
    {
        public static CanEMCYTransactionInfo MakeTransaction(
            string commref,
            ushort emcyErrorCode,
            byte errorRegister,
            byte[] addErrorBytes)
        {
            return new CanEMCYTransactionInfo(
                commref,
                emcyErrorCode,
                errorRegister,
                addErrorBytes);
        }

        protected CanEMCYTransactionInfo(
            string commref,
            ushort errorcode,
            byte errorregister,
            byte[] additionalerrorbytes)
        {
            CommRef = commref;
            ErrorCode = errorcode;
            ErrorRegister = errorregister;
            AdditionalErrorBytes = additionalerrorbytes;
        }

        public ushort ErrorCode { get; private set; }

        public byte ErrorRegister {get; private set; }

        public byte[]AdditionalErrorBytes{get; private set; }
    }
}
