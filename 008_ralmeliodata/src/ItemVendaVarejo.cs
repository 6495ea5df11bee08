/*
 * Reads and writes retail ticket line items. GetQuery supplies the base select, which is limited
 * to the tickets that dbo.GetItem returns for the current Credentials. QueryAll starts from the
 * inherited Query text. It wraps that text in an outer select whose where clause comes from three
 * filter entities: one for exact and pattern matches, one for lower bounds and one for upper
 * bounds. GetAll, Count and GroupAll all run that same filtered SQL through Command. ConvertData
 * turns each result row, whose columns carry dotted path names, into a nested entity graph.
 * BuildSaveCommand maps an entity onto columns of the RetailTicketItem table through
 * CommandBuilder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmelio.entities;


namespace ralmelio.data
{
    /// <summary>
    /// Data access for ItemVendaVarejo entities, bound to the table name "RetailTicketItem" that
    /// both constructors pass to Base.
    /// </summary>
    public class ItemVendaVarejo : Base<entities.ItemVendaVarejo>
    {
        /// <summary>
        /// Supplies the command builder and sync task provider along with the fixed table name.
        /// </summary>
        public ItemVendaVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("RetailTicketItem", commandBuilder, syncTaskProvider) { }

        /// <summary>
        /// Passes only the table name. No command builder or sync task provider is given here.
        /// </summary>
        public ItemVendaVarejo()
            : base("RetailTicketItem") { }

        /// <summary>
        /// Selects every column of CItemVendaVarejo, inner-joined on [VendaVarejo.ID] to the IDs
        /// that dbo.GetItem returns for the current Credentials value. Item rows whose ticket is
        /// not among those IDs are dropped. The dotted column names in this result are the ones
        /// QueryAll filters on and ConvertData reads.
        /// </summary>
        protected override string GetQuery()
        {
            return $@"
                select a.*
                    from [CItemVendaVarejo] a
                        join dbo.GetItem('{Credentials}') ai on a.[VendaVarejo.ID] = ai.ID
                ";
        }

        /// <summary>
        /// Builds one entity per row, in row order, so an empty row list yields an empty list.
        /// Every nested object (ticket, branch, company, SKU, product and its classifiers, variant,
        /// position, seller, exchange, return invoice, referenced ticket) is always created, even
        /// when its columns are empty. Callers therefore get non-null references whose IDs come
        /// from ToGuid. Values read with a plain ToString() need a non-null value from GetValue.
        /// Values read with ?.ToString() leave the string property null instead.
        /// </summary>
        protected override List<entities.ItemVendaVarejo> ConvertData(List<Dictionary<string, object>> data)
        {
            var entityToReturn = data
                .Select(item => new entities.ItemVendaVarejo
                {
                    ID = item.GetValue("ID").ToGuid(),
                    VendaVarejo = new entities.VendaVarejo
                    {
                        ID = item.GetValue("VendaVarejo.ID").ToGuid(),
                        Codigo = item.GetValue("VendaVarejo.Codigo").ToString(),
                        Filial = new Filial
                        {
                            CodigoLoja = item.GetValue("VendaVarejo.Filial.CodigoLoja").ToString(),
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("VendaVarejo.Filial.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("VendaVarejo.Filial.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("VendaVarejo.Filial.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("VendaVarejo.Filial.Empresa.CNPJ").ToString(),
                            }
                        },
                        Emissao = item.GetValue("VendaVarejo.Emissao").ToDateTime(),
                        TerminoEm = item.GetValue("VendaVarejo.TerminoEm").ToDateTimeNullable(),
                        Status = item.GetValue("VendaVarejo.Status").ToEnum<VendaVarejoStatus>()
                    },
                    Sequencia = item.GetValue("Sequencia").ToInt32(),
                    SKU = new entities.SKU
                    {
                        ID = item.GetValue("SKU.ID").ToGuid(),
                        Produto = new entities.Produto
                        {
                            ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                            Codigo = item.GetValue("SKU.Produto.Codigo")?.ToString(),
                            Nome = item.GetValue("SKU.Produto.Nome")?.ToString(),
                            Linha = new entities.Linha
                            {
                                ID = item.GetValue("SKU.Produto.Linha.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Linha.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Linha.Nome")?.ToString()
                            },
                            Tipo = new entities.TipoProduto
                            {
                                ID = item.GetValue("SKU.Produto.Tipo.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Tipo.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Tipo.Nome")?.ToString()
                            },
                            Colecao = new entities.Colecao
                            {
                                ID = item.GetValue("SKU.Produto.Colecao.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Colecao.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Colecao.Nome")?.ToString()
                            },
                            Grupo = new entities.Grupo
                            {
                                ID = item.GetValue("SKU.Produto.Grupo.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Grupo.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Grupo.Nome")?.ToString()
                            },
                            Subgrupo = new entities.Grupo
                            {
                                ID = item.GetValue("SKU.Produto.Subgrupo.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Subgrupo.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Subgrupo.Nome")?.ToString()
                            },
                            Marca = new entities.Marca
                            {
                                ID = item.GetValue("SKU.Produto.Marca.ID").ToGuid(),
                                Codigo = item.GetValue("SKU.Produto.Marca.Codigo")?.ToString(),
                                Nome = item.GetValue("SKU.Produto.Marca.Nome")?.ToString()
                            }
                        },
                        Variante = new entities.Variante
                        {
                            ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                            Codigo = item.GetValue("SKU.Variante.Codigo")?.ToString(),
                            Nome = item.GetValue("SKU.Variante.Nome")?.ToString()
                        },
                        Posicao = new entities.Posicao
                        {
                            ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                            Codigo = item.GetValue("SKU.Posicao.Codigo")?.ToString(),
                            Nome = item.GetValue("SKU.Posicao.Nome")?.ToString()
                        }
                    },
                    PrecoUnitario = item.GetValue("PrecoUnitario").ToDecimal(),
                    PrecoLiquido = item.GetValue("PrecoLiquido").ToDecimal(),
                    PercentualDesconto = item.GetValue("PercentualDesconto").ToSingle(),
                    Quantidade = item.GetValue("Quantidade").ToDouble(),
                    DescontoUnitario = item.GetValue("DescontoUnitario").ToDecimal(),
                    ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
                    CustoUnitario = item.GetValue("CustoUnitario").ToDecimal(),
                    Vendedor = new Vendedor
                    {
                        Contato = new entities.Contato
                        {
                            ID = item.GetValue("Vendedor.Contato.ID").ToGuid(),
                            Codigo = item.GetValue("Vendedor.Contato.Codigo")?.ToString(),
                            Nome = item.GetValue("Vendedor.Contato.Nome")?.ToString()
                        }
                    },
                    PercentualComissao = item.GetValue("PercentualComissao").ToSingle(),
                    IndicaCancelado = item.GetValue("IndicaCancelado").ToBoolean(),
                    IndicaTroca = item.GetValue("IndicaTroca").ToBoolean(),
                    CodigoBarra = item.GetValue("CodigoBarra")?.ToString(),
                    IndicaItemDevolvido = item.GetValue("IndicaItemDevolvido").ToBoolean(),
                    Troca = new ItemVendaVarejoTroca
                    {
                        ChaveReferenciada = item.GetValue("Troca.ChaveReferenciada")?.ToString(),
                        Motivo = item.GetValue("Troca.Motivo")?.ToString(),
                        NotaFiscalDevolucao = new entities.NotaFiscal()
                        {
                            ID = item.GetValue("Troca.NotaFiscalDevolucao.ID").ToGuid(),
                            Codigo = item.GetValue("Troca.NotaFiscalDevolucao.Codigo")?.ToString(),
                            Serie = new entities.SerieNF()
                            {
                                Codigo = item.GetValue("Troca.NotaFiscalDevolucao.Serie.Codigo")?.ToString()
                            },
                            NumeroModeloFiscal = item.GetValue("Troca.NotaFiscalDevolucao.NumeroModeloFiscal")?.ToString()
                        },
                        VendaVarejoReferenciada = new entities.VendaVarejo()
                        {
                            Codigo = item.GetValue("Troca.VendaVarejoReferenciada.Codigo")?.ToString()
                        }
                    }
                }).ToList();

            return entityToReturn;
        }

        /// <summary>
        /// Returns SQL text, not data. With every filter null or empty it returns the base query
        /// unchanged. Otherwise each active condition is appended as " and &lt;condition&gt;", and
        /// the whole string is wrapped in an outer select. Example: only filtro.ID set gives " and
        /// [ID] = '&lt;guid&gt;'", which becomes "select * from (&lt;base&gt;) as sw where [ID] =
        /// '&lt;guid&gt;'".
        /// </summary>
        public string QueryAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte)
        {
            string consulta = Query;

            var parametro = string.Empty;

            // Inside filtro, Guid.Empty and blank strings mean "do not filter on this field". Null
            // nested objects skip their whole block.
            if (filtro != null)
            {
                if (filtro.VendaVarejo != null)
                {
                    if (filtro.VendaVarejo.ID != Guid.Empty)
                        parametro += $" and [VendaVarejo.ID] = '{filtro.VendaVarejo.ID}'";

                    // Codes are matched with like but with no wildcard added, so they match the
                    // whole value unless the text supplied already holds pattern characters. Names
                    // further down add a trailing % and so match as prefixes.
                    if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Codigo))
                        parametro += $" and [VendaVarejo.Codigo] like '{filtro.VendaVarejo.Codigo.ToSqlString(true)}'";

                    if (filtro.VendaVarejo.Filial != null)
                    {
                        // Empresa may be null. The ?. chain then makes the whole test null and
                        // skips the condition, the same as an empty Guid passed through
                        // ToNullIfEmpty.
                        if (filtro.VendaVarejo.Filial.Empresa?.ID.ToNullIfEmpty() != null)
                            parametro += $" and [VendaVarejo.Filial.Empresa.ID] = '{filtro.VendaVarejo.Filial.Empresa.ID}'";

                        if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Filial.Empresa?.Codigo))
                            parametro += $" and [VendaVarejo.Filial.Empresa.Codigo] like '{filtro.VendaVarejo.Filial.Empresa.Codigo.ToSqlString(true)}'";

                        if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Filial.Empresa?.Nome))
                            parametro += $" and [VendaVarejo.Filial.Empresa.Nome] like '{filtro.VendaVarejo.Filial.Empresa.Nome.ToSqlString(true)}%'";

                        if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Filial.CodigoLoja))
                            parametro += $" and [VendaVarejo.Filial.CodigoLoja] like '{filtro.VendaVarejo.Filial.CodigoLoja.ToSqlString(true)}'";
                    }

                    // This is an exact match on the formatted date. Ranges come from filtroDe and
                    // filtroAte instead.
                    if (filtro.VendaVarejo.Emissao != null)
                        parametro += $" and [VendaVarejo.Emissao] = '{filtro.VendaVarejo.Emissao.Value.ToSqlString()}'";

                    // The status is compared by its integer enum value, written inside quotes.
                    if (filtro.VendaVarejo.Status != null)
                        parametro += $" and [VendaVarejo.Status] = '{((int)filtro.VendaVarejo.Status)}'";
                }

                if (filtro.ID != Guid.Empty)
                    parametro += $" and [ID] = '{filtro.ID}'";

                // A nullable bool is interpolated as the text True or False. A null value skips
                // the condition.
                if (filtro.IndicaCancelado != null)
                    parametro += $" and [IndicaCancelado] = '{filtro.IndicaCancelado}'";

                if (filtro.IndicaTroca != null)
                    parametro += $" and [IndicaTroca] = '{filtro.IndicaTroca}'";

                // The ?. lets a filter carry a Vendedor without a Contato, and that case adds no
                // seller condition.
                if (filtro.Vendedor?.Contato != null)
                {
                    if (filtro.Vendedor.Contato.ID != Guid.Empty)
                        parametro += $" and [Vendedor.Contato.ID] = '{filtro.Vendedor.Contato.ID}'";
                    
                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Codigo))
                        parametro += $" and [Vendedor.Contato.Codigo] like '{filtro.Vendedor.Contato.Codigo.ToSqlString(true)}'";

                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Nome))
                        parametro += $" and [Vendedor.Contato.Nome] like '{filtro.Vendedor.Contato.Nome.ToSqlString(true)}%'";
                }

                // Product, variant and position are each optional within the SKU filter, and each
                // contributes only the fields that are set.
                if (filtro.SKU != null)
                {
                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID != Guid.Empty)
                            parametro += $" and [SKU.Produto.ID] = '{filtro.SKU.Produto.ID}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Codigo))
                            parametro += $" and [SKU.Produto.Codigo] like '{filtro.SKU.Produto.Codigo.ToSqlString(true)}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Nome))
                            parametro += $" and [SKU.Produto.Nome] like '{filtro.SKU.Produto.Nome.ToSqlString(true)}%'";
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID != Guid.Empty)
                            parametro += $" and [SKU.Variante.ID] = '{filtro.SKU.Variante.ID}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Codigo))
                            parametro += $" and [SKU.Variante.Codigo] like '{filtro.SKU.Variante.Codigo.ToSqlString(true)}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Nome))
                            parametro += $" and [SKU.Variante.Nome] like '{filtro.SKU.Variante.Nome.ToSqlString(true)}%'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID != Guid.Empty)
                            parametro += $" and [SKU.Posicao.ID] = '{filtro.SKU.Posicao.ID}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Codigo))
                            parametro += $" and [SKU.Posicao.Codigo] like '{filtro.SKU.Posicao.Codigo.ToSqlString(true)}'";

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Nome))
                            parametro += $" and [SKU.Posicao.Nome] like '{filtro.SKU.Posicao.Nome.ToSqlString(true)}%'";
                    }
                }
            }

            // Lower bounds are inclusive (>=). Combined with the matching upper bound from
            // filtroAte, they form a closed range on issue date and/or end time.
            if (filtroDe != null)
            {
                if (filtroDe.VendaVarejo != null)
                {
                    if (filtroDe.VendaVarejo.Emissao != null)
                        parametro += $" and [VendaVarejo.Emissao] >= '{filtroDe.VendaVarejo.Emissao.Value.ToSqlString()}'";

                    if (filtroDe.VendaVarejo.TerminoEm != null)
                        parametro += $" and [VendaVarejo.TerminoEm] >= '{filtroDe.VendaVarejo.TerminoEm.Value.ToSqlString()}'";
                }
            }

            // Upper bounds are inclusive (<=). Any of the three filters may be null independently.
            if (filtroAte != null)
            {
                if (filtroAte.VendaVarejo != null)
                {
                    if (filtroAte.VendaVarejo.Emissao != null)
                        parametro += $" and [VendaVarejo.Emissao] <= '{filtroAte.VendaVarejo.Emissao.Value.ToSqlString()}'";

                    if (filtroAte.VendaVarejo.TerminoEm != null)
                        parametro += $" and [VendaVarejo.TerminoEm] <= '{filtroAte.VendaVarejo.TerminoEm.Value.ToSqlString()}'";
                }
            }

            // Substring(5) removes the leading " and " of the first condition. This works only
            // because every fragment above starts with exactly those five characters. A new
            // condition must keep that prefix or the where clause breaks.
            if (!string.IsNullOrWhiteSpace(parametro))
                consulta = $@"select * from ({consulta}) as sw where " + parametro.Substring(5);

            return consulta;
        }

        /// <summary>
        /// Unpaged load: runs the filtered SQL and converts every row.
        /// </summary>
        public virtual List<entities.ItemVendaVarejo> GetAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte)
        {
            string sql = QueryAll(filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> source = Command.ExecuteReader(sql);

            List<entities.ItemVendaVarejo> entityToReturn = this.ConvertData(source);

            return entityToReturn;
        }

        /// <summary>
        /// Paged load of the same filtered query. The sort expression goes through ToDefault with a
        /// default order of store code, then ticket code descending, then Sequencia. Skip and take
        /// are handed to Command.ExecuteReader.
        /// </summary>
        public virtual List<entities.ItemVendaVarejo> GetAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> source = Command.ExecuteReader(sql, sortExpression.ToDefault("[VendaVarejo.Filial.CodigoLoja], [VendaVarejo.Codigo] desc, Sequencia"), skip, take);

            List<entities.ItemVendaVarejo> entityToReturn = this.ConvertData(source);

            return entityToReturn;
        }

        /// <summary>
        /// Wraps the same QueryAll text in count(0) over the alias sc. The total therefore matches
        /// what the unpaged GetAll with identical filters would return.
        /// </summary>
        public virtual int Count(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte)
        {
            string sql = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";

            int entityToReturn = Command.ExecuteScalar(sql).ToInt32();

            return entityToReturn;
        }

        /// <summary>
        /// Runs the base setup first, then adds a fragment that uses TableName and ChangeKind.
        /// Entity properties map to the table's own column names, such as Sequencia to Sequence and
        /// Quantidade to Qtty. entity.VendaVarejo is dereferenced directly, so it must be non-null.
        /// SKU, seller and exchange references are reached through ?., so a missing object yields a
        /// null column value.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemVendaVarejo entity)
        {
            // Called before AddTableFragment, because the fragment is built from TableName and
            // ChangeKind as they stand after this call.
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableFragment.DataQuery.AddColumnItem("RetailTicketID", entity.VendaVarejo.ID);
            tableFragment.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
            // Chained with ?. and ToNullIfEmpty, so a missing SKU and an SKU with an empty ID both
            // end up as null.
            tableFragment.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID.ToNullIfEmpty());
            tableFragment.DataQuery.AddColumnItem("UnitPrice", entity.PrecoUnitario);
            tableFragment.DataQuery.AddColumnItem("UnitDiscount", entity.DescontoUnitario);
            tableFragment.DataQuery.AddColumnItem("NetPrice", entity.PrecoLiquido);
            tableFragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
            tableFragment.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            tableFragment.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
            tableFragment.DataQuery.AddColumnItem("UnitCost", entity.CustoUnitario);
            tableFragment.DataQuery.AddColumnItem("SellerID", entity.Vendedor?.Contato?.ID.ToNullIfEmpty());
            tableFragment.DataQuery.AddColumnItem("CommissionRate", entity.PercentualComissao);
            tableFragment.DataQuery.AddColumnItem("IsCancelled", entity.IndicaCancelado);
            tableFragment.DataQuery.AddColumnItem("IsChanged", entity.IndicaTroca);
            tableFragment.DataQuery.AddColumnItem("IsReturned", entity.IndicaItemDevolvido);
            tableFragment.DataQuery.AddColumnItem("BarCode", entity.CodigoBarra);
            // The four exchange columns are all null when Troca itself is null.
            tableFragment.DataQuery.AddColumnItem("ChangedKeyReferenced", entity.Troca?.ChaveReferenciada);
            tableFragment.DataQuery.AddColumnItem("ChangedReason", entity.Troca?.Motivo);
            tableFragment.DataQuery.AddColumnItem("ChangedRetailTicketCode", entity.Troca?.VendaVarejoReferenciada?.Codigo);
            tableFragment.DataQuery.AddColumnItem("ChangedInvoiceID", entity.Troca?.NotaFiscalDevolucao?.ID.ToNullIfEmpty());

            // The row is keyed by ID, so the same ID must be given as the column value and in the
            // where item.
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Builds the filtered SQL and delegates to the inherited GroupAll overload that takes SQL
        /// text. The expressions, grouping columns and ordering arrays are passed through
        /// unchanged, and raw row dictionaries are returned instead of entities.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string consultaSql = QueryAll(filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> source = this.GroupAll(consultaSql, expressoes, agrupamentos, ordem);

            return source;
        }
    }
}
