/*
 * Holds the results of a transport run as a list of per-object results stored in XML. Counts by
 * result code and a success rate are derived from that list. FromDirectory, FromFile and
 * FromStream load results, and Save writes them back. FileName is kept only when a file path was
 * used, and ToString then shows it without its extension.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using System.IO;

    public class ELOTransportFolderResult
    {
        private string m_fileName = null;

        [XmlIgnore]
        public string FileName { get => m_fileName; }

        [XmlElement("object")]
        public List<ELOTransportObjectResult> ObjectResults { get; set; } = new List<ELOTransportObjectResult>();

        /// <summary>
        /// ErrorCount, WarnCount and OkCount each rescan the whole list on every read, and none of
        /// them is written to XML.
        /// </summary>
        [XmlIgnore]
        public int ErrorCount { get => (from i in this.ObjectResults where i.ResultCode == TransportObjectResultCode.Error select i).Count(); }

        [XmlIgnore]
        public int WarnCount { get => (from i in this.ObjectResults where i.ResultCode == TransportObjectResultCode.Warning select i).Count(); }

        [XmlIgnore]
        public int OkCount { get => (from i in this.ObjectResults where i.ResultCode == TransportObjectResultCode.OK select i).Count(); }

        [XmlIgnore]
        public double SuccessRate 
        { 
            get
            {
                double err = this.ErrorCount;
                double cnt = this.ObjectResults.Count;
                // Only errors count against success, so warnings count as successes. For example,
                // 10 results with 2 errors give (1 - 0.2) * 100 = 80. An empty list gives 0 / 0,
                // so the result is NaN.
                return (1.00 - (err / cnt)) * 100.0;
            }
        }


        public static ELOTransportFolderResult[] FromDirectory(string dir)
        {
            DirectoryInfo dInfo = new(dir);
            List<ELOTransportFolderResult> results = new();
            // A missing directory gives an empty array rather than an exception. Only the
            // directory's own files are read, not its subdirectories.
            if(dInfo.Exists)
            {
                FileInfo[] fis = dInfo.GetFiles();
                foreach (FileInfo item in fis)
                {
                    string ext = item.Extension;
                    // The extension match ignores case. Any XML file that fails to open or
                    // deserialize is silently dropped, so the array can hold fewer entries than
                    // there are XML files.
                    if(string.Compare(ext, ".xml", true) == 0)
                    {
                        try
                        {
                            results.Add(FromFile(item.FullName));
                            
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

            }

            return results.ToArray();
        }


        public static ELOTransportFolderResult FromFile(string fileName)
        {
            using(FileStream fs = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ELOTransportFolderResult result = FromStream(fs);
                // FileName has no setter and is not in the XML, so the path is set here after
                // deserialization; FromStream alone leaves it null.
                result.m_fileName = fileName;
                return result;
            }
        }


        public static ELOTransportFolderResult FromStream(Stream stm)
        {
            XmlSerializer xs = new(typeof(ELOTransportFolderResult));
            return (ELOTransportFolderResult)xs.Deserialize(stm);
        }


        public void Save(string fileName)
        {
            using (FileStream fs = new(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                this.Save(fs);
                // FileMode.Create overwrites an existing file, and the name is stored only after
                // serialization succeeds.
                m_fileName = fileName;
            }
        }

        public void Save(Stream stm)
        {
            XmlSerializer xs = new(typeof(ELOTransportFolderResult));
            xs.Serialize(stm, this);
        }

        public override string ToString()
        {
            string retVal = base.ToString();
            if (! string.IsNullOrEmpty(m_fileName)) 
            {
                retVal = Path.GetFileNameWithoutExtension(m_fileName);
            }

            return retVal;
        }
    }
}
