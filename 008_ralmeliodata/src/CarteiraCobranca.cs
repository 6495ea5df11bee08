using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for billing portfolios. Reads come from [CCarteiraCobranca], whose column names
    /// are dotted, like "Banco.ID". Writes go to the BankPortfolio table, whose column names are
    /// different, such as BankID, TransferorCode and InputCharge. The read and write column lists
    /// must be kept in step by hand.
    /// </summary>
    public class CarteiraCobranca : Base<ralmelio.entities.CarteiraCobranca>
    {
        public CarteiraCobranca(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("BankPortfolio", commandBuilder, syncTaskProvider)
        {
        }

        public CarteiraCobranca() : base("BankPortfolio")
        {

        }


        protected override string GetQuery()
        {
            return @"
                select * 
                    from [CCarteiraCobranca] a (nolock)
                    ";
        }

        protected override List<ralmelio.entities.CarteiraCobranca> ConvertData(List<Dictionary<string, object>> data)
        {
            // Banco, ContaCorrente, Cedente and Tarifa are always created, even when only the flat
            // columns fill them. Callers get the nested objects and never a null.
            var result = data.Select(item => new ralmelio.entities.CarteiraCobranca
            {
                ID = item["ID"].ToGuid(),
                Banco = new ralmelio.entities.Banco { ID = item["Banco.ID"].ToGuid(), Codigo = item["Banco.Codigo"].ToString(), Nome = item["Banco.Nome"].ToString() },
                Codigo = item["Codigo"].ToString(),
                ContaCorrente = new ralmelio.entities.ContaContabil { ID = item["ContaCorrente.ID"].ToGuid(), Codigo = item["ContaCorrente.Codigo"].ToString(), Nome = item["ContaCorrente.Nome"].ToString() },
                Cedente = new ralmelio.entities.CarteiraCobrancaCedente
                {
                    Codigo = item["Cedente.Codigo"].ToString(),
                    Nome = item["Cedente.Nome"].ToString(),
                    Endereco = item["Cedente.Endereco"].ToString(),
                    Especie = item["Cedente.Especie"].ToString(),
                    Aceite = item["Cedente.Aceite"].ToBoolean(),
                    Prazo = item["Cedente.Prazo"].ToInt32(),
                    InstrucaoBancaria = item["Cedente.InstrucaoBancaria"].ToString(),
                    Ativo = item["Cedente.Ativo"].ToBoolean()
                },
                Tarifa = new ralmelio.entities.CarteiraCobrancaTarifa
                {
                    Entrada = item["Tarifa.Entrada"].ToDecimal(),
                    Baixa = item["Tarifa.Baixa"].ToDecimal(),
                    Liquidacao = item["Tarifa.Liquidacao"].ToDecimal()
                }
            }).ToList();

            return result;
        }

        #region Public Methods

        /// <summary>
        /// Each non-empty filter field adds one " and ..." condition. Text fields use "like" with
        /// ToSqlWildcard, while IDs, flags, Prazo and charges use equality. Column names are
        /// bracketed because they contain dots and would otherwise read as qualified names.
        /// </summary>
        public string QueryAll(ralmelio.entities.CarteiraCobranca filtro)
        {
            var query = Query;
            string where = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.Codigo.ToHasValue())
                    where += " and Codigo like '" + filtro.Codigo.ToSqlWildcard() + "'";

                if (filtro.Banco != null)
                {
                    if (filtro.Banco.ID.ToHasValue())
                        where += string.Format(" and [Banco.ID] = '{0}'", filtro.Banco.ID);
                    if (filtro.Banco.Codigo.ToHasValue())
                        where += " and [Banco.Codigo] like '" + filtro.Banco.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Banco.Nome.ToHasValue())
                        where += " and [Banco.Nome] like '" + filtro.Banco.Nome.ToSqlWildcard() + "'";
                }

                if (filtro.ContaCorrente != null)
                {
                    if (filtro.ContaCorrente.ID.ToHasValue())
                        where += string.Format(" and [ContaCorrente.ID] = '{0}'", filtro.ContaCorrente.ID);
                    if (filtro.ContaCorrente.Codigo.ToHasValue())
                        where += " and [ContaCorrente.Codigo] like '" + filtro.ContaCorrente.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaCorrente.Nome.ToHasValue())
                        where += " and [ContaCorrente.Nome] like '" + filtro.ContaCorrente.Nome.ToSqlWildcard() + "'";
                }
                if (filtro.Cedente != null)
                {
                    if (filtro.Cedente.Codigo.ToHasValue())
                        where += " and [Cedente.Codigo] like '" + filtro.Cedente.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Cedente.Nome.ToHasValue())
                        where += " and [Cedente.Nome] like '" + filtro.Cedente.Nome.ToSqlWildcard() + "'";
                    if (filtro.Cedente.Endereco.ToHasValue())
                        where += " and [Cedente.Endereco] like '" + filtro.Cedente.Endereco.ToSqlWildcard() + "'";
                    if (filtro.Cedente.Especie.ToHasValue())
                        where += " and [Cedente.Especie] like '" + filtro.Cedente.Especie.ToSqlWildcard() + "'";
                    // The bool is formatted into a quoted string such as 'True', and SQL Server
                    // converts that string to a bit value for the comparison.
                    if (filtro.Cedente.Aceite != null)
                        where += string.Format(" and [Cedente.Aceite] = '{0}'", filtro.Cedente.Aceite);
                    if (filtro.Cedente.InstrucaoBancaria.ToHasValue())
                        where += " and [Cedente.InstrucaoBancaria] like '" + filtro.Cedente.InstrucaoBancaria.ToSqlWildcard() + "'";
                    if (filtro.Cedente.Prazo != null)
                        where += string.Format(" and [Cedente.Prazo] = '{0}'", filtro.Cedente.Prazo.Value);
                    if (filtro.Cedente.Ativo != null)
                        where += string.Format(" and [Cedente.Ativo] = '{0}'", filtro.Cedente.Ativo.Value);
                }

                if (filtro.Tarifa != null)
                {
                    if (filtro.Tarifa.Entrada != null)
                        where += string.Format(" and [Tarifa.Entrada] = '{0}'", filtro.Tarifa.Entrada.Value);
                    if (filtro.Tarifa.Baixa != null)
                        where += string.Format(" and [Tarifa.Baixa] = '{0}'", filtro.Tarifa.Baixa.Value);
                    if (filtro.Tarifa.Liquidacao != null)
                        where += string.Format(" and [Tarifa.Liquidacao] = '{0}'", filtro.Tarifa.Liquidacao.Value);
                }

            }
            // Removes the first 5-character " and " prefix, as in Banco.QueryAll. Every condition
            // above must start with exactly that prefix.
            if (where.ToHasValue())
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }
        public virtual List<ralmelio.entities.CarteiraCobranca> GetAll(ralmelio.entities.CarteiraCobranca filtro)
        {
            var sql = QueryAll(filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);

            List<ralmelio.entities.CarteiraCobranca> model = ConvertData(data);

            return model;
        }
        /// <summary>
        /// Unlike Banco, no default sort is supplied here. sortExpression is passed on exactly as
        /// given.
        /// </summary>
        public virtual List<ralmelio.entities.CarteiraCobranca> GetAll(ralmelio.entities.CarteiraCobranca filtro, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression, skip, take);

            List<ralmelio.entities.CarteiraCobranca> model = ConvertData(data);

            return model;
        }
        public virtual int Count(ralmelio.entities.CarteiraCobranca filtro)
        {
            string query = "select count(0) from (" + QueryAll(filtro) + ") sc";

            int result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }
        #endregion



        public override ralmelio.entities.CarteiraCobranca Save(ralmelio.entities.CarteiraCobranca item)
        {
            return base.Save(item);
        }
        /// <summary>
        /// Column names here are the BankPortfolio table names, not the dotted names used by
        /// GetQuery.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.CarteiraCobranca entity)
        {
            base.BuildSaveCommand(entity);

            var tableItemCommand = CommandBuilder.AddTableFragment(TableName, ChangeKind);


            tableItemCommand.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableItemCommand.DataQuery.AddColumnItem("Code", entity.Codigo);

            // A null Banco leaves BankID out of the command entirely. A Banco with an empty ID
            // writes BankID as null through ToNullIfEmpty. The ContaCorrente block below follows
            // the same rule.
            if (entity.Banco != null)
                tableItemCommand.DataQuery.AddColumnItem("BankID", entity.Banco.ID.ToNullIfEmpty());

            if (entity.ContaCorrente != null)
                tableItemCommand.DataQuery.AddColumnItem("AccountID", entity.ContaCorrente.ID.ToNullIfEmpty());
            // When Cedente or Tarifa is null, none of its columns are added to the command.
            if (entity.Cedente != null)
            {
                tableItemCommand.DataQuery.AddColumnItem("TransferorCode", entity.Cedente.Codigo);
                tableItemCommand.DataQuery.AddColumnItem("TransferorName", entity.Cedente.Nome);
                tableItemCommand.DataQuery.AddColumnItem("TransferorLocation", entity.Cedente.Endereco);
                tableItemCommand.DataQuery.AddColumnItem("Kind", entity.Cedente.Especie);
                tableItemCommand.DataQuery.AddColumnItem("Acceptance", entity.Cedente.Aceite);
                tableItemCommand.DataQuery.AddColumnItem("TermInDays", entity.Cedente.Prazo);
                tableItemCommand.DataQuery.AddColumnItem("Active", entity.Cedente.Ativo);
                tableItemCommand.DataQuery.AddColumnItem("BillInstruction", entity.Cedente.InstrucaoBancaria);
            }
            if (entity.Tarifa != null)
            {
                tableItemCommand.DataQuery.AddColumnItem("InputCharge", entity.Tarifa.Entrada);
                tableItemCommand.DataQuery.AddColumnItem("OutputCharge", entity.Tarifa.Baixa);
                tableItemCommand.DataQuery.AddColumnItem("SettlementCharge", entity.Tarifa.Liquidacao);
            }

            tableItemCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }


    }
}
