// The expression evaluator that the library's parsers, workflow compiler and structure generator call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Belveza.Parsers.Expressions
{
    /// <summary>
    /// Evaluates expressions such as <c>Concat([BELNR], '-', {Object.Name})</c> or
    /// <c>[AMOUNT] &gt; 100 and [STATUS] = 'open'</c> against an ExpressionDictionary.
    /// </summary>
    /// <remarks>
    /// Operands: 'text' or "text" (a doubled quote stands for itself), numbers with a '.' as
    /// decimal point, true, false, null, variables [NAME] and {Alias.Name}, function calls
    /// Name(arg, ...) and parentheses. Operators by falling precedence: unary -; * / %; + -;
    /// = == &lt;&gt; != &lt; &lt;= &gt; &gt;=; not !; and &amp;&amp;; or ||. + adds two numbers and
    /// concatenates anything else. Built-in functions: Concat(...) and Array(...).
    /// </remarks>
    public class ExpressionParser
    {
        /// <summary>
        /// Matches a variable reference for ReplaceVariables: square or curly brackets around at
        /// least one character that is not a bracket of the same kind. So "[A]" and "{Obj.Name}"
        /// match, "[]" does not, and in "[A[B]]" only "[B]" matches.
        /// </summary>
        private static readonly Regex m_rexVariable = new Regex(@"\[[^\[\]]+\]|\{[^{}]+\}", RegexOptions.Compiled);

        /// <summary>
        /// Functions registered by AddFunction, keyed by name without regard to case. evalFunction
        /// checks and converts a call's arguments against the matching entry before anything else
        /// evaluates the call.
        /// </summary>
        private Dictionary<string, FunctionInfo> m_functions = new Dictionary<string, FunctionInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts with no registered functions; subclasses add theirs with AddFunction.
        /// </summary>
        public ExpressionParser()
        {
        }

        /// <summary>
        /// Evaluates an expression. Missing variables evaluate to null and are recorded in the
        /// dictionary's MissingItems. An empty expression yields null.
        /// </summary>
        /// <exception cref="FormatException">The expression has a syntax error.</exception>
        /// <exception cref="InvalidOperationException">A function is unknown or gets wrong arguments.</exception>
        public object Eval(string expression, ExpressionDictionary dic)
        {
            // Blank or whitespace-only text yields null without parsing, so no syntax error is
            // raised for it.
            if (string.IsNullOrWhiteSpace(expression))
                return null;

            // Each call tokenizes and parses the text anew into a node tree and evaluates it at
            // once, because no tree is kept between calls. A null dic makes every variable
            // evaluate to null.
            return parse(expression).Evaluate(this, dic);
        }

        /// <summary>
        /// Tells whether a text is an expression rather than plain text: it must parse, and be more
        /// than a lone number, true, false or null. "[USER]", "'Admin'" and "Concat(...)" are
        /// expressions, "Administrator", "Sales Team" and "5" are not.
        /// </summary>
        public static bool IsExpression(string text)
        {
            // Blank text counts as plain text.
            if (string.IsNullOrWhiteSpace(text))
                return false;

            Node root;
            try
            {
                // Only a successful parse is required and nothing is evaluated, so text with
                // unknown functions or missing variables still counts as an expression.
                root = parse(text);
            }
            catch (FormatException)
            {
                // A syntax error means plain text; "Administrator", for example, fails as a name
                // that is neither a call nor true, false or null.
                return false;
            }

            // A root that is a lone number, true, false or null is plain text. A lone quoted text
            // such as "'Admin'" is an expression, and so is any variable, call or operator tree.
            ConstantNode constant = root as ConstantNode;
            return constant == null || constant.Value is string;
        }

        /// <summary>
        /// Replaces every [NAME] and {Alias.Name} found in the dictionary by its value as text.
        /// Variables not found stay as they are and are recorded in MissingItems.
        /// </summary>
        public static string ReplaceVariables(string text, ExpressionDictionary dic)
        {
            // Null or empty text and a null dictionary return the text unchanged, so nothing is
            // recorded as missing.
            if (string.IsNullOrEmpty(text) || dic == null)
                return text;

            // Each match is looked up by its full text, brackets included, so [BELNR] set to 42
            // turns "Doc [BELNR]" into "Doc 42". A found value becomes text in the current culture
            // and null becomes empty text; the value is never evaluated as an expression.
            return m_rexVariable.Replace(text, delegate (Match m)
            {
                object value;
                return dic.TryGetValue(m.Value, out value) ? toText(value) : m.Value;
            });
        }

        /// <summary>
        /// Registers a function that VirtualEvalFunc implements. Its arguments are checked against
        /// the count and converted to the types given before VirtualEvalFunc is called.
        /// </summary>
        protected void AddFunction(string name, string category, string[] parameterNames, Type[] parameterTypes)
        {
            // A later registration under the same name, in any case, replaces the earlier one.
            // Null name or type arrays become empty ones, so such a function then accepts only
            // calls without arguments.
            m_functions[name] = new FunctionInfo(category, parameterNames, parameterTypes);
        }

        /// <summary>
        /// Lets a subclass evaluate a function call before the built-in functions are tried.
        /// </summary>
        /// <returns>True when the function was handled and result is set.</returns>
        protected virtual bool VirtualEvalFunc(ExpressionFunctionElement func, ExpressionDictionary dic, ArrayList args, ref object result)
        {
            // The base handles nothing, which leaves calls to the built-ins. An override receives
            // a registered function's arguments after the count check and type conversion.
            return false;
        }

        private object evalFunction(ExpressionFunctionElement func, ExpressionDictionary dic, ArrayList args)
        {
            FunctionInfo info;
            // For a registered name the count is checked and the arguments are converted in place
            // first. A wrong count therefore throws even when an override or a built-in would
            // handle the call.
            if (m_functions.TryGetValue(func.FunctionName, out info))
                info.ConvertArguments(func.FunctionName, args);

            object result = null;
            // An override gets the first chance, so it can take over Concat or Array by handling
            // the same name.
            if (VirtualEvalFunc(func, dic, args, ref result))
                return result;

            // Built-in names match without regard to case, so concat(...) and CONCAT(...) both
            // work.
            switch (func.FunctionName.ToUpperInvariant())
            {
                // Concat joins each argument as text in the current culture, with null as empty
                // text: Concat('A', null, 5) gives "A5".
                case "CONCAT":
                    StringBuilder sb = new StringBuilder();
                    foreach (object arg in args)
                        sb.Append(toText(arg));
                    return sb.ToString();
                case "ARRAY":
                    // Array returns the evaluated arguments as an object array in call order;
                    // Array() gives an empty one.
                    return args.ToArray();
            }

            // A registered name that neither the override nor the built-ins handle gets its own
            // message, distinct from a name that was never registered.
            if (info != null)
                throw new InvalidOperationException("Function " + func.FunctionName + " is registered but not implemented");
            throw new InvalidOperationException("Unknown function " + func.FunctionName);
        }

        #region Values

        /// <summary>
        /// Only the built-in integral and floating-point types and decimal count as numbers. Text
        /// such as "5" does not, and + relies on this to tell addition from concatenation.
        /// </summary>
        private static bool isNumber(object value)
        {
            return value is decimal || value is int || value is long || value is double || value is float
                || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
        }

        /// <summary>
        /// Numbers convert directly. Text is parsed with NumberStyles.Number in the current culture
        /// first and in the invariant culture only if that fails. Any other value, null included,
        /// fails with result zero.
        /// </summary>
        private static bool tryDecimal(object value, out decimal result)
        {
            result = 0;
            if (isNumber(value))
            {
                // Convert.ToDecimal throws OverflowException for a double or float outside
                // decimal's range.
                result = Convert.ToDecimal(value);
                return true;
            }
            string text = value as string;
            return text != null
                && (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out result)
                    || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result));
        }

        /// <summary>
        /// Like tryDecimal, but it throws InvalidOperationException naming the value. Arithmetic
        /// operators, unary minus and decimal argument conversion all go through this.
        /// </summary>
        private static decimal toDecimal(object value)
        {
            decimal result;
            if (!tryDecimal(value, out result))
                throw new InvalidOperationException("Not a number: '" + toText(value) + "'");
            return result;
        }

        private static string toText(object value)
        {
            // Null becomes empty text. Everything else is formatted in the current culture, so
            // decimal 1.5 prints as "1,5" under a culture with a comma decimal separator.
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Truth rules in order: null is false, a bool is itself, text reading as true or false is
        /// that value, and anything readable as a number is true unless zero.
        /// </summary>
        private static bool toBool(object value)
        {
            if (value == null)
                return false;
            if (value is bool)
                return (bool)value;

            bool b;
            decimal d;
            string text = value as string;
            if (text != null && bool.TryParse(text.Trim(), out b))
                return b;
            // Zero is false, so 0 and "0.00" are false while "2" is true.
            if (tryDecimal(value, out d))
                return d != 0;
            // Remaining text is true unless empty, so "no" is true. A non-text object that is no
            // number, such as a DateTime, is always true.
            return text == null || text.Length > 0;
        }

        /// <summary>
        /// Compares numbers as numbers (a text that reads as a number included), booleans and dates
        /// by value, anything else as text ignoring case; null is less than everything else.
        /// </summary>
        private static int compare(object left, object right)
        {
            if (left == null || right == null)
                return (left == null ? 0 : 1) - (right == null ? 0 : 1);

            decimal a, b;
            // Numeric comparison needs at least one real number and both sides readable as
            // numbers. 10 > '9' is true numerically, while '10' > '9' compares two texts and is
            // false.
            if ((isNumber(left) || isNumber(right)) && tryDecimal(left, out a) && tryDecimal(right, out b))
                return a.CompareTo(b);
            // When either side is a bool, both sides go through toBool and false sorts before
            // true, so true = 'yes' is true.
            if (left is bool || right is bool)
                return toBool(left).CompareTo(toBool(right));
            // Dates compare by value only when both sides are DateTime; a date against text falls
            // through to text comparison.
            if (left is DateTime && right is DateTime)
                return ((DateTime)left).CompareTo((DateTime)right);
            // Everything else compares as culture-aware text ignoring case, so 'Open' = 'open' is
            // true.
            return string.Compare(toText(left), toText(right), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Converts a function argument to its registered parameter type. Null becomes an empty
        /// array for array types, the default for value types, and null otherwise.
        /// </summary>
        private static object convertTo(object value, Type type)
        {
            bool isArray = typeof(Array).IsAssignableFrom(type);
            // Plain Array takes object elements. For a non-array type GetElementType gives null,
            // but elementType is only read when isArray is true.
            Type elementType = type == typeof(Array) ? typeof(object) : type.GetElementType();

            if (value == null)
            {
                if (isArray)
                    return Array.CreateInstance(elementType, 0);
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            // The instance check runs before array handling, so an object[] passed for an object[]
            // parameter is returned as is, without element conversion.
            if (type.IsInstanceOfType(value))
                return value;
            if (isArray)
            {
                // A single value is wrapped first: 5 passed for a string[] parameter becomes a
                // one-element array, whose element is converted recursively to "5".
                Array source = value as Array ?? new object[] { value };
                Array target = Array.CreateInstance(elementType, source.Length);
                for (int i = 0; i < source.Length; i++)
                    target.SetValue(convertTo(source.GetValue(i), elementType), i);
                return target;
            }
            if (type == typeof(string))
                return toText(value);
            // Decimal targets follow tryDecimal's culture order and throw
            // InvalidOperationException for non-numeric values.
            if (type == typeof(decimal))
                return toDecimal(value);
            // Other targets use Convert.ChangeType in the current culture, which throws for values
            // it cannot convert.
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Parsing

        /// <summary>
        /// End marks the end of input, so the reader can always look at Current without a bounds
        /// check.
        /// </summary>
        private enum TokenKind
        {
            End,
            Number,
            Text,
            Variable,
            Identifier,
            Symbol
        }

        /// <summary>
        /// Text holds the source text of variables, identifiers and symbols. Value holds the parsed
        /// value of numbers and quoted text. Position is the zero-based index of the token's first
        /// character.
        /// </summary>
        private class Token
        {
            public TokenKind Kind;
            public string Text;
            public object Value;
            public int Position;
        }

        /// <summary>
        /// Two-character operators are tried before single characters, so "&lt;=" becomes one token
        /// rather than '&lt;' followed by '='.
        /// </summary>
        private static readonly string[] m_twoCharSymbols = { "==", "<>", "!=", "<=", ">=", "&&", "||" };
        /// <summary>
        /// '&amp;' and '|' are absent here, so a lone one is rejected as an unexpected character
        /// and only "&amp;&amp;" and "||" act as operators.
        /// </summary>
        private const string ONE_CHAR_SYMBOLS = "(),+-*/%=<>!";

        /// <summary>
        /// Positions are reported one-based: for "1 +" the end token sits at index 3, and the
        /// message reads "Unexpected end at position 4 in expression '1 +'".
        /// </summary>
        private static Exception syntaxError(string expression, int position, string message)
        {
            return new FormatException(string.Format("{0} at position {1} in expression '{2}'", message, position + 1, expression));
        }

        /// <summary>
        /// Splits the text into tokens in one left-to-right pass, skipping whitespace, and always
        /// appends an End token positioned at the text's length.
        /// </summary>
        private static List<Token> tokenize(string expression)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < expression.Length)
            {
                char c = expression[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }

                Token token = new Token();
                token.Position = i;
                // Either quote opens text and only the same quote closes it, so 'say "hi"' keeps
                // its inner double quotes.
                if (c == '\'' || c == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= expression.Length)
                            throw syntaxError(expression, token.Position, "Unterminated text");
                        if (expression[i] == c)
                        {
                            // A doubled closing quote stands for one quote character: 'it''s'
                            // yields it's.
                            if (i + 1 < expression.Length && expression[i + 1] == c)
                            {
                                sb.Append(c);
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        sb.Append(expression[i++]);
                    }
                    token.Kind = TokenKind.Text;
                    token.Value = sb.ToString();
                }
                else if (c == '[' || c == '{')
                {
                    char close = c == '[' ? ']' : '}';
                    int end = expression.IndexOf(close, i + 1);
                    // A name may not contain its own opening bracket before the closing one, so
                    // "[A[B]]" is rejected. The token text keeps both brackets, which is how
                    // dictionary names such as "[BELNR]" are matched.
                    int nested = expression.IndexOf(c, i + 1);
                    if (end < 0 || (nested >= 0 && nested < end))
                        throw syntaxError(expression, i, "Unterminated variable");
                    // Only a directly closed pair counts as empty; "[ ]" passes, with a space as
                    // its name.
                    if (end == i + 1)
                        throw syntaxError(expression, i, "Empty variable name");
                    token.Kind = TokenKind.Variable;
                    token.Text = expression.Substring(i, end - i + 1);
                    i = end + 1;
                }
                else if (char.IsDigit(c))
                {
                    int start = i;
                    while (i < expression.Length && char.IsDigit(expression[i]))
                        i++;
                    // A decimal point belongs to the number only when a digit follows, so "1.5" is
                    // one number. In "1." the '.' is left behind and then fails as an unexpected
                    // character. There is no sign or exponent, because minus is unary.
                    if (i + 1 < expression.Length && expression[i] == '.' && char.IsDigit(expression[i + 1]))
                    {
                        i++;
                        while (i < expression.Length && char.IsDigit(expression[i]))
                            i++;
                    }
                    token.Kind = TokenKind.Number;
                    // Numbers are always decimal and read in the invariant culture, so expressions
                    // use '.' whatever the current culture is.
                    token.Value = decimal.Parse(expression.Substring(start, i - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    // Identifiers run over letters, digits and underscores. The reader later
                    // treats them as keywords, function names, or true, false and null.
                    while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_'))
                        i++;
                    token.Kind = TokenKind.Identifier;
                    token.Text = expression.Substring(start, i - start);
                }
                else
                {
                    token.Kind = TokenKind.Symbol;
                    // The length check keeps Substring inside the text when a symbol is the last
                    // character.
                    if (i + 1 < expression.Length && Array.IndexOf(m_twoCharSymbols, expression.Substring(i, 2)) >= 0)
                        token.Text = expression.Substring(i, 2);
                    else if (ONE_CHAR_SYMBOLS.IndexOf(c) >= 0)
                        token.Text = c.ToString();
                    else
                        throw syntaxError(expression, i, "Unexpected character '" + c + "'");
                    i += token.Text.Length;
                }
                tokens.Add(token);
            }

            Token endToken = new Token();
            endToken.Kind = TokenKind.End;
            endToken.Position = expression.Length;
            tokens.Add(endToken);
            return tokens;
        }

        private static Node parse(string expression)
        {
            Reader reader = new Reader(expression, tokenize(expression));
            Node root = reader.ParseOr();
            // The whole text must be consumed, so trailing input such as the second number in "1
            // 2" is reported.
            if (reader.Current.Kind != TokenKind.End)
                throw syntaxError(expression, reader.Current.Position, "Unexpected '" + (reader.Current.Text ?? Convert.ToString(reader.Current.Value, CultureInfo.InvariantCulture)) + "'");
            return root;
        }

        /// <summary>
        /// A recursive descent parser over the tokens of one expression.
        /// </summary>
        private class Reader
        {
            private string m_expression;
            private List<Token> m_tokens;
            /// <summary>
            /// The index never passes the End token, because no rule consumes End.
            /// </summary>
            private int m_index = 0;

            public Reader(string expression, List<Token> tokens)
            {
                m_expression = expression;
                m_tokens = tokens;
            }

            public Token Current
            {
                get { return m_tokens[m_index]; }
            }

            /// <summary>
            /// Consumes the current token when it is a symbol or identifier equal to one of the
            /// operators, ignoring case, so "AND", "Or" and "NOT" work as keywords.
            /// </summary>
            private bool accept(params string[] operators)
            {
                Token t = Current;
                if (t.Kind != TokenKind.Symbol && t.Kind != TokenKind.Identifier)
                    return false;
                foreach (string op in operators)
                {
                    if (string.Equals(t.Text, op, StringComparison.OrdinalIgnoreCase))
                    {
                        m_index++;
                        return true;
                    }
                }
                return false;
            }

            private void expect(string symbol)
            {
                // An exact symbol is required; "(1 + 2" fails here with "')' expected" at the end
                // position.
                if (Current.Kind != TokenKind.Symbol || Current.Text != symbol)
                    throw syntaxError(m_expression, Current.Position, "'" + symbol + "' expected");
                m_index++;
            }

            /// <summary>
            /// Precedence climbs from or through and, not, comparison, additive and multiplicative
            /// to unary and primary. The loops build left-associative trees, so "1 - 2 - 3" is (1 -
            /// 2) - 3.
            /// </summary>
            public Node ParseOr()
            {
                Node node = parseAnd();
                while (accept("or", "||"))
                    node = new BinaryNode("or", node, parseAnd());
                return node;
            }

            private Node parseAnd()
            {
                Node node = parseNot();
                while (accept("and", "&&"))
                    node = new BinaryNode("and", node, parseNot());
                return node;
            }

            private Node parseNot()
            {
                // Not binds looser than comparisons, so "not [A] = 1" negates the comparison. It
                // also nests: "not not true" is true.
                if (accept("not", "!"))
                    return new UnaryNode("not", parseNot());
                return parseComparison();
            }

            private Node parseComparison()
            {
                Node node = parseAdditive();
                // The operator text is read before accept consumes the token. "==" and "!=" are
                // then folded into "=" and "<>", so BinaryNode sees one spelling of each.
                string op = Current.Kind == TokenKind.Symbol ? Current.Text : null;
                // Only one comparison is taken, not a loop, so in "1 < 2 < 3" the second '<' is
                // left for parse to report as unexpected.
                if (accept("=", "==", "<>", "!=", "<", "<=", ">", ">="))
                {
                    if (op == "==") op = "=";
                    if (op == "!=") op = "<>";
                    node = new BinaryNode(op, node, parseAdditive());
                }
                return node;
            }

            private Node parseAdditive()
            {
                Node node = parseMultiplicative();
                while (true)
                {
                    // The text is captured before accept advances. It is null for number or text
                    // tokens, but accept then fails and the loop ends.
                    string op = Current.Text;
                    if (!accept("+", "-"))
                        return node;
                    node = new BinaryNode(op, node, parseMultiplicative());
                }
            }

            private Node parseMultiplicative()
            {
                Node node = parseUnary();
                while (true)
                {
                    string op = Current.Text;
                    if (!accept("*", "/", "%"))
                        return node;
                    node = new BinaryNode(op, node, parseUnary());
                }
            }

            private Node parseUnary()
            {
                // Unary minus nests and binds tighter than *, so "-2 * 3" is (-2) * 3 and "--5" is
                // 5.
                if (accept("-"))
                    return new UnaryNode("-", parseUnary());
                return parsePrimary();
            }

            private Node parsePrimary()
            {
                Token t = Current;
                switch (t.Kind)
                {
                    case TokenKind.Number:
                    case TokenKind.Text:
                        m_index++;
                        return new ConstantNode(t.Value);
                    case TokenKind.Variable:
                        m_index++;
                        return new VariableNode(t.Text);
                    case TokenKind.Identifier:
                        m_index++;
                        // An identifier directly followed by '(' is a function call whatever its
                        // name, so "true(1)" is a call, not a constant.
                        if (Current.Kind == TokenKind.Symbol && Current.Text == "(")
                            return parseCall(t.Text);
                        // Without parentheses only true, false and null are allowed, in any case;
                        // every other name is a syntax error.
                        switch (t.Text.ToLowerInvariant())
                        {
                            case "true": return new ConstantNode(true);
                            case "false": return new ConstantNode(false);
                            case "null": return new ConstantNode(null);
                        }
                        throw syntaxError(m_expression, t.Position, "Unknown name '" + t.Text + "'");
                    case TokenKind.Symbol:
                        // Parentheses group a full expression and must be closed.
                        if (t.Text == "(")
                        {
                            m_index++;
                            Node inner = ParseOr();
                            expect(")");
                            return inner;
                        }
                        break;
                }
                // Any other token, such as a stray ')' or an operator, cannot start an operand.
                throw syntaxError(m_expression, t.Position, t.Kind == TokenKind.End ? "Unexpected end" : "Unexpected '" + t.Text + "'");
            }

            /// <summary>
            /// Each argument is a full expression. "F()" gives no arguments, while "F(1,)" fails at
            /// the ')' after the comma.
            /// </summary>
            private Node parseCall(string name)
            {
                expect("(");
                List<Node> args = new List<Node>();
                if (!accept(")"))
                {
                    do
                    {
                        args.Add(ParseOr());
                    } while (accept(","));
                    expect(")");
                }
                // A new element per call site carries the name as written, case included, to
                // evalFunction and VirtualEvalFunc.
                return new FunctionNode(new ExpressionFunctionElement(name), args);
            }
        }

        #endregion

        #region Nodes

        private abstract class Node
        {
            /// <summary>
            /// Evaluation recurses through the tree. It takes the parser for function calls and the
            /// dictionary for variables.
            /// </summary>
            public abstract object Evaluate(ExpressionParser parser, ExpressionDictionary dic);
        }

        private class ConstantNode : Node
        {
            /// <summary>
            /// IsExpression reads this to tell a lone quoted text from a lone number, boolean or
            /// null.
            /// </summary>
            public readonly object Value;

            public ConstantNode(object value)
            {
                Value = value;
            }

            public override object Evaluate(ExpressionParser parser, ExpressionDictionary dic)
            {
                return Value;
            }
        }

        private class VariableNode : Node
        {
            private string m_name;

            public VariableNode(string name)
            {
                m_name = name;
            }

            public override object Evaluate(ExpressionParser parser, ExpressionDictionary dic)
            {
                object value = null;
                // A null dictionary makes every variable null. Otherwise a missing variable
                // evaluates to null, and TryGetValue records it in MissingItems.
                if (dic != null)
                    dic.TryGetValue(m_name, out value);
                return value;
            }
        }

        private class UnaryNode : Node
        {
            private string m_op;
            private Node m_operand;

            public UnaryNode(string op, Node operand)
            {
                m_op = op;
                m_operand = operand;
            }

            public override object Evaluate(ExpressionParser parser, ExpressionDictionary dic)
            {
                object value = m_operand.Evaluate(parser, dic);
                // Not applies toBool, so not '' is true. Unary minus keeps null as null and
                // negates numeric text as a number ('5' gives -5). Non-numeric text throws
                // InvalidOperationException.
                if (m_op == "not")
                    return !toBool(value);
                return value == null ? null : (object)(-toDecimal(value));
            }
        }

        private class BinaryNode : Node
        {
            private string m_op;
            private Node m_left;
            private Node m_right;

            public BinaryNode(string op, Node left, Node right)
            {
                m_op = op;
                m_left = left;
                m_right = right;
            }

            public override object Evaluate(ExpressionParser parser, ExpressionDictionary dic)
            {
                object left = m_left.Evaluate(parser, dic);
                // And and or short-circuit: the right operand is skipped when the left decides, so
                // its variables are not recorded as missing and its functions are not called. Both
                // operators always return a bool, never an operand.
                if (m_op == "and")
                    return toBool(left) && toBool(m_right.Evaluate(parser, dic));
                if (m_op == "or")
                    return toBool(left) || toBool(m_right.Evaluate(parser, dic));

                object right = m_right.Evaluate(parser, dic);
                switch (m_op)
                {
                    case "=": return compare(left, right) == 0;
                    case "<>": return compare(left, right) != 0;
                    case "<": return compare(left, right) < 0;
                    case "<=": return compare(left, right) <= 0;
                    case ">": return compare(left, right) > 0;
                    case ">=": return compare(left, right) >= 0;
                    case "+":
                        // + adds only when both operands are number types and otherwise
                        // concatenates text: 1 + 2 is 3, '1' + 2 is "12", and null + 'a' is "a".
                        if (isNumber(left) && isNumber(right))
                            return toDecimal(left) + toDecimal(right);
                        return toText(left) + toText(right);
                }

                // For -, *, / and %, a null on either side yields null, so [MISSING] * 2 is null.
                if (left == null || right == null)
                    return null;
                // Text operands are read as numbers, so '10' - 4 is 6; non-numeric text throws
                // InvalidOperationException.
                decimal a = toDecimal(left), b = toDecimal(right);
                switch (m_op)
                {
                    case "-": return a - b;
                    case "*": return a * b;
                    // Decimal division by zero throws DivideByZeroException, and % by zero does as
                    // well.
                    case "/": return a / b;
                    default: return a % b;
                }
            }
        }

        private class FunctionNode : Node
        {
            private ExpressionFunctionElement m_func;
            private List<Node> m_args;

            public FunctionNode(ExpressionFunctionElement func, List<Node> args)
            {
                m_func = func;
                m_args = args;
            }

            public override object Evaluate(ExpressionParser parser, ExpressionDictionary dic)
            {
                // All arguments are evaluated left to right before the call, with no
                // short-circuit. They go into an ArrayList that ConvertArguments may change in
                // place.
                ArrayList values = new ArrayList(m_args.Count);
                foreach (Node arg in m_args)
                    values.Add(arg.Evaluate(parser, dic));
                return parser.evalFunction(m_func, dic, values);
            }
        }

        #endregion

        /// <summary>
        /// A function registered with AddFunction.
        /// </summary>
        private class FunctionInfo
        {
            /// <summary>
            /// Used only in the argument-count message, as a prefix before the function name.
            /// </summary>
            private string m_category;
            private string[] m_parameterNames;
            private Type[] m_parameterTypes;

            public FunctionInfo(string category, string[] parameterNames, Type[] parameterTypes)
            {
                m_category = category;
                m_parameterNames = parameterNames ?? new string[0];
                m_parameterTypes = parameterTypes ?? new Type[0];
            }

            public void ConvertArguments(string name, ArrayList args)
            {
                // The count must match exactly, so a function registered with two types rejects
                // calls with one or three arguments. The message names the category, the function
                // and its parameters.
                if (args.Count != m_parameterTypes.Length)
                {
                    throw new InvalidOperationException(string.Format("Function {0}.{1}({2}) expects {3} arguments, not {4}",
                        m_category, name, string.Join(", ", m_parameterNames), m_parameterTypes.Length, args.Count));
                }
                for (int i = 0; i < args.Count; i++)
                {
                    // A null type leaves its argument as evaluated.
                    if (m_parameterTypes[i] != null)
                        args[i] = convertTo(args[i], m_parameterTypes[i]);
                }
            }
        }
    }
}
