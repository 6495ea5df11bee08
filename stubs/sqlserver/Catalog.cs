// Stand-in for SQL Server (stubs/sqlserver): what each database holds beyond PostgreSQL's own catalogue:
// the T-SQL procedures and inline functions (kept as T-SQL and run by the interpreter), the spellings of
// names (PostgreSQL keeps them in lower case), and the functions and operators T-SQL code relies on.
using System.Collections.Concurrent;
using Npgsql;

namespace SqlServerStandIn;

public sealed class RParam
{
    public string Name;
    public List<Token> Type;
    public List<Token> Default;
    public bool Output;
}

public sealed class Routine
{
    public string Name;      // as written
    public string Kind;      // P procedure, IF inline table-valued function, FN scalar function returning one expression
    public List<RParam> Params = new();
    public string Body;      // T-SQL

    /// <summary>Reads CREATE/ALTER PROCEDURE|FUNCTION text.</summary>
    public static Routine Parse(List<Token> t)
    {
        int i = 1;
        var r = new Routine { Kind = t[i].IsWord("function") ? "IF" : "P" };
        i++;
        r.Name = Translator.NameOf(t, i, out i);
        bool parens = r.Kind == "IF" || (i < t.Count && t[i].Kind == TK.LParen);
        int end;
        if (parens && i < t.Count && t[i].Kind == TK.LParen) { end = Lexer.Close(t, i); i++; }
        else
        {
            end = i;
            while (end < t.Count && !t[end].IsWord("as", "with")) end++;
        }
        if (end > i)
            foreach (var p in Lexer.SplitCommas(t, i, end))
            {
                if (p.Count == 0) continue;
                var rp = new RParam { Name = p[0].Text };
                int k = 1;
                if (k < p.Count && p[k].IsWord("as")) k++;
                int eq = p.FindIndex(x => x.IsOp("="));
                int tEnd = eq > 0 ? eq : p.Count;
                var type = p.GetRange(k, tEnd - k);
                if (type.Count > 0 && type[^1].IsWord("output", "out")) { rp.Output = true; type.RemoveAt(type.Count - 1); }
                if (type.Count > 0 && type[^1].IsWord("readonly")) type.RemoveAt(type.Count - 1);
                rp.Type = type;
                if (eq > 0)
                {
                    var def = p.Skip(eq + 1).ToList();
                    if (def.Count > 0 && def[^1].IsWord("output", "out")) { rp.Output = true; def.RemoveAt(def.Count - 1); }
                    rp.Default = def;
                }
                r.Params.Add(rp);
            }
        i = parens ? end + 1 : end;
        if (r.Kind == "IF")
        {   // returns table [with ...] as return ( select ... ), or returns <type> as begin return ( ... ) end
            // For FN, the body keeps only what follows the first RETURN, so statements placed
            // before it in BEGIN ... END are dropped, where SQL Server would run them.
            if (i + 1 < t.Count && !t[i + 1].IsWord("table")) r.Kind = "FN";
            int ret = t.FindIndex(i, x => x.IsWord("return"));
            var body = t.Skip(ret + 1).ToList();
            while (body.Count > 0 && (body[^1].Kind == TK.Semi || (r.Kind == "FN" && body[^1].IsWord("end")))) body.RemoveAt(body.Count - 1);
            if (body.Count > 1 && body[0].Kind == TK.LParen && Lexer.Close(body, 0) == body.Count - 1)
                body = body.GetRange(1, body.Count - 2);
            r.Body = Source(body);
        }
        else
        {
            while (i < t.Count && !t[i].IsWord("as")) i++;
            r.Body = Source(t.Skip(i + 1).ToList());
        }
        return r;
    }

    /// <summary>T-SQL text of tokens (kept as T-SQL, not PostgreSQL).</summary>
    public static string Source(IEnumerable<Token> tokens)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var x in tokens)
        {
            sb.Append(' ');
            sb.Append(x.Kind switch
            {
                TK.QIdent => "[" + x.Text.Replace("]", "]]") + "]",
                TK.Str => "N'" + x.Text.Replace("'", "''") + "'",
                _ => x.Text,
            });
        }
        return sb.ToString();
    }
}

