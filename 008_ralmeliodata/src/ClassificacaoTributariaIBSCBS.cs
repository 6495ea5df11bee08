using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Reference table read without the GetItem credential join. Rows are saved and matched by the
    /// Codigo and ClassificacaoTributaria pair rather than by ID.
    /// </summary>
    public class ClassificacaoTributariaIBSCBS : BaseRestrict<entities.ClassificacaoTributariaIBSCBS>
    {
        public ClassificacaoTributariaIBSCBS() : base("ClassificacaoTributariaIBSCBS") { }

        /// <summary>
        /// The nolock hint means reads don't wait on writers' locks and may see uncommitted rows.
        /// </summary>
        protected override string GetQuery()
        {
            return @"select a.*
                        from [ClassificacaoTributariaIBSCBS] a (nolock)

                    ";
        }

        /// <summary>
        /// Keeps one row per Codigo, the one holding the group's max(ID). This query replaces the
        /// base query when distinctCST is set.
        /// </summary>
        protected string GetQueryAllCST()
        {
            return @"
			select a.*
                        from [ClassificacaoTributariaIBSCBS] a (nolock)
						where id in
						(
							select max(ID) from [ClassificacaoTributariaIBSCBS] (nolock)
							group by Codigo
						)
                    ";
        }

        /// <summary>
        /// The dictionary indexer throws when a column is missing from the result. Text fields use
        /// ?. so database nulls stay null.
        /// </summary>
        protected override List<entities.ClassificacaoTributariaIBSCBS> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.ClassificacaoTributariaIBSCBS> result = data.Select(item => new entities.ClassificacaoTributariaIBSCBS
                                                        {
                                                            ID = item["ID"].ToGuid(),
                                                            Codigo = item["Codigo"]?.ToString(),
                                                            Descricao = item["Descricao"]?.ToString(),
                                                            ReducaoAliquotaIBS = item["ReducaoAliquotaIBS"].ToDecimal(),
                                                            ReducaoAliquotaCBS = item["ReducaoAliquotaCBS"].ToDecimal(),
                                                            ClassificacaoTributaria = item["ClassificacaoTributaria"]?.ToString(),
                                                            DescricaoClassificacaoTributaria = item["DescricaoClassificacaoTributaria"]?.ToString(),
                                                            Diferimento = item["Diferimento"].ToBoolean(),
                                                            Monofasica = item["Monofasica"].ToBoolean(),
                                                            Ativo = item["Ativo"].ToBoolean()
                                                        }).ToList();
            return result;
        }

        /// <summary>
        /// distinctCST swaps the source to one row per Codigo. The filters below still apply on top
        /// of either source.
        /// </summary>
        public string QueryAll(string chaves, entities.ClassificacaoTributariaIBSCBS filtro, entities.ClassificacaoTributariaIBSCBS filtroDe, entities.ClassificacaoTributariaIBSCBS filtroAte, List<entities.ClassificacaoTributariaIBSCBS> filtroEm, bool distinctCST)
        {
            string query = Query;

            if (distinctCST) query = GetQueryAllCST();

            string sql2 = string.Empty;

            // Codigo is not coalesced, so a row with a null Codigo never matches the keys.
            if (!String.IsNullOrWhiteSpace(chaves))
                sql2 += string.Format(" and (Codigo  + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());
            if (filtro != null)
            {
                // ID is compared only when it has a value. An empty ID applies no ID filter.
                if (filtro.ID.ToHasValue()) sql2 += string.Format(" and ID = '{0}'", filtro.ID);
                // A null Ativo means no filter. True and False format as 'True' and 'False', which
                // SQL Server converts to bit 1 and 0.
                if (filtro.Ativo != null) sql2 += string.Format(" and Ativo = '{0}'", filtro.Ativo);
                // Codigo gets no trailing %, so it matches the whole value unless the input
                // carries wildcards. The fields below are prefix matches.
                if (filtro.Codigo.ToHasValue()) sql2 += string.Format(" and Codigo like '{0}'", filtro.Codigo.ToSqlString(true));
                if (filtro.Descricao.ToHasValue()) sql2 += string.Format(" and Descricao like '{0}%'", filtro.Descricao.ToSqlString(true));
                if (filtro.ClassificacaoTributaria.ToHasValue()) sql2 += string.Format(" and ClassificacaoTributaria like '{0}%'", filtro.ClassificacaoTributaria.ToSqlString(true));
                if (filtro.DescricaoClassificacaoTributaria.ToHasValue()) sql2 += string.Format(" and DescricaoClassificacaoTributaria like '{0}%'", filtro.DescricaoClassificacaoTributaria.ToSqlString(true));
            }
            // Substring(5) removes the first " and ". For example, " and ID = 'x'" becomes "ID =
            // 'x'".
            if (sql2.ToHasValue())
                query = "select * from (" + query + ") as sw where " + sql2.Substring(5);
            return query;
        }

        public List<entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, entities.ClassificacaoTributariaIBSCBS filtro, entities.ClassificacaoTributariaIBSCBS filtroDe, entities.ClassificacaoTributariaIBSCBS filtroAte, List<entities.ClassificacaoTributariaIBSCBS> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm, false);

            var data = Command.ExecuteReader(query);
            var result = this.ConvertData(data);

            return result;
        }

        /// <summary>
        /// Paged list with one row per Codigo, sorted by Codigo then ClassificacaoTributaria when
        /// no sort is given.
        /// </summary>
        public List<entities.ClassificacaoTributariaIBSCBS> GetDistinct(string chaves, entities.ClassificacaoTributariaIBSCBS filtro, entities.ClassificacaoTributariaIBSCBS filtroDe, entities.ClassificacaoTributariaIBSCBS filtroAte, List<entities.ClassificacaoTributariaIBSCBS> filtroEm
        , string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm, true);

            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Codigo, ClassificacaoTributaria"), skip, take);
            var result = ConvertData(data);

            return result;
        }

        public List<entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, entities.ClassificacaoTributariaIBSCBS filtro, entities.ClassificacaoTributariaIBSCBS filtroDe, entities.ClassificacaoTributariaIBSCBS filtroAte, List<entities.ClassificacaoTributariaIBSCBS> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm, false);

            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Codigo, ClassificacaoTributaria"), skip, take);
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Counts with distinctCST false. It totals every matching row, not the one-per-Codigo set
        /// that GetDistinct pages over.
        /// </summary>
        public int Count(string chaves, entities.ClassificacaoTributariaIBSCBS filtro, entities.ClassificacaoTributariaIBSCBS filtroDe, entities.ClassificacaoTributariaIBSCBS filtroAte, List<entities.ClassificacaoTributariaIBSCBS> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm, false);

            var take = Command.ExecuteScalar(String.Format("select count(0) from ({0}) as sc", query)).ToInt32();
            
            return take;
        }

        /// <summary>
        /// Codigo and ClassificacaoTributaria are handed to the base as the identifying pair. The
        /// where clause below matches on the same pair, so changing one must change the other.
        /// </summary>
        public override void BuildSaveCommand(entities.ClassificacaoTributariaIBSCBS item)
        {
            var info = new Dictionary<string, string>();

            info.Add("Codigo", item.Codigo);
            info.Add("ClassificacaoTributaria", item.ClassificacaoTributaria);

            // The base fragments are built before this table's fragment is added.
            base.BuildSaveCommand(info);

            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment("ClassificacaoTributariaIBSCBS", ChangeKind);

            table.DataQuery.AddColumnItem("ID", item.ID, true);
            table.DataQuery.AddColumnItem("Codigo", item.Codigo);
            table.DataQuery.AddColumnItem("Descricao", item.Descricao);
            table.DataQuery.AddColumnItem("Ativo", item.Ativo);
            table.DataQuery.AddColumnItem("ReducaoAliquotaIBS", item.ReducaoAliquotaIBS);
            table.DataQuery.AddColumnItem("ReducaoAliquotaCBS", item.ReducaoAliquotaCBS);
            table.DataQuery.AddColumnItem("ClassificacaoTributaria", item.ClassificacaoTributaria);
            table.DataQuery.AddColumnItem("DescricaoClassificacaoTributaria", item.DescricaoClassificacaoTributaria);
            table.DataQuery.AddColumnItem("Diferimento", item.Diferimento);
            table.DataQuery.AddColumnItem("Monofasica", item.Monofasica);

            // The update targets the row whose Codigo and ClassificacaoTributaria both equal the
            // item's values. ID is written, but it is not used to find the row.
            table.DataQuery.AddWhereItem(new PairColumnValue("Codigo", item.Codigo), Conditional.Equal, Logical.And);
            table.DataQuery.AddWhereItem(new PairColumnValue("ClassificacaoTributaria", item.ClassificacaoTributaria), Conditional.Equal);
        }
    }
}
