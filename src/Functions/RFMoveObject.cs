/*
 * Holds a source and a target id and serializes them with Json.NET defaults, keeping Pascal-case
 * names and writing nulls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Functions
{
    public class RFMoveObject
    {
        public string SourceId { get; set; } = null;
        public string TargetId { get; set; } = null;

        public string ToJson()
        {
           return JsonConvert.SerializeObject(this);
        }
    }
}
