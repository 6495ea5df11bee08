using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Conversions every part calls on values read from the database, on entity members and on
/// text bound for SQL. In the global namespace: the files calling them share no other using.
/// </summary>
public static class ConversionExtensionMethods
{
    /// <summary>True when the value holds something: text not blank, a Guid not empty, anything else not null.</summary>
    public static bool ToHasValue(this object value)
    {
        if (IsNull(value)) return false;
        if (value is string text) return !string.IsNullOrWhiteSpace(text);
        if (value is Guid guid) return guid != Guid.Empty;
        return true;
    }

    /// <summary>True for null and for a database NULL.</summary>
    public static bool IsNull(this object value) => value == null || value is DBNull;

    /// <summary>The text itself, or the fallback when it is null or blank.</summary>
    public static string ToDefault(this string value, string defaultValue) =>
        string.IsNullOrWhiteSpace(value) ? defaultValue : value;

    public static Guid ToGuid(this object value)
    {
        if (IsNull(value)) return Guid.Empty;
        if (value is Guid guid) return guid;
        return Guid.TryParse(value.ToString(), out guid) ? guid : Guid.Empty;
    }

    public static Guid? ToGuidNullable(this object value) =>
        IsNull(value) ? (Guid?)null : value.ToGuid();

    /// <summary>Null for an empty Guid, so that an unset reference is written as NULL.</summary>
    public static Guid? ToNullIfEmpty(this Guid value) => value == Guid.Empty ? (Guid?)null : value;

    public static Guid? ToNullIfEmpty(this Guid? value) => value == Guid.Empty ? null : value;

    /// <summary>Null for blank text.</summary>
    public static string ToNullIfEmpty(this string value) => string.IsNullOrWhiteSpace(value) ? null : value;

