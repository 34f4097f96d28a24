using System.Collections.Generic;
using Newtonsoft.Json;  


using System.Net.Http;
using log4net;



namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// A simple dictionary that can be serialized to JSON
    /// </summary>
    public class SimpleParameterMap : Dictionary<string,object>
    {
        // Methods

        /// <summary>
        /// Creates a Json representation of the current object.
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns the json representation of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToJson();
        }
    }
}
