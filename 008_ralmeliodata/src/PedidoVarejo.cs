/*
 * Reads, filters, counts, groups, saves and deletes retail orders in the database. Every read
 * starts from the base query, which selects rows of CPedidoVarejo joined with dbo.GetItem for the
 * current Credentials. QueryAll wraps that query in an outer select with the optional filters, and
 * the filtered GetAll overloads, Count and GroupAll all build on it. ConvertData turns each flat
 * row, whose dotted column names stand for nested objects, into an entities.PedidoVarejo graph. On
 * save, BuildSaveCommand adds one fragment for the order, one per item and one per payment to the
 * shared CommandBuilder; Delete queues deletes of the child rows before the base delete of the
 * order.
 */
using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Representa a coleção de dados relativos aos PedidoVarejo
    /// </summary>
    [System.Serializable()]
    public class PedidoVarejo : BaseObject<entities.PedidoVarejo>
    {
        #region Atributos

        private readonly ItemPedidoVarejo _itemPedidoVarejo;
        private readonly PagamentoPedidoVarejo _pagamentoPedidoVarejo;

        #endregion

        #region Construtores

        /// <summary>
        /// the constructor for entity
        /// </summary>    
        /// <param name="commandBuilder">The command builder object</param>
        /// <param name="syncTaskProvider">The sync task provider object</param>
        public PedidoVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
              : base(commandBuilder, syncTaskProvider, Default.PedidoVarejo)
        {
            // The item and payment helpers get the same CommandBuilder and SyncTaskProvider
            // instances as this object, so they work against the same command builder as the
            // order.
            ItemPedidoVarejo = new ItemPedidoVarejo(CommandBuilder, SyncTaskProvider);
            PagamentoPedidoVarejo = new PagamentoPedidoVarejo(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// the default constructor
        /// </summary>
        public PedidoVarejo()
              : base(Default.PedidoVarejo)
        {
            // The base constructor sets up CommandBuilder and SyncTaskProvider here, and the
            // helpers reuse whatever instances it put in place.
            ItemPedidoVarejo = new ItemPedidoVarejo(CommandBuilder, SyncTaskProvider);
            PagamentoPedidoVarejo = new PagamentoPedidoVarejo(CommandBuilder, SyncTaskProvider);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// return the query for the entity
        /// </summary>
        /// <returns>
        /// return the query to execute
        /// </returns>
        protected override string GetQuery()
        {
            // Only rows whose ID comes back from dbo.GetItem for the current Credentials are
            // selected. The value is placed inside the quotes through string.Format's {0}, so any
            // other literal brace added to this text would have to be doubled.
            var query = string.Format(@"
                select a.*
                    from [CPedidoVarejo] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);

            // The returned text has no where clause of its own; QueryAll wraps it in an outer
            // select when filters are given.
            return query;
        }


        /// <summary>
        /// convert the database dictionary to the type
        /// </summary>
        /// <param name="data">
        /// The dictionary with the data taking from the database
        /// </param>
        /// <returns>
        /// return the list with the converted type objects
        /// </returns>
        protected override List<entities.PedidoVarejo> ConvertData(List<Dictionary<string, object>> data)
        {
            // Builds one entity per row. Column names with dots, such as Cliente.Contato.ID, are
            // flat names from the view that are rebuilt here into nested objects. Reading a key
            // with the Dictionary indexer throws KeyNotFoundException if the query does not return
            // that column. Only Codigo, Nome and Descricao use ?.ToString(), so a null value in
            // those three gives null instead of an exception.
            var itens = (from item in data
                         select new entities.PedidoVarejo
                         {
                             // Each nested object is always created, even when its ID column is
                             // empty, so callers get a Cliente, Filial and so on, never null
                             // references. The numeric conversions pass 0 as an argument, and
                             // Status and Tipo pass Aberto and Bruto.
                             ID = item["ID"].ToGuid(),
                             Codigo = item["Codigo"]?.ToString(),
                             Nome = item["Nome"]?.ToString(),
                             Descricao = item["Descricao"]?.ToString(),

                             Ativo = item["Ativo"].ToBoolean(),
                             CriadoEm = item["CriadoEm"].ToDateTime(),
                             PeriodoFechamento = item["periodofechamento"].ToString(),
                             CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                             ModificadoEm = item["ModificadoEm"].ToDateTime(),
                             ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },

                             Cliente = new Cliente
                             {
                                 Contato = new entities.Contato
                                 {
                                     ID = item["Cliente.Contato.ID"].ToGuid(),
                                     Codigo = item["Cliente.Contato.Codigo"].ToString(),
                                     Nome = item["Cliente.Contato.Nome"].ToString(),
                                     CPF = item["Cliente.Contato.CPF"].ToString()
                                 },
                             },

                             CPF = item["CPF"].ToString(),

                             Filial = new Filial
                             {
                                 CodigoLoja = item["Filial.CodigoLoja"].ToString(),
                                 Empresa = new entities.Empresa
                                 {
                                     ID = item["Filial.Empresa.ID"].ToGuid(),
                                     Codigo = item["Filial.Empresa.Codigo"].ToString(),
                                     Nome = item["Filial.Empresa.Nome"].ToString()
                                 }
                             },

                             OperadorCaixa = new Vendedor
                             {
                                 Contato = new entities.Contato
                                 {
                                     ID = item["OperadorCaixa.Contato.ID"].ToGuid(),
                                     Codigo = item["OperadorCaixa.Contato.Codigo"].ToString(),
                                     Nome = item["OperadorCaixa.Contato.Nome"].ToString()
                                 }
                             },

                             Vendedor = new Vendedor
                             {
                                 Contato = new entities.Contato
                                 {
                                     ID = item["Vendedor.Contato.ID"].ToGuid(),
                                     Codigo = item["Vendedor.Contato.Codigo"].ToString(),
                                     Nome = item["Vendedor.Contato.Nome"].ToString()
                                 }
                             },

                             Gerente = new Vendedor
                             {
                                 Contato = new entities.Contato
                                 {
                                     ID = item["Gerente.Contato.ID"].ToGuid(),
                                     Codigo = item["Gerente.Contato.Codigo"].ToString(),
                                     Nome = item["Gerente.Contato.Nome"].ToString()
                                 }
                             },

                             OperacaoVenda = new entities.OperacaoVenda
                             {
                                 ID = item["OperacaoVenda.ID"].ToGuid(),
                                 Codigo = item["OperacaoVenda.Codigo"].ToString(),
                                 Nome = item["OperacaoVenda.Nome"].ToString()
                             },

                             TabelaPreco = new entities.TabelaPreco
                             {
                                 ID = item["TabelaPreco.ID"].ToGuid(),
                                 Codigo = item["TabelaPreco.Codigo"].ToString(),
                                 Nome = item["TabelaPreco.Nome"].ToString()
                             },

                             Terminal = new entities.Terminal
                             {
                                 ID = item["Terminal.ID"].ToGuid(),
                                 Codigo = item["Terminal.Codigo"].ToString()
                             },
                             CondicaoPagamento = new entities.CondicaoPagamento
                             {
                                 ID = item["CondicaoPagamento.ID"].ToGuid(),
                                 Codigo = item["CondicaoPagamento.Codigo"].ToString(),
                                 Nome = item["CondicaoPagamento.Nome"].ToString()
                             },

                             Transportadora = new Transportadora
                             {
                                 Empresa = new entities.Empresa
                                 {
                                     ID = item["Transportadora.Empresa.ID"].ToGuid(),
                                     Codigo = item["Transportadora.Empresa.Codigo"].ToString(),
                                     Nome = item["Transportadora.Empresa.Nome"].ToString()
                                 }
                             },

                             VendaVarejo = new entities.VendaVarejo
                             {
                                 ID = item["VendaVarejo.ID"].ToGuid(),
                                 Codigo = item["VendaVarejo.Codigo"].ToString()
                             },

                             CodigoTracking = item["CodigoTracking"].ToString(),
                             Emissao = item["Emissao"].ToDateTime(),
                             InicioEm = item["InicioEm"].ToDateTime(),
                             TerminoEm = item["TerminoEm"].ToDateTime(),
                             MensagemCartaoPresente = item["MensagemCartaoPresente"].ToString(),
                             PercentualDesconto = item["PercentualDesconto"].ToSingle(0),
                             QuantidadeCancelada = item["QuantidadeCancelada"].ToDouble(0),
                             QuantidadeTroca = item["QuantidadeTroca"].ToDouble(0),
                             QuantidadeVenda = item["QuantidadeVenda"].ToDouble(0),
                             Status = item["Status"].ToEnum(PedidoVarejoStatus.Aberto),
                             Tipo = item["Tipo"].ToEnum(PedidoVarejoTipo.Bruto),
                             ValorDesconto = item["ValorDesconto"].ToDecimal(0),
                             ValorDescontoCondicaoPagamento = item["ValorDescontoCondicaoPagamento"].ToDecimal(0),
                             ValorFrete = item["ValorFrete"].ToDecimal(0),
                             ValorPago = item["ValorPago"].ToDecimal(0),
                             ValorResgatado = item["ValorResgatado"].ToDecimal(0),
                             ValorSubtotal = item["ValorSubtotal"].ToDecimal(0),
                             ValorTotal = item["ValorTotal"].ToDecimal(0),
                             ValorTroca = item["ValorTroca"].ToDecimal(0),
                             ValorAcrescimo = item["ValorAcrescimo"].ToDecimal(0),
                             IndicaNumeracaoAutomatica = item["IndicaNumeracaoAutomatica"].ToBoolean()

                         }
                            ).ToList();

            // An empty data list yields an empty list, not null.
            return itens;
        }




        /// <summary>
        /// Devolve a query a ser executada no banco de dados com os filtros de pesquisa informados
        /// </summary>
        /// <param name="chaves">Chave da busca genérica, pode ser o código, nome ou descrição do pedido ou o código, nome ou CPF do cliente</param>
        /// <param name="filtro">Entidade com os filtros a serem aplicados</param>
        /// <param name="filtroDe">Entidade com os filtros Maior que aplicados</param>
        /// <param name="filtroAte">Entidade com os filtros Menor que aplicados</param>
        /// <returns>A consulta a ser executada</returns>
        public string QueryAll(string chaves, entities.PedidoVarejo filtro, entities.PedidoVarejo filtroDe = null, entities.PedidoVarejo filtroAte = null)
        {
            // Query is the base query text taken from the base class; every clause added below
            // filters its result from outside.
            var query = Query;


            // Every clause appended below starts with the five characters " and ", which the final
            // step strips from the first clause.
            var where = string.Empty;

            // The generic key is matched with LIKE against one concatenated string. Codigo and
            // Nome are not coalesced, so under SQL Server's usual null concatenation a row with
            // either of them null yields null and does not match. Descricao and the client fields
            // are coalesced to ''.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Cliente.Contato.Codigo], '') + coalesce([Cliente.Contato.Nome], '') + coalesce([Cliente.Contato.CPF], '') like '{chaves.ToSqlSearchKey()}')";
            if (filtro != null)
            {
                // The Filial block only runs when a Filial object is given; inside it, each field
                // adds a clause only when it has a value.
                if (filtro.Filial != null)
                {
                    // filtro.Filial.Empresa?.ID is null when Empresa is null, so this one check
                    // covers both a missing Empresa and an empty ID.
                    if ((filtro.Filial.Empresa?.ID).ToHasValue())
                        where += $" and [Filial.Empresa.ID] = '{filtro.Filial.Empresa.ID}'";

                    // The company code is compared with = after single quotes are doubled, so it
                    // must match exactly. Nome and CodigoLoja below go through ToSqlSearchKey and
                    // LIKE instead.
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Codigo))
                        where += $" and [Filial.Empresa.Codigo] = '{filtro.Filial.Empresa.Codigo.Replace("'", "''")}'";

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Nome))
                        where += $" and [Filial.Empresa.Nome] like '{filtro.Filial.Empresa.Nome.ToSqlSearchKey()}'";

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        where += $" and [Filial.CodigoLoja] like '{filtro.Filial.CodigoLoja.ToSqlSearchKey()}'";
                }
                // The client filters need both Cliente and its Contato; a Cliente with no Contato
                // adds nothing.
                if (filtro.Cliente?.Contato != null)
                {
                    // An ID equal to Guid.Empty is treated as no filter.
                    if (filtro.Cliente.Contato.ID != Guid.Empty)
                        where += $" and [Cliente.Contato.ID] = '{filtro.Cliente.Contato.ID}'";

                    // LIKE with no added wildcard compares the whole code. Only quotes are
                    // escaped, so a % or _ typed by the caller still acts as a wildcard.
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Codigo))
                        where += " and [Cliente.Contato.Codigo] like '" + filtro.Cliente.Contato.Codigo.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Nome))
                        where += " and [Cliente.Contato.Nome] like '" + filtro.Cliente.Contato.Nome.ToSqlSearchKey() + "'";

                    // A trailing % makes the CPF a prefix match: for example, '123' matches a
                    // stored '12345678900'.
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.CPF))
                        where += " and [Cliente.Contato.CPF] like '" + filtro.Cliente.Contato.CPF.Replace("'", "''") + "%'";
                }

                // Seller filters follow the client pattern but have no CPF field; they need both
                // Vendedor and its Contato.
                if (filtro.Vendedor?.Contato != null)
                {
                    if (filtro.Vendedor.Contato.ID != Guid.Empty)
                        where += $" and [Vendedor.Contato.ID] = '{filtro.Vendedor.Contato.ID}'";

                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Codigo))
                        where += " and [Vendedor.Contato.Codigo] like '" + filtro.Vendedor.Contato.Codigo.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Nome))
                        where += " and [Vendedor.Contato.Nome] like '" + filtro.Vendedor.Contato.Nome.ToSqlSearchKey() + "'";
                }

                // From here on, presence is tested with ToHasValue for both IDs and strings. Text
                // goes through ToSqlString(true), and Nome gets a trailing % for a prefix match
                // while Codigo does not.
                if (filtro.CondicaoPagamento != null)
                {
                    if (filtro.CondicaoPagamento.ID.ToHasValue())
                        where += $" and [CondicaoPagamento.ID] = '{filtro.CondicaoPagamento.ID}'";

                    // Codigo is compared without a wildcard, so the whole code must match.
                    if (filtro.CondicaoPagamento.Codigo.ToHasValue())
                        where += " and [CondicaoPagamento.Codigo] like '" + filtro.CondicaoPagamento.Codigo.ToSqlString(true) + "'";
                    if (filtro.CondicaoPagamento.Nome.ToHasValue())
                        where += " and [CondicaoPagamento.Nome] like '" + filtro.CondicaoPagamento.Nome.ToSqlString(true) + "%'";
                }

                // Sale operation filters follow the same ID, Codigo and prefix-Nome rules as the
                // payment condition above.
                if (filtro.OperacaoVenda != null)
                {
                    if (filtro.OperacaoVenda.ID.ToHasValue())
                        where += $" and [OperacaoVenda.ID] = '{filtro.OperacaoVenda.ID}'";

                    if (filtro.OperacaoVenda.Codigo.ToHasValue())
                        where += " and [OperacaoVenda.Codigo] like '" + filtro.OperacaoVenda.Codigo.ToSqlString(true) + "'";
                    if (filtro.OperacaoVenda.Nome.ToHasValue())
                        where += " and [OperacaoVenda.Nome] like '" + filtro.OperacaoVenda.Nome.ToSqlString(true) + "%'";
                }

                // Price table filters follow the same three-field pattern.
                if (filtro.TabelaPreco != null)
                {
                    if (filtro.TabelaPreco.ID.ToHasValue())
                        where += $" and [TabelaPreco.ID] = '{filtro.TabelaPreco.ID}'";
                    
                    // A blank Codigo adds nothing.
                    if (filtro.TabelaPreco.Codigo.ToHasValue())
                        where += " and [TabelaPreco.Codigo] like '" + filtro.TabelaPreco.Codigo.ToSqlString(true) + "'";

                    if (filtro.TabelaPreco.Nome.ToHasValue())
                        where += " and [TabelaPreco.Nome] like '" + filtro.TabelaPreco.Nome.ToSqlString(true) + "%'";
                }

                // The linked retail sale can be filtered only by ID and Codigo.
                if (filtro.VendaVarejo != null)
                {
                    if (filtro.VendaVarejo.ID.ToHasValue())
                        where += $" and [VendaVarejo.ID] = '{filtro.VendaVarejo.ID}'";

                    if (filtro.VendaVarejo.Codigo.ToHasValue())
                        where += " and [VendaVarejo.Codigo] like '" + filtro.VendaVarejo.Codigo.ToSqlString(true) + "'";
                }
            }

            // filtroDe gives inclusive lower bounds. Only the properties it has set add a clause,
            // and each value is quoted after going through ToSqlString.
            if (filtroDe != null)
            {
                // For example, filtroDe.Emissao set to one day and filtroAte.Emissao set to a
                // later day select orders issued between the two, both ends included.
                if (filtroDe.Emissao != null)
                    where += " and [Emissao] >= '" + filtroDe.Emissao.Value.ToSqlString() + "'";
                if (filtroDe.TerminoEm != null)
                    where += " and [TerminoEm] >= '" + filtroDe.TerminoEm.Value.ToSqlString() + "'";
                if (filtroDe.ValorTotal != null)
                    where += " and [ValorTotal] >= '" + filtroDe.ValorTotal.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeVenda != null)
                    where += " and [QuantidadeVenda] >= '" + filtroDe.QuantidadeVenda.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeCancelada != null)
                    where += " and [QuantidadeCancelada] >= '" + filtroDe.QuantidadeCancelada.Value.ToSqlString() + "'";
                if (filtroDe.QuantidadeTroca != null)
                    where += " and [QuantidadeTroca] >= '" + filtroDe.QuantidadeTroca.Value.ToSqlString() + "'";
            }

            // filtroAte gives inclusive upper bounds on the same six fields; used with filtroDe it
            // forms a closed range.
            if (filtroAte != null)
            {
                if (filtroAte.Emissao != null)
                    where += " and [Emissao] <= '" + filtroAte.Emissao.Value.ToSqlString() + "'";
                if (filtroAte.TerminoEm != null)
                    where += " and [TerminoEm] <= '" + filtroAte.TerminoEm.Value.ToSqlString() + "'";
                if (filtroAte.ValorTotal != null)
                    where += " and [ValorTotal] <= '" + filtroAte.ValorTotal.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeVenda != null)
                    where += " and [QuantidadeVenda] <= '" + filtroAte.QuantidadeVenda.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeCancelada != null)
                    where += " and [QuantidadeCancelada] <= '" + filtroAte.QuantidadeCancelada.Value.ToSqlString() + "'";
                if (filtroAte.QuantidadeTroca != null)
                    where += " and [QuantidadeTroca] <= '" + filtroAte.QuantidadeTroca.Value.ToSqlString() + "'";
            }

            // With no filters the base query is returned unchanged. Otherwise Substring(5) strips
            // the leading " and ": " and [CPF] like '1%'" becomes "[CPF] like '1%'". The base
            // query becomes the derived table sw, so the filters can use its bracketed column
            // names.
            if (!string.IsNullOrWhiteSpace(where))
                query = $"select * from ({query}) as sw where {where.Substring(5)}";

            return query;
        }

        /// <summary>
        /// Obter registros do banco de dados
        /// </summary>
        /// <param name="sortExpression">
        /// A sort expression to sort the results. Ex.: CreatedOn desc, Code, ...
        /// </param>
        /// <param name="skip">Based 0. Use this to paginate the query beginning by the Skip</param>
        /// <param name="take">Number of results to return. Use this to paginate the query, limiting the max number of results</param>
        /// <returns>
        /// return the list of all entities
        /// </returns>
        public override List<entities.PedidoVarejo> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" goes through ToDefault as the fallback for the sort expression,
            // so the newest changes come first when the caller gives no sort.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        /// <summary>
        /// Obter registros do banco de dados com aplicação de filtros
        /// </summary>
        /// <param name="chaves">Palavras-chave para busca genérica</param>
        /// <param name="filtro">Entidade com os filtros a serem aplicados</param>
        /// <param name="filtroDe">Entidade com os filtros Maior que aplicados</param>
        /// <param name="filtroAte">Entidade com os filtros Menor que aplicados</param>
        /// <returns>Lista de todos as entidades</returns>
        public List<entities.PedidoVarejo> GetAll(string chaves, entities.PedidoVarejo filtro = null, entities.PedidoVarejo filtroDe = null, entities.PedidoVarejo filtroAte = null)
        {
            // This overload does no paging or sorting; all filters are optional, and a null or
            // blank key with no filters returns every row the base query allows.
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var itens = ConvertData(data);
            return itens;
        }

        /// <summary>
        /// Obter registros do banco de dados com aplicação de filtros
        /// </summary>
        /// <param name="chaves">Palavras-chave para busca genérica</param>
        /// <param name="filtro">Entidade com os filtros a serem aplicados</param>
        /// <param name="filtroDe">Entidade com os filtros Maior que aplicados</param>
        /// <param name="filtroAte">Entidade com os filtros Menor que aplicados</param>
        /// <param name="sortExpression">Sort Expression</param>
        /// <param name="skip">Skip</param>
        /// <param name="take">Take</param>
        /// <returns>Lista de todos as entidades</returns>
        public List<entities.PedidoVarejo> GetAll(string chaves, entities.PedidoVarejo filtro, entities.PedidoVarejo filtroDe, entities.PedidoVarejo filtroAte, string sortExpression, int skip, int take)
        {
            // Filtering comes from QueryAll, while sorting, skip and take are handed to
            // ExecuteReader, with "ModificadoEm desc" as the fallback sort.
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var itens = ConvertData(data);
            return itens;
        }

        /// <summary>
        /// Conta o número de registros no banco para a entidade atual
        /// </summary>
        /// <param name="chaves">Palavras-chave para busca genérica</param>
        /// <param name="filtro">Entidade com os filtros a serem aplicados</param>
        /// <param name="filtroDe">Entidade com os filtros Maior que aplicados</param>
        /// <param name="filtroAte">Entidade com os filtros Menor que aplicados</param>
        /// <returns>Número de registros</returns>
        public Int32 Count(string chaves, entities.PedidoVarejo filtro = null, entities.PedidoVarejo filtroDe = null, entities.PedidoVarejo filtroAte = null)
        {
            // Count wraps the same QueryAll text, so for the same arguments it counts exactly the
            // rows that the filtered GetAll would return before paging.
            var query = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte)}) sc";
            // The scalar goes through ToInt32 with 0 as the argument.
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }

        /// <summary>
        /// Save the entity using the external key as refererence
        /// </summary>
        /// <param name="entity">Entity to save</param>
        /// <returns>Saved entity</returns>
        public entities.PedidoVarejo SaveByExternalKey(entities.PedidoVarejo entity)
        {
            // The order is looked up by its external key, the pair of Codigo and
            // Filial.CodigoLoja. Filial is read without ?., so it must not be null. A null Codigo
            // or CodigoLoja concatenates as an empty string between the quotes.
            var changeKind = ChangeKind.Insert;
            var query = @"
                select top 1 a.ID
                    from CPedidoVarejo a (nolock)
                    where a.Codigo = '" + entity.Codigo?.Replace("'", "''") + "' " +
                        @"and a.[Filial.CodigoLoja] = '" + entity.Filial.CodigoLoja?.Replace("'", "''") + "'";

            // top 1 with no order by returns one matching ID; if several rows share the key, which
            // one comes back is not fixed.
            var id = Command.ExecuteScalar(query).ToGuidNullable();
            // When a match exists, the save becomes an Update and the entity's ID is replaced by
            // the stored one. With no match the entity is inserted with whatever ID it already
            // carries.
            if (id != null)
            {
                changeKind = ChangeKind.Update;
                entity.ID = id.Value;
            }

            // The base Save receives the change kind chosen here.
            return Save(entity, changeKind);
        }

        /// <summary>
        /// build the command for save
        /// </summary>
        /// <param name="entity">Entity to save</param>
        public override void BuildSaveCommand(entities.PedidoVarejo entity)
        {
            // The base method runs first, and the order's own fragment then uses the TableName and
            // ChangeKind held by the base class.
            base.BuildSaveCommand(entity);

            var command = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // Each related ID is read through a ?. chain, so a missing parent gives null. For
            // example, a null Cliente or Contato writes CustomerID as null, and ToNullIfEmpty
            // applies to the ID value.
            command.DataQuery.AddColumnItem("ID", entity.ID);
            command.DataQuery.AddColumnItem("CustomerID", entity.Cliente?.Contato?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("CPF", entity.CPF);
            command.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial?.Empresa?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("OperatorID", entity.OperadorCaixa?.Contato?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("SellerID", entity.Vendedor?.Contato?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("SalePresetID", entity.OperacaoVenda?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("CashRegisterID", entity.Terminal?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento?.ID.ToNullIfEmpty());
            // Enums are stored as their Int32 codes, and an unset Tipo or Status is written as
            // null.
            command.DataQuery.AddColumnItem("TypeCode", entity.Tipo.HasValue ? (Int32?)entity.Tipo.Value : null);
            command.DataQuery.AddColumnItem("StatusCode", entity.Status.HasValue ? (Int32?)entity.Status.Value : null);
            command.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            command.DataQuery.AddColumnItem("StartedOn", entity.InicioEm);
            command.DataQuery.AddColumnItem("FinishedOn", entity.TerminoEm);
            command.DataQuery.AddColumnItem("TotalQtty", entity.QuantidadeVenda);
            command.DataQuery.AddColumnItem("Period", entity.PeriodoFechamento);
            command.DataQuery.AddColumnItem("ChangeQtty", entity.QuantidadeTroca);
            command.DataQuery.AddColumnItem("CancelledQtty", entity.QuantidadeCancelada);
            command.DataQuery.AddColumnItem("PaidAmount", entity.ValorPago);
            // Unlike the other amounts, ValorResgatado is written through GetValueOrDefault, so a
            // null becomes 0 instead of null.
            command.DataQuery.AddColumnItem("Discharged", entity.ValorResgatado.GetValueOrDefault());
            command.DataQuery.AddColumnItem("TotalDiscount", entity.ValorDesconto);
            command.DataQuery.AddColumnItem("PaymentTermDiscount", entity.ValorDescontoCondicaoPagamento);
            command.DataQuery.AddColumnItem("ChangeAmount", entity.ValorTroca);
            command.DataQuery.AddColumnItem("TotalAddedOn", entity.ValorAcrescimo);
            command.DataQuery.AddColumnItem("TotalFreight", entity.ValorFrete);
            command.DataQuery.AddColumnItem("Subtotal", entity.ValorSubtotal);
            command.DataQuery.AddColumnItem("Total", entity.ValorTotal);
            command.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
            command.DataQuery.AddColumnItem("TrackingCode", entity.CodigoTracking);
            command.DataQuery.AddColumnItem("ShipperID", entity.Transportadora?.Empresa?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("CardMessage", entity.MensagemCartaoPresente);
            command.DataQuery.AddColumnItem("RetailTicketID", entity.VendaVarejo?.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("ManagerID", entity.Gerente?.Contato?.ID.ToNullIfEmpty());
            // The ID condition makes an update touch only this order's row.
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Roda os itens
            foreach (var item in entity.Itens)
            {
                // A new Guid is given to any item without one before its change kind is looked up.
                // This also changes the entity's own item, so the caller sees the generated ID.
                if (item.ID == Guid.Empty)
                    item.ID = Guid.NewGuid();
                // GetChangeKindFor is asked for the kind of change for this item's table and ID,
                // so each item can be an insert or an update on its own.
                command = CommandBuilder.AddTableFragment("RetailOrderItem", GetChangeKindFor("RetailOrderItem", item.ID));
                command.DataQuery.AddColumnItem("ID", item.ID, true);
                // Each item is tied to the order through entity.ID, which must already be final,
                // as SaveByExternalKey ensures before saving.
                command.DataQuery.AddColumnItem("RetailOrderID", entity.ID);
                command.DataQuery.AddColumnItem("Sequence", item.Sequencia);
                command.DataQuery.AddColumnItem("SKUID", item.SKU?.ID.ToNullIfEmpty());
                command.DataQuery.AddColumnItem("UnitPrice", item.PrecoUnitario);
                command.DataQuery.AddColumnItem("UnitDiscount", item.DescontoUnitario);
                command.DataQuery.AddColumnItem("NetPrice", item.PrecoLiquido);
                command.DataQuery.AddColumnItem("DiscountRate", item.PercentualDesconto);
                command.DataQuery.AddColumnItem("Qtty", item.Quantidade);
                command.DataQuery.AddColumnItem("Amount", item.ValorTotal);
                command.DataQuery.AddColumnItem("UnitCost", item.CustoUnitario);
                command.DataQuery.AddColumnItem("SellerID", item.Vendedor?.Contato?.ID.ToNullIfEmpty());
                command.DataQuery.AddColumnItem("CommissionRate", item.PercentualComissao);
                command.DataQuery.AddColumnItem("IsCancelled", item.IndicaCancelado);
                command.DataQuery.AddColumnItem("IsChanged", item.IndicaTroca);
                command.DataQuery.AddColumnItem("BarCode", item.CodigoBarra);
                command.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
            }

            // Roda os pagamentos
            foreach (var item in entity.Pagamentos)
            {
                // Payments get the same treatment as items: a missing ID is generated here and
                // written back to the entity.
                if (item.ID == Guid.Empty)
                    item.ID = Guid.NewGuid();

                var changeKindDependent = GetChangeKindFor("retailorderpayment", item.ID);
                command = CommandBuilder.AddTableFragment("RetailOrderPayment", changeKindDependent);
                command.DataQuery.AddColumnItem("ID", item.ID, true);
                command.DataQuery.AddColumnItem("RetailOrderID", entity.ID);
                command.DataQuery.AddColumnItem("DueDate", item.Vencimento);
                command.DataQuery.AddColumnItem("Sequence", item.Parcela);
                // Tipo.Value throws InvalidOperationException when Tipo is null, so every payment
                // must carry a type.
                command.DataQuery.AddColumnItem("TypeCode", (Int32)item.Tipo.Value);
                command.DataQuery.AddColumnItem("Amount", item.Valor);
                command.DataQuery.AddColumnItem("CardBrandID", item.Cartao?.BandeiraCartao?.ID.ToNullIfEmpty());
                // Number takes the first non-blank of the card number and then the cheque number,
                // and otherwise uses the Titulo number or an empty string. For example, a payment
                // with a blank card number and cheque "000123" stores "000123".
                command.DataQuery.AddColumnItem("Number", string.IsNullOrWhiteSpace(item.Cartao?.Numero) ? string.IsNullOrWhiteSpace(item.Cheque?.Numero) ? item.Titulo?.Numero ?? string.Empty : item.Cheque?.Numero : item.Cartao?.Numero);
                command.DataQuery.AddColumnItem("AuthorizationNumber", item.Cartao?.Autorizacao);
                command.DataQuery.AddColumnItem("Installment", item.Cartao?.NumeroParcelas);
                command.DataQuery.AddColumnItem("BankCode", item.Cheque?.Banco);
                command.DataQuery.AddColumnItem("AgencyCode", item.Cheque?.Agencia);
                command.DataQuery.AddColumnItem("BankAccountCode", item.Cheque?.ContaCorrente);
                command.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
            }
        }


        /// <summary>
        /// Delete the entity by id
        /// </summary>
        /// <param name="id">Entity id</param>
        public override void Delete(Guid id)
        {
            // The child deletes are queued only when the order exists. They are added before
            // base.Delete, so they come ahead of the order's own delete in the builder;
            // base.Delete runs either way.
            var entity = Get(id);
            if (entity != null)
            {
                var deleteCmd = $"delete from RetailOrderItem where RetailOrderID = '{id.ToString()}'";
                CommandBuilder.AddConstantFragment(deleteCmd);
                deleteCmd = $"delete from RetailOrderPayment where RetailOrderID = '{id.ToString()}'";
                CommandBuilder.AddConstantFragment(deleteCmd);
            }

            base.Delete(id);
        }


        /// <summary>
        /// Obtem um dicionário com as expressões retornadas e a soma dos seus valores com filtros
        /// </summary>
        /// <param name="chaves">Chaves de pesquisa</param>
        /// <param name="filtro">Filtros de pesquisa</param>
        /// <param name="filtroDe">Filtros Maior que de pesquisa</param>
        /// <param name="filtroAte">Filtros Menor que de pesquisa</param>
        /// <param name="expressoes">Array com as expressões à retornar</param>
        /// <param name="agrupamentos">Campos do agrupamento</param>
        /// <param name="ordem">Campos de ordenação</param>
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.PedidoVarejo filtro, entities.PedidoVarejo filtroDe, entities.PedidoVarejo filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            // The grouping runs over the same filtered text as GetAll and Count; the expressions,
            // groupings and ordering are passed unchanged to the base GroupAll, with null as its
            // last argument.
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var result = GroupAll(query, expressoes, agrupamentos, ordem, null);
            return result;
        }


        #endregion

        #region Propriedades

        /// <summary>
        /// Informação sobre dados de "ItemPedidoVarejo" desta coleção.
        /// </summary>
        public ItemPedidoVarejo ItemPedidoVarejo { get; set; }
        /// <summary>
        /// Informação sobre dados de "PagamentoPedidoVarejo" desta coleção.
        /// </summary>
        public PagamentoPedidoVarejo PagamentoPedidoVarejo  { get; set; }
        #endregion
    }
}
