/*
 * Route data: an edge list that starts empty and an optional predecessor.
 */
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Flows
{
    public class ELOFlowRoute
    {
        public List<ELOFlowEdge> Edges { get; set; } = new List<ELOFlowEdge>();
        public int? Predecessor { get; set; }
    }
}