    public static bool ToBoolean(this object value)
    {
        if (IsNull(value)) return false;
        if (value is bool flag) return flag;
        if (value is string text)
        {
            text = text.Trim();
            if (bool.TryParse(text, out flag)) return flag;
            return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var number) && number != 0;
        }
        return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
    }

    public static bool? ToBooleanNullable(this object value) => IsNull(value) ? (bool?)null : value.ToBoolean();

    public static DateTime ToDateTime(this object value, DateTime defaultValue = default(DateTime))
    {
        if (IsNull(value)) return defaultValue;
        if (value is DateTime date) return date;
        return DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : defaultValue;
    }

    public static DateTime? ToDateTimeNullable(this object value) => IsNull(value) ? (DateTime?)null : value.ToDateTime();

    public static decimal ToDecimal(this object value, decimal defaultValue = 0m) =>
        ConvertOr<decimal>(value, defaultValue, (v, c) => System.Convert.ToDecimal(v, c));

    public static decimal? ToDecimalNullable(this object value) => IsNull(value) ? (decimal?)null : value.ToDecimal();

    public static int ToInt32(this object value, int defaultValue = 0) =>
        ConvertOr<int>(value, defaultValue, (v, c) => System.Convert.ToInt32(v is string ? System.Convert.ToDecimal(v, c) : v, c));

    public static int? ToInt32Nullable(this object value) => IsNull(value) ? (int?)null : value.ToInt32();

    public static double ToDouble(this object value, double defaultValue = 0d) =>
        ConvertOr<double>(value, defaultValue, (v, c) => System.Convert.ToDouble(v, c));

    public static double? ToDoubleNullable(this object value) => IsNull(value) ? (double?)null : value.ToDouble();

    public static float ToFloat(this object value, float defaultValue = 0f) =>
        ConvertOr<float>(value, defaultValue, (v, c) => System.Convert.ToSingle(v, c));

    public static float? ToFloatNullable(this object value) => IsNull(value) ? (float?)null : value.ToFloat();

    public static float ToSingle(this object value, float defaultValue = 0f) => value.ToFloat(defaultValue);

    public static float? ToSingleNullable(this object value) => value.ToFloatNullable();

    private static T ConvertOr<T>(object value, T defaultValue, Func<object, IFormatProvider, T> convert)
    {
        if (IsNull(value)) return defaultValue;
        if (value is string text && string.IsNullOrWhiteSpace(text)) return defaultValue;
        // Text as the callers write it: "10.50", or "10,50" where the code, written for a pt-BR
        // server, turns an XML's dots into commas (NotaFiscal.PrepareNew); "2,0000" as an Int32 is 2.
        if (value is string number && !number.Contains(".")) value = number.Replace(',', '.');
        try
        {
            return convert(value is Enum ? System.Convert.ToInt64(value) : value, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
            return defaultValue;
        }
        catch (InvalidCastException)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// The enum member the value names or numbers; the given default when the value is null or
    /// matches no member.
    /// </summary>
    public static T ToEnum<T>(this object value, T defaultValue) where T : struct
    {
        var result = value.ToEnumNullable<T>();
        return result ?? defaultValue;
    }

    public static T ToEnum<T>(this object value) where T : struct => value.ToEnum(default(T));

    public static T? ToEnumNullable<T>(this object value) where T : struct
    {
        if (IsNull(value)) return null;
        object member;
        if (value is string text)
        {
            text = text.Trim();
            if (text.Length == 0) return null;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                member = Enum.ToObject(typeof(T), number);
            else if (Enum.TryParse(text, true, out T parsed))
                member = parsed;
            else
                return null;
        }
        else if (value is T same)
            member = same;
        else
        {
            try
            {
                member = Enum.ToObject(typeof(T), System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException)
            {
                return null;
            }
        }
        return Enum.IsDefined(typeof(T), member) ? (T?)(T)member : null;
    }

    /// <summary>
    /// The value as text for a SQL literal: quotes doubled, dates as yyyy/MM/dd HH:mm:ss.fff,
    /// numbers in the invariant culture. With <paramref name="like"/>, a * typed by the user
    /// becomes the SQL wildcard %.
    /// </summary>
    public static string ToSqlString(this object value, bool like = false)
    {
        if (IsNull(value)) return string.Empty;
        string text;
        if (value is DateTime date)
            text = date.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        else
            text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        text = text.Replace("'", "''");
        return like ? text.Replace('*', '%') : text;
    }

    /// <summary>Text for a like pattern: quotes doubled, * as %.</summary>
    public static string ToSqlWildcard(this string value) => value.ToSqlString(true);

    /// <summary>The words of a free-text search.</summary>
    public static IEnumerable<string> ToSqlKeys(this string value) =>
        (value ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// A like pattern for a free-text search over concatenated columns: every word must appear,
    /// in the order typed, anywhere in the text (search "ana sil" gives '%ana%sil%').
    /// </summary>
    public static string ToSqlSearchKey(this string value) =>
        "%" + string.Concat(value.ToSqlKeys().Select(key => key.ToSqlString(true) + "%"));

    /// <summary>The column of a row read from the database; null when the row lacks it.</summary>
    public static object GetValue(this IDictionary<string, object> row, string key) =>
        row != null && row.TryGetValue(key, out var value) ? value : null;

    /// <summary>The identifiers as the list of an SQL in (...): 'g1','g2'.</summary>
    public static string GetGuidsAsInClause(this IEnumerable<Guid> ids) =>
        string.Join(",", ids.Select(id => "'" + id + "'"));

    public static string Fill(this string format, params object[] args) => string.Format(format, args);

    public static string FormatWith(this string format, params object[] args) => string.Format(format, args);

    public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);

    public static string ToBase64(this string value) =>
        value == null ? null : System.Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

    public static string FromBase64(this string value) =>
        value == null ? null : Encoding.UTF8.GetString(System.Convert.FromBase64String(value));

    /// <summary>SHA-1 of the UTF-8 text, as lower-case hex (password hashes).</summary>
    public static string ToSHA1(this string value)
    {
        if (value == null) return null;
        using (var sha1 = SHA1.Create())
            return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
    }

    public static string RemoverAcentos(this string value)
    {
        if (value == null) return null;
        var text = new StringBuilder();
        foreach (var c in value.Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                text.Append(c);
        return text.ToString().Normalize(NormalizationForm.FormC);
    }

    public static string RemoveDiacritical(this string value) => value.RemoverAcentos();

    public static string ToJustNumbers(this string value) =>
        value == null ? null : new string(value.Where(char.IsDigit).ToArray());

    public static string JsonSerialize(this object value) => JsonConvert.SerializeObject(value);
}
