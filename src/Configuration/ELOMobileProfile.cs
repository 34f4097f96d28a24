/*
 * Stores a user, password, server and name as a profile: ToJson writes the four properties with
 * camel-case keys, and Save writes that text as UTF-8, overwriting any file already at the path.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    /// <summary>
    /// Purpose: ELO Client uses this class
    /// </summary>
    public class ELOMobileProfile
    {
        #region Constants
        public const string MOBILE_PROFILE_EXTENSION = ".eloprofile";
        #endregion Constants

        #region Members
        #endregion Members

        #region Properties
        public string User { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }

        public string Name { get; set; }
        #endregion Properties

        #region Constructor
        #endregion Constructor

        #region PublicMethods
        public void Save(string fileName)
        {
            // Encoding.UTF8 makes File.WriteAllText write a byte-order mark before the JSON.
            File.WriteAllText(fileName, ToJson(), Encoding.UTF8);
        }

        /// <summary>
        /// Throws before touching the disk if Name is empty, then creates the directory when
        /// needed. Name "Office" in "C:\p" is saved as "C:\p\Office.eloprofile".
        /// </summary>
        public void SaveToDir(string dirName)
        {
            if (String.IsNullOrEmpty(Name))
                throw new ArgumentException("Profile name is empty");

            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            string fileName = Path.Combine(dirName, this.Name + MOBILE_PROFILE_EXTENSION);
            Save(fileName);
        }

        public string ToJson()
        {
            // The camel-case resolver gives the keys user, password, server and name. Null
            // properties are still written, as JSON null.
            return JsonConvert.SerializeObject(
                this, 
                new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                }
            );
        }
        #endregion PublicMethods
    }
}
