using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for label print records in the PrintTag table, plus the product lookup that
    /// builds fresh label lines from the catalogue.
    /// </summary>
    public class EtiquetaProduto : Base<entities.EtiquetaProduto>
    {
        public EtiquetaProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("PrintTag", commandBuilder, syncTaskProvider) { }
        public EtiquetaProduto() : base("PrintTag") { }

        protected override string GetQuery()
        {
            // Credentials is passed to string.Format but the text has no placeholder, so it does
            // not change the query.
            return string.Format(@"
                select a.*
                    from [PrintTag] a  
                ", Credentials);
        }

        protected override List<entities.EtiquetaProduto> ConvertData(List<Dictionary<string, object>> data)
        {
            // Desconto is written on save as DescontoProduto and is read back from that column
            // here.
            var res = (from item in data
                       select new entities.EtiquetaProduto
                       {
                           ID = item["ID"].ToGuid(),
                           CodigoBarra = item["CodigoBarra"]?.ToString(),
                           CodigoProduto = item["CodigoProduto"]?.ToString(),
                           Cor = item["Cor"]?.ToString(),
                           Grade = item["Grade"]?.ToString(),
                           Preco = item["Preco"].ToDecimal(),
                           Quantidade = item["Quantidade"].ToInt32(0),
                           Desconto = item["DescontoProduto"].ToDecimalNullable(),
                           NomeProduto = item["NomeProduto"]?.ToString(),
                           Terminal = item["Terminal"]?.ToString(),
                           TipoTecido = item["Tecido"]?.ToString(),
                           Dimensao = item["Dimensao"].ToInt32(),
                           PlanoImpressaoEtiqueta = new entities.PlanoImpressaoEtiqueta { ID = item["LabelPrintJobID"].ToGuid() },
                       }).ToList();

            return res;
        }

        /// <summary>
        /// Builds the filtered list query from the base Query, and Count wraps the same text, so a
        /// list and its count always use the same filter.
        /// </summary>
        public string QueryAll(string chaves, entities.EtiquetaProduto filtro, bool? ativo)
        {
            var sql = Query;
            var criteria = string.Empty;

            // Codigo, Nome and Descricao are concatenated before the like, so one search key can
            // match across the joined text as ToSqlSearchKey shapes it.
            if (!string.IsNullOrWhiteSpace(chaves))
                criteria += $" and (Codigo + Nome + coalesce(Descricao, '') like '{chaves.ToSqlSearchKey()}')";

            // filtro principal
            if (ativo.HasValue)
                criteria += $" and Ativo = '{ativo}'";

            if (filtro is not null)
            {
                // A job whose ID is Guid.Empty counts as no job filter, so an empty plan does not
                // restrict to records with an empty LabelPrintJobID.
                if (filtro.PlanoImpressaoEtiqueta is not null && filtro.PlanoImpressaoEtiqueta.ID != Guid.Empty)
                    criteria += $" and LabelPrintJobID = '{filtro.PlanoImpressaoEtiqueta?.ID}'";

                if (filtro.Quantidade.HasValue)
                {
                    // The test is strictly greater, so a filter of 0 keeps only records with at
                    // least one label left; the number goes in as a quoted literal.
                    criteria += $" and Quantidade > '{filtro.Quantidade}'";
                }
            }

            if (!string.IsNullOrWhiteSpace(criteria))
                sql = $"select * from ({sql}) as sw where {criteria.Substring(5)}";

            return sql;
        }

        public override List<entities.EtiquetaProduto> GetAll(string sortExpression, int skip, int take)
        {
            // With no sort given, the newest modified records come first.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.EtiquetaProduto> GetAll(string chaves, entities.EtiquetaProduto filtro, bool? ativo)
        {
            var query = QueryAll(chaves, filtro, ativo);
            var reader = Command.ExecuteReader(query);
            var res = ConvertData(reader);
            // This overload has no paging and sorts in memory by product name, then colour, then
            // size, so the order ignores ModificadoEm.
            return res.OrderBy(a => a.NomeProduto).ThenBy(a => a.Cor).ThenBy(a => a.Grade).ToList();
        }

        public List<entities.EtiquetaProduto> GetAll(string chaves, entities.EtiquetaProduto filtro, bool? ativo, string sortExpression, int skip, int take)
        {
            // buscar tabela principal
            var query = QueryAll(chaves, filtro, ativo);
            // Sorting and paging are handed to ExecuteReader; the sort defaults to newest modified
            // first, as in the override above.
            var reader = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"),
                                               skip, take);

            var res = ConvertData(reader);
            return res;
        }

        public int Count(string chaves, entities.EtiquetaProduto filtro, bool? ativo)
        {
            // Counts over the unpaged filtered query, so the total is independent of skip and
            // take.
            var sql = $"select count(0) from ({QueryAll(chaves, filtro, ativo)}) sc";
            var res = Command.ExecuteScalar(sql).ToInt32();
            return res;
        }

        public override void BuildSaveCommand(entities.EtiquetaProduto entity)
        {
            base.BuildSaveCommand(entity);

            var master = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            master.DataQuery.AddColumnItem("ID", entity.ID, true);
            master.DataQuery.AddColumnItem("CodigoBarra", entity.CodigoBarra);
            master.DataQuery.AddColumnItem("CodigoProduto", entity.CodigoProduto);
            master.DataQuery.AddColumnItem("Cor", entity.Cor);
            master.DataQuery.AddColumnItem("Grade", entity.Grade);
            master.DataQuery.AddColumnItem("Preco", entity.Preco);
            master.DataQuery.AddColumnItem("Quantidade", entity.Quantidade);
            master.DataQuery.AddColumnItem("DescontoProduto", entity.Desconto);
            master.DataQuery.AddColumnItem("NomeProduto", entity.NomeProduto);
            master.DataQuery.AddColumnItem("Terminal", entity.Terminal);
            // Every save writes StatusImpressao as 0, so saving a record again puts it back to
            // that status whatever it held before.
            master.DataQuery.AddColumnItem("StatusImpressao", 0);
            master.DataQuery.AddColumnItem("Tecido", entity.TipoTecido);
            master.DataQuery.AddColumnItem("Dimensao", entity.Dimensao);
            // PlanoImpressaoEtiqueta is dereferenced without a check, so a record must carry a job
            // before it is saved.
            master.DataQuery.AddColumnItem("LabelPrintJobID", entity.PlanoImpressaoEtiqueta.ID);

            // The ID is both the key column and the where clause, so an update touches only this
            // record.
            master.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
        }

        /// <summary>
        /// Doubling single quotes keeps text values inside their SQL string literal; null passes
        /// through as null.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Finds products by barcode and catalogue filters and returns them as unsaved label lines,
        /// each with qtde labels and a price from the chosen table.
        /// </summary>
        public List<entities.EtiquetaProduto> GetProdutos(string codigoBarra, entities.Produto filtro, Guid? priceTableID, int qtde)
        {

            // The left join keeps products with no price in the table; isnull turns a missing
            // price into 0. Only product-level prices count, with no variant and no grid item.
            var sql = @"      
                          select a.*, c.code CodigoBarra, e.[name] as cor, d.name as Grade,isnull( f.price1, 0 ) preco from cproduto a 
                            join sku b on a.id = b.productid
                            join barcode c on b.ID = c.SKUID
                            join GridOfProductItem d on d.ID = b.GridOfProductItemID
                            join ProductVariant e on e.ID = b.ProductVariantID
                            left join productprice f on f.productid = a.id and f.productvariantid is null and f.griditemid is null and PriceTableID = '{0}'  ";



            // With no price table given, Guid.Empty is used, so the join matches nothing unless
            // such a row exists and every price comes out 0.
            sql = string.Format(sql, priceTableID ?? Guid.Empty);



            var criteria = "";
            // dados principais
            if (codigoBarra.ToHasValue())
                criteria += " and [CodigoBarra] = '" + codigoBarra.Trim().Replace("'", "''") + "'";

            // dados secundários
            if (filtro is not null)
            {
                if (filtro.ID.ToHasValue()) criteria += $" and [ID] = '{filtro.ID}'";
                // Codes use like without a trailing %, so they match exactly unless the caller
                // puts in wildcards; names get a trailing % and match as a prefix.
                if (filtro.Codigo.ToHasValue()) criteria += " and [Codigo] like '" + Escape(filtro.Codigo) + "'";
                if (filtro.Nome.ToHasValue()) criteria += " and [Nome] like '" + Escape(filtro.Nome) + "%'";
                if (filtro.Marca is not null)
                {
                    // Bracketed dotted names such as [Marca.ID] name columns that must exist in
                    // the cproduto rows selected by a.*; the joined query itself does not produce
                    // them.
                    if (filtro.Marca.ID.ToHasValue()) criteria += $" and [Marca.ID] = '{filtro.Marca.ID}'";
                    if (filtro.Marca.Codigo.ToHasValue()) criteria += " and [Marca.Codigo] like '" + Escape(filtro.Marca.Codigo) + "'";
                    if (filtro.Marca.Nome.ToHasValue()) criteria += " and [Marca.Nome] like '" + Escape(filtro.Marca.Nome) + "%'";
                }
                if (!string.IsNullOrWhiteSpace(filtro.Cor))
                {
                    // Colour and size match the aliases cor and Grade from the joined variant and
                    // grid tables, not cproduto columns.
                    criteria += " and [cor] like '" + Escape(filtro.Cor) + "%'";
                }
                if (!string.IsNullOrWhiteSpace(filtro.Tamanho))
                {
                    criteria += " and [Grade] like '" + Escape(filtro.Tamanho) + "%'";
                }
                if (filtro.Colecao is not null)
                {
                    if (filtro.Colecao.ID.ToHasValue()) criteria += $" and [Colecao.ID] = '{filtro.Colecao.ID}'";
                    if (filtro.Colecao.Codigo.ToHasValue()) criteria += " and [Colecao.Codigo] like '" + Escape(filtro.Colecao.Codigo) + "'";
                    if (filtro.Colecao.Nome.ToHasValue()) criteria += " and [Colecao.Nome] like '" + Escape(filtro.Colecao.Nome) + "%'";
                }
                if (filtro.Tipo is not null)
                {
                    if (filtro.Tipo.ID.ToHasValue()) criteria += $" and [Tipo.ID] = '{filtro.Tipo.ID}'";
                    if (filtro.Tipo.Codigo.ToHasValue()) criteria += " and [Tipo.Codigo] like '" + Escape(filtro.Tipo.Codigo) + "'";
                    if (filtro.Tipo.Nome.ToHasValue()) criteria += " and [Tipo.Nome] like '" + Escape(filtro.Tipo.Nome) + "%'";
                }
                if (filtro.Grupo is not null)
                {
                    if (filtro.Grupo.ID.ToHasValue()) criteria += $" and [Grupo.ID] = '{filtro.Grupo.ID}'";
                    if (filtro.Grupo.Codigo.ToHasValue()) criteria += " and [Grupo.Codigo] like '" + Escape(filtro.Grupo.Codigo) + "'";
                    if (filtro.Grupo.Nome.ToHasValue()) criteria += " and [Grupo.Nome] like '" + Escape(filtro.Grupo.Nome) + "%'";
                }
                if (filtro.Subgrupo is not null)
                {
                    if (filtro.Subgrupo.ID.ToHasValue()) criteria += $" and [Subgrupo.ID] = '{filtro.Subgrupo.ID}'";
                    if (filtro.Subgrupo.Codigo.ToHasValue()) criteria += " and [Subgrupo.Codigo] like '" + Escape(filtro.Subgrupo.Codigo) + "'";
                    if (filtro.Subgrupo.Nome.ToHasValue()) criteria += " and [Subgrupo.Nome] like '" + Escape(filtro.Subgrupo.Nome) + "%'";
                }
                if (filtro.Linha is not null)
                {
                    if (filtro.Linha.ID.ToHasValue()) criteria += $" and [Linha.ID] = '{filtro.Linha.ID}'";
                    if (filtro.Linha.Codigo.ToHasValue()) criteria += " and [Linha.Codigo] like '" + Escape(filtro.Linha.Codigo) + "'";
                    if (filtro.Linha.Nome.ToHasValue()) criteria += " and [Linha.Nome] like '" + Escape(filtro.Linha.Nome) + "%'";
                }
                if (filtro.Grade is not null)
                {
                    if (filtro.Grade.ID.ToHasValue()) criteria += $" and [Grade.ID] = '{filtro.Grade.ID}'";
                    if (filtro.Grade.Codigo.ToHasValue()) criteria += " and [Grade.Codigo] like '" + Escape(filtro.Grade.Codigo) + "'";
                    if (filtro.Grade.Nome.ToHasValue()) criteria += " and [Grade.Nome] like '" + Escape(filtro.Grade.Nome) + "%'";
                }
                if (filtro.Composicao is not null)
                {
                    if (filtro.Composicao.ID.ToHasValue()) criteria += $" and [Composicao.ID] = '{filtro.Composicao.ID}'";
                    if (filtro.Composicao.Codigo.ToHasValue()) criteria += " and [Composicao.Codigo] like '" + Escape(filtro.Composicao.Codigo) + "'";
                    if (filtro.Composicao.Nome.ToHasValue()) criteria += " and [Composicao.Nome] like '" + Escape(filtro.Composicao.Nome) + "%'";
                }
                if (filtro.Fabricacao is not null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Fabricacao?.ReferenciaFabricante))
                        criteria += " and [Fabricacao.ReferenciaFabricante] = '" + Escape(filtro.Fabricacao?.ReferenciaFabricante) + "'";

                    if (filtro.Fabricacao.Fornecedor?.Empresa is not null)
                    {
                        // The supplier name goes through ToSqlSearchKey, not Escape, and gets no
                        // extra %, unlike the other name filters.
                        if (filtro.Fabricacao.Fornecedor.Empresa.Nome.ToHasValue()) criteria += " and [Fabricacao.Fornecedor.Empresa.Nome] like '" + filtro.Fabricacao.Fornecedor.Empresa.Nome.ToSqlSearchKey() + "'";
                    }
                }
                // Enum filters compare by their integer value.
                if (filtro.Genero.HasValue) criteria += $" and [Genero] = '{(int)filtro.Genero.Value}'";
                if (filtro.CanalVenda is not null)
                {
                    if (filtro.CanalVenda.Loja.HasValue) criteria += $" and [CanalVenda.Loja] = '{filtro.CanalVenda.Loja.Value}'";
                    if (filtro.CanalVenda.Franquia.HasValue) criteria += $" and [CanalVenda.Franquia] = '{filtro.CanalVenda.Franquia.Value}'";
                    if (filtro.CanalVenda.LojaVirtual.HasValue) criteria += $" and [CanalVenda.LojaVirtual] = '{filtro.CanalVenda.LojaVirtual.Value}'";
                    if (filtro.CanalVenda.AFV.HasValue) criteria += $" and [CanalVenda.AFV] = '{filtro.CanalVenda.AFV.Value}'";
                    if (filtro.CanalVenda.B2B.HasValue) criteria += $" and [CanalVenda.B2B] = '{filtro.CanalVenda.B2B.Value}'";
                }
                if (filtro.Status.HasValue) criteria += $" and [Status] = '{(int)filtro.Status.Value}'";
                if (filtro.Unidade is not null)
                {
                    if (filtro.Unidade.ID.ToHasValue()) criteria += $" and [Unidade.ID] = '{filtro.Unidade.ID}'";
                    if (filtro.Unidade.Codigo.ToHasValue()) criteria += " and [Unidade.Codigo] = '" + Escape(filtro.Unidade.Codigo) + "'";
                    if (filtro.Unidade.Nome.ToHasValue()) criteria += " and [Unidade.Nome] like '" + Escape(filtro.Unidade.Nome) + "%'";
                }
                if (filtro.Fisco is not null)
                {
                    if (filtro.Fisco.NCM is not null)
                    {
                        // In the tax group, codes are equality matched and names prefix matched; a
                        // Guid.Empty ID is treated as not set.
                        if (filtro.Fisco.NCM.ID != Guid.Empty) criteria += $" and [Fisco.NCM.ID] = '{filtro.Fisco.NCM.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Codigo)) criteria += " and [Fisco.NCM.Codigo] = '" + Escape(filtro.Fisco.NCM.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Nome)) criteria += " and [Fisco.NCM.Nome] like '" + Escape(filtro.Fisco.NCM.Nome) + "%'";
                    }
                    if (filtro.Fisco.OrigemTributo is not null)
                    {
                        if (filtro.Fisco.OrigemTributo.ID != Guid.Empty) criteria += $" and [Fisco.OrigemTributo.ID] = '{filtro.Fisco.OrigemTributo.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Codigo)) criteria += " and [Fisco.OrigemTributo.Codigo] = '" + Escape(filtro.Fisco.OrigemTributo.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Nome)) criteria += " and [Fisco.OrigemTributo.Nome] like '" + Escape(filtro.Fisco.OrigemTributo.Nome) + "%'";
                    }
                    if (filtro.Fisco.SituacaoTributaria is not null)
                    {
                        if (filtro.Fisco.SituacaoTributaria.ID != Guid.Empty) criteria += $" and [Fisco.SituacaoTributaria.ID] = '{filtro.Fisco.SituacaoTributaria.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Codigo)) criteria += " and [Fisco.SituacaoTributaria.Codigo] = '" + Escape(filtro.Fisco.SituacaoTributaria.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Nome)) criteria += " and [Fisco.SituacaoTributaria.Nome] like '" + Escape(filtro.Fisco.SituacaoTributaria.Nome) + "%'";
                    }
                    if (filtro.Fisco.SubstituicaoTributaria is not null)
                    {
                        if (filtro.Fisco.SubstituicaoTributaria.ID != Guid.Empty) criteria += $" and [Fisco.SubstituicaoTributaria.ID] = '{filtro.Fisco.SubstituicaoTributaria.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Codigo)) criteria += " and [Fisco.SubstituicaoTributaria.Codigo] = '" + Escape(filtro.Fisco.SubstituicaoTributaria.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Nome)) criteria += " and [Fisco.SubstituicaoTributaria.Nome] like '" + Escape(filtro.Fisco.SubstituicaoTributaria.Nome) + "%'";
                    }
                    if (filtro.Fisco.GrupoFiscalProduto is not null)
                    {
                        if (filtro.Fisco.GrupoFiscalProduto.ID != Guid.Empty) criteria += $" and [Fisco.GrupoFiscalProduto.ID] = '{filtro.Fisco.GrupoFiscalProduto.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Codigo)) criteria += " and [Fisco.GrupoFiscalProduto.Codigo] = '" + Escape(filtro.Fisco.GrupoFiscalProduto.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Nome)) criteria += " and [Fisco.GrupoFiscalProduto.Nome] like '" + Escape(filtro.Fisco.GrupoFiscalProduto.Nome) + "%'";
                    }
                    if (filtro.Fisco.GrupoComposicaoImposto is not null)
                    {
                        if (filtro.Fisco.GrupoComposicaoImposto.ID != Guid.Empty) criteria += $" and [Fisco.GrupoComposicaoImposto.ID] = '{filtro.Fisco.GrupoComposicaoImposto.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Codigo)) criteria += " and [Fisco.GrupoComposicaoImposto.Codigo] = '" + Escape(filtro.Fisco.GrupoComposicaoImposto.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Nome)) criteria += " and [Fisco.GrupoComposicaoImposto.Nome] like '" + Escape(filtro.Fisco.GrupoComposicaoImposto.Nome) + "%'";
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(criteria))
                sql = $"select  top 1000 * from ({sql}) as sw where {criteria.Substring(5)}";

            var reader = Command.ExecuteReader(sql);
            var res = ConvertDataProduto(reader, qtde);
            return res;
        }

        /// <summary>
        /// Maps joined catalogue rows to label lines. ID is the product ID, so all barcodes of one
        /// product share it, and the same qtde is given to every line.
        /// </summary>
        protected List<entities.EtiquetaProduto> ConvertDataProduto(List<Dictionary<string, object>> data, int qtde)
        {
            var res = (from item in data
                       select new entities.EtiquetaProduto
                       {
                           ID = item["ID"].ToGuid(),
                           CodigoBarra = item["CodigoBarra"]?.ToString(),
                           CodigoProduto = item["Codigo"]?.ToString(),
                           Cor = item["Cor"]?.ToString(),
                           Grade = item["Grade"]?.ToString(),
                           Preco = item["Preco"].ToDecimal(),
                           NomeProduto = item["Nome"]?.ToString(),
                           Quantidade = qtde


                       }).ToList();

            return res;
        }
    }
}
