/*
 * Represents an NMT command as a transaction. The factory hands the communication reference and
 * the NMT type to the protected constructor, and the type cannot be changed afterwards.
 */
using System.Runtime.InteropServices;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanNMTTransactionInfo : CanTransactionInfo
    {
        public static CanNMTTransactionInfo MakeTransaction(
            string commref,
            enumNMTType nmttype)
        {
            return new CanNMTTransactionInfo(
                commref,
                nmttype);
        }

        protected CanNMTTransactionInfo(
            string commref,
            enumNMTType nmttype)
        {
            CommRef = commref;
            NMTType = nmttype;
        }

        public enumNMTType NMTType { get; private set; }
    }
}
