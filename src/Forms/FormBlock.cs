/*
 * Builds a FormBlock from a JSON object. The "content" array is visited only when "config" holds
 * an object. A new block is returned in every case, so a missing or mistyped key does not throw.
 */
using Newtonsoft.Json.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    public class FormBlock
    {
        public static FormBlock FromJObject(JObject jobj)
        {
            FormBlock block = new FormBlock();

            JObject configObj = jobj["config"] as JObject;
            if (configObj != null)
            {
                JArray contentArray = jobj["content"] as JArray;
                if(contentArray != null)
                {
                    foreach(JToken contentItem in contentArray)
                    {
                    }
                }
            }

            return block;
        }
    }
}
