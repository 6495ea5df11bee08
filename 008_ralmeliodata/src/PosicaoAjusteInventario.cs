using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using ralmelio.data;

namespace ralmelio.data
{
    /// <summary>
    /// Adjustment positions of an inventory item per SKU, read from CPosicaoAjusteInventario.
    /// </summary>
    public class PosicaoAjusteInventario : Base<ralmelio.entities.PosicaoAjusteInventario>
    {
        public PosicaoAjusteInventario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("PosicaoAjusteInventario", commandBuilder, syncTaskProvider)
        { }
        public PosicaoAjusteInventario() : base("PosicaoAjusteInventario") { }

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CPosicaoAjusteInventario] a
                ";
        }

        /// <summary>
        /// Nested objects are always created, even when their ID columns are empty, so callers get
        /// non-null ItemAjusteInventario, SKU and Quantidades. Quantities use 0 as the fallback
        /// value.
        /// </summary>
        protected override List<ralmelio.entities.PosicaoAjusteInventario> ConvertData(List<Dictionary<string, object>> data)
        {
            var posicoes = data.Select(item => new ralmelio.entities.PosicaoAjusteInventario()
            {
                ID = item.GetValue("ID").ToGuid(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = item.GetValue("CriadoPor.ID").ToGuid(),


                ItemAjusteInventario = new entities.ItemAjusteInventario
                {
                    ID = item.GetValue("ItemAjusteInventario.ID").ToGuid(),


                    Inventario = new entities.Inventario
                    {
                        ID = item.GetValue("ItemAjusteInventario.Inventario.ID").ToGuid(),
                        Codigo = item.GetValue("ItemAjusteInventario.Inventario.Codigo").ToString(),
                        Nome = item.GetValue("ItemAjusteInventario.Inventario.Nome").ToString(),
                        Emissao = item.GetValue("ItemAjusteInventario.Inventario.Emissao").ToDateTime(),
                        Filial = new entities.Filial
                        {
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("ItemAjusteInventario.Inventario.Filial.Empresa.ID").ToGuid(),
                            }
                        },
                    },


                    Produto = new entities.Produto
                    {
                        ID = item.GetValue("ItemAjusteInventario.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("ItemAjusteInventario.Produto.Codigo").ToString(),
                        Nome = item.GetValue("ItemAjusteInventario.Produto.Nome").ToString(),
                    },
                },


                SKU = new entities.SKU
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
                    Posicao = new entities.Posicao
                    {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString(),
                        Ativa = item.GetValue("SKU.Posicao.Ativo").ToBoolean()
                    }
                },


                Quantidades = new entities.InventarioQuantidades
                {
                    Contagem = item.GetValue("Quantidades.Contagem").ToInt32(0),
                    EstoqueNaData = item.GetValue("Quantidades.EstoqueNaData").ToInt32(0),
                    Ajuste = item.GetValue("Quantidades.Ajuste").ToInt32(0),
                }

            }).ToList();

            return posicoes;
        }

        public string QueryAll(ralmelio.entities.PosicaoAjusteInventario filtro)
        {
            var query = GetQuery();
            var where = string.Empty;

            if (filtro != null)
            {
                // Guid.Empty means "no filter" for every ID here.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                // `?.ID` yields null when the reference is missing, and null != Guid.Empty is
                // true. The extra null test keeps a filter without ItemAjusteInventario or SKU
                // from adding a clause.
                if (filtro?.ItemAjusteInventario?.ID != Guid.Empty && filtro?.ItemAjusteInventario?.ID != null)
                    where += string.Format(" and [ItemAjusteInventario.ID] = '{0}'", filtro.ItemAjusteInventario.ID);

                if (filtro?.SKU?.ID != Guid.Empty && filtro?.SKU?.ID != null)
                    where += string.Format(" and [SKU.ID] = '{0}'", filtro.SKU.ID);

            }

            // Clauses start with " and ", and Substring(5) removes the first one before the where
            // of the wrapped query.
            if (!string.IsNullOrWhiteSpace(where))
                query = @"select * from (" + query + @") sw where " + where.Substring(5);

            return query;
        }

        public virtual List<ralmelio.entities.PosicaoAjusteInventario> GetAll(ralmelio.entities.PosicaoAjusteInventario filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);
            var cargas = ConvertData(data);
            return cargas;
        }

        public virtual List<ralmelio.entities.PosicaoAjusteInventario> GetAll(ralmelio.entities.PosicaoAjusteInventario filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            // sortExpression is passed unchanged, because this class supplies no default order.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var cargas = ConvertData(data);
            return cargas;
        }

        /// <summary>
        /// Uses the same filter as GetAll, so the count matches its total without paging.
        /// </summary>
        public virtual int Count(ralmelio.entities.PosicaoAjusteInventario filtro)
        {
            var query = QueryAll(filtro);
            query = @"select count(0) from (" + query + @") sc";
            var cont = Command.ExecuteScalar(query).ToInt32(0);
            return cont;
        }

        public override void BuildSaveCommand(ralmelio.entities.PosicaoAjusteInventario entity)
        {
            base.BuildSaveCommand(entity);

            // Columns for ItemAjusteInventario, SKU and Quantidades are added only when those
            // objects are present. A null part leaves its columns out of the statement.
            var tableGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind).DataQuery;
            tableGenerator.AddColumnItem($"ID", entity.ID);

            if (entity.ItemAjusteInventario != null)
                tableGenerator.AddColumnItem($"[ItemAjusteInventario.ID]", entity.ItemAjusteInventario.ID.ToNullIfEmpty());

            if (entity.SKU != null)
                tableGenerator.AddColumnItem($"[SKU.ID]", entity.SKU.ID.ToNullIfEmpty());

            if (entity.Quantidades != null)
            {
                tableGenerator.AddColumnItem($"[Quantidades.EstoqueNaData]", entity.Quantidades.EstoqueNaData);
                tableGenerator.AddColumnItem($"[Quantidades.Contagem]", entity.Quantidades.Contagem);
                tableGenerator.AddColumnItem($"[Quantidades.Ajuste]", entity.Quantidades.Ajuste);
            }

            // CriadoPor is written as a Guid, matching how ConvertData reads it back.
            tableGenerator.AddColumnItem($"[CriadoPor.ID]", entity.CriadoPor);
            tableGenerator.AddColumnItem($"CriadoEm", entity.CriadoEm);

            tableGenerator.AddWhereItem(new PairColumnValue($"ID", entity.ID));

        }

        /// <summary>
        /// Applies the same filter as GetAll, then hands the filtered query to the inherited
        /// GroupAll with the given expressions, groupings and order.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.PosicaoAjusteInventario filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);
            var data = GroupAll(query, expressoes, agrupamentos, ordem);
            return data;
        }
    }
}
