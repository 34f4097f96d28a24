/*
 * Property bag for a flow template with no behaviour: Nodes starts as an empty list, the
 * timestamps are nullable so an absent value stays distinct from zero, and every other member is a
 * plain auto-property.
 */
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Flows
{
    public class ELOFlowTemplate
    {
        public string Id { get; set; }
        public List<string> Nodes { get; set; } = new List<string>();
        public long? LastModifiedTimestamp {
            get;
            set;
        }
        public long? CreatedTimestamp {
            get;
            set;
        }
        public string ModelVersion { get; set; }
        public string TemplateId { get; set; }
        public string State { get; set; }
        public string LastValidState { get; set; }
        public string TemplateVersion { get; set; }
        public string TemplateVersionComment { get; set; }
        public bool Embeddable { get; set; }
        public bool MultiInstanceActive { get; set; }
        public string Trigger { get; set; }
    }
}
