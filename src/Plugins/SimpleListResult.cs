using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// Json variant of Any to get more convenient 
    /// </summary>
    public class SimpleListResult: SimpleResult
    {
       // Properties

        /// <summary>
        /// Gets or sets the detail.
        /// </summary>
        /// <value>
        /// The detail.
        /// </value>
        public string Detail { get; set; }
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public List<object> Result { get; set; } = new List<object>();

        /// <summary>
        /// Gets or sets the id of the result.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; set; }
        /// <summary>
        /// Froms the json.
        /// </summary>
        /// <param name="json">The json.</param>
        /// <returns></returns>
        public new static SimpleListResult FromJson(string json, bool formatted= false, bool includeNullValues = false)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            var defResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                {
                    ProcessDictionaryKeys = false
                }
            };
            settings.DateFormatString = "yyyyMMddHHmmss";

            if (includeNullValues)
                settings.NullValueHandling = NullValueHandling.Include;
            if (formatted == true)
                settings.Formatting = Formatting.Indented;


            return JsonConvert.DeserializeObject<SimpleListResult>(json, settings);           
        }
    }
}
