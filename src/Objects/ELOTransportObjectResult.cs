/*
 * Records the outcome for one transported object as XML attributes. These are the source and
 * target IDs, the result code, creation and version counts, and work version data.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.Xml.Serialization;
    
    public class ELOTransportObjectResult
    {
        [XmlAttribute]
        public string SourceObjectID { get; set; }


        [XmlAttribute]
        public string TargetObjectID { get; set; }


        [XmlAttribute]
        public TransportObjectResultCode ResultCode { get; set; }


        [XmlAttribute]
        public int DocVersionsCreated { get; set; }


        [XmlAttribute]
        public bool Created { get; set; }


        [XmlAttribute]
        public bool IsChanged 
        { 
            // True when the object was created or at least one document version was made; there is
            // no setter.
            get => this.Created || this.DocVersionsCreated > 0;
        }


        [XmlAttribute]
        public string WorkVersionMD5 { get; set; }

        [XmlAttribute]
        public string WorkVersionGuid { get; set; }


        [XmlIgnore]
        public Exception Exception { get; set; }


        /// <summary>
        /// Only the exception message goes to XML. The setter discards its value, so a deserialized
        /// result has no exception and no message.
        /// </summary>
        [XmlAttribute]
        public string ExceptionMessage
        {
            get
            {
                if (this.Exception != null)
                    return this.Exception.Message;

                return null;
            }

            set
            {
            }
        }
    }
}
