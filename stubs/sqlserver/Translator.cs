// Stand-in for SQL Server (stubs/sqlserver): turns one T-SQL statement (variables already replaced by
// literals) into PostgreSQL. Names are compared without regard to case by writing every name in lower
// case; the spellings seen are kept so that result columns come back as the query or schema wrote them.
namespace SqlServerStandIn;

public sealed class Translator
{
    readonly Catalog _catalog;
    public readonly Dictionary<string, string> Aliases = new(StringComparer.OrdinalIgnoreCase);

    public Translator(Catalog catalog) { _catalog = catalog; }

    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    {
        "nolock", "readuncommitted", "readcommitted", "rowlock", "updlock", "holdlock", "readpast", "tablock",
        "tablockx", "xlock", "paglock", "nowait", "serializable", "repeatableread", "noexpand",
    };

    static readonly HashSet<string> NotAlias = new(StringComparer.OrdinalIgnoreCase)
    {
        "on", "join", "inner", "left", "right", "full", "cross", "outer", "where", "group", "order", "having",
        "with", "union", "except", "intersect", "set", "from", "as", "end", "null", "asc", "desc", "else",
        "then", "and", "or", "not", "is", "distinct", "option", "for", "into", "values", "select", "when", "apply",
    };

    static readonly string[] ListEnd = { "from", "into", "where", "group", "having", "order", "union", "except", "intersect", "option", "for" };

    /// <summary>The PostgreSQL statements for one T-SQL statement (none when it has no effect here).</summary>
    public List<string> Translate(List<Token> t)
    {
        t = Prepare(t);
        if (t.Count == 0) return new List<string>();
        string first = t[0].Lower;
        string second = t.Count > 1 ? t[1].Lower : "";
        var result = new List<string>();
        switch (first)
        {
            case "update": t = Update(t); break;
            case "delete": t = Delete(t); break;
            case "insert":
                if (!t[1].IsWord("into")) t.Insert(1, new Token(TK.Word, "into"));
                for (int i = FindWord(t, 1, t.Count, "values") + 1, depth = 0; i > 0 && i < t.Count; i++)
                {
                    depth += t[i].Kind == TK.LParen ? 1 : t[i].Kind == TK.RParen ? -1 : 0;
                    if (depth == 1 && i + 1 < t.Count && t[i - 1].Kind is TK.LParen or TK.Comma && t[i + 1].Kind is TK.Comma or TK.RParen) t[i] = Blank(t[i]);
                }
                break;
            case "create" or "alter" when second == "table" && first == "create":
                t = CreateTable(t); break;
            case "alter" when second == "table":
                return AlterTable(t);
            case "create" when t.Take(5).Any(x => x.IsWord("index")):
                t = CreateIndex(t); break;
            case "create" or "alter" when second == "view":
                {
                    int asIdx = t.FindIndex(x => x.IsWord("as"));
                    var name = NameOf(t, 2, out _);
                    if (first == "alter") result.Add("drop view if exists " + Lexer.QuoteIdent(name));
                    var body = t.Skip(asIdx + 1).ToList();
                    Expressions(body);
                    result.Add("create view " + Lexer.QuoteIdent(name) + " as " + Lexer.Render(body));
                    return result;
                }
        }
        Expressions(t);
        result.Add(Lexer.Render(t));
        return result;
    }

