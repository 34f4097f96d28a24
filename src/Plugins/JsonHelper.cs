/*
 * Builds the Json.NET settings shared by the request and result classes: camel-cased property
 * names, dictionary keys kept as written, dates as fourteen digits from year to second, and
 * indented output by default.
 */
using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public static class JsonHelper
    {
        public static JsonSerializerSettings GetSettings(bool includeNullValues = false, bool formatted = true)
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
            

            // This only sets Include explicitly; when the flag is false, the serializer's own
            // default null handling stays in effect.
            if (includeNullValues)
                settings.NullValueHandling = NullValueHandling.Include;
            if (formatted == true)
                settings.Formatting = Formatting.Indented;
            settings.ContractResolver = defResolver;
            return settings;
        }
    }
}