/// <summary>
/// The functions in Setup differ from SQL Server in places. user_name() is always 'dbo' and
/// suser_sname() is always 'sa'. datepart weekday counts Sunday as 1 whatever SET DATEFIRST says.
/// object_id ignores its type argument and any schema. sys.objects lists scalar functions as 'IF',
/// not 'FN'. isnumeric accepts only signed digits with an optional fraction, so '.5' or '1e5' give
/// 0, where SQL Server's ISNUMERIC gives 1. datediff counts an unknown part in milliseconds, where
/// SQL Server rejects it.
/// </summary>
public sealed class Catalog
{
    static readonly ConcurrentDictionary<string, Catalog> All = new();
    readonly ConcurrentDictionary<string, Routine> _routines = new(StringComparer.OrdinalIgnoreCase);
    readonly ConcurrentDictionary<string, (string Name, int Rank)> _names = new(StringComparer.OrdinalIgnoreCase);

    public static Catalog For(string database) => All.GetOrAdd(database, _ => new Catalog());

    readonly object _lock = new();
    bool _setUp;
    long _version = -1;

    /// <summary>
    /// Run before each batch: sets the database up when it is new to this process (or made again), and
    /// reloads the procedures, functions and names when another connection has changed them.
    /// </summary>
    public void Refresh(NpgsqlConnection c)
    {
        lock (_lock)
        {
            if (!_setUp || !Convert.ToBoolean(Scalar(c, "select to_regclass('_tsql.state') is not null")))
            {
                Run(c, Setup);
                c.ReloadTypes();
                _setUp = true;
            }
            long v = Convert.ToInt64(Scalar(c, "select version from _tsql.state"));
            if (v == _version) return;
            _routines.Clear();
            _names.Clear();
            using (var cmd = new NpgsqlCommand("select source from _tsql.routines", c))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var rt = Routine.Parse(Lexer.Tokenize(r.GetString(0)));
                    _routines[rt.Name] = rt;
                }
            using (var cmd = new NpgsqlCommand("select lname, name, rank from _tsql.names", c))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) _names[r.GetString(0)] = (r.GetString(1), r.GetInt32(2));
            _version = v;
        }
    }

    static object Scalar(NpgsqlConnection c, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, c);
        return cmd.ExecuteScalar();
    }

    void Changed(NpgsqlConnection c, NpgsqlTransaction tx)
    {
        using var cmd = new NpgsqlCommand("update _tsql.state set version = version + 1 returning version", c, tx);
        _version = Convert.ToInt64(cmd.ExecuteScalar());
    }

    /// <summary>After CREATE/DROP DATABASE: a database made again under the name is set up again.</summary>
    public static void Forget(string database) => All.TryRemove(database, out _);

    static void Run(NpgsqlConnection c, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, c);
        cmd.ExecuteNonQuery();
    }

    public Routine GetRoutine(string name) => name != null && _routines.TryGetValue(name, out var r) ? r : null;

    public void SaveRoutine(NpgsqlConnection c, NpgsqlTransaction tx, Routine r, string source, bool replace)
    {
        if (!replace && _routines.ContainsKey(r.Name))
            throw new TsqlError($"There is already an object named '{r.Name}' in the database.", 2714);
        using var cmd = new NpgsqlCommand("insert into _tsql.routines(name, kind, source) values (lower($1), $2, $3) on conflict (name) do update set kind = excluded.kind, source = excluded.source", c, tx);
        cmd.Parameters.Add(new NpgsqlParameter { Value = r.Name });
        cmd.Parameters.Add(new NpgsqlParameter { Value = r.Kind });
        cmd.Parameters.Add(new NpgsqlParameter { Value = source });
        cmd.ExecuteNonQuery();
        _routines[r.Name] = r;
        Changed(c, tx);
    }

    public bool DropRoutine(NpgsqlConnection c, NpgsqlTransaction tx, string name)
    {
        using var cmd = new NpgsqlCommand("delete from _tsql.routines where name = lower($1)", c, tx);
        cmd.Parameters.Add(new NpgsqlParameter { Value = name });
        cmd.ExecuteNonQuery();
        Changed(c, tx);
        return _routines.TryRemove(name, out _);
    }

    /// <summary>Keeps the spelling of the names a definition uses ([Bracketed] ones win over bare ones).</summary>
    public void RecordNames(NpgsqlConnection c, NpgsqlTransaction tx, IEnumerable<Token> tokens)
    {
        var add = new List<(string, string, int)>();
        foreach (var t in tokens)
        {
            if (t.Raw || !(t.Kind == TK.QIdent || (t.Kind == TK.Word && t.Text.Any(char.IsUpper)))) continue;
            int rank = t.Kind == TK.QIdent ? 2 : 1;
            string l = t.Text.ToLowerInvariant();
            if (_names.TryGetValue(l, out var cur) && cur.Rank >= rank) continue;
            _names[l] = (t.Text, rank);
            add.Add((l, t.Text, rank));
        }
        foreach (var (l, n, r) in add)
        {
            using var cmd = new NpgsqlCommand("insert into _tsql.names(lname, name, rank) values ($1, $2, $3) on conflict (lname) do update set name = excluded.name, rank = excluded.rank", c, tx);
            cmd.Parameters.Add(new NpgsqlParameter { Value = l });
            cmd.Parameters.Add(new NpgsqlParameter { Value = n });
            cmd.Parameters.Add(new NpgsqlParameter { Value = r });
            cmd.ExecuteNonQuery();
        }
        if (add.Count > 0) Changed(c, tx);
    }

    /// <summary>The name a result column goes back under.</summary>
    public string Display(string pgName, Dictionary<string, string> aliases, Dictionary<string, string> query)
    {
        if (pgName == "?column?") return "";
        if (aliases.TryGetValue(pgName, out var a)) return a;
        if (_names.TryGetValue(pgName, out var n)) return n.Name;
        if (query.TryGetValue(pgName, out var q)) return q;
        return pgName;
    }

    /// <summary>Run once in each database: what T-SQL code expects of the server.</summary>
    const string Setup = """
        create extension if not exists citext;
        create schema if not exists _tsql;
        create collation if not exists _tsql.ci_ai (provider = icu, locale = 'und-u-ks-level1', deterministic = false);
        create table if not exists _tsql.routines(name text primary key, kind text not null, source text not null);
        create table if not exists _tsql.names(lname text primary key, name text not null, rank int not null);
        create table if not exists _tsql.state(version bigint not null);
        insert into _tsql.state select 0 where not exists (select 1 from _tsql.state);
        create schema if not exists sys;
        create table if not exists sys.extended_properties(class int not null default 0, class_desc citext not null default 'DATABASE',
            major_id int not null default 0, minor_id int not null default 0, name citext not null, value citext);
        create or replace view sys.objects as
            select c.relname::citext as name, c.oid::int as object_id, (case c.relkind when 'r' then 'U' else 'V' end)::citext as type
              from pg_class c join pg_namespace n on n.oid = c.relnamespace where n.nspname = 'public' and c.relkind in ('r', 'v')
            union all select name::citext, (('x' || substr(md5(name), 1, 7))::bit(28))::int, (case kind when 'P' then 'P' else 'IF' end)::citext from _tsql.routines;
        create or replace view sys.tables as select name, object_id from sys.objects where type = 'U';
        create or replace view sys.views as select name, object_id from sys.objects where type = 'V';
        create or replace view sys.procedures as select name, object_id from sys.objects where type = 'P';
        create or replace function object_id(text, text default null) returns int language sql stable as
            $$ select object_id from sys.objects where name = (regexp_match($1, '([^.\[\]]+)\]?$'))[1]::citext limit 1 $$;
        create or replace function db_id(text default null) returns int language sql stable as
            $$ select oid::int from pg_database where datname = lower(coalesce($1, current_database())) $$;
        update pg_cast set castcontext = 'i' where castsource = 'integer'::regtype and casttarget = 'boolean'::regtype;
        create or replace function getdate() returns timestamp(3) language sql volatile as $$ select clock_timestamp()::timestamp(3) $$;
        create or replace function getutcdate() returns timestamp(3) language sql volatile as $$ select (clock_timestamp() at time zone 'utc')::timestamp(3) $$;
        create or replace function sysdatetime() returns timestamp language sql volatile as $$ select clock_timestamp()::timestamp $$;
        create or replace function newid() returns uuid language sql volatile as $$ select gen_random_uuid() $$;
        create or replace function user_name() returns citext language sql stable as $$ select 'dbo'::citext $$;
        create or replace function suser_sname() returns citext language sql stable as $$ select 'sa'::citext $$;
        create or replace function year(timestamp) returns int language sql immutable as $$ select extract(year from $1)::int $$;
        create or replace function month(timestamp) returns int language sql immutable as $$ select extract(month from $1)::int $$;
        create or replace function day(timestamp) returns int language sql immutable as $$ select extract(day from $1)::int $$;
        create or replace function len(text) returns int language sql immutable as $$ select length(rtrim($1)) $$;
        create or replace function isnumeric(text) returns int language sql immutable as $$ select case when trim($1) ~ '^[-+]?[0-9]+([.][0-9]*)?$' then 1 else 0 end $$;
        create or replace function charindex(text, text) returns int language sql immutable as $$ select strpos(lower($2), lower($1)) $$;
        create or replace function charindex(text, text, int) returns int language sql immutable as
            $$ select case when strpos(lower(substr($2, $3)), lower($1)) = 0 then 0 else strpos(lower(substr($2, $3)), lower($1)) + greatest($3, 1) - 1 end $$;
        create or replace function replicate(text, int) returns text language sql immutable as $$ select repeat($1, $2) $$;
        create or replace function space(int) returns text language sql immutable as $$ select repeat(' ', $1) $$;
        create or replace function round(double precision, int) returns double precision language sql immutable as $$ select round($1::numeric, $2)::double precision $$;
        create or replace function _tsql.part(text) returns text language sql immutable as $$
            select case lower($1) when 'yy' then 'year' when 'yyyy' then 'year' when 'qq' then 'quarter' when 'q' then 'quarter'
              when 'mm' then 'month' when 'm' then 'month' when 'dy' then 'dayofyear' when 'y' then 'dayofyear' when 'dd' then 'day'
              when 'd' then 'day' when 'wk' then 'week' when 'ww' then 'week' when 'dw' then 'weekday' when 'w' then 'weekday'
              when 'hh' then 'hour' when 'mi' then 'minute' when 'n' then 'minute' when 'ss' then 'second' when 's' then 'second'
              when 'ms' then 'millisecond' else lower($1) end $$;
        create or replace function datepart(text, timestamp) returns int language sql immutable as $$
            select case _tsql.part($1) when 'dayofyear' then extract(doy from $2)::int when 'weekday' then extract(dow from $2)::int + 1
              when 'week' then ((extract(doy from $2)::int + extract(dow from date_trunc('year', $2))::int - 1) / 7) + 1
              when 'millisecond' then (extract(milliseconds from $2)::int % 1000)
              when 'second' then floor(extract(second from $2))::int
              else date_part(_tsql.part($1), $2)::int end $$;
        create or replace function datename(text, timestamp) returns citext language sql immutable as $$
            select case _tsql.part($1) when 'month' then trim(to_char($2, 'Month')) when 'weekday' then trim(to_char($2, 'Day'))
              else datepart($1, $2)::text end::citext $$;
        create or replace function datediff(text, timestamp, timestamp) returns int language sql immutable as $$
            select case _tsql.part($1)
              when 'year' then extract(year from $3)::int - extract(year from $2)::int
              when 'quarter' then (extract(year from $3)::int * 4 + extract(quarter from $3)::int) - (extract(year from $2)::int * 4 + extract(quarter from $2)::int)
              when 'month' then (extract(year from $3)::int * 12 + extract(month from $3)::int) - (extract(year from $2)::int * 12 + extract(month from $2)::int)
              when 'day' then $3::date - $2::date
              when 'dayofyear' then $3::date - $2::date
              when 'week' then (($3::date - extract(dow from $3)::int) - ($2::date - extract(dow from $2)::int)) / 7
              when 'hour' then (extract(epoch from date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)::int
              when 'minute' then (extract(epoch from date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)::int
              when 'second' then extract(epoch from date_trunc('second', $3) - date_trunc('second', $2))::int
              else (extract(epoch from $3 - $2) * 1000)::int end $$;
        create or replace function datetimefromparts(int, int, int, int, int, int, int) returns timestamp(3) language sql immutable as
            $$ select make_timestamp($1, $2, $3, $4, $5, $6 + $7 / 1000.0) $$;
        create or replace function datefromparts(int, int, int) returns date language sql immutable as $$ select make_date($1, $2, $3) $$;
        create or replace function eomonth(timestamp) returns date language sql immutable as $$ select (date_trunc('month', $1) + interval '1 month - 1 day')::date $$;
        create or replace function _tsql.int_to_ts(int) returns timestamp language sql immutable as $$ select timestamp '1900-01-01' + make_interval(days => $1) $$;
        drop function if exists datediff(text, int, timestamp);
        drop function if exists datediff(text, timestamp, int);
        create or replace function dateadd(text, int, timestamp) returns timestamp language sql immutable as $$
            select case _tsql.part($1) when 'quarter' then $3 + make_interval(months => 3 * $2) when 'week' then $3 + make_interval(days => 7 * $2)
              when 'weekday' then $3 + make_interval(days => $2) when 'dayofyear' then $3 + make_interval(days => $2)
              when 'millisecond' then $3 + $2 * interval '1 millisecond'
              else $3 + ($2 || ' ' || _tsql.part($1))::interval end $$;
        create or replace function _tsql.text_to_ts(citext) returns timestamp language sql immutable strict as
            $$ select case when trim($1) = '' then timestamp '1900-01-01' else $1::text::timestamp end $$;
        create or replace function _tsql.text_pos(text) returns text language sql immutable as $$ select $1 $$;
        create or replace function _tsql.ts_add_days(timestamp, int) returns timestamp language sql immutable as $$ select $1 + make_interval(days => $2) $$;
        create or replace function _tsql.ts_sub_days(timestamp, int) returns timestamp language sql immutable as $$ select $1 - make_interval(days => $2) $$;
        create or replace function _tsql.uuid_larger(uuid, uuid) returns uuid language sql immutable strict as $$ select case when $2 > $1 then $2 else $1 end $$;
        create or replace function _tsql.uuid_smaller(uuid, uuid) returns uuid language sql immutable strict as $$ select case when $2 < $1 then $2 else $1 end $$;
        create or replace aggregate max(uuid) (sfunc = _tsql.uuid_larger, stype = uuid);
        create or replace aggregate min(uuid) (sfunc = _tsql.uuid_smaller, stype = uuid);
        do $$ declare t text; begin
            foreach t in array array['int2', 'int4', 'int8', 'numeric', 'float8', 'uuid'] loop
                execute format('create or replace function _tsql.like_text(%s, text) returns bool language sql immutable as $f$ select $1::text ilike $2 $f$', t);
                execute format('create or replace function _tsql.not_like_text(%s, text) returns bool language sql immutable as $f$ select $1::text not ilike $2 $f$', t);
                if not exists (select 1 from pg_operator where oprname = '~~*' and oprleft = t::regtype and oprright = 'text'::regtype) then
                    execute format('create operator ~~* (leftarg = %s, rightarg = text, function = _tsql.like_text)', t);
                    execute format('create operator !~~* (leftarg = %s, rightarg = text, function = _tsql.not_like_text)', t);
                end if;
            end loop;
        end $$;
        do $$ begin
            if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 0 and oprright = 'text'::regtype) then
                create operator + (rightarg = text, function = _tsql.text_pos);
            end if;
            if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
                create operator + (leftarg = text, rightarg = text, function = textcat);
            end if;
            if not exists (select 1 from pg_cast where castsource = 'int4'::regtype and casttarget = 'timestamp'::regtype) then
                create cast (int4 as timestamp) with function _tsql.int_to_ts(int);
            end if;
            if not exists (select 1 from pg_cast where castsource = 'citext'::regtype and casttarget = 'timestamp'::regtype) then
                create cast (citext as timestamp) with function _tsql.text_to_ts(citext) as assignment;
            end if;
            if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'timestamp'::regtype and oprright = 'int4'::regtype) then
                create operator + (leftarg = timestamp, rightarg = int4, function = _tsql.ts_add_days);
                create operator - (leftarg = timestamp, rightarg = int4, function = _tsql.ts_sub_days);
            end if;
        end $$;
        """;
}
