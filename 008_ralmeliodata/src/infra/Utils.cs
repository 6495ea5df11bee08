using System;
using System.Data.SqlClient;

namespace ralmelio.data.infra
{
    /// <summary>
    /// Resolves the code (or name) another system sent for a reference into the local ID.
    /// The second argument names the table. Objects of the class catalogue keep their code and
    /// name in [Object]; the fiscal tables (Tax, TaxOrigin, ...) keep theirs in a Codigo column
    /// (the GetEntityIdByCode family). The Quiet/IsNull forms answer Guid.Empty when nothing is
    /// found; the others refuse the sync item with a BusinessException.
    /// </summary>
    public static class Utils
    {
        public static Guid GetIdByCode(this string code, string tableName)
        {
            return Found(GetIdByCodeQuiet(code, tableName), code, tableName);
        }

        public static Guid GetIdByCode(this string code, string tableName, Guid classId)
        {
            return Found(GetIdByCodeQuiet(code, tableName, classId), code, tableName);
        }

        public static Guid GetIdByCodeQuiet(this string code, string tableName)
        {
            return GetIdByCodeQuiet(code, tableName, Guid.Empty);
        }

        public static Guid GetIdByCodeQuiet(this string code, string tableName, Guid classId)
        {
            return Find("select top 1 a.ID from " + Table(tableName) + " a join [Object] b on b.ID = a.ID where b.Code = @code"
                + (classId == Guid.Empty ? "" : " and b.ClassID = @class"), code, classId);
        }

        public static Guid GetIdByCodeIsNull(this string code, string tableName)
        {
            return GetIdByCodeQuiet(code, tableName);
        }

        public static Guid GetIdByCodeIsNull(this string code, string tableName, Guid classId)
        {
            return GetIdByCodeQuiet(code, tableName, classId);
        }

        /// <summary>The terminal (cashregister) of one business unit, given as text.</summary>
        public static Guid GetIdByCodeIsNull(this string code, string tableName, string businessUnitId)
        {
            return GetIdByCodeAndBusinessUnit(code, tableName, businessUnitId.ToGuid());
        }

        public static Guid GetIdByCodeIgnore(this string code, string tableName, Guid classId, bool ignore)
        {
            return ignore ? GetIdByCodeQuiet(code, tableName, classId) : GetIdByCode(code, tableName, classId);
        }

        public static Guid GetEntityIdByCode(this string code, string tableName)
        {
            return Found(GetEntityIdByCodeQuiet(code, tableName), code, tableName);
        }

        public static Guid GetEntityIdByCodeQuiet(this string code, string tableName)
        {
            return Find("select top 1 ID from " + Table(tableName) + " where Codigo = @code", code, Guid.Empty);
        }

        /// <summary>By name; a type sent with only its code is found by the code as well.</summary>
        public static Guid GetIdByName(this string name, string tableName)
        {
            return GetIdByName(name, tableName, Guid.Empty);
        }

        public static Guid GetIdByName(this string name, string tableName, Guid classId)
        {
            return Find("select top 1 a.ID from " + Table(tableName) + " a join [Object] b on b.ID = a.ID where (b.Name = @code or b.Code = @code)"
                + (classId == Guid.Empty ? "" : " and b.ClassID = @class"), name, classId);
        }

        /// <summary>The terminal (cashregister) with this code in the business unit.</summary>
        public static Guid GetIdByCodeAndBusinessUnit(this string code, string tableName, Guid businessUnitId)
        {
            return Find("select top 1 ID from " + Table(tableName) + " where Code = @code and BusinessUnitID = @class", code, businessUnitId);
        }

        /// <summary>The same lookup as GetIdByCodeAndBusinessUnit; null when there is none.</summary>
        public static Guid? GetIdByCodeAndBusinessPartner(this string code, string tableName, Guid businessUnitId)
        {
            var id = GetIdByCodeAndBusinessUnit(code, tableName, businessUnitId);
            return id == Guid.Empty ? (Guid?)null : id;
        }

        /// <summary>The product variant with this code of the product.</summary>
        public static Guid GetIdByCodeAndProduct(this string code, string tableName, Guid productId)
        {
            return Found(Find("select top 1 ID from " + Table(tableName) + " where Code = @code and ProductID = @class", code, productId), code, tableName);
        }

        static string Table(string tableName)
        {
            return "[" + tableName.Replace("]", "]]") + "]";
        }

        static Guid Found(Guid id, string code, string tableName)
        {
            if (id == Guid.Empty)
                throw new BusinessException($"Registro de código {code} não encontrado em {tableName}.");
            return id;
        }

        static Guid Find(string query, string code, Guid classId)
        {
            if (string.IsNullOrWhiteSpace(code))
                return Guid.Empty;
            using (var connection = new SqlConnection(Command.ConnectionString))
            using (var command = new SqlCommand(query, connection))
            {
                command.Parameters.AddWithValue("@code", code);
                if (query.Contains("@class"))
                    command.Parameters.AddWithValue("@class", classId);
                connection.Open();
                var id = command.ExecuteScalar();
                return id == null || id is DBNull ? Guid.Empty : id.ToGuid();
            }
        }
    }
}
