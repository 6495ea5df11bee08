namespace ralmelio.data
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using ralmelio.entities;

    /// <summary>
    /// Writes to the TransitStoreSKU table and reads from the CTransitoPosicao view. The view is
    /// not restricted by Credentials.
    /// </summary>
    public class PosicaoItemTransito : Base<ralmelio.entities.PosicaoItemTransito>
    {
        public PosicaoItemTransito(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("TransitStoreSKU", commandBuilder, syncTaskProvider) { }

        public PosicaoItemTransito()
            : base("TransitStoreSKU") { }

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CTransitoPosicao] a
                ";
        }

        protected override List<ralmelio.entities.PosicaoItemTransito> ConvertData(List<Dictionary<string, object>> data)
        {
            // Item.Produto and Item.Variante are read from the SKU columns, so they always equal
            // SKU.Produto and SKU.Variante. Only Item.ID comes from the Transito columns.
            var ret = data.Select(item => new ralmelio.entities.PosicaoItemTransito
            {
                ID = item.GetValue("ID").ToGuid(),
                Quantidade = item.GetValue("Quantidade").ToDouble(0),
                SKU = new ralmelio.entities.SKU
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
                    Posicao = new ralmelio.entities.Posicao
                    {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                    },
                    Produto = new ralmelio.entities.Produto
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new ralmelio.entities.Variante
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.cODIGO").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                },
                Item = new ralmelio.entities.ItemTransito
                {
                    ID = item.GetValue("Transito.Item.ID").ToGuid(),
                    Produto = new ralmelio.entities.Produto
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new ralmelio.entities.Variante
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                }
            });
            return ret.ToList();
        }

        public string QueryAll(ralmelio.entities.PosicaoItemTransito filtro)
        {
            var ret = GetQuery();
            var filter = string.Empty;
            if (filtro != null)
            {
                // Clauses start with " and ", which is removed from the first one. The Item filter
                // applies only when Item is present and its ID is non-empty. The column is
                // bracketed because its name contains dots.
                if (filtro.ID != Guid.Empty) filter += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro != null && filtro.Item?.ID != Guid.Empty && filtro.Item?.ID != null) filter += string.Format(" and [Transito.Item.ID] = '{0}'", filtro.Item?.ID);
            }
            if (!string.IsNullOrWhiteSpace(filter)) ret = "select * from (" + ret + ") sw where " + filter.Substring(5);
            return ret;
        }

        public virtual List<ralmelio.entities.PosicaoItemTransito> GetAll(ralmelio.entities.PosicaoItemTransito filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);
            var ret = ConvertData(data);
            return ret;
        }

        public virtual List<ralmelio.entities.PosicaoItemTransito> GetAll(ralmelio.entities.PosicaoItemTransito filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var ret = ConvertData(data);
            return ret;
        }

        public virtual int Count(ralmelio.entities.PosicaoItemTransito filtro)
        {
            var query = QueryAll(filtro);
            query = "select count(0) from (" + query + ") sc";
            var ret = Command.ExecuteScalar(query).ToInt32(0);
            return ret;
        }

        public override void BuildSaveCommand(ralmelio.entities.PosicaoItemTransito entity)
        {
            base.BuildSaveCommand(entity);
            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID);
            // Item, SKU and quantity columns are written only when a value is present, so a
            // partial entity leaves those columns out of the fragment.
            if ((entity.Item?.ID).ToHasValue()) fragment.DataQuery.AddColumnItem("TransitStoreItemID", entity.Item.ID);
            if ((entity.SKU?.ID).ToHasValue()) fragment.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID);
            if (entity.Quantidade != null) fragment.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            // CreatedOn is set only on insert, so updates keep the original. ModifiedOn is
            // refreshed on every save. Both use local time.
            if (ChangeKind == ChangeKind.Insert) fragment.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            fragment.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

    }
}
