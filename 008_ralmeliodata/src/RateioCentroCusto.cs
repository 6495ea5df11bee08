using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Reads cost-center splittings from the CRateioCentroCusto view and saves them together with
    /// their items.
    /// </summary>
    public class RateioCentroCusto : BaseObject<entities.RateioCentroCusto>
    {
        #region Constructors

        public RateioCentroCusto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.RateioCentroCusto)
        {
        }

        public RateioCentroCusto()
            : base(Classe.Default.RateioCentroCusto)
        {
        }

        #endregion

        #region Overrides

        protected override string GetQuery()
        {
            return $@"select a.*
                    from [CRateioCentroCusto] a
                ";
        }


        protected override List<entities.RateioCentroCusto> ConvertData(List<Dictionary<string, object>> data)
        {
            // The Dictionary indexer throws KeyNotFoundException if the view lacks a column. The
            // text fields use ?. so that null values stay null.
            var list = data.Select(item => new entities.RateioCentroCusto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
            }).ToList();
            return list;
        }

        #endregion

        #region Methods

        public string QueryAll(string chaves, entities.RateioCentroCusto filtro)
        {
            string query = this.Query;
            string where_items = string.Empty;
            if (!string.IsNullOrWhiteSpace(chaves))
                where_items += $" and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') like '{chaves.ToSqlSearchKey().Replace("'", "''")}')";

            if (filtro != null)
            {
                if (filtro.Ativo != null)
                    where_items += $" and Ativo = '{filtro.Ativo.Value}'";
            }

            if (!string.IsNullOrWhiteSpace(where_items))
                query = $"select * from ({query}) as sw where {where_items.Substring(5)}";
            return query;
        }

        public List<entities.RateioCentroCusto> GetAll(string chaves, entities.RateioCentroCusto RateioCentroCusto)
        {
            var query = QueryAll(chaves, RateioCentroCusto);
            var data = Command.ExecuteReader(query);
            var list = ConvertData(data);
            return list;
        }

        public List<entities.RateioCentroCusto> GetAll(string chaves, entities.RateioCentroCusto RateioCentroCusto, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, RateioCentroCusto);
            // Paged reads sort by ModificadoEm descending unless a sort expression is supplied.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var list = ConvertData(data);
            return list;
        }

        public int Count(string chaves, entities.RateioCentroCusto RateioCentroCusto)
        {
            var where = this.QueryAll(chaves, RateioCentroCusto);
            var query = $"select count(0) from ({where}) sc";
            var count = Command.ExecuteScalar(query).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(entities.RateioCentroCusto entity)
        {
            base.BuildSaveCommand(entity);

            // ChangeKind is read only after the base call. The header fragment writes only ID.
            var RateioCentroCusto = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            RateioCentroCusto.DataQuery.AddColumnItem("ID", entity.ID, true);
            RateioCentroCusto.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Itens list is treated as empty, so the header is saved alone. Each item gets
            // its own change kind from GetChangeKindFor.
            foreach (var item in entity.Itens ?? new List<entities.ItemRateioCentroCusto>())
            {
                var ItemRateioCentroCusto = CommandBuilder.AddTableFragment("CostCenterSplittingItem", GetChangeKindFor("CostCenterSplittingItem", item));
                ItemRateioCentroCusto.DataQuery.AddColumnItem("ID", item.ID, true);
                // Items are linked to the header through entity.ID, not through
                // item.RateioCentroCusto.
                ItemRateioCentroCusto.DataQuery.AddColumnItem("CostCenterSplittingID", entity.ID);
                // A null CentroCusto writes null for CostCenterID.
                ItemRateioCentroCusto.DataQuery.AddColumnItem("CostCenterID", item.CentroCusto?.ID.ToNullIfEmpty());
                ItemRateioCentroCusto.DataQuery.AddColumnItem("Rate", item.PercentualRateio);
                ItemRateioCentroCusto.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
            }
        }

        #endregion


        #region ItemRateioCentroCusto

        private string QueryAllItemRateioCentroCusto
        {
            get
            {
                // The embedded CRLF and spaces are whitespace to SQL and do not affect the query.
                return "select a.*\r\n                        from [CItemRateioCentroCusto] a\r\n                    ";
            }
        }

        public virtual List<entities.ItemRateioCentroCusto> ConvertDataItemRateioCentroCusto(List<Dictionary<string, object>> data)
        {
            var list = data.Select(item => new entities.ItemRateioCentroCusto
            {
                ID = item["ID"].ToGuid(),
                RateioCentroCusto = new entities.RateioCentroCusto
                {
                    ID = item["RateioCentroCusto.ID"].ToGuid(),
                    Codigo = item["RateioCentroCusto.Codigo"].ToString(),
                    Nome = item["RateioCentroCusto.Nome"].ToString(),
                },
                CentroCusto = new entities.CentroCusto
                {
                    ID = item["CentroCusto.ID"].ToGuid(),
                    Codigo = item["CentroCusto.Codigo"].ToString(),
                    Nome = item["CentroCusto.Nome"].ToString(),
                },
                PercentualRateio = item["PercentualRateio"].ToDoubleNullable(),
            }).ToList();
            return list;
        }

        public virtual List<entities.ItemRateioCentroCusto> GetAllItemRateioCentroCusto(Guid rateioCentroCustoID)
        {
            // Returns only the items of one splitting, ordered by largest percentage first.
            var query = $"select * from ({this.QueryAllItemRateioCentroCusto}) as sub where [RateioCentroCusto.ID] = '{rateioCentroCustoID}' order by [PercentualRateio] desc";
            var data = Command.ExecuteReader(query);
            var list = ConvertDataItemRateioCentroCusto(data);
            return list;
        }

        #endregion
    }
}
