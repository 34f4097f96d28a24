/*
 * The main part of ELOIXWrapper: the session with the index server. The constructor takes a
 * connection profile; Login opens the connection through the profile's factory and sets the active
 * user; the poller checks the session and logs in again in background-login mode.
 */
using System;
using System.IO;
using System.Threading;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper : ELOIXWrapperBase, IELOIXWrapper, IDisposable, IELOHasIxInterface
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ELOIXConfig m_config;
        private IXConnIXServicePortIF_2 m_eloix;
        private IXConnection m_connection;
        private ELOIXConnFactoryBase m_connFactory;
        private ELOIXPoller m_poller;
        private bool m_backgroundLogin;
        private int m_duration;

        /// <summary>Raised with "Disconnected" when the background poller loses the session.</summary>
        public event Action<ELOIXWrapper, string> ConnectionEvent;

        public ELOIXWrapper(ELOIXConfig config)
        {
            m_config = config;
        }

        public ELOIXConfig Config { get { return m_config; } }

        /// <summary>The raw index-server interface; logs in first when there is no session.</summary>
        public IXConnIXServicePortIF_2 IndexServer
        {
            get
            {
                if (m_eloix == null && !m_backgroundLogin) Login();
                return m_eloix;
            }
        }

        public int ActiveUserId { get { return m_activeUserId; } }

        /// <summary>Opens the session with the profile's URL, user and password.</summary>
        public void Login()
        {
            lock (this)
            {
                if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::Login({0}, {1}) entering", m_config.IndexServerURL, m_config.UserName);
                ELOIXConnFactoryBase factory = ELOIXConnFactoryBase.Create(m_config);
                IXConnection connection = factory.GetConnection();
                m_eloix = factory.GetInterface();
                m_connection = connection;
                m_connFactory = factory;
                if (connection != null)
                {
                    m_activeUserId = connection.UserId;
                    m_activeUserName = connection.UserName;
                }
                m_userProfile = null;
            }
        }

        /// <summary>True while the session is alive.</summary>
        public bool CheckTicket()
        {
            IXConnection connection = m_connection;
            return connection != null && connection.alive();
        }

        public void Dispose()
        {
            if (m_poller != null)
            {
                m_poller.Shutdown();
                m_poller = null;
            }
            lock (this)
            {
                if (m_connection != null) m_connection.logout();
                m_connection = null;
                m_eloix = null;
                m_connFactory = null;
            }
        }

        private void executeEvent(string eventName)
        {
            if (log.IsInfoEnabled) log.InfoFormat("ELOIXWrapper event: {0}", eventName);
            ConnectionEvent?.Invoke(this, eventName);
        }

        private void setIxOmitFlag()
        {
            if (m_poller != null) m_poller.SetOmitFlag();
        }

        /// <summary>Asks the poller to check the session again after an error of the server.</summary>
        private void checkException(Exception exc)
        {
            if (m_poller != null && !CheckTicket()) m_poller.RetryConnect();
        }

        public override string GetArcName()
        {
            return IndexServer.getServerInfo().indexServers[0].arcName;
        }

        public string GetIXVersion()
        {
            return IndexServer.getServerInfo().version;
        }

        internal partial class ELOIXPoller
        {
            private readonly ELOIXWrapper m_ixWrapper;
            private readonly long m_pollingInterval;
            private int m_omitEvent;
            private readonly EventWaitHandle m_retryEvent = new AutoResetEvent(false);
            private readonly EventWaitHandle m_shutdownEvent = new ManualResetEvent(false);
            private readonly EventWaitHandle m_finishEvent = new ManualResetEvent(false);
            private readonly Thread m_pollerThread;

            /// <summary>Starts the poller thread of the wrapper.</summary>
            public ELOIXPoller(ELOIXWrapper ixWrapper)
            {
                m_ixWrapper = ixWrapper;
                m_pollingInterval = ixWrapper.m_config.PollingInterval > 0 ? ixWrapper.m_config.PollingInterval : 60000;
                m_pollerThread = new Thread(pollerThreadMain) { IsBackground = true, Name = "ELOIXPoller" };
                m_pollerThread.Start();
            }
        }
    }
}
