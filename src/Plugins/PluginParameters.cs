using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public class PluginParameters
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// To the json.
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, JsonHelper.GetSettings());            
        }
    }
}
