// Stand-in for the outside library CodeWrights.JobManager: jobs run asynchronously, on the thread
// that owns the user interface when there is one (its SynchronizationContext), else on the pool.
using System.Threading;

namespace CodeWrights.JobManager
{
    public delegate void delAsyncJobExecute(clsAsyncJob job);

    public class clsAsyncJob
    {
        private static SynchronizationContext s_Context;
        private readonly delAsyncJobExecute m_Executor;

        public clsAsyncJob(int id, string name, delAsyncJobExecute executor)
        {
            m_Executor = executor;
        }

        /// <summary>The context jobs are posted to; the frame sets its UI context at start.</summary>
        public static void SetContext(SynchronizationContext context)
        {
            s_Context = context;
        }
        public void Start()
        {
            if (s_Context != null)
            {
                s_Context.Post(_ => m_Executor(this), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => m_Executor(this));
            }
        }
    }
}
