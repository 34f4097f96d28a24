// A function call of a parsed expression, as ExpressionParser hands it to VirtualEvalFunc.
namespace Belveza.Parsers.Expressions
{
    /// <summary>
    /// A function call element of an expression, for example Concat('1', '2').
    /// </summary>
    public class ExpressionFunctionElement
    {
        private string m_functionName;

        internal ExpressionFunctionElement(string functionName)
        {
            m_functionName = functionName;
        }

        /// <summary>
        /// Gets the function name as written in the expression.
        /// </summary>
        public string FunctionName
        {
            get { return m_functionName; }
        }
    }
}
