using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ralmelio.data
{
    public enum Conditional
    {
        Equal
    }

    public enum Logical
    {
        And
    }

    /// <summary>
    /// Monta o comando T-SQL de inserção, atualização ou exclusão de uma tabela, com os valores escritos como literais.
    /// </summary>
    public class DataQuery
    {
        private readonly List<PairColumnValue> _columns = new List<PairColumnValue>();
        private readonly List<Tuple<PairColumnValue, Conditional, Logical>> _where = new List<Tuple<PairColumnValue, Conditional, Logical>>();

        public DataQuery(string tableName)
        {
            this.TableName = tableName;
        }

        public string TableName { get; private set; }

        /// <summary>
        /// isPartOfTheCommand writes the value raw into the SQL, with no quoting and no NULL
        /// handling. isPrimaryKey makes the column a WHERE key when no AddWhereItem is given.
        /// </summary>
        public DataQuery AddColumnItem(string column, object value, bool isPrimaryKey = false, bool isPartOfTheCommand = false)
        {
            this._columns.Add(new PairColumnValue(column, value, isPrimaryKey) { Literal = isPartOfTheCommand });
            return this;
        }

        public DataQuery AddWhereItem(PairColumnValue item, Conditional conditional = Conditional.Equal, Logical logical = Logical.And)
        {
            this._where.Add(Tuple.Create(item, conditional, logical));
            return this;
        }

        public DataQuery AddWhereItem(string column, object value)
        {
            return this.AddWhereItem(new PairColumnValue(column, value));
        }

        public string InsertString()
        {
            // Names and values are emitted in the order they were added, so position i in each
            // list refers to the same column.
            return $"INSERT INTO [{this.TableName}] ({string.Join(", ", this._columns.Select(c => Quote(c.Column)))}) VALUES ({string.Join(", ", this._columns.Select(ToSqlLiteral))})";
        }

        /// <summary>
        /// As colunas chave só entram no SET quando a tabela não tem outras (ex.: [Brand], só com ID).
        /// </summary>
        public string UpdateString()
        {
            // Columns ID (key) and Nome give SET [Nome] = ... WHERE [ID] = .... With only ID as
            // key, the result is SET [ID] = ... WHERE [ID] = ..., which keeps the statement valid.
            var columns = this._columns.Any(c => !c.PK) ? this._columns.Where(c => !c.PK) : this._columns;
            return $"UPDATE [{this.TableName}] SET {string.Join(", ", columns.Select(c => $"{Quote(c.Column)} = {ToSqlLiteral(c)}"))} WHERE {this.WhereString()}";
        }

        public string DeleteString()
        {
            return $"DELETE FROM [{this.TableName}] WHERE {this.WhereString()}";
        }

        /// <summary>
        /// Condição das linhas afetadas: os itens de AddWhereItem ou, sem eles, as colunas chave.
        /// </summary>
        private string WhereString()
        {
            // AddWhereItem items replace the key columns entirely; the two are never combined.
            var items = this._where.Any() ? this._where : this._columns.Where(c => c.PK).Select(c => Tuple.Create(c, Conditional.Equal, Logical.And)).ToList();

            // This keeps UPDATE and DELETE from running without a WHERE clause, which would change
            // every row.
            if (!items.Any())
                throw new DataAccessLayerException($"Não há condição para alterar a tabela '{this.TableName}'.");

            string where = string.Empty;
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    where += $" {items[i - 1].Item3.ToString().ToUpper()} ";
                where += items[i].Item1.Value == null ? $"{Quote(items[i].Item1.Column)} IS NULL" : $"{Quote(items[i].Item1.Column)} = {ToSqlLiteral(items[i].Item1)}";
            }

            return where;
        }

        /// <summary>
        /// The column between brackets; callers that already bracket a dotted name ("[Migrate.Ativo]") keep theirs.
        /// </summary>
        private static string Quote(string column)
        {
            return column.StartsWith("[") ? column : $"[{column}]";
        }

        private static string ToSqlLiteral(PairColumnValue pair)
        {
            // Literal values skip the null check and the quoting below.
            if (pair.Literal)
                return Convert.ToString(pair.Value, CultureInfo.InvariantCulture);

            if (pair.Value == null || pair.Value is DBNull)
                return "NULL";

            switch (pair.Type)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Every numeric type goes through decimal with the invariant culture, so 1.5
                    // prints as 1.5, never 1,5, and never in exponent form. A Single or Double
                    // that is NaN or outside decimal's range throws OverflowException.
                    return Convert.ToDecimal(pair.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case TypeCode.DateTime:
                    // Como ToSqlString, para que a data gravada seja igual à comparada depois (ProdutoImportacao).
                    return "'" + pair.Value.ToSqlString() + "'";
                default:
                    // Booleans, Guids and strings land here; single quotes are doubled, so d'agua
                    // becomes 'd''agua'.
                    return "'" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }
    }
}
