/*
 * An asynchronous job that carries one TransactionItem to the given executor delegate, passing
 * priority 0 and a fixed label to the base job.
 */
namespace SELBERO.DTM.Communication
{
    public class AsyncResponseJob : CodeWrights.JobManager.clsAsyncJob
    {
        public readonly TransactionItem TransactionItem;
        public AsyncResponseJob(CodeWrights.JobManager.delAsyncJobExecute jobexecutor,
                                    TransactionItem transactionitem)
            : base(0, "Execute response", jobexecutor)
        {
            TransactionItem = transactionitem;
        }
    }
}
