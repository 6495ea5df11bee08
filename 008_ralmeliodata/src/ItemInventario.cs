/*
 * Reads and writes the rows of a single inventory. Reads go through CItemInventario with an
 * optional filter from QueryAll, which GetAll, Count and GroupAll share. Writes go through
 * BuildSaveCommand, which adds an InventoryItem fragment and then passes each position on to
 * PosicaoInventario. When Inventario builds this accessor with its own command builder, item and
 * position fragments join the header's. GetQtty reads one quantity straight from the table.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Accessor for the InventoryItem table.
    /// </summary>
    public class ItemInventario : data.Base<entities.ItemInventario>
    {
        /// <summary>
        /// The base constructor receives the table name "InventoryItem". PosicaoInventario is built
        /// from the base's CommandBuilder, so position fragments share this accessor's builder.
        /// </summary>
        public ItemInventario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("InventoryItem", commandBuilder, syncTaskProvider)
        {
            PosicaoInventario = new PosicaoInventario(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// The base constructor supplies CommandBuilder and SyncTaskProvider before the position
        /// accessor is built from them.
        /// </summary>
        public ItemInventario() : base("InventoryItem")
        {
            PosicaoInventario = new PosicaoInventario(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CItemInventario] a
                ";
        }

        /// <summary>
        /// The parent Inventario is rebuilt only partly, with ID, Codigo, Nome, Emissao and its
        /// company and branch columns, which is enough to show an item without loading the header.
        /// </summary>
        protected override List<entities.ItemInventario> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = from item in data
                        select new entities.ItemInventario()
                        {
                            ID = item.GetValue("ID").ToGuid(),
                            Inventario = new entities.Inventario()
                            {
                                ID = item.GetValue("Inventario.ID").ToGuid(),
                                Codigo = item.GetValue("Inventario.Codigo").ToString(),
                                Nome = item.GetValue("Inventario.Nome").ToString(),
                                Filial = new entities.Filial()
                                {
                                    Empresa = new entities.Empresa()
                                    {
                                        ID = item.GetValue("Inventario.Filial.Empresa.ID").ToGuid(),
                                        Codigo = item.GetValue("Inventario.Filial.Empresa.Codigo").ToString(),
                                        Nome = item.GetValue("Inventario.Filial.Empresa.Nome").ToString(),
                                        CNPJ = item.GetValue("Inventario.Filial.Empresa.CNPJ").ToString()
                                    },
                                    CodigoLoja = item.GetValue("Inventario.Filial.CodigoLoja").ToString()
                                },
                                Emissao = item.GetValue("Inventario.Emissao").ToDateTime()
                            },
                            Sequencia = item.GetValue("Sequencia").ToInt32(),
                            Produto = new entities.Produto()
                            {
                                ID = item.GetValue("Produto.ID").ToGuid(),
                                Codigo = item.GetValue("Produto.Codigo").ToString(),
                                Nome = item.GetValue("Produto.Nome").ToString(),
                                NivelAvaliacao = item.GetValue("Produto.NivelAvaliacao").ToInt32()
                            },
                            Quantidade = item.GetValue("Quantidade").ToInt32(),
                            Variante = new entities.Variante()
                            {
                                ID = item.GetValue("Variante.ID").ToGuid(),
                                Codigo = item.GetValue("Variante.Codigo").ToString(),
                                Nome = item.GetValue("Variante.Nome").ToString()
                            }
                        };

            return query.ToList();
        }

        /// <summary>
        /// The pattern matches Inventario.QueryAll: " and " fragments, Substring(5) to strip the
        /// first, and a wrap as sw when any condition exists.
        /// </summary>
        public string QueryAll(entities.ItemInventario filtro)
        {
            var query = this.GetQuery();
            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(@" and [ID] = '{0}'", filtro.ID);

                // No parent, or a parent with an empty ID, adds no condition.
                if ((filtro?.Inventario?.ID ?? Guid.Empty) != Guid.Empty)
                    where += string.Format(@" and [Inventario.ID] = '{0}'", filtro?.Inventario?.ID ?? Guid.Empty);

                // The parent code must match exactly. Single quotes are doubled so that a value
                // such as O'X stays inside its SQL literal.
                if (!string.IsNullOrEmpty(filtro?.Inventario?.Codigo))
                    where += string.Format(@" and [Inventario.Codigo] = '{0}'", filtro?.Inventario?.Codigo?.Replace("'", "''"));
                
            }
            // With no conditions, the view query is returned without wrapping.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format(@"select * from ({0}) sw where {1}", query, where.Substring(5));

            return query;
        }

        public virtual List<entities.ItemInventario> GetAll(entities.ItemInventario filtro)
        {
            var queryWhere = QueryAll(filtro);

            var data = Command.ExecuteReader(queryWhere);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// sortExpression is passed through as given, with no default order.
        /// </summary>
        public virtual List<entities.ItemInventario> GetAll(entities.ItemInventario filtro, string sortExpression, int skip, int take)
        {
            var queryWhere = QueryAll(filtro);

            var data = Command.ExecuteReader(queryWhere, sortExpression, skip, take);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// The filtered query is wrapped as sc, so the count matches what GetAll would return.
        /// </summary>
        public virtual int Count(entities.ItemInventario filtro)
        {
            var queryWhere = QueryAll(filtro);

            queryWhere = string.Format(@"select count(0) from ({0}) sc", queryWhere);
            var count = Command.ExecuteScalar(queryWhere).ToInt32();
            return count;
        }

        /// <summary>
        /// Reads Qtty for one item ID directly from the InventoryItem table rather than the view.
        /// </summary>
        public int GetQtty(Guid itemInventarioId)
        {
            var querystr = string.Format("SELECT Qtty FROM InventoryItem WHERE ID = '{0}'",
                itemInventarioId);
            var count = Command.ExecuteScalar(querystr).ToInt32();

            return count;
        }
        /// <summary>
        /// The fragment uses this.ChangeKind as it stands after base.BuildSaveCommand. Inventario,
        /// Produto and Variante are used without null checks, so all three must be set;
        /// Inventario.BuildSaveCommand sets Inventario before calling.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemInventario entity)
        {
            base.BuildSaveCommand(entity);

            var tfc = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            tfc.DataQuery.AddColumnItem("ID", entity.ID, true);
            tfc.DataQuery.AddColumnItem("InventoryID", entity.Inventario.ID);
            tfc.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
            tfc.DataQuery.AddColumnItem("ProductID", entity.Produto.ID);
            tfc.DataQuery.AddColumnItem("ProductVariantID", entity.Variante.ID);
            tfc.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
           
            // The update targets the row whose ID matches the item.
            tfc.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Posicoes counts as none. Each position gets its back-reference before its
            // save is built.
            foreach (var item in entity.Posicoes ?? new List<entities.PosicaoInventario>())
            {
                item.ItemInventario = entity;
                this.PosicaoInventario.BuildSaveCommand(item);
            }
        }

        public PosicaoInventario PosicaoInventario { get; set; }

        /// <summary>
        /// Filters as GetAll does, then hands the SQL to the base GroupAll with its last argument
        /// null.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemInventario filtro,
           string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var queryWhere = QueryAll(filtro);

            var items = GroupAll(queryWhere, expressoes, agrupamentos, ordem, null);
            return items;
        }
    }
}
