/*
 * Adds repository lookup functions to the general expression parser. ECMExpressionParser maps
 * function names to three abstract hooks. ELOIXExpressionParser implements those hooks against an
 * index server wrapper. FindFirst is built on FindByIndex, which passes string copies of the index
 * names and values to the wrapper. CountWorkflows asks the server directly and closes the search
 * it opened.
 */
using EloixClient.IndexServer;

using Belveza.Parsers.Expressions;
using System;
using System.Collections;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Parsers
{
    public abstract class ECMExpressionParser : ExpressionParser
    {


        /// <summary>
        /// Subclasses return the first matching object id as a string. The ELOIX implementation
        /// returns an empty string when nothing matches.
        /// </summary>
        protected abstract String FindFirst(Array indexNames, Array indexValues, string maskName);
        protected abstract Array FindByIndex(Array indexNames, Array indexValues, string maskName);
        /// <summary>
        /// Receives the object id and a template name. The template name is empty when the
        /// expression supplied no second parameter.
        /// </summary>
        protected abstract int CountWorkflows(string guidObject, string templateName);

        /// <summary>
        /// The base parser's function table gets entries for FindFirst and FindByIndex, each with
        /// parameter names and types in the order index names, index values and mask name.
        /// </summary>
        public ECMExpressionParser() : base()
        {
            this.AddFunction("FindFirst", "ECM", new string[] { "IndexNames", "IndexValues", "MaskName" }, new Type[] { typeof(Array), typeof(Array), typeof(string) });
            this.AddFunction("FindByIndex", "ECM", new string[] { "IndexNames", "IndexValues", "MaskName" }, new Type[] { typeof(Array), typeof(Array), typeof(string) });
        }




        /// <summary>
        /// Matches the upper-cased function name, so "findfirst" and "FindFirst" reach the same
        /// case. It returns false for any other name, which leaves that function to other
        /// evaluators. Parameters are read by position, so FINDBYINDEX and FINDFIRST need at least
        /// three. The first two must be Array instances or the casts throw.
        /// </summary>
        protected override bool VirtualEvalFunc(ExpressionFunctionElement functionElement, ExpressionDictionary dic, ArrayList parameters, ref object result)
        {
            bool bRet = true;

            switch (functionElement.FunctionName.ToUpper())
            {
                case "COUNTWORKFLOWS":
                    string templateName = string.Empty;
                    // The template is optional: one parameter counts every workflow on the object,
                    // and a second parameter narrows the count to that template.
                    if (parameters.Count > 1)
                        templateName = Convert.ToString(parameters[1]);
                    result = CountWorkflows(Convert.ToString(parameters[0]), templateName);
                    break;
                case "FINDBYINDEX":
                    result = FindByIndex((Array)parameters[0], (Array)parameters[1], Convert.ToString(parameters[2]));
                    break;
                case "FINDFIRST":
                    result = FindFirst((Array)parameters[0], (Array)parameters[1], Convert.ToString(parameters[2]));
                    break;
                default:
                    bRet = false;
                    break;
            }

            return bRet;
        }
    }




    public class ELOIXExpressionParser : ECMExpressionParser
    {

        private ELOIXWrapper m_ixWrapper = null;




        public ELOIXExpressionParser(ELOIXWrapper ixWrapper) : base()
        {
            m_ixWrapper = ixWrapper;
        }
        /// <summary>
        /// The template id is set only when a name is given. The result counts only the workflows
        /// returned by this one find call, which is passed a limit of 2000. The search is closed
        /// before returning so the server can release it.
        /// </summary>
        protected override int CountWorkflows(string guidObject, string templateName)
        {
            int result = 0;
            EloixClient.IndexServer.FindWorkflowInfo fi = new FindWorkflowInfo();

            fi.objId = guidObject;
            if (!string.IsNullOrEmpty(templateName))
                fi.templateId = templateName;

            EloixClient.IndexServer.FindResult res = m_ixWrapper.IndexServer.findFirstWorkflows(fi, 2000, WFDiagramC.mbOnlyLock);

            if (res.workflows != null)
                result = res.workflows.Length;

            m_ixWrapper.IndexServer.findClose(res.searchId);

            return result;
        }



        /// <summary>
        /// Runs the full index search and returns the first id converted to a string, or an empty
        /// string when the array is empty.
        /// </summary>
        protected override string FindFirst(Array indexNames, Array indexValues, string maskName)
        {
            Array ids = FindByIndex( indexNames,  indexValues,  maskName);

            string result = string.Empty;
            if (ids.Length > 0)
            {
                result = Convert.ToString(ids.GetValue(0));
            }

            return result;
        }



        /// <summary>
        /// The loop is bounded by indexNames.Length. Each name must therefore have a value at the
        /// same position: with two names and one value, the second GetValue call throws. Extra
        /// values are never copied and leave their slots null. Null elements convert to empty
        /// strings.
        /// </summary>
        protected override Array FindByIndex(Array indexNames, Array indexValues, string maskName)
        {
            string[] strIndexNames = new string[indexNames.Length];
            string[] strIndexValues = new string[indexValues.Length];

            for (int i = 0; i < indexNames.Length; i++)
            {
                strIndexNames[i] = Convert.ToString(indexNames.GetValue(i));
                strIndexValues[i] = Convert.ToString(indexValues.GetValue(i));
            }

            return this.m_ixWrapper.FindIdsByIndex(strIndexNames, strIndexValues, maskName);
        }

        
        public void DoTestCases()
        {
            ExpressionDictionary dic = new ExpressionDictionary();
            dic.Add("[BELNR]", "0810045532");
            object test = this.Eval("FormatWorkflowStatus(Concat('1', '2', '3'))", dic);

        }
    }
}
