/*
 * Empty class; ELOFlowRoute holds a list of these as its edges.
 */
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Flows
{
    public class ELOFlowEdge
    {
    }
}
