/*
 * Maps account transactions between the database and entity objects, reading from
 * [CMovimentacaoConta] and queuing save commands for the AccountTransaction table. GetQuery gives
 * the unfiltered select and QueryAll wraps it in filter clauses. GetAll, Count and GroupAll each
 * run that filtered text through Command, and ConvertData turns returned rows into entities.
 * BuildSaveCommand fills every column with a default when the entity leaves it null, and writes
 * audit fields from Credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// The table name "AccountTransaction" is passed to Base and used as TableName when save
    /// fragments are built.
    /// </summary>
    public class MovimentacaoConta : Base<entities.MovimentacaoConta>
    {
        public MovimentacaoConta(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("AccountTransaction", commandBuilder, syncTaskProvider)
        {
        }

        public MovimentacaoConta()
            : base("AccountTransaction")
        {
        }

        /// <summary>
        /// The query has no per-credential join, so every row in the source is visible before
        /// QueryAll adds filters.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select * 
                    from [CMovimentacaoConta] a (nolock)
                    ";
        }

        /// <summary>
        /// Every column is read through GetValue. The related account and the origin, including its
        /// Classe ID, become stub entities built from the flattened dotted columns.
        /// </summary>
        protected override List<entities.MovimentacaoConta> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.MovimentacaoConta> temp = data.Select(item => new entities.MovimentacaoConta()
            {
                ID = item.GetValue("ID").ToGuid(),
                ContaContabil = new entities.ContaContabil()
                {
                    ID = item.GetValue("ContaContabil.ID").ToGuid(),
                    Codigo = item.GetValue("ContaContabil.Codigo").ToString(),
                    Nome = item.GetValue("ContaContabil.Nome").ToString()
                },
                Codigo = item.GetValue("Codigo").ToString(),
                Historico = item.GetValue("Historico").ToString(),
                Data = item.GetValue("Data").ToDateTime(),
                Debito = item.GetValue("Debito").ToDecimal(),
                Credito = item.GetValue("Credito").ToDecimal(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario() { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario() { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                IndicaAutomatico = item.GetValue("IndicaAutomatico").ToBoolean(),
                IndicaConciliado = item.GetValue("IndicaConciliado").ToBoolean(),
                Origem = new entities.ObjetoGenerico()
                {
                    ID = item.GetValue("Origem.ID").ToGuid(),
                    Codigo = item.GetValue("Origem.Codigo").ToString(),
                    Nome = item.GetValue("Origem.Nome").ToString(),
                    Classe = new entities.Classe() { ID = item.GetValue("Origem.Classe.ID").ToGuid() }
                }
            }).ToList();
            return temp;
        }

        /// <summary>
        /// Builds filter text without running it. Every clause starts with " and ", and the leading
        /// one is removed by Substring(5) once the text is wrapped. filtro gives equality or like
        /// matches, and filtroDe and filtroAte give inclusive lower and upper bounds.
        /// </summary>
        public string QueryAll(string chaves, entities.MovimentacaoConta filtro, entities.MovimentacaoConta filtroDe, entities.MovimentacaoConta filtroAte)
        {
            string v_result = this.Query; // base

            // primeira instrução
            string v_where = string.Empty;

            // The search key is matched against account code, account name, Codigo and Historico
            // joined into one string.
            if (chaves.ToHasValue())
                v_where += " and ([ContaContabil.Codigo] + [ContaContabil.Nome] + [Codigo] + [Historico] like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // Guid.Empty is treated as no ID filter.
                if (filtro.ID != Guid.Empty)
                    v_where += string.Format(" and ID = '{0}'", filtro.ID);
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    v_where += " and Codigo like '" + filtro.Codigo.ToSqlWildcard() + "'";
                // Historico gets a trailing % and so matches as a prefix, while Codigo and the
                // account fields match the wildcard text as given.
                if (!string.IsNullOrWhiteSpace(filtro.Historico))
                    v_where += " and Historico like '" + filtro.Historico.ToSqlWildcard() + "%'";
                // Data is compared for equality after ToSqlString, so time parts must match what
                // the column holds.
                if (filtro.Data != null)
                    v_where += " and Data = '" + filtro.Data.ToSqlString() + "'";
                if (filtro.ContaContabil != null)
                {
                    if (filtro.ContaContabil.ID != Guid.Empty)
                        v_where += string.Format(" and [ContaContabil.ID] = '{0}'", filtro.ContaContabil.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.ContaContabil.Codigo))
                        v_where += " and [ContaContabil.Codigo] like '" + filtro.ContaContabil.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.ContaContabil.Nome))
                        v_where += " and [ContaContabil.Nome] like '" + filtro.ContaContabil.Nome.ToSqlWildcard() + "'";
                }
                if (filtro.IndicaAutomatico != null)
                    v_where += string.Format(" and IndicaAutomatico = '{0}'", filtro.IndicaAutomatico);
                if (filtro.IndicaConciliado != null)
                    v_where += string.Format(" and IndicaConciliado = '{0}'", filtro.IndicaConciliado);
            }

            if (filtroDe != null)
            {
                // Bounds are independent, so setting only filtroDe.Debito = 100 gives "Debito >=
                // '100'" (in ToSqlString form) with no upper limit.
                if (filtroDe.Data != null)
                    v_where += " and Data >= '" + filtroDe.Data.ToSqlString() + "'";
                if (filtroDe.Debito != null)
                    v_where += " and Debito >= '" + filtroDe.Debito.ToSqlString() + "'";
                if (filtroDe.Credito != null)
                    v_where += " and Credito >= '" + filtroDe.Credito.ToSqlString() + "'";
            }

            // Upper bounds are inclusive, so a row equal to both bounds is returned.
            if (filtroAte != null)
            {
                if (filtroAte.Data != null)
                    v_where += " and Data <= '" + filtroAte.Data.ToSqlString() + "'";
                if (filtroAte.Debito != null)
                    v_where += " and Debito <= '" + filtroAte.Debito.ToSqlString() + "'";
                if (filtroAte.Credito != null)
                    v_where += " and Credito <= '" + filtroAte.Credito.ToSqlString() + "'";
            }


            // organiza a query
            if (!string.IsNullOrWhiteSpace(v_where))
                v_result = "select * from (" + v_result + ") sw where " + v_where.Substring(5);

            return v_result;
        }

        /// <summary>
        /// The unpaged listing is ordered by account code, then date, then creation time, so each
        /// account's entries come out in order.
        /// </summary>
        public virtual List<entities.MovimentacaoConta> GetAll(string chaves, entities.MovimentacaoConta filtro, entities.MovimentacaoConta filtroDe, entities.MovimentacaoConta filtroAte)
        {
            string v_query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var result = this.Command.ExecuteReader("select * from (" + v_query + ") so order by [ContaContabil.Codigo], [Data], [CriadoEm]");
            List<entities.MovimentacaoConta> retorno = ConvertData(result);
            return retorno;
        }

        /// <summary>
        /// Paging and sorting are left to Command.ExecuteReader, with "Data desc" given through
        /// ToDefault as the fallback sort.
        /// </summary>
        public virtual List<entities.MovimentacaoConta> GetAll(string chaves, entities.MovimentacaoConta filtro, entities.MovimentacaoConta filtroDe, entities.MovimentacaoConta filtroAte, string sortExpression, int skip, int take)
        {
            string v_query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var result = this.Command.ExecuteReader(v_query, sortExpression.ToDefault("Data desc"), skip, take);
            List<entities.MovimentacaoConta> retorno = ConvertData(result);
            return retorno;
        }

        /// <summary>
        /// Counts the same filtered set that the paged GetAll walks through.
        /// </summary>
        public virtual int Count(string chaves, entities.MovimentacaoConta filtro, entities.MovimentacaoConta filtroDe, entities.MovimentacaoConta filtroAte)
        {
            string v_query = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            int v_result = 0;
            v_result = this.Command.ExecuteScalar(v_query).ToInt32();

            return v_result;
        }

        /// <summary>
        /// Groups the filtered transactions by passing the QueryAll text as the source to the
        /// inherited GroupAll with expressions, grouping columns and ordering. The last argument is
        /// null.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(
            string chaves,
            entities.MovimentacaoConta filtro,
            entities.MovimentacaoConta filtroDe, entities.MovimentacaoConta filtroAte, string[] expressoes, string[] agrupamentos = null, string[] ordem = null)
        {

            string v_query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            return this.GroupAll(v_query, expressoes, agrupamentos, ordem, null);
        }

        /// <summary>
        /// base.BuildSaveCommand runs first, so ChangeKind is set by the time the insert-only
        /// columns below are chosen.
        /// </summary>
        public override void BuildSaveCommand(entities.MovimentacaoConta entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator v_tableFragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            v_tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // When ContaContabil or Origem is null the column is left out of the fragment. A
            // Guid.Empty ID becomes null through ToNullIfEmpty.
            if (entity.ContaContabil != null)
                v_tableFragment.DataQuery.AddColumnItem("AccountID", entity.ContaContabil.ID.ToNullIfEmpty());
            // Null fields get defaults: empty text for Codigo and Historico, today's date for
            // Data, 0 for Debito and Credito, and false for both flags.
            v_tableFragment.DataQuery.AddColumnItem("Code", entity.Codigo ?? String.Empty);
            v_tableFragment.DataQuery.AddColumnItem("History", entity.Historico ?? String.Empty);
            v_tableFragment.DataQuery.AddColumnItem("Date", entity.Data ?? DateTime.Today);
            v_tableFragment.DataQuery.AddColumnItem("Debit", entity.Debito ?? 0);
            v_tableFragment.DataQuery.AddColumnItem("Credit", entity.Credito ?? 0);
            v_tableFragment.DataQuery.AddColumnItem("IsAutomatic", entity.IndicaAutomatico ?? false);
            v_tableFragment.DataQuery.AddColumnItem("IsReconciled", entity.IndicaConciliado ?? false);
            if (entity.Origem != null)
                v_tableFragment.DataQuery.AddColumnItem("OriginID", entity.Origem.ID.ToNullIfEmpty());
            // Modification fields come from Credentials and the current clock on every save.
            v_tableFragment.DataQuery.AddColumnItem("ModifiedByID", this.Credentials);
            v_tableFragment.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            // Creation fields are written only on insert, so an update keeps the stored creator
            // and creation time.
            if (this.ChangeKind == entities.ChangeKind.Insert)
            {
                v_tableFragment.DataQuery.AddColumnItem("CreatedByID", this.Credentials);
                v_tableFragment.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // The ID condition selects the row when ChangeKind is an update.
            v_tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
