/*
 * Marks a subscribe request as a transaction that holds only its communication reference, created
 * through the static factory because the constructor is protected.
 */
using System.Runtime.InteropServices;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanSubscribeTransactionInfo : CanTransactionInfo
    {
        public static CanSubscribeTransactionInfo MakeTransaction(
            string commref)
        {
            return new CanSubscribeTransactionInfo(
                commref);
        }
        protected CanSubscribeTransactionInfo(
            string commref)
        {
            CommRef = commref;
        }
    }
}
