/*
 * Keeps a process-wide list of job states, each with a cleanup flag, in a BindingList so that
 * bound views see additions.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using System.ComponentModel;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOJobStateHolder
    {

        public JobState State;
        public bool IsCleanup;
    }

    public static class ELOJobManager
    {
        private static BindingList<ELOJobStateHolder> m_jobList = new BindingList<ELOJobStateHolder>();
        /// <summary>
        /// The list is returned directly, so reads and changes made through it are not covered by
        /// the lock in AddJob.
        /// </summary>
        public static BindingList<ELOJobStateHolder> JobList
        {
            get
            {
                return m_jobList;
            }
        }

        private static object m_syncObject = new object();

        public static void AddJob(ELOJobStateHolder jobState)
        {
            lock (m_syncObject)
            {
                m_jobList.Add(jobState);
            }
        }
    }
}
