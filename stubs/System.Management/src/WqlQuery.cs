// Stand-in for System.Management (WMI) on Mono: the WQL subset the agent sends, evaluated for real.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// SELECT * | p1, p2 ... FROM class [WHERE condition]. A condition combines, with AND, OR, NOT
    /// and parentheses, comparisons "property op literal" (=, &lt;&gt;, !=, &lt;, &gt;, &lt;=,
    /// &gt;=), "property [NOT] LIKE 'pattern'" (% _ [set]) and "property IS [NOT] NULL". Literals
    /// are quoted strings (backslash escapes), numbers, TRUE, FALSE and NULL. Strings compare
    /// without case; a boolean property equals TRUE or 1; a numeric property compares by value,
    /// quoted or not. A null property matches no comparison.
    /// </summary>
    internal class WqlQuery
    {
        private static readonly Regex Token = new Regex(
            @"\G\s*(?:'(?<s>(?:[^'\\]|\\.)*)'|""(?<s>(?:[^""\\]|\\.)*)""|(?<o><>|!=|<=|>=|[=<>(),*])|(?<w>[^\s'""<>!=(),*]+))\s*");
        private static readonly string[] Operators = { "=", "<>", "!=", "<", ">", "<=", ">=" };
        private readonly List<Match> _tokens = new List<Match>();
        private readonly Func<ManagementBaseObject, bool> _where = o => true;
        private readonly List<string> _select;
        private int _pos;

        public WqlQuery(string text)
        {
            text = text ?? string.Empty;
            for (var at = 0; at < text.Length; at += _tokens[_tokens.Count - 1].Length)
            {
                var m = Token.Match(text, at);
                if (!m.Success)
                {
                    throw Invalid(text);
                }
                _tokens.Add(m);
            }
            try
            {
                // Only SELECT queries parse here; the ASSOCIATORS OF and REFERENCES OF forms,
                // which WQL in WMI accepts, fail as invalid queries in this stub.
                ExpectWord("select");
                if (!Accept("o", "*"))
                {
                    _select = new List<string> { Word() };
                    while (Accept("o", ","))
                    {
                        _select.Add(Word());
                    }
                }
                ExpectWord("from");
                ClassName = Word();
                if (AcceptWord("where"))
                {
                    _where = Or();
                }
            }
            catch (FormatException)
            {
                throw Invalid(text);
            }
            if (_pos != _tokens.Count)
            {
                throw Invalid(text);
            }
        }

        public string ClassName { get; }

        public bool Matches(ManagementObject obj)
        {
            return _where(obj);
        }

        /// <summary>
        /// The instance itself for SELECT *, otherwise a copy holding the selected properties.
        /// </summary>
        public ManagementObject Project(ManagementObject obj)
        {
            if (_select == null)
            {
                return obj;
            }
            var result = new ManagementObject(obj.Scope, obj.ClassName, obj.Source);
            foreach (var name in _select)
            {
                var p = obj.Properties.Find(name);
                result.Properties.Add(p ?? new PropertyData(name, null, CimType.String));
            }
            return result;
        }

        private static ManagementException Invalid(string text)
        {
            return new ManagementException("Invalid query: " + text);
        }

        private Func<ManagementBaseObject, bool> Or()
        {
            var left = And();
            while (AcceptWord("or"))
            {
                var a = left;
                var b = And();
                left = o => a(o) || b(o);
            }
            return left;
        }

        private Func<ManagementBaseObject, bool> And()
        {
            var left = Not();
            while (AcceptWord("and"))
            {
                var a = left;
                var b = Not();
                left = o => a(o) && b(o);
            }
            return left;
        }

        private Func<ManagementBaseObject, bool> Not()
        {
            if (AcceptWord("not"))
            {
                var inner = Not();
                return o => !inner(o);
            }
            if (Accept("o", "("))
            {
                var inner = Or();
                Expect("o", ")");
                return inner;
            }
            return Comparison();
        }

        private Func<ManagementBaseObject, bool> Comparison()
        {
            var name = Word();
            if (AcceptWord("is"))
            {
                var isNot = AcceptWord("not");
                ExpectWord("null");
                return o => (Value(o, name) == null) != isNot;
            }
            var notLike = AcceptWord("not");
            if (AcceptWord("like"))
            {
                var pattern = Like(Next("s"));
                return o => Value(o, name) is object v && !(v is Array)
                    && pattern.IsMatch(Convert.ToString(v, CultureInfo.InvariantCulture)) != notLike;
            }
            if (notLike)
            {
                throw new FormatException();
            }
            var op = Next("o");
            if (!Operators.Contains(op))
            {
                throw new FormatException();
            }
            var isString = _pos < _tokens.Count && _tokens[_pos].Groups["s"].Success;
            var literal = isString ? Unescape(Next("s")) : Next("w");
            if (!isString && string.Equals(literal, "null", StringComparison.OrdinalIgnoreCase))
            {
                return o => (Value(o, name) == null) == (op == "=");
            }
            return o => Compare(Value(o, name), op, literal);
        }

        private static object Value(ManagementBaseObject obj, string name)
        {
            return obj.Properties.Find(name)?.Value;
        }

        private static bool Compare(object value, string op, string literal)
        {
            int c;
            if (value == null || value is Array || value is ManagementBaseObject)
            {
                return false;
            }
            if (value is bool b)
            {
                var isTrue = literal == "1" || string.Equals(literal, "true", StringComparison.OrdinalIgnoreCase);
                if (!isTrue && literal != "0" && !string.Equals(literal, "false", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                c = b.CompareTo(isTrue);
            }
            else if (value is string || value is char)
            {
                c = string.Compare(value.ToString(), literal, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                if (!decimal.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    return false;
                }
                c = Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(number);
            }
            switch (op)
            {
                case "=": return c == 0;
                case "<>":
                case "!=": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                default: return c >= 0;
            }
        }

        private static Regex Like(string pattern)
        {
            var sb = new StringBuilder("^");
            pattern = Unescape(pattern);
            for (var i = 0; i < pattern.Length; i++)
            {
                var close = pattern[i] == '[' ? pattern.IndexOf(']', i + 1) : -1;
                if (close > i)
                {
                    sb.Append('[').Append(pattern.Substring(i + 1, close - i - 1).Replace(@"\", @"\\")).Append(']');
                    i = close;
                }
                else
                {
                    sb.Append(pattern[i] == '%' ? ".*" : pattern[i] == '_' ? "." : Regex.Escape(pattern[i].ToString()));
                }
            }
            return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static string Unescape(string s)
        {
            return Regex.Replace(s, @"\\(.)", "$1");
        }

        private string Next(string kind)
        {
            if (_pos >= _tokens.Count || !_tokens[_pos].Groups[kind].Success)
            {
                throw new FormatException();
            }
            return _tokens[_pos++].Groups[kind].Value;
        }

        private string Word()
        {
            return Next("w");
        }

        private bool Accept(string kind, string text)
        {
            if (_pos < _tokens.Count && _tokens[_pos].Groups[kind].Success
                && string.Equals(_tokens[_pos].Groups[kind].Value, text, StringComparison.OrdinalIgnoreCase))
            {
                _pos++;
                return true;
            }
            return false;
        }

        private bool AcceptWord(string word)
        {
            return Accept("w", word);
        }

        private void Expect(string kind, string text)
        {
            if (!Accept(kind, text))
            {
                throw new FormatException();
            }
        }

        private void ExpectWord(string word)
        {
            Expect("w", word);
        }
    }
}
