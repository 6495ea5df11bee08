/*
 * Reads tax classification rows with their IPI rate and filters them by search text, exact fields,
 * and inclusive code or rate ranges. It also builds the save fragment for the TaxClassification
 * table. GetQuery gives the base select and QueryAll adds the conditions. The GetAll and Count
 * overloads run the resulting text through Command, and ConvertData maps each row.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using NCMEntity = ralmelio.entities.NCM;

namespace ralmelio.data
{
    public class NCM : BaseRestrict<NCMEntity>
    {
        /// <summary>
        /// Passes "taxclassification" to the base constructor.
        /// </summary>
        public NCM()
            : base("taxclassification")
        {

        }

        protected override string GetQuery()
        {
            // The nolock hint reads without taking shared locks, so results may include
            // uncommitted changes.
            var query = @"select a.*
                        from [CNCM] a (nolock)
                    ";

            return query;
        }

        protected override List<NCMEntity> ConvertData(List<Dictionary<string, object>> data)
        {
            var list = data.Select(item =>
                new NCMEntity()
                {
                    ID = item["ID"].ToGuid(),
                    Codigo = item["Codigo"]?.ToString(),
                    Nome = item["Nome"]?.ToString(),
                    Descricao = item["Descricao"]?.ToString(),
                    Ativo = item["Ativo"].ToBoolean(),
                    AliquotaIPI = item["AliquotaIPI"].ToDouble()
                }).ToList();

            return list;
        }

        /// <summary>
        /// Each condition begins with " and ", and Substring(5) removes the first one; filtroDe and
        /// filtroAte supply inclusive lower and upper bounds. For example, filtroDe.Codigo "01" and
        /// filtroAte.Codigo "02" give where Codigo &gt;= '01' and Codigo &lt;= '02', which is a
        /// string comparison.
        /// </summary>
        public string QueryAll(string chaves, NCMEntity filtro, NCMEntity filtroDe, NCMEntity filtroAte, List<NCMEntity> filtroEm)
        {
            var sql = this.Query;
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);

                if (filtro.Ativo.HasValue)
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo);

                if (filtro.Codigo.ToHasValue())
                    where += " and Codigo like '" + filtro.Codigo.ToSqlString(true) + "'";

                if (filtro.Nome.ToHasValue())
                    where += " and Nome like '" + filtro.Nome.ToSqlString(true) + "%'";

            }

            if (filtroDe != null)
            {
                if (filtroDe.Codigo.ToHasValue())
                    where += " and Codigo >= '" + filtroDe.Codigo.ToSqlString(true) + "'";

                if (filtroDe.AliquotaIPI.HasValue)
                    where += " and [AliquotaIPI] >= '" + filtroDe.AliquotaIPI.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.Codigo.ToHasValue())
                    where += " and Codigo <= '" + filtroAte.Codigo.ToSqlString(true) + "'";

                if (filtroAte.AliquotaIPI.HasValue)
                    where += " and [AliquotaIPI] <= '" + filtroAte.AliquotaIPI.ToSqlString() + "'";
            }

            if (where.ToHasValue())
                sql = "select * from (" + sql + ") as sw where " + where.Substring(5);

            return sql;
        }

        public List<NCMEntity> GetAll(string chaves, NCMEntity filtro, NCMEntity filtroDe, NCMEntity filtroAte, List<NCMEntity> filtroEm)
        {
            var commandText = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(commandText);
            var list = ConvertData(data);

            return list;
        }

        public List<NCMEntity> GetAll(string chaves, NCMEntity filtro, NCMEntity filtroDe, NCMEntity filtroAte, List<NCMEntity> filtroEm, string sortExpression, int skip, int take)
        {
            var commandText = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Orders by Codigo unless the caller gives a sort.
            var data = Command.ExecuteReader(commandText, sortExpression.ToDefault("Codigo"), skip, take);
            var list = ConvertData(data);

            return list;
        }

        public int Count(string chaves, NCMEntity filtro, NCMEntity filtroDe, NCMEntity filtroAte, List<NCMEntity> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Counts over the same filtered text that GetAll uses.
            var count = Command.ExecuteScalar("select count(0) from (" + query + ") as sc").ToInt32();

            return count;
        }

        public override void BuildSaveCommand(NCMEntity item)
        {
            base.BuildSaveCommand(item);

            // The table name is given directly here rather than taken from TableName.
            var fragment = this.CommandBuilder.AddTableFragment("TaxClassification", this.ChangeKind);

            fragment.DataQuery.AddColumnItem("ID", item.ID, true);
            fragment.DataQuery.AddColumnItem("Active", item.Ativo);
            fragment.DataQuery.AddColumnItem("Code", item.Codigo);
            fragment.DataQuery.AddColumnItem("Description", item.Descricao);
            fragment.DataQuery.AddColumnItem("Name", item.Nome);
            // The written rate comes from item.Rate, while ConvertData fills AliquotaIPI on the
            // read side.
            fragment.DataQuery.AddColumnItem("Rate", item.Rate);

            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }
    }
}
