/*
 * Reads and writes card payment settlements for accounts payable. Reads start from a select on
 * [CLiquidacaoCartaoPagar]. QueryAll narrows that select with a WHERE clause built from three
 * filter entities: one for matches, one for lower bounds and one for upper bounds. The GetAll and
 * Count overloads run the result through Command, and ConvertData turns each flat row of dotted
 * column names into a nested entity graph. Writes go through BuildSaveCommand, which adds a table
 * fragment to CommandBuilder, while the constructors hand "APCardPayment" to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Repository for the settlement entity of the same name; it relies on the inherited Query,
    /// Command, CommandBuilder, TableName, ChangeKind and Credentials members.
    /// </summary>
    public class LiquidacaoCartaoPagar : Base<entities.LiquidacaoCartaoPagar>
    {
        /// <summary>
        /// Builds a repository that shares the given command builder and sync task provider with
        /// the base class.
        /// </summary>
        public LiquidacaoCartaoPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("APCardPayment", commandBuilder, syncTaskProvider)
        {
        }

        /// <summary>
        /// Builds a repository with only the name, leaving the command builder and sync provider to
        /// the base class.
        /// </summary>
        public LiquidacaoCartaoPagar()
            : base("APCardPayment")
        {
        }

        /// <summary>
        /// Recupera a query base
        /// </summary>
        /// <returns></returns>
        protected override string GetQuery()
        {
            // The select uses "*", so ConvertData and the filters in QueryAll depend on this
            // source exposing dotted column names such as "Parcela.ID" and
            // "ContaLiquidacao.Codigo". The nolock hint lets reads run without waiting on locks
            // held by writers.
            return @"
                select * 
                    from [CLiquidacaoCartaoPagar] a (nolock)
                    ";
        }

        /// <summary>
        /// Converte os dados da tabela em lista de entidades desse repositorio
        /// </summary>
        protected override List<entities.LiquidacaoCartaoPagar> ConvertData(
            List<Dictionary<string, object>> data)
        {
            // Each row becomes one entity with its parcel, card, category, settlement account and
            // account transaction nested inside. Keys read with the dictionary indexer throw
            // KeyNotFoundException when the column is absent, while the client, branch, category
            // and subcategory keys go through GetValue instead. The client and branch keys have no
            // "Parcela.Cartao." prefix even though they fill objects under Cartao.
            var q = data.Select(item => new entities.LiquidacaoCartaoPagar
            {
                ID = item["ID"].ToGuid(),
                Data = item["Data"].ToDateTime(),
                Valor = item["Valor"].ToDecimal(0),
                Tipo = item["Tipo"].ToEnum(default(LiquidacaoCartaoTipo)),
                Parcela = new entities.ParcelaCartaoPagar
                {
                    ID = item["Parcela.ID"].ToGuid(),
                    Codigo = item["Parcela.Codigo"].ToString(),
                    Vencimento = item["Parcela.Vencimento"].ToDateTime(),
                    VencimentoOriginal = item["Parcela.VencimentoOriginal"].ToDateTime(),
                    Cartao = new entities.CartaoPagar
                    {
                        ID = item["Parcela.Cartao.ID"].ToGuid(),
                        Codigo = item["Parcela.Cartao.Codigo"].ToString(),
                        Emissao = item["Parcela.Cartao.Emissao"].ToDateTime(),
                        Cliente = new entities.Cliente
                        {
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("Cliente.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("Cliente.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("Cliente.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("Cliente.Empresa.CNPJ").ToString()
                            },
                            Contato = new entities.Contato
                            {
                                ID = item.GetValue("Cliente.Contato.ID").ToGuid(),
                                Codigo = item.GetValue("Cliente.Contato.Codigo").ToString(),
                                Nome = item.GetValue("Cliente.Contato.Nome").ToString(),
                                CPF = item.GetValue("Cliente.Contato.CPF").ToString()
                            }
                        },
                        Filial = new entities.Filial
                        {
                            CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString()
                            }
                        }
                    },
                    Categoria = new entities.CategoriaFinanceira
                    {
                        ID = item.GetValue("Parcela.Categoria.ID").ToGuid(),
                        Codigo = item.GetValue("Parcela.Categoria.Codigo").ToString(),
                        Nome = item.GetValue("Parcela.Categoria.Nome").ToString()
                    },
                    Subcategoria = new entities.CategoriaFinanceira
                    {
                        ID = item.GetValue("Parcela.Subcategoria.ID").ToGuid(),
                        Codigo = item.GetValue("Parcela.Subcategoria.Codigo").ToString(),
                        Nome = item.GetValue("Parcela.Subcategoria.Nome").ToString(),
                        IndicadorDRE = item.GetValue("Parcela.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                    }
                },
                ContaLiquidacao = new entities.ContaContabil
                {
                    ID = item["ContaLiquidacao.ID"].ToGuid(),
                    Codigo = item["ContaLiquidacao.Codigo"].ToString(),
                    Nome = item["ContaLiquidacao.Nome"].ToString()
                },
                MovimentacaoConta = new entities.MovimentacaoConta
                {
                    ID = item["MovimentacaoConta.ID"].ToGuid(),
                    Codigo = item["MovimentacaoConta.Codigo"].ToString(),
                    Data = item["MovimentacaoConta.Data"].ToDateTime(),
                    IndicaConciliado = item["MovimentacaoConta.IndicaConciliado"].ToBoolean()
                },
                Observacoes = item["Observacoes"].ToString(),
                ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                CriadoEm = item["CriadoEm"].ToDateTime()
            });

            // Select is lazy, so every row is converted, and any conversion exception is thrown,
            // only when ToList runs here.
            return q.ToList();
        }

        /// <summary>
        /// Realiza a construção da query que completa a query base com os filtros fornecidos
        /// </summary>
        public string QueryAll(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte)
        {
            // Starts from the unfiltered select; when no filter adds a condition, this text is
            // returned unchanged.
            var query = Query;
            // Every condition is appended with a leading " and " (five characters), which the wrap
            // at the end strips from the first one.
            var whereState = string.Empty;

            if (filtro != null)
            {
                // Exact match on the settlement ID, quoted as text.
                if (filtro.ID.ToHasValue()) whereState += string.Format(" and ID = '{0}'", filtro.ID);

                // Tipo is compared as its integer code, so the enum value is converted to int
                // before formatting. For example, an enum member with value 2 becomes Tipo = '2'.
                if (filtro.Tipo.HasValue)
                    whereState += string.Format(" and Tipo = '{0}'", Convert.ToInt32(filtro.Tipo.Value));

                // Contains match: the notes text gets a % on both sides after passing through
                // ToSqlWildcard.
                if (filtro.Observacoes.ToHasValue())
                    whereState += " and Observacoes like '%" + filtro.Observacoes.ToSqlWildcard() + "%'";

                // Parcel and card conditions are only considered when the nested object is
                // present, so a null Parcela or Cartao simply adds nothing.
                if (filtro.Parcela != null)
                {
                    if (filtro.Parcela.ID.ToHasValue()) whereState += string.Format(" and [Parcela.ID] = '{0}'", filtro.Parcela.ID);

                    // Prefix match: only a trailing % is added, so a code value of "12" keeps
                    // parcel codes that start with "12".
                    if (filtro.Parcela.Codigo.ToHasValue())
                        whereState += " and [Parcela.Codigo] like '" + filtro.Parcela.Codigo.ToSqlWildcard() + "%'";

                    if (filtro.Parcela.Cartao != null)
                    {
                        if (filtro.Parcela.Cartao.ID.ToHasValue()) whereState += string.Format(" and [Parcela.Cartao.ID] = '{0}'", filtro.Parcela.Cartao.ID);

                        if (filtro.Parcela.Cartao.Codigo.ToHasValue())
                            whereState += " and [Parcela.Cartao.Codigo] like '" + filtro.Parcela.Cartao.Codigo.ToSqlWildcard() + "%'";
                    }
                }

                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID.ToHasValue()) whereState += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);

                    // Unlike the other code and name filters, this like has no trailing %, so it
                    // matches the whole account code pattern rather than a prefix.
                    if (filtro.ContaLiquidacao.Codigo.ToHasValue())
                        whereState += " and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.ToSqlWildcard() + "'";

                    // Prefix match on the settlement account name.
                    if (filtro.ContaLiquidacao.Nome.ToHasValue())
                        whereState += " and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.ToSqlWildcard() + "%'";
                }
            }

            // filtroDe supplies inclusive lower bounds (>=) for the due dates, the card issue
            // date, Data and Valor. Each bound is rendered by ToSqlString and quoted.
            if (filtroDe != null)
            {
                if (filtroDe.Parcela != null)
                {
                    if (filtroDe.Parcela.Vencimento.HasValue)
                    {
                        whereState += " and [Parcela.Vencimento] >= '" + filtroDe.Parcela.Vencimento.ToSqlString() + "'";
                    }

                    if (filtroDe.Parcela.VencimentoOriginal.HasValue)
                    {
                        whereState += " and [Parcela.VencimentoOriginal] >= '" + filtroDe.Parcela.VencimentoOriginal.ToSqlString() + "'";
                    }

                    // The issue date bound is only read when Cartao is set; the inner if has no
                    // braces of its own around the outer one.
                    if (filtroDe.Parcela.Cartao != null)
                        if (filtroDe.Parcela.Cartao.Emissao.HasValue)
                        {
                            whereState += " and [Parcela.Cartao.Emissao] >= '" + filtroDe.Parcela.Cartao.Emissao.ToSqlString() + "'";
                        }
                }
                

                // Lower bound on the settlement date itself.
                if (filtroDe.Data.HasValue)
                {
                    whereState += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                }

                // With Valor 100 here and 200 in filtroAte, rows valued from 100 through 200 are
                // kept, both ends included.
                if (filtroDe.Valor.HasValue)
                {
                    whereState += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                }
                
            }

            // filtroAte mirrors filtroDe with inclusive upper bounds (<=) on the same columns.
            // Setting only one of the two leaves that range open on the other side.
            if (filtroAte != null)
            {
                if (filtroAte.Parcela != null)
                {
                    if (filtroAte.Parcela.Vencimento.HasValue)
                    {
                        whereState += " and [Parcela.Vencimento] <= '" + filtroAte.Parcela.Vencimento.ToSqlString() + "'";
                    }

                    if (filtroAte.Parcela.VencimentoOriginal.HasValue)
                    {
                        whereState += " and [Parcela.VencimentoOriginal] <= '" + filtroAte.Parcela.VencimentoOriginal.ToSqlString() + "'";
                    }

                    // Same nesting as the lower bound: Emissao is checked only when the card
                    // object exists.
                    if (filtroAte.Parcela.Cartao != null)
                        if (filtroAte.Parcela.Cartao.Emissao.HasValue)
                        {
                            whereState += " and [Parcela.Cartao.Emissao] <= '" + filtroAte.Parcela.Cartao.Emissao.ToSqlString() + "'";
                        }
                }

                // Upper bound on the settlement date.
                if (filtroAte.Data.HasValue)
                {
                    whereState += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                }

                // Upper bound on the amount, quoted as text like the other bounds.
                if (filtroAte.Valor.HasValue)
                {
                    whereState += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                }
            }

            // The base select is wrapped as subquery sw so the conditions can name its output
            // columns. Substring(5) drops the first " and ": for example, " and ID = 'x' and Tipo
            // = '2'" becomes "ID = 'x' and Tipo = '2'".
            if (whereState.ToHasValue()) query = "select * from (" + query + ") sw where " + whereState.Substring(5);

            return query;
        }

        /// <summary>
        /// Recupera todos os registros seguindo os parametros de busca fornecidos na entidade filtro
        /// </summary>
        public virtual List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro)
        {
            // Convenience overload with no range filters; QueryAll skips null filter entities.
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Recupera uma pagina com todos os registros seguindo os parametros de busca fornecidos na entidade filtro
        /// </summary>
        public virtual List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, string sortExpression, int skip, int take)
        {
            // Paged variant without ranges; sorting, skip and take are passed through to
            // Command.ExecuteReader.
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Recupera a quantidade de registros seguindo os parametros de busca fornecidos na entidade filtro
        /// </summary>
        public virtual int Count(entities.LiquidacaoCartaoPagar filtro)
        {
            // Counts with only the match filter; the three-filter Count wraps the same QueryAll
            // text in a count(0) subquery, so counts and pages stay consistent.
            return Count(filtro, null, null);
        }

        /// <summary>
        /// Recupera todos os registros seguindo os parametros de busca fornecidos nas entidades
        /// </summary>
        public virtual List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte)
        {
            //Prepara a consulta dos dados
            var query = QueryAll(filtro, filtroDe, filtroAte);

            //Realiza a consulta
            var data = Command.ExecuteReader(query);

            //Converte o resultado em entidades deste respositorio
            var result = ConvertData(data);

            //Retorna os resultados
            return result;
        }

        /// <summary>
        /// Recupera uma pagina com todos os registros seguindo os parametros de busca fornecidos nas entidades
        /// </summary>
        public virtual List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte, string sortExpression, int skip, int take)
        {
            //Prepara a consulta dos dados
            var query = QueryAll(filtro, filtroDe, filtroAte);

            //Realiza a consulta
            var data = Command.ExecuteReader(query, sortExpression, skip, take);

            //Converte o resultado em entidades deste respositorio
            var result = ConvertData(data);

            //Retorna os resultados
            return result;
        }

        /// <summary>
        /// Recupera a quantidade de registros seguindo os parametros de busca fornecidos nas entidades
        /// </summary>
        public virtual int Count(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte)
        {
            //Prepara a consulta dos dados
            var query = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";

            //Realiza a consulta
            var result = Command.ExecuteScalar(query).ToInt32(0);

            //Retorna os resultados
            return result;
        }

        /// <summary>
        /// Prepara os comandos de alteração nos dados
        /// </summary>
        public override void BuildSaveCommand(entities.LiquidacaoCartaoPagar entity)
        {
            // The base step runs before the table fragment is added, and the fragment then uses
            // the inherited TableName and ChangeKind.
            base.BuildSaveCommand(entity);

            //Prepara o comando de tabela
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // ID is the primary key of the row and is also used in the where clause at the end.
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // When Parcela is null, APCardDueID is left out of the command entirely rather than
            // written.
            if (entity.Parcela != null) table.DataQuery.AddColumnItem("APCardDueID", entity.Parcela.ID.ToNullIfEmpty());
            // The settlement date is stored in the PaidDue column.
            table.DataQuery.AddColumnItem("PaidDue", entity.Data);
            table.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Tipo must be set: reading Value on a null nullable throws InvalidOperationException
            // before anything is written.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);
            table.DataQuery.AddColumnItem("Notes", entity.Observacoes);
            // As with the parcel, a null settlement account leaves AccountID out of the command.
            if (entity.ContaLiquidacao != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());
            // A null account transaction likewise leaves AccountTransactionID out.
            if (entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            // Credentials stamps the modifying user on every save.
            table.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            // DateTime.Now is local time and is read separately here and for CreatedOn, so the two
            // stamps of an insert can differ slightly.
            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            // Creation stamps are only added on insert, so updates leave the stored creator and
            // creation time as they were.
            if (ChangeKind == ChangeKind.Inserted)
            {
                table.DataQuery.AddColumnItem("CreatedByID", Credentials);
                table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // Restricts the command to the row whose ID equals the entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

    }
}
