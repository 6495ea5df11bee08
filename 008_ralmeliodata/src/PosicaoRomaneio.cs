namespace ralmelio.data
{
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Reads rows from the CPosicaoRomaneio view, while saves target the StockIOSKU table named in
    /// the constructors.
    /// </summary>
    public class PosicaoRomaneio : Base<entities.PosicaoRomaneio>
    {
        #region Constructors
        
        public PosicaoRomaneio(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("StockIOSKU", commandBuilder, syncTaskProvider)
        {
            
        }

        public PosicaoRomaneio()
            : base("StockIOSKU")
        {

        }

        #endregion

        #region Overrides

        protected override string GetQuery()
        {
            // The join with dbo.GetItem for the current Credentials keeps only rows whose romaneio
            // ID that function returns. Every filter added in QueryAll applies on top of this
            // restriction.
            return $@"
                select a.* 
                    from [CPosicaoRomaneio] a
                        join dbo.GetItem('{Credentials}') ai on a.[ItemRomaneio.Romaneio.ID] = ai.ID
                ";
        }

        protected override List<entities.PosicaoRomaneio> ConvertData(List<Dictionary<String, Object>> data)
        {
            // Dictionary keys are the view's dotted column names. The nested Item, Romaneio,
            // Produto, Variante, SKU and Posicao objects are always created, even for rows whose
            // IDs are empty.
            var list = data.Select(item => new entities.PosicaoRomaneio
            {
                ID = item.GetValue("ID").ToGuid(),
                Item = new entities.ItemRomaneio {
                    ID = item.GetValue("ItemRomaneio.ID").ToGuid(),
                    Romaneio = new entities.Romaneio
                    {
                        ID = item.GetValue("ItemRomaneio.Romaneio.ID").ToGuid(),
                        Codigo = item.GetValue("ItemRomaneio.Romaneio.Codigo").ToString(),
                        Nome = item.GetValue("ItemRomaneio.Romaneio.Nome").ToString()
                    },
                    Produto = new entities.Produto
                    {
                        ID = item.GetValue("ItemRomaneio.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("ItemRomaneio.Produto.Codigo").ToString(),
                        Nome = item.GetValue("ItemRomaneio.Produto.Nome").ToString()
                    },
                    Variante = new entities.Variante
                    {
                        ID = item.GetValue("ItemRomaneio.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("ItemRomaneio.Variante.Codigo").ToString(),
                        Nome = item.GetValue("ItemRomaneio.Variante.Nome").ToString()
                    },
                },
                SKU = new entities.SKU
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
                    Posicao = new entities.Posicao {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                    },
                   
                },
                Quantidade = item.GetValue("Quantidade").ToDoubleNullable(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTimeNullable(),
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTimeNullable(),
            }).ToList();
            return list;
        }

        private string QueryAll(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte)
        {
            string query = Query;
            string where_items = String.Empty;

            if (filtro != null)
            {
                if (filtro.Item != null)
                {
                    if (filtro.Item.ID.ToHasValue())
                        where_items += $" and [ItemRomaneio.ID] = '{filtro.Item.ID}'";
                }
            }

            if (where_items.ToHasValue())
                query = @"select * from (" + query + ") as sw where " + where_items.Substring(5);
            return query;
        }

        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var list = ConvertData(data);
            return list;
        }

        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var list = ConvertData(data);
            return list;
        }

        public int Count(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte)
        {
            var aux = QueryAll(filtro, filtroDe, filtroAte);
            // Counts the same filtered query that GetAll reads, so the total matches the unpaged
            // result.
            var query = "select count(0) from (" + aux + ") sc";
            var count = Command.ExecuteScalar(query).ToInt32();

            return count;
        }

        public override void BuildSaveCommand(entities.PosicaoRomaneio entity)
        {
            base.BuildSaveCommand(entity);

            var tableCommand  = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableCommand.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null Item or SKU writes a null foreign key.
            tableCommand.DataQuery.AddColumnItem("StockIOItemID", entity.Item?.ID);
            tableCommand.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID);
            tableCommand.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            // Missing timestamps fall back to local DateTime.Now. An existing ModificadoEm is
            // written as given, not refreshed.
            tableCommand.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm ?? DateTime.Now);
            tableCommand.DataQuery.AddColumnItem("ModifiedOn", entity.ModificadoEm ?? DateTime.Now);

            // Restricts the fragment to the single row with this ID.
            tableCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        #endregion
    }
}
