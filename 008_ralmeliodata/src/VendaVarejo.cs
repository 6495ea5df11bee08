/*
 * Reads, filters, saves, cancels and invoices retail sales. Rows come from the CVendaVarejo view,
 * limited by the dbo.GetItem function for the current credentials, and ConvertData turns each
 * column dictionary into a sale entity with nested objects. QueryAll is the one place that builds
 * filtered SQL from three filter entities (exact values, lower bounds, upper bounds); GetAll,
 * Count and both GroupAll overloads wrap its output. BuildSaveCommand queues header, item and
 * payment fragments plus delete fragments on the shared CommandBuilder. Cancel and GerarNota run
 * T-SQL batches directly through Command.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{

    /// <summary>
    /// Data object for retail sales, typed on the sale entity. It owns two child data objects for
    /// items and payments, and writes item and payment rows itself inside BuildSaveCommand.
    /// </summary>
    public class VendaVarejo : BaseObject<ralmelio.entities.VendaVarejo>
    {

        /// <summary>
        /// The children are created after the base constructor has run, from the base's
        /// CommandBuilder and SyncTaskProvider properties. That way parent and children work with
        /// the same builder instance the base exposes.
        /// </summary>
        public VendaVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.VendaVarejo)
        {

            ItemVendaVarejo = new ItemVendaVarejo(CommandBuilder, SyncTaskProvider);
            PagamentoVendaVarejo = new PagamentoVendaVarejo(CommandBuilder, SyncTaskProvider);

        }

        /// <summary>
        /// Wires the children the same way as the other constructor, using whatever CommandBuilder
        /// and SyncTaskProvider the single-argument base constructor leaves in place.
        /// </summary>
        public VendaVarejo() : base(Classe.Default.VendaVarejo) 
        {

            ItemVendaVarejo = new ItemVendaVarejo(CommandBuilder, SyncTaskProvider);
            PagamentoVendaVarejo = new PagamentoVendaVarejo(CommandBuilder, SyncTaskProvider);

        }

        /// <summary>
        /// Exposed for callers. BuildSaveCommand below builds RetailTicketItem and
        /// RetailTicketPayment fragments directly rather than going through these objects.
        /// </summary>
        public ItemVendaVarejo ItemVendaVarejo { get; set; }
        public PagamentoVendaVarejo PagamentoVendaVarejo { get; set; }

        protected override string GetQuery()
        {

            // Selects every view column and keeps only rows whose ID appears in dbo.GetItem for
            // the Credentials value, which is formatted into the string. The dotted column names
            // used by ConvertData and QueryAll come from this view.
            return string.Format(@"select a.*
                        from [CVendaVarejo] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        /// <summary>
        /// Maps one entity per row. Keys such as "Cliente.Contato.ID" are view column names, and
        /// each dotted key fills a nested object.
        /// </summary>
        protected override List<ralmelio.entities.VendaVarejo> ConvertData(List<Dictionary<string, object>> data)
        {
            // NotaFiscal is built only when "NotaFiscal.ID" is not null, and inside it Serie and
            // Especie are each built only when their own ID column is not null. Every other
            // reference (CriadoPor, Cliente, Filial, Vendedor, Terminal, Pedido, addresses, and so
            // on) is created for every row whatever its ID column holds. Status passes
            // VendaVarejoStatus.Ativo as the ToEnum fallback argument.
            var result = data.Select(item => new ralmelio.entities.VendaVarejo()
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario() { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario() { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                IndicaRestrito = item.GetValue("IndicaRestrito").ToBoolean(),
                Romaneio = new entities.Romaneio() { ID = item.GetValue("Romaneio.ID").ToGuid() },
                PeriodoFechamento = item.GetValue("periodofechamento").ToString(),
                Cliente = new Cliente() { Contato = new entities.Contato() { ID = item.GetValue("Cliente.Contato.ID").ToGuid(), Codigo = item.GetValue("Cliente.Contato.Codigo").ToString(), Nome = item.GetValue("Cliente.Contato.Nome").ToString(), CPF = item.GetValue("Cliente.Contato.CPF").ToString() } },
                CPF = item.GetValue("CPF").ToString(),
                Filial = new ralmelio.entities.Filial() { Empresa = new entities.Empresa() { ID = item.GetValue("Filial.Empresa.ID").ToGuid(), Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(), Nome = item.GetValue("Filial.Empresa.Nome").ToString() }, CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(), IndicaLoja = item.GetValue("Filial.IndicaLoja").ToBooleanNullable() },
                OperadorCaixa = new Vendedor() { Contato = new entities.Contato() { ID = item.GetValue("OperadorCaixa.Contato.ID").ToGuid(), Codigo = item.GetValue("OperadorCaixa.Contato.Codigo").ToString(), Nome = item.GetValue("OperadorCaixa.Contato.Nome").ToString() } },
                Vendedor = new Vendedor() { Contato = new entities.Contato() { ID = item.GetValue("Vendedor.Contato.ID").ToGuid(), Codigo = item.GetValue("Vendedor.Contato.Codigo").ToString(), Nome = item.GetValue("Vendedor.Contato.Nome").ToString() } },
                Gerente = new Vendedor() { Contato = new entities.Contato() { ID = item.GetValue("Gerente.Contato.ID").ToGuid(), Codigo = item.GetValue("Gerente.Contato.Codigo").ToString(), Nome = item.GetValue("Gerente.Contato.Nome").ToString() } },
                OperacaoVenda = new entities.OperacaoVenda() { ID = item.GetValue("OperacaoVenda.ID").ToGuid(), Codigo = item.GetValue("OperacaoVenda.Codigo").ToString(), Nome = item.GetValue("OperacaoVenda.Nome").ToString() },
                TabelaPreco = new entities.TabelaPreco() { ID = item.GetValue("TabelaPreco.ID").ToGuid(), Codigo = item.GetValue("TabelaPreco.Codigo").ToString(), Nome = item.GetValue("TabelaPreco.Nome").ToString() },
                Terminal = new entities.Terminal() { ID = item.GetValue("Terminal.ID").ToGuid(), Codigo = item.GetValue("Terminal.Codigo").ToString() },
                CondicaoPagamento = new entities.CondicaoPagamento() { ID = item.GetValue("CondicaoPagamento.ID").ToGuid(), Codigo = item.GetValue("CondicaoPagamento.Codigo").ToString(), Nome = item.GetValue("CondicaoPagamento.Nome").ToString() },
                Transportadora = new Transportadora() { Empresa = new entities.Empresa() { ID = item.GetValue("Transportadora.Empresa.ID").ToGuid(), Codigo = item.GetValue("Transportadora.Empresa.Codigo").ToString(), Nome = item.GetValue("Transportadora.Empresa.Nome").ToString() } },
                Emissao = item.GetValue("Emissao").ToDateTime(),
                InicioEm = item.GetValue("InicioEm").ToDateTime(),
                TerminoEm = item.GetValue("TerminoEm").ToDateTime(),
                PercentualDesconto = item.GetValue("PercentualDesconto").ToSingle(),
                PercentualComissao = item.GetValue("PercentualComissao").ToSingle(),
                QuantidadeCancelada = item.GetValue("QuantidadeCancelada").ToDouble(),
                QuantidadeTroca = item.GetValue("QuantidadeTroca").ToDouble(),
                QuantidadeVenda = item.GetValue("QuantidadeVenda").ToDouble(),
                Status = item.GetValue("Status").ToEnum(VendaVarejoStatus.Ativo),
                ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(),
                ValorDescontoCondicaoPagamento = item.GetValue("ValorDescontoCondicaoPagamento").ToDecimal(),
                ValorPago = item.GetValue("ValorPago").ToDecimal(),
                ValorResgatado = item.GetValue("ValorResgatado").ToDecimal(),
                ValorSubtotal = item.GetValue("ValorSubtotal").ToDecimal(),
                ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
                ValorTroca = item.GetValue("ValorTroca").ToDecimal(),
                ValorFrete = item.GetValue("ValorFrete").ToDecimal(),
                CodigoTracking = item.GetValue("CodigoTracking").ToString(),
                MensagemCartaoPresente = item.GetValue("MensagemCartaoPresente").ToString(),
                Pedido = new entities.PedidoVarejo() { ID = item.GetValue("PedidoVarejo.ID").ToGuid(), Codigo = item.GetValue("PedidoVarejo.Codigo").ToString() },
                EnderecoEntrega = new entities.Endereco() { ID = item.GetValue("EnderecoEntrega.ID").ToGuid() },
                EnderecoCobranca = new entities.Endereco() { ID = item.GetValue("EnderecoCobranca.ID").ToGuid() },
                NotaFiscal = item.GetValue("NotaFiscal.ID") != null ? (new entities.NotaFiscal()
                {
                    ID = item.GetValue("NotaFiscal.ID").ToGuid(),
                    Sefaz = new SefazNotaFiscal()
                    {
                        Chave = item.GetValue("NotaFiscal.Sefaz.Chave").ToString(),
                        DataAutorizacao = item.GetValue("notafiscal.sefaz.DataAutorizacao").ToDateTimeNullable(),
                        ProtocoloAutorizacao = item.GetValue("notafiscal.sefaz.ProtocoloAutorizacao").ToString(),
                        Status = item.GetValue("notafiscal.sefaz.Status").ToEnum(NotaFiscalSefazStatus.NaoEnviado)
                    },
                    Codigo = item.GetValue("NotaFiscal.Codigo").ToString(),
                    Serie = item.GetValue("NotaFiscal.Serie.ID") != null ? (new entities.SerieNF()
                    {
                        ID = item.GetValue("NotaFiscal.Serie.ID").ToGuid(),
                        Codigo = item.GetValue("NotaFiscal.Serie.Codigo").ToString(),
                        Nome = item.GetValue("NotaFiscal.Serie.Nome").ToString(),
                        Especie = item.GetValue("NotaFiscal.Serie.Especie.ID") != null ? (new entities.EspecieSerie()
                        {
                            ID = item.GetValue("NotaFiscal.Serie.Especie.ID").ToGuid(),
                            NumeroModeloFiscal = item.GetValue("NotaFiscal.Serie.Especie.NumeroModeloFiscal").ToString()
                        }) : null
                    }) : null
                }) : null,
                IndicaNumeracaoAutomatica = item.GetValue("IndicaNumeracaoAutomatica").ToBoolean(),
                Observacao = item.GetValue("Observacao").ToString()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Returns SQL without running it. Each condition is appended with a leading " and ", and
        /// the last step strips the first five characters. So this relies on the fragment from
        /// BuildPartialWhereBase also being empty or starting with " and ". For example, a lone
        /// status filter gives " and [Status] = '2'", which becomes "where [Status] = '2'".
        /// </summary>
        public string QueryAll(string chaves
                            , ralmelio.entities.VendaVarejo filtro
                            , ralmelio.entities.VendaVarejo filtroDe
                            , ralmelio.entities.VendaVarejo filtroAte)
        {

            // Starts from the base query. If any condition is added, the whole query is later
            // wrapped as a derived table named sw, so the bracketed dotted names refer to the
            // view's output columns.
            var sql = Query;

            // The base handles generic filtering from the three filter entities, with null as the
            // fourth argument. Everything after this adds conditions specific to this class.
            string condicao = BuildPartialWhereBase(filtro, filtroDe, filtroAte, null);

            // Keyword search concatenates code, name and several client fields into one string and
            // matches it once with LIKE. Codigo and Nome are not wrapped in coalesce, so under SQL
            // Server's default null concatenation a row with either one NULL gives a NULL string
            // and cannot match.
            if (chaves.ToHasValue())
                condicao += " and " +
                                "(Codigo + Nome + coalesce(Descricao, '') + coalesce([Cliente.Contato.Codigo], '') + coalesce([Cliente.Contato.Nome], '') + coalesce([Cliente.Contato.CPF], '')" +
                                " like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {

                if (filtro.Filial != null)
                {
                    // The ID filter applies only when the ID is neither null nor Guid.Empty. An
                    // empty Guid therefore means "no filter" rather than "match the empty ID".
                    if (filtro.Filial.Empresa?.ID != null && filtro.Filial.Empresa?.ID != Guid.Empty)
                        condicao += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);

                    // The company code is an exact equality with single quotes doubled. Name and
                    // store code below go through ToSqlSearchKey and LIKE instead.
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Codigo))
                        condicao += string.Format(" and [Filial.Empresa.Codigo] = '{0}'", filtro.Filial.Empresa.Codigo.Replace("'", "''"));

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Nome))
                        condicao += string.Format(" and [Filial.Empresa.Nome] like '{0}'", filtro.Filial.Empresa.Nome.ToSqlSearchKey());

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        condicao += string.Format(" and [Filial.CodigoLoja] like '{0}'", filtro.Filial.CodigoLoja.ToSqlSearchKey());

                    // Builds a comma-prefixed list of quoted terminal codes and skips null or
                    // blank entries. Substring(1) drops the first comma: codes A and B give
                    // ",'A','B'", which becomes "'A','B'". When no usable code remains, no IN
                    // clause is added at all, so an empty IN () is never produced.
                    if (filtro.Filial.Terminais != null)
                    {
                        var terminais = "";
                        foreach (var item in filtro.Filial.Terminais)
                        {
                            if (!string.IsNullOrWhiteSpace(item?.Codigo))
                                terminais += string.Format(",'{0}'", item?.Codigo.Replace("'", "''"));
                        }
                        if (terminais.Length > 0)
                            condicao += string.Format(" and [Terminal.Codigo] in ({0})", terminais.Substring(1));
                    }
                }

                // Filters by terminal ID only when ToHasValue reports a value on it.
                if (filtro.Terminal != null)
                    if (filtro.Terminal.ID.ToHasValue())
                        condicao += string.Format(" and [Terminal.ID] = '{0}'", filtro.Terminal.ID);

                // Client ID is exact unless it is Guid.Empty. Code uses LIKE with only quote
                // doubling, so no wildcard is added and any % or _ typed by the caller acts as a
                // pattern character. Name goes through ToSqlSearchKey. CPF gets a trailing %, so
                // "123" becomes like '123%', a prefix match.
                if (filtro.Cliente?.Contato != null)
                {
                    if (filtro.Cliente.Contato.ID != Guid.Empty)
                        condicao += string.Format(" and [Cliente.Contato.ID] = '{0}'", filtro.Cliente.Contato.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Codigo))
                        condicao += " and [Cliente.Contato.Codigo] like '" + filtro.Cliente.Contato.Codigo.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Nome))
                        condicao += " and [Cliente.Contato.Nome] like '" + filtro.Cliente.Contato.Nome.ToSqlSearchKey() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.CPF))
                        condicao += " and [Cliente.Contato.CPF] like '" + filtro.Cliente.Contato.CPF.Replace("'", "''") + "%'";
                }


                // Same rules as the client block above for ID, code and name. Salesperson has no
                // CPF filter.
                if (filtro.Vendedor?.Contato != null)
                {
                    if (filtro.Vendedor.Contato.ID != Guid.Empty)
                        condicao += string.Format(" and [Vendedor.Contato.ID] = '{0}'", filtro.Vendedor.Contato.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Codigo))
                        condicao += " and [Vendedor.Contato.Codigo] like '" + filtro.Vendedor.Contato.Codigo.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Nome))
                        condicao += " and [Vendedor.Contato.Nome] like '" + filtro.Vendedor.Contato.Nome.ToSqlSearchKey() + "'";
                }

                // Within this block and the next two, code is matched with LIKE with no added
                // wildcard, while name gets a trailing % and so matches as a prefix. Both values
                // go through ToSqlString(true) first.
                if (filtro.CondicaoPagamento != null)
                {

                    if (filtro.CondicaoPagamento.ID.ToHasValue())
                        condicao += string.Format(" and [CondicaoPagamento.ID] = '{0}'", filtro.CondicaoPagamento.ID);
                    if (filtro.CondicaoPagamento.Codigo.ToHasValue())
                        condicao += " and [CondicaoPagamento.Codigo] like '" + filtro.CondicaoPagamento.Codigo.ToSqlString(true) + "'";
                    if (filtro.CondicaoPagamento.Nome.ToHasValue())
                        condicao += " and [CondicaoPagamento.Nome] like '" + filtro.CondicaoPagamento.Nome.ToSqlString(true) + "%'";

                }

                // Sale operation follows the same ID, code and name-prefix pattern as payment
                // terms.
                if (filtro.OperacaoVenda != null)
                {

                    if (filtro.OperacaoVenda.ID.ToHasValue())
                        condicao += string.Format(" and [OperacaoVenda.ID] = '{0}'", filtro.OperacaoVenda.ID);
                    if (filtro.OperacaoVenda.Codigo.ToHasValue())
                        condicao += " and [OperacaoVenda.Codigo] like '" + filtro.OperacaoVenda.Codigo.ToSqlString(true) + "'";
                    if (filtro.OperacaoVenda.Nome.ToHasValue())
                        condicao += " and [OperacaoVenda.Nome] like '" + filtro.OperacaoVenda.Nome.ToSqlString(true) + "%'";

                }

                // Price table follows the same ID, code and name-prefix pattern as payment terms.
                if (filtro.TabelaPreco != null)
                {

                    if (filtro.TabelaPreco.ID.ToHasValue())
                        condicao += string.Format(" and [TabelaPreco.ID] = '{0}'", filtro.TabelaPreco.ID);
                    if (filtro.TabelaPreco.Codigo.ToHasValue())
                        condicao += " and [TabelaPreco.Codigo] like '" + filtro.TabelaPreco.Codigo.ToSqlString(true) + "'";
                    if (filtro.TabelaPreco.Nome.ToHasValue())
                        condicao += " and [TabelaPreco.Nome] like '" + filtro.TabelaPreco.Nome.ToSqlString(true) + "%'";

                }

                // The entity property Pedido maps to the view's PedidoVarejo columns, the same
                // names ConvertData reads back.
                if (filtro.Pedido != null)
                {

                    if (filtro.Pedido.ID.ToHasValue())
                        condicao += string.Format(" and [PedidoVarejo.ID] = '{0}'", filtro.Pedido.ID);
                    if (filtro.Pedido.Codigo.ToHasValue())
                        condicao += " and [PedidoVarejo.Codigo] like '" + filtro.Pedido.Codigo.ToSqlString(true) + "'";

                }

                // Invoice series conditions are added only when the filter carries a Serie object.
                // The series ID and code are checked independently of the invoice's own ID and
                // code.
                if (filtro.NotaFiscal != null)
                {

                    if (filtro.NotaFiscal.ID.ToHasValue())
                        condicao += string.Format(" and [NotaFiscal.ID] = '{0}'", filtro.NotaFiscal.ID);
                    if (filtro.NotaFiscal.Codigo.ToHasValue())
                        condicao += " and [NotaFiscal.Codigo] like '" + filtro.NotaFiscal.Codigo.ToSqlString(true) + "'";
                    if (filtro.NotaFiscal.Serie != null)
                    {
                        if (filtro.NotaFiscal.Serie.ID.ToHasValue())
                            condicao += string.Format(" and [NotaFiscal.Serie.ID] = '{0}'", filtro.NotaFiscal.Serie.ID);
                        if (filtro.NotaFiscal.Serie.Codigo.ToHasValue())
                            condicao += " and [NotaFiscal.Serie.Codigo] like '" + filtro.NotaFiscal.Serie.Codigo.ToSqlString(true) + "'";
                    }

                }

                // Status is compared as the enum's integer value written inside quotes.
                if (filtro.Status.HasValue)
                    condicao += string.Format(" and [Status] = '{0}'", (int)filtro.Status.Value);

            }

            // Lower bounds are inclusive (>=). Each one is added only when that property has a
            // value on filtroDe. Numeric bounds are also quoted and left to SQL Server's implicit
            // conversion.
            if (filtroDe != null)
            {
                if (filtroDe.Emissao.HasValue)
                    condicao += " and [Emissao] >= '" + filtroDe.Emissao.Value.ToSqlString() + "'";
                if (filtroDe.TerminoEm.HasValue)
                    condicao += " and [TerminoEm] >= '" + filtroDe.TerminoEm.Value.ToSqlString() + "'";
                if (filtroDe.ValorTotal.HasValue)
                    condicao += " and [ValorTotal] >= '" + filtroDe.ValorTotal.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeVenda.HasValue)
                    condicao += " and [QuantidadeVenda] >= '" + filtroDe.QuantidadeVenda.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeCancelada.HasValue)
                    condicao += " and [QuantidadeCancelada] >= '" + filtroDe.QuantidadeCancelada.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeTroca.HasValue)
                    condicao += " and [QuantidadeTroca] >= '" + filtroDe.QuantidadeTroca.Value.ToSqlString() + "'";
            }

            // Upper bounds are inclusive (<=). Setting the same value on filtroDe and filtroAte
            // therefore selects rows equal to that value.
            if (filtroAte != null)
            {
                if (filtroAte.Emissao.HasValue)
                    condicao += " and [Emissao] <= '" + filtroAte.Emissao.Value.ToSqlString() + "'";
                if (filtroAte.TerminoEm.HasValue)
                    condicao += " and [TerminoEm] <= '" + filtroAte.TerminoEm.Value.ToSqlString() + "'";
                if (filtroAte.ValorTotal.HasValue)
                    condicao += " and [ValorTotal] <= '" + filtroAte.ValorTotal.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeVenda.HasValue)
                    condicao += " and [QuantidadeVenda] <= '" + filtroAte.QuantidadeVenda.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeCancelada.HasValue)
                    condicao += " and [QuantidadeCancelada] <= '" + filtroAte.QuantidadeCancelada.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeTroca.HasValue)
                    condicao += " and [QuantidadeTroca] <= '" + filtroAte.QuantidadeTroca.Value.ToSqlString() + "'";
            }

            // Without any condition the base query is returned unwrapped. Otherwise Substring(5)
            // removes the first " and " before the derived-table wrap.
            if (!string.IsNullOrWhiteSpace(condicao))
                sql = "select * from (" + sql + ") as sw where " + condicao.Substring(5);
            return sql;
        }



        /// <summary>
        /// Unpaged: returns every row the filters allow, in the order the database returns them.
        /// </summary>
        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves
                                                  , ralmelio.entities.VendaVarejo filtro
                                                  , ralmelio.entities.VendaVarejo filtroDe
                                                  , ralmelio.entities.VendaVarejo filtroAte)
        {

            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(sql);

            var result = ConvertData(data);

            return result;

        }

        /// <summary>
        /// Paged variant with the same filters. skip and take go straight to ExecuteReader.
        /// </summary>
        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves
                                                  , ralmelio.entities.VendaVarejo filtro
                                                  , ralmelio.entities.VendaVarejo filtroDe
                                                  , ralmelio.entities.VendaVarejo filtroAte
                                                  , string sortExpression
                                                  , int skip
                                                  , int take)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            // "Emissao desc" is passed to ToDefault as the fallback sort, so newest issue dates
            // come first unless the caller sorts otherwise.
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("Emissao desc"), skip, take);

            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Counts over the same QueryAll text as GetAll, so totals agree with the paged results for
        /// equal filters.
        /// </summary>
        public int Count(string chaves
                        , ralmelio.entities.VendaVarejo filtro
                        , ralmelio.entities.VendaVarejo filtroDe
                        , ralmelio.entities.VendaVarejo filtroAte)
        {

            var sql = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro, filtroDe, filtroAte));

            var result = Command.ExecuteScalar(sql).ToInt32();

            return result;
        }

        /// <summary>
        /// Cancels a sale in a single transaction. It sets the sale header's cancelled quantity to
        /// its total quantity, keeps an existing finish date or else stamps getdate(), and sets the
        /// cancelled status. It then flags all sale items cancelled and does the same to every
        /// retail order linked to this sale and to their items. Finally it reopens (statuscode '0')
        /// and adjusts the stock movement and the exchange stock movement when the header
        /// references them.
        /// </summary>
        public void Cancel(Guid id)
        {

            // Placeholders {1}, {2}, {4}, {5} and {6} all receive the same id. {0} and {3} receive
            // the integer values of the sale and order Cancelado statuses. The catch block rolls
            // back and re-raises with the original message, severity and state, so the error
            // reaches the caller of ExecuteNonQuery.
            var sql = string.Format(@"
                    begin try
                        begin transaction

						    /* cancelar venda */
						    update b set 
                                [CancelledQtty] = b.[TotalQtty], 
                                [FinishedOn] = coalesce([FinishedOn], getdate()),
                                StatusCode = '{0}'
							    from [CVendaVarejo] a (nolock) 
							        join [RetailTicket] b on a.[ID] =  b.[ID]
							    where a.ID = '{1}'
						    /* cancelar itens da venda */
						    update b set 
                                [IsCancelled] = 1 
							    from [CItemVendaVarejo] a (nolock)
							        join [RetailTicketItem] b on a.[ID] = b.[ID]
							    where a.[VendaVarejo.ID] = '{2}'


						    /* cancelar pedido */
						    update b set 
                                [CancelledQtty] = b.[TotalQtty], 
                                [FinishedOn] = coalesce([FinishedOn], getdate()),
                                StatusCode = '{3}'
							    from [CPedidoVarejo] a (nolock) 
							        join [RetailOrder] b on a.[ID] =  b.[ID]
							    where a.[VendaVarejo.ID] = '{4}'

						    /* cancelar itens do pedido */
						    update b set 
                                [IsCancelled] = 1 
							    from [CItemPedidoVarejo] a (nolock)
							        join [RetailOrderItem] b on a.[ID] = b.[ID]
                                    join [CPedidoVarejo] c (nolock) on a.[PedidoVarejo.ID] = c.[ID]
							    where c.[VendaVarejo.id] = '{5}'
                       
                        declare @stockioID uniqueidentifier
			            declare @StockIOTrocaID uniqueidentifier
			            select @stockioID = stockioid, @StockIOTrocaID = [StockIOTrocaID] from [CVendaVarejo] a (nolock) 
							        join [RetailTicket] b on a.[ID] =  b.[ID]
							    where a.[ID] = '{6}'
                                
			            if(@stockioID is not null)
                            begin
                                update stockio set statuscode = '0' where id = @stockioID
				                exec AdjustEstoqueRomaneio @stockioID
                            end
			  
			            if(@StockIOTrocaID is not null)
                            begin
                                update stockio set statuscode = '0' where id = @StockIOTrocaID
				                exec AdjustEstoqueRomaneio @StockIOTrocaID
                            end

                        commit transaction
                    end try
	                begin catch
                        rollback transaction
		                declare @ErrorMessage varchar(max), @ErrorSeverity int, @ErrorState int
		                select @ErrorMessage = ERROR_MESSAGE(), @ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE()
		                raiserror(@ErrorMessage, @ErrorSeverity, @ErrorState)
	                end catch
                    ", (int)VendaVarejoStatus.Cancelado, id, id, (int)PedidoVarejoStatus.Cancelado, id, id, id);

            // Runs at once through Command rather than being queued on CommandBuilder, so it does
            // not wait for a later save.
            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Calls GenerateNotaFiscalVendaVarejo for the sale with the id, 0 and a fixed set of
        /// literal arguments. Any error is caught and re-raised with the original message, severity
        /// and state.
        /// </summary>
        public void GerarNota(Guid id)
        {
            var sql = string.Format(@"
                    begin try
                        
                        exec GenerateNotaFiscalVendaVarejo '{0}','{1}' , '0' ,'1' , '' , '9' , '' ,  '1', '0' 

                    end try
	                begin catch
                        rollback transaction
		                declare @ErrorMessage varchar(max), @ErrorSeverity int, @ErrorState int
		                select @ErrorMessage = ERROR_MESSAGE(), @ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE()
		                raiserror(@ErrorMessage, @ErrorSeverity, @ErrorState)
	                end catch
                    ", id, 0);

            Command.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// Treats the code, issue date and store code as the external key. Null code or store code
        /// are compared as empty strings, and entity.Filial must not be null. When a row matches,
        /// its ID overwrites entity.ID and the save becomes an update. Otherwise it is a create
        /// with whatever ID the entity already has. Because of top 1 with no order by, several
        /// matches yield one of them unpredictably.
        /// </summary>
        public ralmelio.entities.VendaVarejo SaveByExternalKey(ralmelio.entities.VendaVarejo entity)
        {

            var changeKind = ChangeKind.Create;

            var sql = @"
                select top 1 a.ID
                    from CVendaVarejo a (nolock)
                    where a.Codigo = '" + (entity.Codigo ?? "").Replace("'", "''") + @"' 
                        and a.Emissao = '" + entity.Emissao.ToSqlString() + @"' 
                        and a.[Filial.CodigoLoja] = '" + (entity.Filial.CodigoLoja ?? "").Replace("'", "''") + @"'";

            var id = Command.ExecuteScalar(sql).ToGuidNullable();

            if (id.HasValue)
            {
                changeKind = ChangeKind.Update;
                entity.ID = id.Value;
            }

            return Save(entity, changeKind);

        }

        /// <summary>
        /// The base runs first, then the sale header fragment is added for TableName using the
        /// ChangeKind the base holds. The header columns use the table's own names, so entity
        /// properties are renamed here (for example Cliente's contact becomes ContactID and Emissao
        /// becomes DateOfIssue).
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.VendaVarejo entity)
        {

                base.BuildSaveCommand(entity);

                var uow = CommandBuilder.AddTableFragment(TableName, ChangeKind);

                uow.DataQuery.AddColumnItem("ID", entity.ID, true);
                uow.DataQuery.AddColumnItem("ContactID", entity.Cliente?.Contato?.ID.ToNullIfEmpty());
                uow.DataQuery.AddColumnItem("CPF", entity.CPF);
                uow.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial?.Empresa?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("OperatorID", entity?.OperadorCaixa?.Contato?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("SellerID", entity?.Vendedor?.Contato?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("SalePresetID", entity.OperacaoVenda?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("CashRegisterID", entity?.Terminal?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento?.ID.ToNullIfEmpty());
				// TypeCode is written as the constant 0 on every save.
				uow.DataQuery.AddColumnItem("TypeCode", 0);
				uow.DataQuery.AddColumnItem("Period", entity.PeriodoFechamento);
                uow.DataQuery.AddColumnItem("InvoiceID", entity.NotaFiscal?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("StatusCode", (int?)entity.Status);
				uow.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
				uow.DataQuery.AddColumnItem("StartedOn", entity.InicioEm);
				uow.DataQuery.AddColumnItem("FinishedOn", entity.TerminoEm);
				uow.DataQuery.AddColumnItem("TotalQtty", entity.QuantidadeVenda);
				uow.DataQuery.AddColumnItem("ChangeQtty", entity.QuantidadeTroca);
				uow.DataQuery.AddColumnItem("CancelledQtty", entity.QuantidadeCancelada);
				uow.DataQuery.AddColumnItem("PaidAmount", entity.ValorPago);
				// A null redeemed amount is stored as 0. Null tracking code, card message and
				// notes are stored as empty strings further down.
				uow.DataQuery.AddColumnItem("Discharged", entity.ValorResgatado == null ? 0 : entity.ValorResgatado);
				uow.DataQuery.AddColumnItem("TotalDiscount", entity.ValorDesconto);
				uow.DataQuery.AddColumnItem("PaymentTermDiscount", entity.ValorDescontoCondicaoPagamento);
				uow.DataQuery.AddColumnItem("ChangeAmount", entity.ValorTroca);
				uow.DataQuery.AddColumnItem("TotalFreight", entity.ValorFrete);
				uow.DataQuery.AddColumnItem("Subtotal", entity.ValorSubtotal);
				uow.DataQuery.AddColumnItem("Total", entity.ValorTotal);
				uow.DataQuery.AddColumnItem("TrackingCode", (entity.CodigoTracking ?? ""));
				uow.DataQuery.AddColumnItem("ShipperID", entity.Transportadora?.Empresa?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca?.ID.ToNullIfEmpty());
				uow.DataQuery.AddColumnItem("CardMessage", (entity.MensagemCartaoPresente ?? ""));
				uow.DataQuery.AddColumnItem("CommissionRate", entity.PercentualComissao);
				uow.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
				uow.DataQuery.AddColumnItem("Notes", (entity.Observacao ?? ""));
				uow.DataQuery.AddColumnItem("IsautoNumber", entity.IndicaNumeracaoAutomatica);
                
                // Restricts the header fragment to this sale's ID.
                uow.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

                // A null item list is treated as empty here. Items with Guid.Empty get a fresh ID
                // on the caller's object before their fragment is built. That way the delete
                // fragment below sees the real IDs and keeps these new rows.
                foreach (var item in entity.Itens ?? new System.Collections.Generic.List<ralmelio.entities.ItemVendaVarejo>())
                {
                    if (item.ID == Guid.Empty)
                        item.ID = Guid.NewGuid();

                    // Create or update is decided per item by GetChangeKindFor on RetailTicketItem
                    // with the item's ID.
                    var itemUow = CommandBuilder.AddTableFragment("RetailTicketItem", GetChangeKindFor("RetailTicketItem", item.ID));

                    itemUow.DataQuery.AddColumnItem("ID", item.ID, true);
                    itemUow.DataQuery.AddColumnItem("RetailTicketID", entity.ID);
                    itemUow.DataQuery.AddColumnItem("IsReturned", item.IndicaItemDevolvido.GetValueOrDefault());
                    itemUow.DataQuery.AddColumnItem("Sequence", item.Sequencia);
                    itemUow.DataQuery.AddColumnItem("SKUID", item.SKU?.ID.ToNullIfEmpty());
                    itemUow.DataQuery.AddColumnItem("UnitPrice", item.PrecoUnitario);
                    itemUow.DataQuery.AddColumnItem("UnitDiscount", item.DescontoUnitario);
                    itemUow.DataQuery.AddColumnItem("NetPrice", item.PrecoLiquido);
                    itemUow.DataQuery.AddColumnItem("DiscountRate", item.PercentualDesconto);
                    itemUow.DataQuery.AddColumnItem("Qtty", item.Quantidade);
                    itemUow.DataQuery.AddColumnItem("Amount", item.ValorTotal);
                    itemUow.DataQuery.AddColumnItem("UnitCost", item.CustoUnitario);
                    itemUow.DataQuery.AddColumnItem("SellerID", item.Vendedor?.Contato?.ID.ToNullIfEmpty());
                    itemUow.DataQuery.AddColumnItem("CommissionRate", item.PercentualComissao);
                    itemUow.DataQuery.AddColumnItem("IsCancelled", item.IndicaCancelado);
                    itemUow.DataQuery.AddColumnItem("IsChanged", item.IndicaTroca);
                    itemUow.DataQuery.AddColumnItem("BarCode", item.CodigoBarra);
                    itemUow.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }

                // The delete runs only when Itens is not null: a null list leaves stored items
                // untouched, while an empty list deletes them all. Otherwise it removes stored
                // items of this sale whose IDs are missing from the list. Two items give
                // "'id1','id2'" inside not in.
                if (entity.Itens != null)
                {
                    var idsItens = string.Join(",", entity.Itens.Select(i => "'" + i.ID.ToString() + "'"));
                    if (idsItens.Length > 0)
                        CommandBuilder.AddConstantFragment(string.Format("delete RetailTicketItem where id not in ({0}) and RetailTicketID = '{1}'", idsItens, entity.ID));
                    else
                        CommandBuilder.AddConstantFragment(string.Format("delete RetailTicketItem where RetailTicketID = '{0}'", entity.ID));
                }

                // Unlike Itens, Pagamentos is iterated without a null check, so it must not be
                // null. IDs are collected before the next loop assigns new ones. Payments still at
                // Guid.Empty are listed under that value rather than their future IDs, and this
                // delete fragment is added before their insert fragments.
                string ids = "";

                foreach (var itemPagto in entity.Pagamentos)
                {
                    ids += "'" + itemPagto.ID.ToString() + "',";
                }

                if (ids.Length > 0)
                {
                    // Drops the trailing comma: "'a','b'," becomes "'a','b'". An empty payment
                    // list instead deletes every stored payment of the sale.
                    ids = ids.Substring(0, ids.Length - 1);
                    CommandBuilder.AddConstantFragment(string.Format("delete retailticketpayment where id not in ({0}) and RetailTicketid  = '{1}'", ids, entity.ID));
                }
                else
                    CommandBuilder.AddConstantFragment(string.Format("delete retailticketpayment where RetailTicketid  = '{0}'", entity.ID));

                // New payments get a Guid here, and each one's change kind comes from
                // GetChangeKindFor with its ID.
                foreach (var payment in entity.Pagamentos)
                {
                    if (payment.ID == Guid.Empty)
                        payment.ID = Guid.NewGuid();

                    var changePayment = GetChangeKindFor("retailticketpayment", payment.ID);

                    var paymentUow = CommandBuilder.AddTableFragment("RetailTicketPayment", changePayment);

                    paymentUow.DataQuery.AddColumnItem("ID", payment.ID, true);
                    paymentUow.DataQuery.AddColumnItem("RetailTicketID", entity.ID);
                    paymentUow.DataQuery.AddColumnItem("DueDate", payment.Vencimento);
                    // Missing installment sequence defaults to "1", and a missing card installment
                    // count defaults to 1 below.
                    paymentUow.DataQuery.AddColumnItem("Sequence", payment.Parcela ?? "1");
                    paymentUow.DataQuery.AddColumnItem("TypeCode", (int)payment.Tipo);
                    paymentUow.DataQuery.AddColumnItem("Amount", payment.Valor);
                    paymentUow.DataQuery.AddColumnItem("CardBrandID", payment.Cartao?.BandeiraCartao?.ID.ToNullIfEmpty());
                    paymentUow.DataQuery.AddColumnItem("AuthorizationNumber", payment.Cartao?.Autorizacao);
                    // The number comes from the card when it is not blank, otherwise from the
                    // cheque when that is not blank, otherwise from the title number, else an
                    // empty string. For example, a cash-register cheque with no card writes the
                    // cheque number.
                    paymentUow.DataQuery.AddColumnItem("Number", string.IsNullOrWhiteSpace(payment.Cartao?.Numero) ? (string.IsNullOrWhiteSpace(payment.Cheque?.Numero) ? (payment.Titulo?.Numero ?? string.Empty) : payment.Cheque?.Numero) : payment.Cartao?.Numero);
                    paymentUow.DataQuery.AddColumnItem("Installment", payment.Cartao?.NumeroParcelas ?? 1);
                    // Bank, agency and account are null whenever the payment has no cheque.
                    paymentUow.DataQuery.AddColumnItem("BankCode", payment.Cheque?.Banco);
                    paymentUow.DataQuery.AddColumnItem("AgencyCode", payment.Cheque?.Agencia);
                    paymentUow.DataQuery.AddColumnItem("BankAccountCode", payment.Cheque?.ContaCorrente);

                    paymentUow.DataQuery.AddWhereItem(new PairColumnValue("ID", payment.ID), Conditional.Equal);
                }

        }

        /// <summary>
        /// Item and payment delete fragments are queued only when Get finds the sale, and they are
        /// added to CommandBuilder before base.Delete runs. base.Delete is called even when the
        /// sale was not found.
        /// </summary>
        public override void Delete(Guid id)
        {
            var sale = Get(id);
            if (sale != null)
            {
                string cmd = string.Format("delete from RetailTicketItem where RetailTicketID = '{0}'", id.ToString());
                this.CommandBuilder.AddConstantFragment(cmd);
                cmd = string.Format("delete from RetailTicketPayment where RetailTicketID = '{0}'", id.ToString());
                this.CommandBuilder.AddConstantFragment(cmd);
            }
            base.Delete(id);
        }

        /// <summary>
        /// Applies the same filters as GetAll, then hands the SQL to the base GroupAll with the
        /// expressions, groupings, ordering and contendo arrays unchanged.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves
                                         , ralmelio.entities.VendaVarejo filtro
                                         , ralmelio.entities.VendaVarejo filtroDe
                                         , ralmelio.entities.VendaVarejo filtroAte
                                         , string[] expressoes
                                         , string[] agrupamentos = null
                                         , string[] ordem = null
                                         , string[] contendo = null)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var grp = GroupAll(sql, expressoes, agrupamentos, ordem, contendo);

            return grp;

        }

        /// <summary>
        /// Same filtering as the other overload, with the grouping described by a ConsultaDinamica
        /// instead of separate arrays.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves
                                         , ralmelio.entities.VendaVarejo filtro
                                         , ralmelio.entities.VendaVarejo filtroDe
                                         , ralmelio.entities.VendaVarejo filtroAte
                                         , ralmelio.entities.ConsultaDinamica consultaDinamica)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var grp = GroupAll(sql, consultaDinamica);

            return grp;

        }
    }
}
