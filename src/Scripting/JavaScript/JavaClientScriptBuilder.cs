/*
 * Collects script code per client event and renders it as one JavaScript source file. Build writes
 * header comments, an importPackage line, and one function per registered event, named after the
 * enum value, in the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    public class JavaClientScriptBuilder
    {
        

        private Dictionary<JavaClientScriptEvents, string> m_events = new Dictionary<JavaClientScriptEvents, string>();
        
        /// <summary>
        /// The first code registered for an event is kept, and later calls for that event are
        /// ignored. Null is stored as an empty string, and Build turns that into a placeholder
        /// comment.
        /// </summary>
        public void AddScriptEvent(JavaClientScriptEvents ev, string scriptCode = null)
        {
            if (scriptCode == null)
                scriptCode = string.Empty;


            if (!this.m_events.ContainsKey(ev))
            {
                m_events[ev] = scriptCode;
            }


        }

        public void AddScriptBand(string title, string id)
        {

        }

        public void AddScriptButton(string title, string id, string bandId)
        {

        }

        public string Build()
        {

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("// Automatically created by JavaClientScriptBuilder");
            // The header includes the current date, user name and machine name, so two builds of
            // the same events can differ.
            sb.AppendLine("// Date: " + DateTime.Now.ToString("yyyy-MM-dd"));
            sb.AppendLine("// Author: " + Environment.UserName);
            sb.AppendLine("// Machine: " + Environment.MachineName);
            sb.AppendLine("");
            sb.AppendLine("importPackage(Packages.de.elo.ix.client);");
            sb.AppendLine("");


            foreach (KeyValuePair<JavaClientScriptEvents, string> kvp in this.m_events)
            {
                sb.AppendLine("function " + kvp.Key.ToString() + "()");
                sb.AppendLine("{");

                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    // Append adds no newline. Supplied code should end with a line break, or the
                    // closing brace ends up on its last line.
                    sb.Append(kvp.Value);
                }
                else
                {
                    sb.AppendLine("\t// TODO: implement your event code here");
                }



                sb.AppendLine("}");
            }


            return sb.ToString();
        }



        
    }
}