    /// <summary>Drops dbo., table hints and COLLATE (but for a _CI_AI one), and writes inline table-valued functions out.</summary>
    List<Token> Prepare(List<Token> src)
    {
        var t = new List<Token>(src);
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            if (tk.IsIdent && !tk.Raw && tk.Lower == "dbo" && i + 1 < t.Count && t[i + 1].Kind == TK.Dot)
            {
                t.RemoveRange(i, 2); i--; continue;
            }
            if (tk.Kind == TK.Dot && i + 1 < t.Count && t[i + 1].Kind == TK.Dot)
            {   // db..table
                if (i > 0 && t[i - 1].IsIdent) { t.RemoveRange(i - 1, 3); i -= 2; continue; }
            }
            // Table hints are removed, so the locking and isolation they request do not apply
            // here, unlike SQL Server, which honors them.
            if (tk.Kind == TK.LParen && i + 1 < t.Count && t[i + 1].Kind == TK.Word && Hints.Contains(t[i + 1].Text))
            {
                int c = Lexer.Close(t, i);
                bool all = true;
                for (int j = i + 1; j < c; j++) if (!(t[j].Kind == TK.Comma || (t[j].Kind == TK.Word && Hints.Contains(t[j].Text)))) all = false;
                if (all)
                {
                    int s = i > 0 && t[i - 1].IsWord("with") ? i - 1 : i;
                    bool sp = t[s].Space;
                    t.RemoveRange(s, c - s + 1);
                    if (s < t.Count) t[s] = WithSpace(t[s], true);
                    i = s - 1; continue;
                }
            }
            if (tk.IsWord("collate") && !tk.Raw && i + 1 < t.Count && t[i + 1].Text.EndsWith("_CI_AI", StringComparison.OrdinalIgnoreCase))
            {   // case- and accent-insensitive: the ICU collation each database is given (Catalog.Setup)
                t.RemoveRange(i, 2); t.Insert(i, Lexer.Raw("::text collate _tsql.ci_ai", false)); continue;
            }
            // Any other COLLATE clause is dropped, so the default comparison applies where SQL
            // Server would use the named collation.
            if (tk.IsWord("collate") && !tk.Raw && i + 1 < t.Count) { t.RemoveRange(i, 2); i--; continue; }
        }
        for (int round = 0; round < 8; round++)
        {
            bool changed = false;
            for (int i = 0; i < t.Count - 1; i++)
            {
                if (!t[i].IsIdent || t[i].Raw || t[i + 1].Kind != TK.LParen) continue;
                if (i > 0 && t[i - 1].Kind == TK.Dot) continue;
                var fn = _catalog.GetRoutine(t[i].Text);
                if (fn == null || fn.Kind == "P") continue;
                int c = Lexer.Close(t, i + 1);
                var args = c > i + 2 ? Lexer.SplitCommas(t, i + 2, c) : new List<List<Token>>();
                var body = Lexer.Tokenize(fn.Body);
                var rep = new List<Token>();
                foreach (var b in body)
                {
                    int pi = b.Kind == TK.Var ? fn.Params.FindIndex(p => string.Equals(p.Name, b.Text, StringComparison.OrdinalIgnoreCase)) : -1;
                    if (pi < 0) { rep.Add(b); continue; }
                    var arg = pi < args.Count && !(args[pi].Count == 1 && args[pi][0].IsWord("default")) ? args[pi] : fn.Params[pi].Default ?? new List<Token> { new Token(TK.Word, "null") };
                    rep.Add(new Token(TK.LParen, "(", b.Space));
                    rep.AddRange(arg);
                    rep.Add(new Token(TK.RParen, ")", false));
                }
                rep.Insert(0, new Token(TK.LParen, "(", t[i].Space));
                rep.Add(new Token(TK.RParen, ")", false));
                bool aliased = c + 1 < t.Count && (t[c + 1].IsWord("as") || t[c + 1].Kind == TK.QIdent || (t[c + 1].Kind == TK.Word && !NotAlias.Contains(t[c + 1].Text)));
                if (!aliased && fn.Kind == "IF") rep.Add(new Token(TK.QIdent, fn.Name));
                t.RemoveRange(i, c - i + 1);
                t.InsertRange(i, rep);
                changed = true;
            }
            if (!changed) break;
        }
        return t;
    }

    static Token WithSpace(Token t, bool space) { var c = t.Clone(); c.Space = space; return c; }

    /// <summary>An empty string given as a column's value: text, which a datetime column takes as 1900-01-01 (as SQL Server does).</summary>
    static Token Blank(Token t) => t.Kind == TK.Str && t.Text.Length == 0 ? Lexer.Raw("''::citext", t.Space) : t;

    /// <summary>Function calls, like, select lists and top, throughout the tokens.</summary>
    void Expressions(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            if (tk.Raw) continue;
            if (tk.Kind == TK.Num && tk.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                t[i] = Lexer.Raw("'\\x" + tk.Text.Substring(2) + "'::bytea", tk.Space); continue;
            }
            if (tk.Kind == TK.Op && tk.Text == "!<") { t[i] = new Token(TK.Op, ">=", tk.Space); continue; }
            if (tk.Kind == TK.Op && tk.Text == "!>") { t[i] = new Token(TK.Op, "<=", tk.Space); continue; }
            if (tk.Kind != TK.Word) continue;
            string w = tk.Lower;
            if (w == "like") { t[i] = Lexer.Raw("ilike", tk.Space); continue; }
            if (w == "select") { Select(t, i); continue; }
            if (i + 1 >= t.Count || t[i + 1].Kind != TK.LParen || (i > 0 && t[i - 1].Kind == TK.Dot)) continue;
            int c = Lexer.Close(t, i + 1);
            switch (w)
            {
                case "isnull": t[i] = Lexer.Raw("coalesce", tk.Space); break;
                case "count" when !(c + 1 < t.Count && t[c + 1].IsWord("over")):
                    // count() is an int in T-SQL
                    t.Insert(c + 1, Lexer.Raw("::int", false));
                    break;
                case "char" or "nchar": t[i] = Lexer.Raw("chr", tk.Space); break;
                case "db_name": t[i] = Lexer.Raw("current_database", tk.Space); break;
                case "rand": t[i] = Lexer.Raw("random", tk.Space); break;
                case "ceiling": t[i] = Lexer.Raw("ceil", tk.Space); break;
                case "datepart" or "datename" or "datediff" or "dateadd":
                    if (i + 3 < t.Count && t[i + 2].Kind == TK.Word && t[i + 3].Kind == TK.Comma)
                        t[i + 2] = new Token(TK.Str, t[i + 2].Lower, t[i + 2].Space);
                    if (w == "datediff")
                    {   // a number as a date counts days from 1900-01-01 (datediff(d, 0, x))
                        var a = Lexer.SplitCommas(t, i + 2, c);
                        int pos = i + 2;
                        for (int k = 0; k < a.Count; pos += a[k].Count + 1, k++)
                            if (k > 0 && a[k].Count == 1 && a[k][0].Kind == TK.Num)
                                t[pos] = Lexer.Raw("_tsql.int_to_ts(" + a[k][0].Text + ")", a[k][0].Space);
                    }
                    break;
                case "convert":
                    {
                        var args = Lexer.SplitCommas(t, i + 2, c);
                        if (args.Count < 2) break;
                        string type = MapType(args[0], false);
                        var rep = new List<Token>();
                        string fmt = args.Count > 2 && args[2].Count == 1 && args[2][0].Kind == TK.Num && type == "citext" ? DateStyle(args[2][0].Text) : null;
                        if (fmt != null)
                        {
                            rep.Add(Lexer.Raw("to_char", tk.Space));
                            rep.Add(new Token(TK.LParen, "(", false));
                            rep.AddRange(args[1]);
                            rep.Add(new Token(TK.Comma, ",", false));
                            rep.Add(Lexer.Raw(Lexer.QuoteString(fmt)));
                            rep.Add(Lexer.Raw(")::citext", false));
                        }
                        else
                        {
                            rep.Add(Lexer.Raw("cast", tk.Space));
                            rep.Add(new Token(TK.LParen, "(", false));
                            rep.AddRange(args[1]);
                            rep.Add(Lexer.Raw("as " + type + ")"));
                        }
                        t.RemoveRange(i, c - i + 1);
                        t.InsertRange(i, rep);
                        break;
                    }
                case "cast":
                    {
                        int asIdx = -1, depth = 0;
                        for (int j = i + 1; j <= c; j++)
                        {
                            if (t[j].Kind == TK.LParen) depth++;
                            else if (t[j].Kind == TK.RParen) depth--;
                            else if (depth == 1 && t[j].IsWord("as")) asIdx = j;
                        }
                        if (asIdx < 0) break;
                        string type = MapType(t.GetRange(asIdx + 1, c - asIdx - 1), false);
                        t.RemoveRange(asIdx + 1, c - asIdx - 1);
                        t.Insert(asIdx + 1, Lexer.Raw(type));
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Only these CONVERT styles are mapped. Any other style falls back to a plain cast that
    /// ignores the style, whereas SQL Server formats by it.
    /// </summary>
    static string DateStyle(string style) => style switch
    {
        "103" => "DD/MM/YYYY", "3" => "DD/MM/YY", "101" => "MM/DD/YYYY", "112" => "YYYYMMDD", "111" => "YYYY/MM/DD",
        "120" or "20" => "YYYY-MM-DD HH24:MI:SS", "121" or "21" => "YYYY-MM-DD HH24:MI:SS.MS", "23" => "YYYY-MM-DD",
        "108" or "8" => "HH24:MI:SS", "126" => "YYYY-MM-DD\"T\"HH24:MI:SS.MS", "104" => "DD.MM.YYYY", "105" => "DD-MM-YYYY",
        _ => null,
    };

    /// <summary>One select: top N becomes limit N, [Alias] = expr becomes expr as alias.</summary>
    void Select(List<Token> t, int i)
    {
        int p = i + 1;
        if (p < t.Count && t[p].IsWord("distinct", "all")) p++;
        string limit = null;
        if (p < t.Count && t[p].IsWord("top"))
        {
            int q = p + 1;
            int e;
            if (t[q].Kind == TK.LParen) { e = Lexer.Close(t, q); limit = Lexer.Render(t.GetRange(q, e - q + 1)); }
            else { e = q; limit = t[q].Text; }
            // PERCENT and WITH TIES are dropped. TOP 10 PERCENT returns ten rows here, not ten
            // percent of the rows as in SQL Server, and tied rows past the limit are cut.
            if (e + 1 < t.Count && t[e + 1].IsWord("percent")) e++;
            if (e + 2 < t.Count && t[e + 1].IsWord("with") && t[e + 2].IsWord("ties")) e += 2;
            t.RemoveRange(p, e - p + 1);
        }
        int end = ListEnd_(t, p);
        var items = Lexer.SplitCommas(t, p, end);
        var rep = new List<Token>();
        for (int k = 0; k < items.Count; k++)
        {
            var it = items[k];
            if (k > 0) rep.Add(new Token(TK.Comma, ",", false));
            if (it.Count == 0) continue;
            if (it.Count >= 3 && (it[0].Kind is TK.QIdent or TK.Str || (it[0].Kind == TK.Word && !NotAlias.Contains(it[0].Text))) && it[1].IsOp("=") && !it[0].Raw)
            {
                string alias = it[0].Text;
                Aliases[alias] = alias;
                var expr = it.Skip(2).ToList();
                expr[0] = WithSpace(expr[0], it[0].Space);
                rep.AddRange(expr);
                rep.Add(new Token(TK.Word, "as"));
                rep.Add(new Token(TK.QIdent, alias));
                continue;
            }
            int depth = 0, asAt = -1;
            for (int j = 0; j < it.Count; j++)
            {
                if (it[j].Kind == TK.LParen) depth++;
                else if (it[j].Kind == TK.RParen) depth--;
                else if (depth == 0 && it[j].IsWord("as") && !it[j].Raw) asAt = j;
            }
            var last = it[^1];
            bool colRef = IsColumnRef(it);
            if (asAt >= 0 && asAt + 1 < it.Count)
            {
                Aliases[it[asAt + 1].Text] = it[asAt + 1].Text;
                if (it[asAt + 1].Kind == TK.Str) it[asAt + 1] = new Token(TK.QIdent, it[asAt + 1].Text, it[asAt + 1].Space);
            }
            else if (!colRef && it.Count >= 2 && !last.Raw && (last.Kind == TK.QIdent || (last.Kind == TK.Word && !NotAlias.Contains(last.Text)))
                     && it[^2].Kind is not (TK.Dot or TK.Op))
                Aliases[last.Text] = last.Text;
            else if (!colRef)
            {
                rep.AddRange(it);
                // An unnamed expression column gets the name ?column?, whereas SQL Server sends
                // such a column with an empty name.
                rep.Add(Lexer.Raw("as \"?column?\""));
                continue;
            }
            rep.AddRange(it);
        }
        t.RemoveRange(p, end - p);
        t.InsertRange(p, rep);
        if (limit != null)
        {
            int scope = ScopeEnd(t, i);
            t.Insert(scope, Lexer.Raw("limit " + limit));
        }
    }

    static bool IsColumnRef(List<Token> it)
    {
        for (int j = 0; j < it.Count; j++)
        {
            bool name = j % 2 == 0;
            if (name && !(it[j].IsIdent || it[j].IsOp("*"))) return false;
            if (!name && it[j].Kind != TK.Dot) return false;
        }
        return it.Count % 2 == 1;
    }

    static int ListEnd_(List<Token> t, int p)
    {
        int depth = 0;
        for (int j = p; j < t.Count; j++)
        {
            if (t[j].Kind == TK.LParen) depth++;
            else if (t[j].Kind == TK.RParen) { if (depth == 0) return j; depth--; }
            else if (depth == 0 && t[j].Kind == TK.Semi) return j;
            else if (depth == 0 && t[j].Kind == TK.Word && !t[j].Raw && t[j].IsWord(ListEnd)) return j;
        }
        return t.Count;
    }

    static int ScopeEnd(List<Token> t, int i)
    {
        int depth = 0;
        for (int j = i + 1; j < t.Count; j++)
        {
            if (t[j].Kind == TK.LParen) depth++;
            else if (t[j].Kind == TK.RParen) { if (depth == 0) return j; depth--; }
            else if (depth == 0 && (t[j].Kind == TK.Semi || t[j].IsWord("union", "except", "intersect", "option"))) return j;
        }
        return t.Count;
    }

    // ---- update / delete with from ... join ----

    sealed class FromItem
    {
        public List<Token> Table;   // the table or derived table
        public string Alias;        // lower case, or null
        public Token AliasToken;
        public string Join;         // null for the first; "," or the join words
        public List<Token> On;
    }

    List<FromItem> ParseFrom(List<Token> t, int from, int to)
    {
        var items = new List<FromItem>();
        int i = from;
        string join = null;
        while (i < to)
        {
            var item = new FromItem { Join = join, Table = new List<Token>() };
            if (t[i].Kind == TK.LParen)
            {
                int c = Lexer.Close(t, i);
                item.Table.AddRange(t.GetRange(i, c - i + 1));
                i = c + 1;
            }
            else
            {
                item.Table.Add(t[i++]);
                while (i + 1 < to && t[i].Kind == TK.Dot) { item.Table.Add(t[i]); item.Table.Add(t[i + 1]); i += 2; }
            }
            if (i < to && t[i].IsWord("as")) i++;
            if (i < to && (t[i].Kind == TK.QIdent || (t[i].Kind == TK.Word && !NotAlias.Contains(t[i].Text))))
            {
                item.AliasToken = t[i]; item.Alias = t[i].Lower; i++;
            }
            if (i < to && t[i].IsWord("on"))
            {
                int s = ++i, depth = 0;
                while (i < to)
                {
                    if (t[i].Kind == TK.LParen) depth++;
                    else if (t[i].Kind == TK.RParen) depth--;
                    else if (depth == 0 && (t[i].Kind == TK.Comma || t[i].IsWord("join", "inner", "left", "right", "full", "cross"))) break;
                    i++;
                }
                item.On = t.GetRange(s, i - s);
            }
            items.Add(item);
            if (i >= to) break;
            if (t[i].Kind == TK.Comma) { join = ","; i++; continue; }
            var jw = new List<string>();
            while (i < to && t[i].IsWord("inner", "left", "right", "full", "outer", "cross", "join")) { jw.Add(t[i].Lower); i++; if (jw[^1] == "join") break; }
            join = string.Join(" ", jw);
            if (jw.Count == 0) break;
        }
        return items;
    }

    static int FindWord(List<Token> t, int from, int to, string w)
    {
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].Kind == TK.LParen) depth++;
            else if (t[i].Kind == TK.RParen) depth--;
            else if (depth == 0 && t[i].IsWord(w) && !t[i].Raw) return i;
        }
        return -1;
    }

    /// <summary>Builds "T as a ... [from/using others] where ons and (where)" for update/delete from ... join.</summary>
    bool Flatten(List<FromItem> items, string target, out FromItem targetItem, out List<Token> others, out List<Token> conds)
    {
        targetItem = null; others = new List<Token>(); conds = new List<Token>();
        int idx = items.FindIndex(x => x.Alias == target || (x.Alias == null && x.Table.Count > 0 && x.Table[^1].Lower == target));
        if (idx < 0) return false;
        targetItem = items[idx];
        if (items.Skip(1).Any(x => x.Join is not ("join" or "inner join" or "," or "cross join"))) return false;
        // inner joins only: the target leads, the other tables follow as a list and every ON goes to the WHERE
        for (int k = 0; k < items.Count; k++)
        {
            if (k != idx)
            {
                if (others.Count > 0) others.Add(new Token(TK.Comma, ",", false));
                others.AddRange(items[k].Table);
                if (items[k].AliasToken != null) others.Add(items[k].AliasToken);
            }
            if (items[k].On != null && items[k].On.Count > 0)
            {
                if (conds.Count > 0) conds.Add(new Token(TK.Word, "and"));
                conds.Add(new Token(TK.LParen, "("));
                conds.AddRange(items[k].On);
                conds.Add(new Token(TK.RParen, ")", false));
            }
        }
        return true;
    }

    List<Token> Update(List<Token> t)
    {
        int setIdx = FindWord(t, 1, t.Count, "set");
        if (setIdx < 0) return t;
        int fromIdx = FindWord(t, setIdx, t.Count, "from");
        int whereIdx = FindWord(t, fromIdx > 0 ? fromIdx : setIdx, t.Count, "where");
        int assignEnd = fromIdx > 0 ? fromIdx : whereIdx > 0 ? whereIdx : t.Count;
        var target = t.GetRange(1, setIdx - 1);
        var assigns = new List<Token>();
        foreach (var a in Lexer.SplitCommas(t, setIdx + 1, assignEnd))
        {
            int eq = a.FindIndex(x => x.Kind == TK.Op && (x.Text == "=" || x.Text == "+=" || x.Text == "-="));
            if (eq < 0) { assigns.AddRange(a); continue; }
            var col = a[eq - 1];
            if (assigns.Count > 0) assigns.Add(new Token(TK.Comma, ",", false));
            assigns.Add(WithSpace(col, true));
            if (a[eq].Text != "=")
            {   // col += x  ->  col = col + (x)
                assigns.Add(new Token(TK.Op, "="));
                assigns.Add(col);
                assigns.Add(new Token(TK.Op, a[eq].Text.Substring(0, 1)));
                assigns.Add(new Token(TK.LParen, "("));
                assigns.AddRange(a.Skip(eq + 1));
                assigns.Add(new Token(TK.RParen, ")", false));
            }
            else assigns.AddRange(a.Skip(eq));
            if (a.Count == eq + 2) assigns[^1] = Blank(assigns[^1]);
        }
        var where = whereIdx > 0 ? t.GetRange(whereIdx + 1, t.Count - whereIdx - 1) : new List<Token>();
        var res = new List<Token> { t[0] };
        if (fromIdx < 0)
        {
            res.AddRange(target);
            res.Add(new Token(TK.Word, "set"));
            res.AddRange(assigns);
            if (whereIdx > 0) res.AddRange(t.Skip(whereIdx));
            return res;
        }
        var items = ParseFrom(t, fromIdx + 1, whereIdx > 0 ? whereIdx : t.Count);
        string name = target[^1].Lower;
        if (Flatten(items, name, out var ti, out var others, out var conds))
        {
            res.AddRange(ti.Table);
            if (ti.AliasToken != null) { res.Add(new Token(TK.Word, "as")); res.Add(ti.AliasToken); }
            res.Add(new Token(TK.Word, "set"));
            res.AddRange(assigns);
            if (others.Count > 0) { res.Add(new Token(TK.Word, "from")); res.AddRange(others); }
            AddWhere(res, conds, where);
            return res;
        }
        if (ti != null)
        {
            res.AddRange(ti.Table);
            res.Add(Lexer.Raw("as \"__t\""));
            res.Add(new Token(TK.Word, "set"));
            res.AddRange(assigns);
            res.AddRange(t.GetRange(fromIdx, (whereIdx > 0 ? whereIdx : t.Count) - fromIdx));
            var c = new List<Token> { Lexer.Raw("\"__t\".ctid = " + (ti.AliasToken != null ? Lexer.QuoteIdent(ti.AliasToken.Text) : Lexer.Render(ti.Table)) + ".ctid") };
            AddWhere(res, c, where);
            return res;
        }
        res.AddRange(target);
        res.Add(new Token(TK.Word, "set"));
        res.AddRange(assigns);
        res.AddRange(t.Skip(fromIdx));
        return res;
    }

    static void AddWhere(List<Token> res, List<Token> conds, List<Token> where)
    {
        if (conds.Count == 0 && where.Count == 0) return;
        res.Add(new Token(TK.Word, "where"));
        res.AddRange(conds);
        if (where.Count > 0)
        {
            if (conds.Count > 0) res.Add(new Token(TK.Word, "and"));
            res.Add(new Token(TK.LParen, "("));
            res.AddRange(where);
            res.Add(new Token(TK.RParen, ")", false));
        }
    }

    List<Token> Delete(List<Token> t)
    {
        int i = 1;
        string limit = null;
        if (i < t.Count && t[i].IsWord("top"))
        {
            if (t[i + 1].Kind == TK.LParen) { int c = Lexer.Close(t, i + 1); limit = Lexer.Render(t.GetRange(i + 1, c - i)); i = c + 1; }
            else { limit = t[i + 1].Text; i += 2; }
        }
        if (i < t.Count && t[i].IsWord("from")) i++;
        int tstart = i;
        int fromIdx = FindWord(t, tstart, t.Count, "from");
        int whereIdx = FindWord(t, fromIdx > 0 ? fromIdx : tstart, t.Count, "where");
        var target = t.GetRange(tstart, (fromIdx > 0 ? fromIdx : whereIdx > 0 ? whereIdx : t.Count) - tstart);
        var where = whereIdx > 0 ? t.GetRange(whereIdx + 1, t.Count - whereIdx - 1) : new List<Token>();
        var res = new List<Token> { t[0], new Token(TK.Word, "from") };
        if (fromIdx < 0)
        {
            res.AddRange(target);
            if (limit != null)
            {
                string tbl = Lexer.Render(target);
                res.Add(Lexer.Raw("where ctid in (select ctid from " + tbl));
                if (where.Count > 0) { res.Add(new Token(TK.Word, "where")); res.AddRange(where); }
                res.Add(Lexer.Raw("limit " + limit + ")"));
            }
            else if (whereIdx > 0) res.AddRange(t.Skip(whereIdx));
            return res;
        }
        var items = ParseFrom(t, fromIdx + 1, whereIdx > 0 ? whereIdx : t.Count);
        string name = target[^1].Lower;
        if (Flatten(items, name, out var ti, out var others, out var conds))
        {
            res.AddRange(ti.Table);
            if (ti.AliasToken != null) { res.Add(new Token(TK.Word, "as")); res.Add(ti.AliasToken); }
            if (others.Count > 0) { res.Add(new Token(TK.Word, "using")); res.AddRange(others); }
            AddWhere(res, conds, where);
            return res;
        }
        var tt = ti?.Table ?? target;
        res.AddRange(tt);
        res.Add(Lexer.Raw("as \"__t\" using"));
        res.AddRange(t.GetRange(fromIdx + 1, (whereIdx > 0 ? whereIdx : t.Count) - fromIdx - 1));
        var cc = new List<Token> { Lexer.Raw("\"__t\".ctid = " + (ti?.AliasToken != null ? Lexer.QuoteIdent(ti.AliasToken.Text) : Lexer.Render(tt)) + ".ctid") };
        AddWhere(res, cc, where);
        return res;
    }

    // ---- DDL ----

    /// <summary>The (lower case) name of the object whose name starts at <paramref name="i"/>.</summary>
    public static string NameOf(List<Token> t, int i, out int next)
    {
        string name = t[i].Text;
        next = i + 1;
        while (next + 1 < t.Count && t[next].Kind == TK.Dot) { name = t[next + 1].Text; next += 2; }
        return name;
    }

    public static string MapType(List<Token> tt, bool column)
    {
        if (tt.Count == 0) return "text";
        string name = tt[0].Lower;
        var args = new List<string>();
        if (tt.Count > 1 && tt[1].Kind == TK.LParen)
            args = Lexer.SplitCommas(tt, 2, Lexer.Close(tt, 1)).Select(a => string.Concat(a.Select(x => x.Text)).ToLowerInvariant()).ToList();
        bool num = args.Count > 0 && args.All(a => a.All(char.IsDigit));
        // Character types lose their length here, so a value longer than varchar(n) is stored
        // whole, whereas SQL Server raises a truncation error. A datetime2 with more than six
        // digits of precision gets timestamp's six.
        return name switch
        {
            "uniqueidentifier" => "uuid",
            "bit" => "boolean",
            "tinyint" or "smallint" => "smallint",
            "int" or "integer" => "integer",
            "bigint" => "bigint",
            "decimal" or "numeric" or "dec" => num ? "numeric(" + string.Join(",", args) + ")" : "numeric",
            "money" => "numeric(19,4)",
            "smallmoney" => "numeric(10,4)",
            "float" => num && int.Parse(args[0]) <= 24 ? "real" : "double precision",
            "real" => "real",
            "datetime" => "timestamp(3)",
            "smalldatetime" => "timestamp(0)",
            "datetime2" => num && int.Parse(args[0]) <= 6 ? "timestamp(" + args[0] + ")" : "timestamp",
            "date" => "date",
            "time" => "time",
            "datetimeoffset" => "timestamptz",
            "char" or "nchar" or "varchar" or "nvarchar" or "text" or "ntext" or "sysname" or "xml" or "sql_variant" => "citext",
            "varbinary" or "binary" or "image" or "rowversion" or "timestamp" => "bytea",
            _ => Lexer.Render(tt),
        };
    }

    /// <summary>Length of the type at <paramref name="i"/>: a name and an optional (args).</summary>
    static int TypeLength(List<Token> t, int i)
    {
        if (i >= t.Count) return 0;
        int n = 1;
        if (i + 1 < t.Count && t[i + 1].Kind == TK.LParen) n = Lexer.Close(t, i + 1) - i + 1;
        return n;
    }

    List<Token> ColumnDef(List<Token> d)
    {
        var res = new List<Token> { d[0] };
        int tl = TypeLength(d, 1);
        if (tl == 0) return d;
        if (d[1].IsWord("as")) return d; // computed column: left as written
        res.Add(Lexer.Raw(MapType(d.GetRange(1, tl), true)));
        for (int i = 1 + tl; i < d.Count; i++)
        {
            var x = d[i];
            if (x.IsWord("identity"))
            {
                res.Add(Lexer.Raw("generated by default as identity"));
                if (i + 1 < d.Count && d[i + 1].Kind == TK.LParen) i = Lexer.Close(d, i + 1);
                continue;
            }
            if (x.IsWord("rowguidcol", "clustered", "nonclustered", "sparse")) continue;
            if (x.IsWord("not") && i + 2 < d.Count && d[i + 1].IsWord("for") && d[i + 2].IsWord("replication")) { i += 2; continue; }
            res.Add(x);
        }
        return res;
    }

    List<Token> TableConstraint(List<Token> d)
    {
        var res = new List<Token>();
        for (int i = 0; i < d.Count; i++)
        {
            var x = d[i];
            if (x.IsWord("clustered", "nonclustered", "asc", "desc")) continue;
            if (x.IsWord("with") && i + 1 < d.Count && d[i + 1].Kind == TK.LParen) { i = Lexer.Close(d, i + 1); continue; }
            if (x.IsWord("on") && i + 1 < d.Count && d[i + 1].IsIdent && d[i + 1].Lower == "primary") { i++; continue; }
            if (x.IsWord("with") && i + 1 < d.Count && d[i + 1].IsWord("check", "nocheck")) { i++; continue; }
            if (x.IsWord("not") && i + 2 < d.Count && d[i + 1].IsWord("for") && d[i + 2].IsWord("replication")) { i += 2; continue; }
            res.Add(x);
        }
        return res;
    }

    static bool IsConstraintStart(List<Token> d) => d.Count > 0 && d[0].IsWord("constraint", "primary", "unique", "foreign", "check", "index");

    List<Token> CreateTable(List<Token> t)
    {
        int open = t.FindIndex(x => x.Kind == TK.LParen);
        if (open < 0) return t;
        int close = Lexer.Close(t, open);
        var res = t.GetRange(0, open);
        res.Add(new Token(TK.LParen, "("));
        bool firstDef = true;
        foreach (var d in Lexer.SplitCommas(t, open + 1, close))
        {
            if (d.Count == 0 || d[0].IsWord("index")) continue;
            if (!firstDef) res.Add(new Token(TK.Comma, ",", false));
            firstDef = false;
            res.AddRange(IsConstraintStart(d) ? TableConstraint(d) : ColumnDef(d));
        }
        res.Add(new Token(TK.RParen, ")", false));
        return res;
    }

    List<string> AlterTable(List<Token> t)
    {
        var outp = new List<string>();
        var name = NameOf(t, 2, out int i);
        string head = "alter table " + Lexer.QuoteIdent(name) + " ";
        // WITH CHECK or NOCHECK is skipped, so PostgreSQL validates existing rows when a
        // constraint is added, even where SQL Server would skip that under NOCHECK.
        if (i < t.Count && t[i].IsWord("with") && i + 1 < t.Count && t[i + 1].IsWord("check", "nocheck")) i += 2;
        if (i >= t.Count) return outp;
        // Enabling or disabling a constraint does nothing here, so a constraint SQL Server would
        // stop checking stays enforced.
        if (t[i].IsWord("check", "nocheck")) return outp;      // (no)check constraint x: nothing to do here
        if (t[i].IsWord("add"))
        {
            foreach (var d in Lexer.SplitCommas(t, i + 1, t.Count))
            {
                if (d.Count == 0) continue;
                // add constraint DF default (x) for col
                int forAt = d.FindIndex(x => x.IsWord("for"));
                int defAt = d.FindIndex(x => x.IsWord("default"));
                if (defAt >= 0 && forAt > defAt && (d[0].IsWord("constraint", "default")))
                {
                    var expr = d.GetRange(defAt + 1, forAt - defAt - 1);
                    Expressions(expr);
                    outp.Add(head + "alter column " + Lexer.QuoteIdent(d[forAt + 1].Text) + " set default " + Lexer.Render(expr));
                    continue;
                }
                var def = IsConstraintStart(d) ? TableConstraint(d) : ColumnDef(d);
                Expressions(def);
                outp.Add(head + "add " + Lexer.Render(def));
            }
            return outp;
        }
        if (t[i].IsWord("alter") && i + 1 < t.Count && t[i + 1].IsWord("column"))
        {
            string col = Lexer.QuoteIdent(t[i + 2].Text);
            int tl = TypeLength(t, i + 3);
            outp.Add(head + "alter column " + col + " type " + MapType(t.GetRange(i + 3, tl), true));
            int k = i + 3 + tl;
            if (k < t.Count && t[k].IsWord("not")) outp.Add(head + "alter column " + col + " set not null");
            else if (k < t.Count && t[k].IsWord("null")) outp.Add(head + "alter column " + col + " drop not null");
            return outp;
        }
        var rest = t.Skip(i).ToList();
        Expressions(rest);
        outp.Add(head + Lexer.Render(rest));
        return outp;
    }

    List<Token> CreateIndex(List<Token> t)
    {
        var res = new List<Token>();
        int onAt = FindWord(t, 0, t.Count, "on");
        string table = onAt > 0 ? NameOf(t, onAt + 1, out _) : "";
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            if (x.IsWord("clustered", "nonclustered")) continue;
            if (i > 0 && t[i - 1].IsWord("index") && !x.Raw) { res.Add(new Token(TK.QIdent, table + "_" + x.Text)); continue; }
            if (x.IsWord("with") && i + 1 < t.Count && t[i + 1].Kind == TK.LParen) { i = Lexer.Close(t, i + 1); continue; }
            if (i > onAt && x.IsWord("on") && i + 1 < t.Count && t[i + 1].IsIdent && t[i + 1].Lower == "primary") { i++; continue; }
            res.Add(x);
        }
        return res;
    }
}
