/*
 * Opens the index-server connection that a connection profile describes. IxConnFactoryType of the
 * profile names the factory; ELOIXConnCoreFactory is the default.
 */
using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public abstract class ELOIXConnFactoryBase
    {
        protected ELOIXConfig m_ixConfig;

        protected ELOIXConnFactoryBase(ELOIXConfig ixConfig)
        {
            m_ixConfig = ixConfig;
        }

        public abstract IXConnection GetConnection();

        public abstract IXConnIXServicePortIF_2 GetInterface();

        /// <summary>Creates the factory that the profile names.</summary>
        public static ELOIXConnFactoryBase Create(ELOIXConfig ixConfig)
        {
            return (ELOIXConnFactoryBase)Activator.CreateInstance(ixConfig.IxConnFactoryType ?? typeof(ELOIXConnCoreFactory), ixConfig);
        }
    }

    public class ELOIXConnCoreFactory : ELOIXConnFactoryBase
    {
        private IXConnection m_connection;

        public ELOIXConnCoreFactory(ELOIXConfig ixConfig) : base(ixConfig)
        {
        }

        /// <summary>Logs in with the profile's URL, user, password and application name.</summary>
        public override IXConnection GetConnection()
        {
            if (m_connection == null)
                m_connection = IXConnection.Open(m_ixConfig.IndexServerURL, m_ixConfig.UserName, m_ixConfig.Password, m_ixConfig.ApplicationID);
            return m_connection;
        }

        public override IXConnIXServicePortIF_2 GetInterface()
        {
            return GetConnection().Ix;
        }
    }
}
