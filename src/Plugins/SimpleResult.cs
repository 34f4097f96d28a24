using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// Json variant of Any to get more convenient 
    /// </summary>
    public class SimpleResult
    {

        // Properties

        /// <summary>
        /// Gets or sets the exception text.
        /// </summary>
        /// <value>
        /// The exception text.
        /// </value>
        public string ExceptionText { get; set; }
        /// <summary>
        /// Gets or sets the response code.
        /// </summary>
        /// <value>
        /// The response code.
        /// </value>
        public ResponseCode ResponseCode { get; set; } = ResponseCode.OK;
        /// <summary>
        /// Froms the json.
        /// </summary>
        /// <param name="json">The json.</param>
        /// <returns></returns>
        public static SimpleResult FromJson(string json, bool formatted = false, bool includeNullValues = false)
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


            return JsonConvert.DeserializeObject<SimpleResult>(json, settings);
            
        }
    }
}
