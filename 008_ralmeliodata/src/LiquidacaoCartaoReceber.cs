/*
 * Reads and saves card receivable settlement records. Reads run one base query; QueryAll wraps it
 * in a subquery with optional exact, partial-text and range filters. GetAll runs that text and
 * passes each returned row, a dictionary keyed by dotted column names such as "Parcela.Cartao.ID",
 * to ConvertData, which rebuilds the nested entity graph. Count runs the same filtered text inside
 * a count, so totals match the unpaged GetAll results for equal filters. BuildSaveCommand works in
 * the other direction: it maps entity properties to physical column names through the command
 * builder, after the base class has run its own step.
 */
namespace ralmelio.data
{
    #region Namespace

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ralmelio.entities;

    #endregion 

    /// <summary>
    /// Acesso a dados de <see cref="LiquidacaoCartaoReceber"/>
    /// </summary>
    public class LiquidacaoCartaoReceber : Base<ralmelio.entities.LiquidacaoCartaoReceber>
    {
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref = "LiquidacaoCartaoReceber" />.
        /// </summary>
        /// <param name = "commandBuilder">Construtor de comando.</param>
        /// <param name = "syncTaskProvider">Provedor de sincronização.</param>
        public LiquidacaoCartaoReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ARCardPayment", commandBuilder, syncTaskProvider)
        {
        }
        
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref = "LiquidacaoCartaoReceber" />.
        /// </summary>
        public LiquidacaoCartaoReceber()
            : base("ARCardPayment")
        {
        }
        
        /// <summary>
        /// Retorna a consulta utilizada por esta instância
        /// </summary>
        /// <returns>Consulta utilizada por esta instância</returns>
        protected override string GetQuery()
        {
            // The (nolock) table hint lets SQL Server read rows without taking shared locks. The
            // columns returned must carry the dotted names that ConvertData reads, because rows
            // are matched by key, not by position.
            return @"
                select * 
                    from [CLiquidacaoCartaoReceber] a (nolock)
                    ";
        }
        
