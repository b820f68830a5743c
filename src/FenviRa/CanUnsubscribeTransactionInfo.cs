/*
 * Marks an unsubscribe request as a transaction that holds only its communication reference,
 * created through the static factory because the constructor is protected.
 */
using System.Runtime.InteropServices;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanUnsubscribeTransactionInfo : CanTransactionInfo
    {
        public static CanUnsubscribeTransactionInfo MakeTransaction(
            string commref)
        {
            return new CanUnsubscribeTransactionInfo(
                commref);
        }

        protected CanUnsubscribeTransactionInfo(
            string commref)
        {
            CommRef = commref;
        }
    }
}
