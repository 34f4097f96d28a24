using EloixClient.IndexServer;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODynKwlListParameters
    {
        public string FieldFocus { get; set; }

        public string MapScriptName { get; set; }

        public string MaskName { get; set; }

        public Sord Sord { get; set; }

        /// <summary>Additional meta data.</summary>
        public Dictionary<string, object> MetaData { get; set; }

        //
        // Zusammenfassung:
        //     Optional. The index of the keyword with the focus.
        public int? OrdinalFocus { get; set; }
    }
}