        /// <summary>
        /// Converte os dados do data
        /// </summary>
        /// <param name = "data">Collection Data</param>
        /// <returns>List<LiquidacaoCartaoReceber></returns>
        protected override List<ralmelio.entities.LiquidacaoCartaoReceber> ConvertData(System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> data)
        {
            // Each row dictionary becomes one settlement with its installment, card, customer,
            // branch, categories, account and transaction built as nested objects. Every nested
            // object is created even when its ID column is null, so callers get empty objects
            // rather than null references. Valor falls back to decimal.Zero.
            // Subcategoria.IndicadorDRE is read as a nullable enum. Only the IDs of the modifying
            // and creating users are filled.
            var items = data.Select(item => new ralmelio.entities.LiquidacaoCartaoReceber
            {
                ID = item.GetValue("ID").ToGuid(),
                Data = item.GetValue("Data").ToDateTime(),
                Valor = item.GetValue("Valor").ToDecimal(decimal.Zero),
                Tipo = item.GetValue("Tipo").ToEnum<LiquidacaoCartaoTipo>(),
                Parcela = new ralmelio.entities.ParcelaCartaoReceber()
                              {
                                  ID = item.GetValue("Parcela.ID").ToGuid(),
                                  Codigo = item.GetValue("Parcela.Codigo").ToString(),
                                  Vencimento = item.GetValue("Parcela.Vencimento").ToDateTime(),
                                  VencimentoOriginal = item.GetValue("Parcela.VencimentoOriginal").ToDateTime(),
                                  Cartao = new ralmelio.entities.CartaoReceber()
                                               {
                                                   ID = item.GetValue("Parcela.Cartao.ID").ToGuid(),
                                                   Codigo = item.GetValue("Parcela.Cartao.Codigo").ToString(),
                                                   Emissao = item.GetValue("Parcela.Cartao.Emissao").ToDateTime(),
                                                   Cliente = new ralmelio.entities.Cliente()
                                                                 {
                                                                     Empresa = new ralmelio.entities.Empresa()
                                                                                   {
                                                                                       ID = item.GetValue("Parcela.Cartao.Cliente.Empresa.ID").ToGuid(),
                                                                                       Codigo = item.GetValue("Parcela.Cartao.Cliente.Empresa.Codigo").ToString(),
                                                                                       Nome = item.GetValue("Parcela.Cartao.Cliente.Empresa.Nome").ToString(),
                                                                                       CNPJ = item.GetValue("Parcela.Cartao.Cliente.Empresa.CNPJ").ToString()
                                                                                   },
                                                                     Contato = new ralmelio.entities.Contato()
                                                                                   {
                                                                                       ID = item.GetValue("Parcela.Cartao.Cliente.Contato.ID").ToGuid(),
                                                                                       Codigo = item.GetValue("Parcela.Cartao.Cliente.Contato.Codigo").ToString(),
                                                                                       Nome = item.GetValue("Parcela.Cartao.Cliente.Contato.Nome").ToString(),
                                                                                       CPF = item.GetValue("Parcela.Cartao.Cliente.Contato.CPF").ToString()
                                                                                   }
                                                                 },
                                                   Filial = new ralmelio.entities.Filial()
                                                                {
                                                                    CodigoLoja = item.GetValue("Parcela.Cartao.Filial.CodigoLoja").ToString(),
                                                                    Empresa = new ralmelio.entities.Empresa()
                                                                                  {
                                                                                      ID = item.GetValue("Parcela.Cartao.Filial.Empresa.ID").ToGuid(),
                                                                                      Codigo = item.GetValue("Parcela.Cartao.Filial.Empresa.Codigo").ToString(),
                                                                                      Nome = item.GetValue("Parcela.Cartao.Filial.Empresa.Nome").ToString(),
                                                                                      CNPJ = item.GetValue("Parcela.Cartao.Filial.Empresa.CNPJ").ToString()
                                                                                  }
                                                                }
                                               },
                                  Categoria = new ralmelio.entities.CategoriaFinanceira()
                                                  {
                                                      ID = item.GetValue("Parcela.Categoria.ID").ToGuid(),
                                                      Codigo = item.GetValue("Parcela.Categoria.Codigo").ToString(),
                                                      Nome = item.GetValue("Parcela.Categoria.Nome").ToString()
                                                  },
                                  Subcategoria = new ralmelio.entities.CategoriaFinanceira()
                                                     {
                                                         ID = item.GetValue("Parcela.Subcategoria.ID").ToGuid(),
                                                         Codigo = item.GetValue("Parcela.Subcategoria.Codigo").ToString(),
                                                         Nome = item.GetValue("Parcela.Subcategoria.Nome").ToString(),
                                                         IndicadorDRE = item.GetValue("Parcela.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                                                     }
                              },
                ContaLiquidacao = new ralmelio.entities.ContaContabil()
                                      {
                                          ID = item.GetValue("ContaLiquidacao.ID").ToGuid(),
                                          Codigo = item.GetValue("ContaLiquidacao.Codigo").ToString(),
                                          Nome = item.GetValue("ContaLiquidacao.Nome").ToString()
                                      },
                MovimentacaoConta = new ralmelio.entities.MovimentacaoConta()
                                        {
                                            ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                                            Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                                            Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                                            IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                                        },
                Observacoes = item.GetValue("Observacoes").ToString(),
                ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                CriadoEm = item.GetValue("CriadoEm").ToDateTime()
            });
            // Select is lazy, so the rows are converted here, once, into the list that is
            // returned.
            return items.ToList();
        }
        
        /// <summary>
        /// Retorna a query final para a grid
        /// </summary>
        /// <returns>Query Completa da grid com os filtros</returns>
        public string QueryAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte)
        {
            // Every condition below is appended as a fragment that starts with " and ". The
            // leading one is stripped only at the end, so conditions can be added in any order
            // without tracking which comes first.
            var query = Query;
            var where = string.Empty;
            if (filtro != null)
            {
                // ID and enum filters are exact matches. Tipo is compared by its integer value, so
                // a Tipo whose underlying value is 2 adds " and Tipo = '2'".
                if (filtro.ID.ToHasValue()) where += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.Tipo.HasValue) where += string.Format(" and Tipo = '{0}'", ((int)filtro.Tipo));
                // Observacoes is a contains match, with % on both sides of the escaped text. The
                // Codigo filters below are prefix matches, with a trailing % only.
                if (filtro.Observacoes.ToHasValue()) where += " and Observacoes like '%" + filtro.Observacoes.ToSqlWildcard() + "%'";
                // Filters on the installment and its card apply only when those objects are set. A
                // null Parcela skips both the installment and the card conditions.
                if (filtro.Parcela != null)
                {
                    if (filtro.Parcela.ID.ToHasValue()) where += string.Format(" and [Parcela.ID] = '{0}'", filtro.Parcela.ID);
                    // Bracketed names are needed because the column names contain dots, for
                    // example [Parcela.Codigo].
                    if (filtro.Parcela.Codigo.ToHasValue()) where += " and [Parcela.Codigo] like '" + filtro.Parcela.Codigo.ToSqlWildcard() + "%'";
                    if (filtro.Parcela.Cartao != null)
                    {
                        if (filtro.Parcela.Cartao.ID.ToHasValue()) where += string.Format(" and [Parcela.Cartao.ID] = '{0}'", filtro.Parcela.Cartao.ID);
                        if (filtro.Parcela.Cartao.Codigo.ToHasValue()) where += " and [Parcela.Cartao.Codigo] like '" + filtro.Parcela.Cartao.Codigo.ToSqlWildcard() + "%'";    
                    }                    
                }
                // Account filters: ID is an exact match and Nome is a prefix match.
                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID.ToHasValue()) where += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);
                    if (filtro.ContaLiquidacao.Codigo.ToHasValue()) where += " and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaLiquidacao.Nome.ToHasValue()) where += " and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.ToSqlWildcard() + "%'";
                }
            }
            // filtroDe supplies inclusive lower bounds. Only properties that have values are used,
            // so one side of a range can be left open.
            if (filtroDe != null)
            {
                if (filtroDe.Parcela != null)
                {
                    if (filtroDe.Parcela.Vencimento.HasValue)
                    {
                        where += " and [Parcela.Vencimento] >= '" + filtroDe.Parcela.Vencimento.ToSqlString() + "'";
                    }
                    if (filtroDe.Parcela.VencimentoOriginal.HasValue)
                    {
                        where += " and [Parcela.VencimentoOriginal] >= '" + filtroDe.Parcela.VencimentoOriginal.ToSqlString() + "'";
                    }
                    // The card emission bound is added only when both Cartao and its Emissao are
                    // present.
                    if (filtroDe.Parcela.Cartao != null)
                        if (filtroDe.Parcela.Cartao.Emissao.HasValue)
                        {
                            where += " and [Parcela.Cartao.Emissao] >= '" + filtroDe.Parcela.Cartao.Emissao.ToSqlString() + "'";
                        }    
                    
                }
                if (filtroDe.Data.HasValue)
                {
                    where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                }
                // Valor goes through ToSqlString and is compared inside quotes like the dates. For
                // example, Valor 100 in filtroDe and 500 in filtroAte give "[Valor] >= ..." and
                // "[Valor] <= ...", which keeps rows from 100 through 500 inclusive.
                if (filtroDe.Valor.HasValue)
                {
                    where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                }
            }
            // filtroAte mirrors filtroDe with inclusive upper bounds on the same columns, so
            // passing both gives a closed range per field.
            if (filtroAte != null)
            {
                if (filtroAte.Parcela != null)
                {
                    if (filtroAte.Parcela.Vencimento.HasValue)
                    {
                        where += " and [Parcela.Vencimento] <= '" + filtroAte.Parcela.Vencimento.ToSqlString() + "'";
                    }
                    if (filtroAte.Parcela.VencimentoOriginal.HasValue)
                    {
                        where += " and [Parcela.VencimentoOriginal] <= '" + filtroAte.Parcela.VencimentoOriginal.ToSqlString() + "'";
                    }
                    if (filtroAte.Parcela.Cartao != null)
                        if (filtroAte.Parcela.Cartao.Emissao.HasValue)
                        {
                            where += " and [Parcela.Cartao.Emissao] <= '" + filtroAte.Parcela.Cartao.Emissao.ToSqlString() + "'";
                        }    
                    
                }
                if (filtroAte.Data.HasValue)
                {
                    where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                }
                if (filtroAte.Valor.HasValue)
                {
                    where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                }
            }
            // Substring(5) removes the first " and " (five characters). For example, " and ID =
            // 'x' and Tipo = '2'" becomes "ID = 'x' and Tipo = '2'". The base query is wrapped as
            // subquery sw so the conditions can refer to its output column names.
            if (where.ToHasValue()) query = "select * from (" + query + ") sw where " + where.Substring(5);
            // With no filter values set, the base query text is returned unchanged.
            return query;
        }

        /// <summary>
        /// Retorna todos os LiquidacoesCartoesReceber cadastrados
        /// </summary>
        /// <returns>Todos os Liquidacaos cadastrados</returns>
        public virtual List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro)
        {
            // No range filters are applied; only the exact and partial-text conditions of filtro
            // are used.
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Retorna todos os LiquidacoesCartoesReceber cadastrados
        /// </summary>
        /// <returns>Todos os Liquidacaos cadastrados</returns>
        public virtual List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, string sortExpression, int skip, int take)
        {
            // Sorting and paging are forwarded with empty range filters.
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Retorna a quantidade de LiquidacoesCartoesReceber cadastrados
        /// </summary>
        /// <returns>Quantidade de Liquidacoes cadastrados</returns>
        public virtual int Count(ralmelio.entities.LiquidacaoCartaoReceber filtro)
        {
            // Counts with filtro alone, so the total matches GetAll(filtro).
            return Count(filtro, null, null);
        }
        /// <summary>
        /// Retorna todos os LiquidacoesCartoesReceber cadastrados
        /// </summary>
        /// <returns>Todos os Liquidacaos cadastrados</returns>
        public virtual List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte)
        {
            // The full filtered text is built first and then executed. The row dictionaries are
            // converted only after the reader returns them.
            var sqlCommand = QueryAll(filtro, filtroDe, filtroAte);
            var collection = Command.ExecuteReader(sqlCommand);
            var items = ConvertData(collection);
            return items;
        }

        /// <summary>
        /// Retorna todos os LiquidacoesCartoesReceber cadastrados
        /// </summary>
        /// <returns>Todos os Liquidacoes cadastrados</returns>
        public virtual List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte, string sortExpression, int skip, int take)
        {
            var sqlCommand = QueryAll(filtro, filtroDe, filtroAte);
            // Sort expression, skip and take are handed to the command layer together with the
            // filtered text. QueryAll itself adds no ORDER BY and no paging.
            var collection = Command.ExecuteReader(sqlCommand, sortExpression, skip, take);
            var items = ConvertData(collection);
            return items;
        }
        
        /// <summary>
        /// Retorna a quantidade de Liquidacoes cadastrados
        /// </summary>
        /// <returns>Quantidade de Liquidacoes cadastrados</returns>
        public virtual int Count(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte)
        {
            // The filtered query is wrapped again, as subquery sc, and count(0) counts its rows.
            // Paging is not applied, so this gives the total number of rows across all pages.
            var query = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            // The scalar result is converted with ToInt32 before it is returned.
            var count = Command.ExecuteScalar(query).ToInt32();
            return count;
        }
        
        /// <summary>
        /// Constrói o comando de salvar
        /// </summary>
        /// <param name = "entity">Entidade</param>
        public override void BuildSaveCommand(ralmelio.entities.LiquidacaoCartaoReceber entity)
        {
            // The base step runs before the fragment is added. The fragment uses TableName and
            // ChangeKind, which this class does not set here.
            base.BuildSaveCommand(entity);
            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);            
            // When Parcela is null, ARCardDueID is not written at all. When Parcela is set, its ID
            // passes through ToNullIfEmpty before it is stored.
            if (entity.Parcela != null) fragment.DataQuery.AddColumnItem("ARCardDueID",entity.Parcela.ID.ToNullIfEmpty());            
            fragment.DataQuery.AddColumnItem("PaidDue", entity.Data);
            fragment.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Tipo.Value throws InvalidOperationException when Tipo has no value, so every saved
            // settlement needs a Tipo. The column stores the enum's integer value.
            fragment.DataQuery.AddColumnItem("TypeCode", (int)(entity.Tipo.Value));
            fragment.DataQuery.AddColumnItem("Notes", entity.Observacoes);
            // AccountID and AccountTransactionID follow the same rule as the installment: a null
            // reference leaves the column out, and otherwise the ID passes through ToNullIfEmpty.
            if (entity.ContaLiquidacao != null) fragment.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null) fragment.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            // ModifiedByID and ModifiedOn are set on every save, from Credentials and the local
            // clock.
            fragment.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            fragment.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            // Creation columns are written only when ChangeKind is Added, so updates keep the
            // original creator and creation time.
            if (ChangeKind == ralmelio.entities.ChangeKind.Added)
            {
                fragment.DataQuery.AddColumnItem("CreatedByID", Credentials);
                fragment.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // The row is located by the entity's ID with an equality condition.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
