// Stand-in for SQL Server (stubs/sqlserver): splits T-SQL text into tokens for the translator.
using System.Text;

namespace SqlServerStandIn;

public enum TK { Word, QIdent, Str, Num, Var, Op, LParen, RParen, Comma, Dot, Semi }

public sealed class Token
{
    public TK Kind;
    public string Text;      // text as written (Word/Op/Num), or the value (QIdent name, Str content, Var name with @)
    public bool Space;       // whitespace or a comment came before it
    public bool Raw;         // already PostgreSQL text: written as is

    public Token(TK kind, string text, bool space = true) { Kind = kind; Text = text; Space = space; }

    public string Lower => Text.ToLowerInvariant();
    public bool IsWord(string w) => Kind == TK.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
    public bool IsWord(params string[] ws) => Kind == TK.Word && ws.Any(w => string.Equals(Text, w, StringComparison.OrdinalIgnoreCase));
    public bool IsIdent => Kind == TK.QIdent || Kind == TK.Word;
    public bool IsOp(string op) => Kind == TK.Op && Text == op;
    public override string ToString() => Lexer.Render(new[] { this });
    public Token Clone() => (Token)MemberwiseClone();
}

public static class Lexer
{
    public static List<Token> Tokenize(string sql)
    {
        var list = new List<Token>();
        int i = 0, n = sql.Length;
        bool space = false;
        while (i < n)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { space = true; i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-')
            {
                while (i < n && sql[i] != '\n') i++;
                space = true; continue;
            }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*')
            {
                // An unclosed block comment swallows the rest of the text here, while SQL Server
                // rejects it with a missing end comment mark error.
                int depth = 0;
                while (i < n)
                {
                    if (sql[i] == '/' && i + 1 < n && sql[i + 1] == '*') { depth++; i += 2; }
                    else if (sql[i] == '*' && i + 1 < n && sql[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                    else i++;
                }
                space = true; continue;
            }
            Token t;
            // The N prefix is dropped, so N'x' and 'x' give the same token here, while SQL Server
            // types the first as nvarchar and the second as varchar.
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
            // An unclosed string runs to the end of the text here, while SQL Server rejects it
            // with an unclosed quotation mark error.
            if (c == '\'')
            {
                var sb = new StringBuilder();
                i++;
                while (i < n)
                {
                    if (sql[i] == '\'') { if (i + 1 < n && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(sql[i++]);
                }
                t = new Token(TK.Str, sb.ToString());
            }
            else if (c == '[' || c == '"')
            {
                // Double quotes always give a name here, while SQL Server reads them as a string
                // when QUOTED_IDENTIFIER is OFF.
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                i++;
                while (i < n)
                {
                    if (sql[i] == close) { if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(sql[i++]);
                }
                t = new Token(TK.QIdent, sb.ToString().TrimEnd(' '));   // SQL Server compares names without trailing blanks
            }
            else if (c == '@')
            {
                int s = i; i++;
                if (i < n && sql[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$' || sql[i] == '@')) i++;
                t = new Token(TK.Var, sql.Substring(s, i - s));
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                int s = i;
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(sql[i])) i++;
                }
                else
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2; while (i < n && char.IsDigit(sql[i])) i++;
                    }
                }
                t = new Token(TK.Num, sql.Substring(s, i - s));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int s = i;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$' || sql[i] == '@')) i++;
                t = new Token(TK.Word, sql.Substring(s, i - s));
            }
            else if (c == '(') { t = new Token(TK.LParen, "("); i++; }
            else if (c == ')') { t = new Token(TK.RParen, ")"); i++; }
            else if (c == ',') { t = new Token(TK.Comma, ","); i++; }
            else if (c == '.') { t = new Token(TK.Dot, "."); i++; }
            else if (c == ';') { t = new Token(TK.Semi, ";"); i++; }
            else
            {
                string two = i + 1 < n ? sql.Substring(i, 2) : null;
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||" or "+=" or "-=" or "*=" or "/=" or "::")
                {
                    t = new Token(TK.Op, two); i += 2;
                }
                else { t = new Token(TK.Op, c.ToString()); i++; }
            }
            t.Space = space;
            space = false;
            list.Add(t);
        }
        return list;
    }

    public static string QuoteIdent(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    public static string QuoteString(string s) => "'" + s.Replace("'", "''") + "'";

    static readonly HashSet<string> PgOnlyReserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "analyse", "analyze", "array", "asymmetric", "both", "do", "initially", "lateral", "leading", "limit",
        "localtime", "localtimestamp", "offset", "only", "placing", "returning", "symmetric", "trailing",
        "variadic", "window", "binary", "collation", "concurrently", "freeze", "ilike", "notnull", "overlaps",
        "similar", "tablesample", "verbose", "deferrable", "current_catalog", "current_role", "false", "true",
    };

    static bool WordLike(Token t) => t.Kind is TK.Word or TK.QIdent or TK.Str or TK.Num or TK.Var;

    /// <summary>PostgreSQL text of tokens: names in brackets become quoted lower-case names.</summary>
    public static string Render(IList<Token> tokens)
    {
        var sb = new StringBuilder();
        Token prev = null;
        for (int i = 0; i < tokens.Count; i++)
        {
            var t = tokens[i];
            if (prev != null && (t.Space || (WordLike(prev) && WordLike(t)) || (prev.Kind == TK.Op && t.Kind == TK.Op)))
                sb.Append(' ');
            if (t.Raw) sb.Append(t.Text);
            else switch (t.Kind)
            {
                case TK.QIdent: sb.Append(QuoteIdent(t.Text)); break;
                case TK.Str: sb.Append(QuoteString(t.Text)); break;
                case TK.Word:
                    bool call = i + 1 < tokens.Count && tokens[i + 1].Kind == TK.LParen;
                    bool plain = t.Text.All(ch => ch < 128 && (char.IsLetterOrDigit(ch) || ch == '_'));
                    if (!plain || (PgOnlyReserved.Contains(t.Text) && !call)) sb.Append(QuoteIdent(t.Text));
                    else sb.Append(t.Text);
                    break;
                default: sb.Append(t.Text); break;
            }
            prev = t;
        }
        return sb.ToString();
    }

    /// <summary>Index of the parenthesis closing the one at <paramref name="open"/>.</summary>
    public static int Close(IList<Token> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Kind == TK.LParen) depth++;
            else if (t[i].Kind == TK.RParen) { depth--; if (depth == 0) return i; }
        }
        return t.Count - 1;
    }

    /// <summary>Splits tokens at commas outside parentheses.</summary>
    public static List<List<Token>> SplitCommas(IList<Token> t, int from, int to)
    {
        var parts = new List<List<Token>>();
        var cur = new List<Token>();
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].Kind == TK.LParen) depth++;
            else if (t[i].Kind == TK.RParen) depth--;
            if (depth == 0 && t[i].Kind == TK.Comma) { parts.Add(cur); cur = new List<Token>(); continue; }
            cur.Add(t[i]);
        }
        parts.Add(cur);
        return parts;
    }

    public static Token Raw(string text, bool space = true) => new Token(TK.Word, text, space) { Raw = true };
}
