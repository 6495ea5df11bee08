using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ralmelio.data
{
    /// <summary>
    /// Supply plan items, read from [CItemPlanoAbastecimento] and saved to the SupplyPlanItem
    /// table.
    /// </summary>
    public class ItemPlanoAbastecimento : Base<entities.ItemPlanoAbastecimento>
    {
        #region Contructor

        public ItemPlanoAbastecimento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("SupplyPlanItem", commandBuilder, syncTaskProvider)
        {
        }

        public ItemPlanoAbastecimento()
            : base("SupplyPlanItem")
        {
        }

        #endregion

        protected override string GetQuery()
        {
            return @"
                select *
                    from [CItemPlanoAbastecimento] a (nolock)
                    ";
        }

        /// <summary>
        /// Each column read through the indexer must be in every row, or the dictionary throws
        /// KeyNotFoundException. Only "saldo" is checked first, because it exists only when
        /// QueryAll adds the balance join. Without that column SaldoOrigem is 0, not null. Null
        /// text values become null strings through ?.
        /// </summary>
        protected override List<entities.ItemPlanoAbastecimento> ConvertData(List<Dictionary<string, object>> data)
        {
            //retorno
            var arr = data.Select(item => new entities.ItemPlanoAbastecimento
            {
                ID = item["ID"].ToGuid(),

                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString(),
                    Grupo = new entities.Grupo
                    {
                        ID = item["Produto.Grupo.ID"].ToGuid(),
                        Codigo = item["Produto.Grupo.Codigo"]?.ToString(),
                        Nome = item["Produto.Grupo.Nome"]?.ToString(),
                    },
                    Imagem = new entities.Arquivo
                    {
                        ID = item["Produto.Imagem.ID"].ToGuid(),
                        Url = item["Produto.Imagem.Url"]?.ToString()
                    }
                },

                PlanoAbastecimento = new entities.PlanoAbastecimento
                {
                    ID = item["PlanoAbastecimento.ID"].ToGuid(),
                    Codigo = item["PlanoAbastecimento.Codigo"]?.ToString(),
                    Nome = item["PlanoAbastecimento.Nome"]?.ToString(),
                },

                SaldoLoja = item["SaldoLoja"].ToDouble(0),
                EstoqueCritico = item["EstoqueCritico"].ToDouble(0),
                EstoqueIdeal = item["EstoqueIdeal"].ToDouble(0),
                SaldoOrigem = item.Keys.Any(a => a == "saldo") ? item["saldo"].ToDouble(0) : (double?) 0,
            }).ToList();

            return arr;
        }

        public string QueryAll(entities.ItemPlanoAbastecimento filtro, entities.ItemPlanoAbastecimento filtroDe, entities.ItemPlanoAbastecimento filtroAte)
        {
            var sb = Query;

            var chaves = string.Empty;

            if (filtro != null)
            {
                if (filtro.FilialOrigem != null
                    && filtro.FilialOrigem.Empresa != null
                    && filtro.FilialOrigem.Empresa.ID != Guid.Empty)
                {
                    // The join must be appended before the filters wrap the query, so its columns,
                    // saldo included, reach the outer select. As a left join it keeps items with
                    // no balance row for that company.
                    sb += $@" left join [CSaldoAbastecimento] b on a.[Produto.ID] = b.productid 
                            and b.businessunitid = '{filtro.FilialOrigem.Empresa.ID}' ";
                }

                if (filtro.ID != Guid.Empty) chaves += $" and [ID] = '{filtro.ID}'";

                if (filtro.PlanoAbastecimento != null)
                {
                    if (filtro.PlanoAbastecimento.ID != Guid.Empty) chaves += $" and [PlanoAbastecimento.ID] = '{filtro.PlanoAbastecimento.ID}'";
                    // The plan code is matched as a pattern through ToSqlWildcard. Product code
                    // and name below must match exactly.
                    if (!string.IsNullOrWhiteSpace(filtro.PlanoAbastecimento.Codigo)) chaves += " and [PlanoAbastecimento.Codigo] like '" + filtro.PlanoAbastecimento.Codigo.ToSqlWildcard() + "'";
                }

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID != Guid.Empty) chaves += $" and [Produto.ID] = '{filtro.Produto.ID}'";
                    // Single quotes are doubled so the value stays inside the literal: d'agua
                    // becomes d''agua.
                    if (!string.IsNullOrEmpty(filtro.Produto.Codigo)) chaves += $" and [Produto.Codigo] = '{filtro.Produto.Codigo?.Replace("'", "''")}'";
                    if (!string.IsNullOrEmpty(filtro.Produto.Nome)) chaves += $" and [Produto.Nome] = '{filtro.Produto.Nome?.Replace("'", "''")}'";
                }
            }

            // Every condition starts with " and ", so Substring(5) drops the first prefix: " and
            // [ID] = 'x'" becomes "[ID] = 'x'". Wrapping as sw lets the bracketed dotted names be
            // filtered after the join. With no conditions the query is returned unwrapped.
            if (!string.IsNullOrWhiteSpace(chaves)) sb = string.Concat("select * from (", sb, ") as sw where ", chaves.Substring(5));

            return sb;
        }

        public virtual List<entities.ItemPlanoAbastecimento> GetAll(entities.ItemPlanoAbastecimento filtro, entities.ItemPlanoAbastecimento filtroDe, entities.ItemPlanoAbastecimento filtroAte)
        {
            //montagem do sql
            var sql = QueryAll(filtro, filtroDe, filtroAte);

            //execução
            var data = Command.ExecuteReader(sql);

            //retorno
            var entities = ConvertData(data);
            return entities;
        }

        /// <summary>
        /// With no sort expression the fallback orders by plan code descending, then Sequencia.
        /// </summary>
        public virtual List<entities.ItemPlanoAbastecimento> GetAll(entities.ItemPlanoAbastecimento filtro, entities.ItemPlanoAbastecimento filtroDe, entities.ItemPlanoAbastecimento filtroAte, string sortExpression, int skip, int take)
        {
            //montagem do sql
            var sql = QueryAll(filtro, filtroDe, filtroAte);

            //execução
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("[PlanoAbastecimento.Codigo] desc, Sequencia"), skip, take);

            //retorno
            var entities = ConvertData(data);
            return entities;
        }

        /// <summary>
        /// SQL Server needs the derived table alias sc to accept the count.
        /// </summary>
        public virtual int Count(entities.ItemPlanoAbastecimento filtro, entities.ItemPlanoAbastecimento filtroDe, entities.ItemPlanoAbastecimento filtroAte)
        {
            //montagem do sql
            var sql = $@"select count(0) from ({QueryAll(filtro, filtroDe, filtroAte)}) sc";

            //execução
            var count = Command.ExecuteScalar(sql).ToInt32(0);
            return count;
        }

        /// <summary>
        /// Produto and PlanoAbastecimento must be set, since their IDs are read without a null
        /// check. SaldoLoja and SaldoOrigem are never written. The where item keys the row by ID.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemPlanoAbastecimento entity)
        {
            base.BuildSaveCommand(entity);
            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery
                .AddColumnItem("ID", entity.ID, true)
                .AddColumnItem("ProductID", entity.Produto.ID)
                .AddColumnItem("SupplyPlanID", entity.PlanoAbastecimento.ID)
                .AddColumnItem("IdealStock", entity.EstoqueIdeal)
                .AddColumnItem("CriticalStock", entity.EstoqueCritico);

            fragment.DataQuery
                .AddWhereItem(new PairColumnValue("ID", entity.ID));
        }

        /// <summary>
        /// Grouping runs over the same SQL as GetAll and Count, so all three see the same filtered
        /// rows.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemPlanoAbastecimento filtro, entities.ItemPlanoAbastecimento filtroDe, entities.ItemPlanoAbastecimento filtroAte, String[] expressoes, String[] agrupamentos, String[] ordem)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte);
            var grupos = base.GroupAll(sql, expressoes, agrupamentos, ordem);
            return grupos;
        }
    }
}
