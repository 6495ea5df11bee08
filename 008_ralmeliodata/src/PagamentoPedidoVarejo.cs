/*
 * Reads and writes retail order payments, turning flat rows whose keys are dotted paths such as
 * "PedidoVarejo.ID" into nested payment objects and back into column values for saving. QueryAll
 * is the shared starting point: it builds one SQL text from three filter objects, and GetAll,
 * Count and GroupAll each run that text in their own way. GetAll then hands the rows to
 * ConvertData to build the objects. Saving goes the other way through BuildSaveCommand, which adds
 * one table fragment per entity to the shared command builder after the base class has done its
 * part.
 */
namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ralmelio.entities;
    using PagamentoPedidoVarejo_ = ralmelio.entities.PagamentoPedidoVarejo;
    using PedidoVarejo_ = ralmelio.entities.PedidoVarejo;
    using Filial_ = ralmelio.entities.Filial;
    using Empresa_ = ralmelio.entities.Empresa;
    using CartaoPagamento_ = ralmelio.entities.CartaoPagamento;
    using BandeiraCartao_ = ralmelio.entities.BandeiraCartao;
    using ChequePagamento_ = ralmelio.entities.ChequePagamento;
    using TituloPagamento_ = ralmelio.entities.TituloPagamento;

    public class PagamentoPedidoVarejo : Base<PagamentoPedidoVarejo_>
    {
        /// <summary>
        /// Both constructors pass "RetailOrderPayment" to the base class; this one also supplies
        /// the command builder and sync-task provider used by the base.
        /// </summary>
        public PagamentoPedidoVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("RetailOrderPayment", commandBuilder, syncTaskProvider)
        {
        }

        public PagamentoPedidoVarejo()
            : base("RetailOrderPayment")
        {
        }

        /// <summary>
        /// Returns the unfiltered select over CPagamentoPedidoVarejo. QueryAll wraps it as a
        /// derived table, so its columns must carry the dotted names that both the filters and
        /// ConvertData use.
        /// </summary>
        protected override string GetQuery()
        {
            var query = @"
                select a.*
                    from [CPagamentoPedidoVarejo] a (nolock)
                    ";

            return query;
        }

        /// <summary>
        /// Builds one payment per row and nests the order, branch, company, card, cheque and title
        /// objects inside it. Every payment gets a Cartao, Cheque and Titulo instance whatever its
        /// Tipo, so code reading these fields finds empty values rather than null objects.
        /// </summary>
        protected override List<PagamentoPedidoVarejo_> ConvertData(List<Dictionary<string, object>> data)
        {
            var result =
                (from item in data
                 select new PagamentoPedidoVarejo_
                 {
                     // ID and Confirmado are read through the dictionary indexer, which throws
                     // KeyNotFoundException when the key is absent, so every row must carry both
                     // columns. The other fields go through GetValue.
                     ID = item["ID"].ToGuid(),
                     PedidoVarejo = new PedidoVarejo_
                     {
                         ID = item.GetValue("PedidoVarejo.ID").ToGuid(),
                         Codigo = item.GetValue("PedidoVarejo.Codigo").ToString(),
                         Filial = new Filial_
                         {
                             CodigoLoja = item.GetValue("PedidoVarejo.Filial.CodigoLoja").ToString(),
                             Empresa = new Empresa_
                             {
                                 ID = item.GetValue("PedidoVarejo.Filial.Empresa.ID").ToGuid()
                             }
                         },
                         Emissao = item.GetValue("PedidoVarejo.Emissao").ToDateTime(),
                         TerminoEm = item.GetValue("PedidoVarejo.TerminoEm").ToDateTimeNullable(),
                         Status = item.GetValue("PedidoVarejo.Status").ToEnum<PedidoVarejoStatus>(PedidoVarejoStatus.Editando),
                     },
                     Vencimento = item.GetValue("Vencimento").ToDateTime(),
                     Parcela = item.GetValue("Parcela").ToString(),
                     Tipo = item.GetValue("Tipo").ToEnum<TipoPagamento>(TipoPagamento.Outros),
                     Valor = item.GetValue("Valor").ToDecimal(),
                     Cartao = new CartaoPagamento_
                     {
                         BandeiraCartao = new BandeiraCartao_
                         {
                             ID = item.GetValue("Cartao.BandeiraCartao.ID").ToGuid(),
                             Codigo = item.GetValue("Cartao.BandeiraCartao.Codigo").ToString(),
                             Nome = item.GetValue("Cartao.BandeiraCartao.Nome").ToString(),
                         },
                         Autorizacao = item.GetValue("Cartao.Autorizacao").ToString(),
                         Numero = item.GetValue("Cartao.Numero").ToString(),
                         NumeroParcelas = item.GetValue("Cartao.NumeroParcelas").ToInt32(),
                     },
                     Cheque = new ChequePagamento_
                     {
                         Banco = item.GetValue("Cheque.Banco").ToString(),
                         Agencia = item.GetValue("Cheque.Agencia").ToString(),
                         ContaCorrente = item.GetValue("Cheque.ContaCorrente").ToString(),
                         Numero = item.GetValue("Cheque.Numero").ToString(),
                         CMC7 = item.GetValue("Cheque.CMC7").ToString(),
                     },
                     Titulo = new TituloPagamento_
                     {
                         Numero = item.GetValue("Titulo.Numero").ToString(),
                     },
                     Confirmado = item["Confirmado"].ToBoolean(),
                 }).ToList();

            return result;
        }

        /// <summary>
        /// Turns three optional filter objects into one SQL text. Fields set on filtro become
        /// equality or like tests, fields on filtroDe become inclusive lower bounds, and fields on
        /// filtroAte become inclusive upper bounds. Null objects, Guid.Empty IDs, blank strings and
        /// null values add no condition. For example, filtroDe.Vencimento = A together with
        /// filtroAte.Vencimento = B keeps due dates from A to B, both ends included.
        /// </summary>
        public string QueryAll(PagamentoPedidoVarejo_ filtro, PagamentoPedidoVarejo_ filtroDe, PagamentoPedidoVarejo_ filtroAte)
        {
            var query = Query;
            // Each condition is appended with a leading " and ", and the final step strips the
            // first one off.
            var where = string.Empty;

            if (filtro != null)
            {
                // Guid.Empty means "no ID filter", so a filter object created without an ID does
                // not restrict the results.
                if (filtro.ID != Guid.Empty) where += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Confirmado.HasValue) where += string.Format(" and [Confirmado] = '{0}'", filtro.Confirmado.Value);
                // Tipo is compared as its integer code, the same (int) cast that BuildSaveCommand
                // writes to TypeCode.
                if (filtro.Tipo != null) where += string.Format(" and [Tipo] = '{0}'", (int)filtro.Tipo);
                if (filtro.Vencimento.HasValue) where += " and [Vencimento] = '" + filtro.Vencimento.Value.ToSqlString() + "'";
                // Single quotes in the text are doubled, as SQL string literals require, so the
                // value stays inside the quoted literal.
                if (!string.IsNullOrWhiteSpace(filtro.Parcela)) where += string.Format(" and [Parcela] like '{0}'", filtro.Parcela.Replace("'", "''"));

                if (filtro.Valor.HasValue) where += " and [Valor] = '" + filtro.Valor.ToSqlString() + "'";

                if (filtro.PedidoVarejo != null)
                {
                    if (filtro.PedidoVarejo.ID != Guid.Empty) where += string.Format(" and [PedidoVarejo.ID] = '{0}'", filtro.PedidoVarejo.ID);
                    // The order code goes through ToSqlWildcard before it is used in the like
                    // test. The loja code and the card brand code and name follow the same path.
                    if (!string.IsNullOrWhiteSpace(filtro.PedidoVarejo.Codigo)) where += " and [PedidoVarejo.Codigo] like '" + filtro.PedidoVarejo.Codigo.ToSqlWildcard() + "'";

                    if (filtro.PedidoVarejo.Filial != null)
                    {
                        // ToNullIfEmpty lets a missing Empresa and an empty company ID both count
                        // as "no filter".
                        if (filtro.PedidoVarejo.Filial.Empresa?.ID.ToNullIfEmpty() != null) where += string.Format(" and [PedidoVarejo.Filial.Empresa.ID] like '{0}'", filtro.PedidoVarejo.Filial.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.PedidoVarejo.Filial.CodigoLoja)) where += " and [PedidoVarejo.Filial.CodigoLoja] like '" + filtro.PedidoVarejo.Filial.CodigoLoja.ToSqlWildcard() + "'";
                    }

                    if (filtro.PedidoVarejo?.Emissao != null) where += " and [PedidoVarejo.Emissao] = '" + filtro.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                    if (filtro.PedidoVarejo.Status != null) where += string.Format(" and [PedidoVarejo.Status] = '{0}'", (int)filtro.PedidoVarejo.Status);
                }

                if (filtro.Cartao != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Cartao.Numero)) where += " and [Cartao.Numero] like '" + filtro.Cartao.Numero.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cartao.Autorizacao)) where += " and [Cartao.Autorizacao] like '" + filtro.Cartao.Autorizacao.Replace("'", "''") + "'";
                    if (filtro.Cartao.NumeroParcelas != null) where += string.Format(" and [Cartao.NumeroParcelas] like '{0}'", filtro.Cartao.NumeroParcelas);

                    if (filtro.Cartao.BandeiraCartao != null)
                    {
                        if (filtro.Cartao.BandeiraCartao.ID != Guid.Empty) where += string.Format(" and [Cartao.BandeiraCartao.ID] = '{0}'", filtro.Cartao.BandeiraCartao.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.BandeiraCartao.Codigo)) where += " and [Cartao.BandeiraCartao.Codigo] like '" + filtro.Cartao.BandeiraCartao.Codigo.ToSqlWildcard() + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.BandeiraCartao.Nome)) where += " and [Cartao.BandeiraCartao.Nome] like '" + filtro.Cartao.BandeiraCartao.Nome.ToSqlWildcard() + "%'";
                    }
                }

                if (filtro.Cheque != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Agencia)) where += " and [Cheque.Agencia] like '" + filtro.Cheque.Agencia.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Banco)) where += " and [Cheque.Banco] like '" + filtro.Cheque.Banco.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.ContaCorrente)) where += " and [Cheque.ContaCorrente] like '" + filtro.Cheque.ContaCorrente.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Numero)) where += " and [Cheque.Numero] like '" + filtro.Cheque.Numero.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.CMC7)) where += " and [Cheque.CMC7] like '" + filtro.Cheque.CMC7.Replace("'", "''") + "'";
                }

                if (filtro.Titulo != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Numero)) where += " and [Titulo.Numero] like '" + filtro.Titulo.Numero.Replace("'", "''") + "'";
                }
            }

            // Only the issue date, end date and due date can be given as ranges. Every other field
            // on filtroDe and filtroAte is ignored.
            if (filtroDe != null)
            {
                if (filtroDe.PedidoVarejo != null)
                {
                    if (filtroDe.PedidoVarejo.Emissao != null) where += " and [PedidoVarejo.Emissao] >= '" + filtroDe.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                    if (filtroDe.PedidoVarejo.TerminoEm != null) where += " and [PedidoVarejo.TerminoEm] >= '" + filtroDe.PedidoVarejo.TerminoEm.Value.ToSqlString() + "'";
                }

                if (filtroDe.Vencimento != null) where += " and [Vencimento] >= '" + filtroDe.Vencimento?.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.PedidoVarejo != null)
                {
                    if (filtroAte.PedidoVarejo.Emissao != null) where += " and [PedidoVarejo.Emissao] <= '" + filtroAte.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                    if (filtroAte.PedidoVarejo.TerminoEm != null) where += " and [PedidoVarejo.TerminoEm] <= '" + filtroAte.PedidoVarejo.TerminoEm.Value.ToSqlString() + "'";
                }
                if (filtroAte.Vencimento != null) where += " and [Vencimento] <= '" + filtroAte.Vencimento?.ToSqlString() + "'";
            }

            // The base query is wrapped as derived table sw so the conditions can refer to its
            // output column names. Substring(5) drops the first " and ": " and [ID] = 'x'" becomes
            // "[ID] = 'x'". When no condition was added, the bare base query is returned.
            if (!string.IsNullOrWhiteSpace(where)) query = @"select * from (" + query + @") as sw where " + where.Substring(5);

            return query;
        }

        public virtual List<PagamentoPedidoVarejo_> GetAll(PagamentoPedidoVarejo_ filtro, PagamentoPedidoVarejo_ filtroDe, PagamentoPedidoVarejo_ filtroAte)
        {
            // Runs the filtered query without ordering or paging and converts every row it
            // returns.
            var query = QueryAll(filtro, filtroDe, filtroAte);
            var dataResult = Command.ExecuteReader(query) as List<Dictionary<string, object>>;
            var result = ConvertData(dataResult);
            return result;
        }

        public virtual List<PagamentoPedidoVarejo_> GetAll(PagamentoPedidoVarejo_ filtro, PagamentoPedidoVarejo_ filtroDe, PagamentoPedidoVarejo_ filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);
            // When no sort expression is given, ToDefault falls back to ordering by loja code and
            // then installment. skip and take are passed through for paging.
            var dataResult = Command.ExecuteReader(query, sortExpression.ToDefault("[PedidoVarejo.Filial.CodigoLoja], Parcela"), skip, take) as List<Dictionary<string, object>>;
            var result = ConvertData(dataResult);
            return result;
        }

        public virtual int Count(PagamentoPedidoVarejo_ filtro, PagamentoPedidoVarejo_ filtroDe, PagamentoPedidoVarejo_ filtroAte)
        {
            // Counts the whole filtered set through derived table sc, without sorting or paging.
            // The count matches the unpaged GetAll for the same filters.
            var query = @"select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            var dataResult = Command.ExecuteScalar(query);
            var result = dataResult.ToInt32();
            return result;
        }

        /// <summary>
        /// Maps the entity's properties onto the table's columns, with the base step running first.
        /// entity.PedidoVarejo is read without a null check, so it must be set. Cartao, Cheque and
        /// Titulo may each be null, and their columns then receive null.
        /// </summary>
        public override void BuildSaveCommand(PagamentoPedidoVarejo_ entity)
        {
            base.BuildSaveCommand(entity);

            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // The third argument marks ID differently from the other columns. ID is also the key
            // of the where item below.
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("RetailOrderID", entity.PedidoVarejo.ID);
            fragment.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
            fragment.DataQuery.AddColumnItem("Sequence", entity.Parcela);
            fragment.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo);
            fragment.DataQuery.AddColumnItem("Amount", entity.Valor);
            // An empty card brand ID is written as null instead of Guid.Empty.
            fragment.DataQuery.AddColumnItem("CardBrandID", entity.Cartao?.BandeiraCartao?.ID.ToNullIfEmpty());
            // One Number column is shared by the three payment kinds. The first non-blank value
            // wins in the order card, then cheque, then title, and the result falls back to an
            // empty string. For example, with a blank card number, cheque number "123" and title
            // number "9", "123" is stored.
            fragment.DataQuery.AddColumnItem("Number", string.IsNullOrWhiteSpace(entity.Cartao?.Numero) ? (string.IsNullOrWhiteSpace(entity.Cheque?.Numero) ? entity.Titulo?.Numero ?? string.Empty : entity.Cheque?.Numero) : entity.Cartao?.Numero);
            fragment.DataQuery.AddColumnItem("AuthorizationNumber", entity.Cartao?.Autorizacao);
            fragment.DataQuery.AddColumnItem("Installment", entity.Cartao?.NumeroParcelas);
            fragment.DataQuery.AddColumnItem("BankCode", entity.Cheque?.Banco);
            fragment.DataQuery.AddColumnItem("AgencyCode", entity.Cheque?.Agencia);
            fragment.DataQuery.AddColumnItem("BankAccountCode", entity.Cheque?.ContaCorrente);

            // The where item limits the command to the row whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Applies the same filters as GetAll, then passes the filtered query to the base GroupAll
        /// overload along with the expressions, grouping columns and order. The last argument of
        /// that overload is left null.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(PagamentoPedidoVarejo_ filtro, PagamentoPedidoVarejo_ filtroDe, PagamentoPedidoVarejo_ filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = this.QueryAll(filtro, filtroDe, filtroAte);
            var result = this.GroupAll(query, expressoes, agrupamentos, ordem, null);

            return result;
        }
    }
}
