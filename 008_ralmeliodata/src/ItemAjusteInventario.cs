using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for inventory adjustment items; saving an item also queues saves for its
    /// attached positions.
    /// </summary>
    public class ItemAjusteInventario : Base<ralmelio.entities.ItemAjusteInventario>
    {
        public ItemAjusteInventario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ItemAjusteInventario", commandBuilder, syncTaskProvider)
        {
            // The position helper shares this instance's command builder, so position fragments
            // join the same batch as the item.
            this.PosicaoAjusteInventario = new PosicaoAjusteInventario(this.CommandBuilder, this.SyncTaskProvider);
        }

        public ItemAjusteInventario() : base("ItemAjusteInventario")
        {
            this.PosicaoAjusteInventario = new PosicaoAjusteInventario(this.CommandBuilder, this.SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            string sql = @"
                select a.*
                    from [CItemAjusteInventario] a
                ";
            return sql;
        }

        protected override List<ralmelio.entities.ItemAjusteInventario> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new ralmelio.entities.ItemAjusteInventario
            {
                ID = item.GetValue("ID").ToGuid(),

                Inventario = new ralmelio.entities.Inventario()
                {
                    ID = item.GetValue("Inventario.ID").ToGuid(),
                    Codigo = item.GetValue("Inventario.Codigo").ToString(),
                    Nome = item.GetValue("Inventario.Nome").ToString(),                    

                    Filial = new ralmelio.entities.Filial()
                    {
                        Empresa = new ralmelio.entities.Empresa()
                        {
                            ID = item.GetValue("Inventario.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Inventario.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Inventario.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Inventario.Filial.Empresa.CNPJ").ToString(),
                        },
                        CodigoLoja = item.GetValue("Inventario.Filial.CodigoLoja").ToString()
                    },

                    Emissao = item.GetValue("Inventario.Emissao").ToDateTime(),
                },

                Produto = new ralmelio.entities.Produto
                {
                    ID = item.GetValue("Produto.ID").ToGuid(),
                    Codigo = item.GetValue("Produto.Codigo").ToString(),
                    Nome = item.GetValue("Produto.Nome").ToString(),
                    NivelAvaliacao = item.GetValue("Produto.NivelAvaliacao").ToInt32(0)
                },
                Variante = new ralmelio.entities.Variante()
                {
                    ID = item.GetValue("Variante.ID").ToGuid(),
                    Codigo = item.GetValue("Variante.Codigo").ToString(),
                    Nome = item.GetValue("Variante.Nome").ToString()
                },
                Quantidades = new ralmelio.entities.InventarioQuantidades()
                {
                    Contagem = item.GetValue("Quantidades.Contagem").ToInt32(0),
                    EstoqueNaData = item.GetValue("Quantidades.EstoqueNaData").ToInt32(0),
                    Ajuste = item.GetValue("Quantidades.Ajuste").ToInt32(0)
                }                
            }).ToList();
            return result;
        }

        /// <summary>
        /// Builds the search and filter SQL. chaves is matched against product and variant code and
        /// name concatenated, so one key can hit any of the four fields.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.ItemAjusteInventario filtro)
        {
            var sql = GetQuery();
            string where = string.Empty;

            if (chaves.ToHasValue())
                where += " and ([Produto.Codigo] + [Produto.Nome] + [Variante.Codigo] + [Variante.Nome] like '" + chaves.ToSqlSearchKey().Replace("'", "''") + "')";

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue()) where += string.Format(" and [ID] = '{0}'", filtro.ID);
                // The variant checks sit inside the Produto null check and are skipped when
                // filtro.Variante is null.
                if (filtro.Produto != null)
                {
                    if (filtro.Produto.Codigo.ToHasValue()) where += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlWildcard().Replace("'", "''") + "'";
                    if (filtro.Produto.Nome.ToHasValue()) where += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlWildcard().Replace("'", "''") + "'";
                    if (filtro.Variante != null && filtro.Variante.Codigo.ToHasValue()) where += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlWildcard().Replace("'", "''") + "'";
                    if (filtro.Variante != null && filtro.Variante.Nome.ToHasValue()) where += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlWildcard().Replace("'", "''") + "'";
                }

                if (filtro.Inventario != null)
                {
                    if (filtro.Inventario.ID.ToHasValue()) where += string.Format(" and [Inventario.ID] = '{0}'", filtro.Inventario.ID);
                    if (filtro.Inventario.Codigo.ToHasValue()) where += " and [Inventario.Codigo] like '" + filtro.Inventario.Codigo.ToSqlWildcard().Replace("'", "''") + "'";
                }
            }

            if (!string.IsNullOrWhiteSpace(where))
                sql = "select * from (" + sql + ") sw where " + where.Substring(5);

            return sql;
        }

        public virtual List<ralmelio.entities.ItemAjusteInventario> GetAll(string chaves, ralmelio.entities.ItemAjusteInventario filtro)
        {
            var sql = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(sql);
            var entities = ConvertData(data);

            return entities;
        }

        public virtual List<ralmelio.entities.ItemAjusteInventario> GetAll(string chaves, ralmelio.entities.ItemAjusteInventario filtro, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(sql, sortExpression, skip, take);
            var entities = ConvertData(data);

            return entities;
        }

        public virtual int Count(string chaves, ralmelio.entities.ItemAjusteInventario filtro)
        {
            var sql = QueryAll(chaves, filtro);
            sql = "select count(0) from (" + sql + ") sc";

            var count = Command.ExecuteScalar(sql).ToInt32(0);

            return count;
        }

        /// <summary>
        /// The item row is added before the position rows, and each position is linked back to this
        /// item before its own command is built.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.ItemAjusteInventario entity)
        {
            base.BuildSaveCommand(entity);
            TableCommandFragmentGenerator tableFragment = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            // The true argument on ID is passed to AddColumnItem; its meaning depends on that
            // method.
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            
            // An empty Guid is stored as NULL, and a null reference leaves the column out of the
            // command.
            if (entity.Inventario != null) tableFragment.DataQuery.AddColumnItem("[Inventario.ID]", entity.Inventario.ID.ToNullIfEmpty());
            if (entity.Produto != null) tableFragment.DataQuery.AddColumnItem("[Produto.ID]", entity.Produto.ID.ToNullIfEmpty());
            if (entity.Variante != null) tableFragment.DataQuery.AddColumnItem("[Variante.ID]", entity.Variante.ID.ToNullIfEmpty());

            if (entity.Quantidades != null)
            {
                tableFragment.DataQuery.AddColumnItem("[Quantidades.EstoqueNaData]", entity.Quantidades.EstoqueNaData);
                tableFragment.DataQuery.AddColumnItem("[Quantidades.Contagem]", entity.Quantidades.Contagem);
                tableFragment.DataQuery.AddColumnItem("[Quantidades.Ajuste]", entity.Quantidades.Ajuste);

                // The ID where-clause is added only when Quantidades is present; without it the
                // fragment has no where item.
                tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }

            // A null Posicoes list is treated as empty, so an item with no positions still saves.
            foreach (var posicao in (entity.Posicoes ?? new List<ralmelio.entities.PosicaoAjusteInventario>()))
            {
                posicao.ItemAjusteInventario = entity;
                PosicaoAjusteInventario.BuildSaveCommand(posicao);
            }
        }

        public PosicaoAjusteInventario PosicaoAjusteInventario { get; set; }

        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.ItemAjusteInventario filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string sql = QueryAll(chaves, filtro);
            return base.GroupAll(sql, expressoes, agrupamentos, ordem, null);
        }
    }
}
