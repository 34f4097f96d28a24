/*
 * Supplies index-server access for the scan client; only the interface getter yields a usable
 * object, wrapping the stored configuration in a ScanClientConnection.
 */
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.ScanClient
{
    public class ScanClientConnFactory : ELOIXConnFactoryBase
    {
        public ScanClientConnFactory(ELOIXConfig ixConfig) : base(ixConfig)
        {
                
        }

        public override IXConnection GetConnection()
        {
            return null;
        }

        public override IXConnIXServicePortIF_2 GetInterface()
        {
            // Each call builds a new connection object, and none is cached here.
            return new ScanClientConnection(m_ixConfig);
        }
    }
}
