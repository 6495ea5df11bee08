/*
 * Reads, filters, counts, saves and deletes CRM campaigns, and manages each campaign's
 * payment-term and product exceptions through two helper data objects. Reads start from GetQuery,
 * which limits rows to the IDs returned by dbo.GetItem for the current Credentials; QueryAll wraps
 * that query in a filtered subquery, and GetAll and Count run the result and map the rows with
 * ConvertData. Writes and deletes do not run at once: they add fragments to the CommandBuilder,
 * which the helper objects receive in the constructors. Delete queues the exception deletes for a
 * campaign before it calls the base delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Classe CampanhaCRM - implementação da regra de persistência para a entidade CampanhaCRM.
    /// </summary>
    public class CampanhaCRM : BaseObject<ralmelio.entities.CampanhaCRM>
    {
        /// <summary>
        /// Helper for the payment-term exceptions. It is built with the same CommandBuilder and
        /// SyncTaskProvider as this object, so its commands go into the same builder.
        /// </summary>
        private CampanhaCRMExcecaoCodicaoPagamento _excecaoCodicaoPagamento;
        /// <summary>
        /// Helper for the product exceptions. It shares the CommandBuilder and SyncTaskProvider in
        /// the same way.
        /// </summary>
        private CampanhaCRMExcecaoProduto _excecaoProduto;

        #region Construtores

        /// <summary>
        /// Both constructors create the two helpers from the CommandBuilder and SyncTaskProvider
        /// properties after the base constructor has run. Helper fragments therefore join whatever
        /// command this object is building.
        /// </summary>
        public CampanhaCRM(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.CampanhaCRM)
        {
            _excecaoCodicaoPagamento = new CampanhaCRMExcecaoCodicaoPagamento(CommandBuilder, SyncTaskProvider);
            _excecaoProduto = new CampanhaCRMExcecaoProduto(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Uses the base constructor that takes only the class identifier, then builds the helpers
        /// from whatever CommandBuilder and SyncTaskProvider the base set up.
        /// </summary>
        public CampanhaCRM()
            : base(Classe.Default.CampanhaCRM)
        {
            _excecaoCodicaoPagamento = new CampanhaCRMExcecaoCodicaoPagamento(CommandBuilder, SyncTaskProvider);
            _excecaoProduto = new CampanhaCRMExcecaoProduto(CommandBuilder, SyncTaskProvider);
        }

        #endregion

        #region Query

        /// <summary>
        /// The join with dbo.GetItem keeps only campaigns whose ID that function returns for the
        /// current Credentials. Every read and count in this class is built on this query.
        /// </summary>
        protected override string GetQuery()
        {
            string query = $@"
                select a.*
                    from [CCampanhaCRM] a 
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                ";
            return query;
        }

        protected override List<ralmelio.entities.CampanhaCRM> ConvertData(List<Dictionary<string, object>> data)
        {
            var itens = data.Select(item => new ralmelio.entities.CampanhaCRM
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
                Imagem = new ralmelio.entities.Arquivo { ID = item["Imagem.ID"].ToGuid() },
                Subtitulo = item["Subtitulo"]?.ToString(),
                InicioEm = item["InicioEm"].ToDateTime(),
                TerminoEm = item["TerminoEm"].ToDateTime(),
                ValorNivel1 = item["ValorNivel1"].ToDouble(0d),
                ValorNivel2 = item["ValorNivel2"].ToDouble(0d),
                ValorNivel3 = item["ValorNivel3"].ToDouble(0d),
                ValorNivel4 = item["ValorNivel4"].ToDouble(0d),
                ValorNivel5 = item["ValorNivel5"].ToDouble(0d),
                Divulgacao = new ralmelio.entities.CampanhaCRMDivulgacao
                {
                    IndicaRestrita = item["Divulgacao.IndicaRestrita"].ToBoolean(),
                    Url = item["Divulgacao.Url"]?.ToString()
                },
                NotificacaoPush = new ralmelio.entities.CampanhaCRMNotificacaoPush
                {
                    Em = item["NotificacaoPush.Em"].ToDateTimeNullable(),
                    Template = item["NotificacaoPush.Template"]?.ToString(),
                    IndicaConsumidoresNotificados = item["NotificacaoPush.IndicaConsumidoresNotificados"].ToBoolean()
                },
                PoliticaCampanha = item["PoliticaCampanha"]?.ToString(),
                NivelAvaliacao = item["NivelAvaliacao"].ToInt32Nullable()
            }).ToList();
            return itens;
        }

        /// <summary>
        /// Builds the filtered query. Each filter that is present adds a clause that starts with "
        /// and ", and null ranges or missing bounds add nothing, so a call with no filters returns
        /// the base query unchanged.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao)
        {
            var query = Query;
            var where = string.Empty;
            // The keyword search joins code, name and the optional text columns into one string
            // and matches it with like. Single quotes in the keys are doubled before
            // ToSqlSearchKey is applied.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce(Subtitulo, '') + coalesce(PoliticaCampanha, '') + coalesce([NotificacaoPush.Template], '') like '{chaves.Replace("'", "''").ToSqlSearchKey()}')";
            if (filtro != null)
            {
                // Boolean values go into the SQL as quoted text from bool.ToString, for example
                // Ativo = 'True'.
                if (filtro.Ativo.HasValue)
                    where += $" and Ativo = '{filtro.Ativo.Value}'";
                // This is a minimum, not an exact match: a filter value of 3 keeps campaigns whose
                // NivelAvaliacao is 3 or higher.
                if (filtro.NivelAvaliacao.HasValue)
                    where += $" and [NivelAvaliacao] >= '{filtro.NivelAvaliacao.Value}'";
                if (filtro.NotificacaoPush?.IndicaConsumidoresNotificados != null)
                    where += $" and [NotificacaoPush.IndicaConsumidoresNotificados] = '{filtro.NotificacaoPush.IndicaConsumidoresNotificados.Value}'";
                if (filtro.Divulgacao?.IndicaRestrita != null)
                    where += $" and [Divulgacao.indicaRestrita] = '{filtro.Divulgacao.IndicaRestrita.Value}'";
            }
            // Each range adds a lower bound (De, >=) and an upper bound (Ate, <=) on its own. Both
            // bounds are inclusive, and either one can be absent.
            if (faixaInicio != null)
            {
                if (faixaInicio.De.HasValue)
                    where += $" and InicioEm >= '{faixaInicio.De.Value.ToSqlString()}'";
                if (faixaInicio.Ate.HasValue)
                    where += $" and InicioEm <= '{faixaInicio.Ate.Value.ToSqlString()}'";
            }
            if (faixaTermino != null)
            {
                if (faixaTermino.De.HasValue)
                    where += $" and TerminoEm >= '{faixaTermino.De.Value.ToSqlString()}'";
                if (faixaTermino.Ate.HasValue)
                    where += $" and TerminoEm <= '{faixaTermino.Ate.Value.ToSqlString()}'";
            }
            // The five level ranges follow the same inclusive De/Ate pattern on ValorNivel1 to
            // ValorNivel5.
            if (faixaValorNivel1 != null)
            {
                if (faixaValorNivel1.De.HasValue)
                    where += $" and ValorNivel1 >= '{faixaValorNivel1.De.Value.ToSqlString()}'";
                if (faixaValorNivel1.Ate.HasValue)
                    where += $" and ValorNivel1 <= '{faixaValorNivel1.Ate.Value.ToSqlString()}'";
            }
            if (faixaValorNivel2 != null)
            {
                if (faixaValorNivel2.De.HasValue)
                    where += $" and ValorNivel2 >= '{faixaValorNivel2.De.Value.ToSqlString()}'";
                if (faixaValorNivel2.Ate.HasValue)
                    where += $" and ValorNivel2 <= '{faixaValorNivel2.Ate.Value.ToSqlString()}'";
            }
            if (faixaValorNivel3 != null)
            {
                if (faixaValorNivel3.De.HasValue)
                    where += $" and ValorNivel3 >= '{faixaValorNivel3.De.Value.ToSqlString()}'";
                if (faixaValorNivel3.Ate.HasValue)
                    where += $" and ValorNivel3 <= '{faixaValorNivel3.Ate.Value.ToSqlString()}'";
            }
            if (faixaValorNivel4 != null)
            {
                if (faixaValorNivel4.De.HasValue)
                    where += $" and ValorNivel4 >= '{faixaValorNivel4.De.Value.ToSqlString()}'";
                if (faixaValorNivel4.Ate.HasValue)
                    where += $" and ValorNivel4 <= '{faixaValorNivel4.Ate.Value.ToSqlString()}'";
            }
            if (faixaValorNivel5 != null)
            {
                if (faixaValorNivel5.De.HasValue)
                    where += $" and ValorNivel5 >= '{faixaValorNivel5.De.Value.ToSqlString()}'";
                if (faixaValorNivel5.Ate.HasValue)
                    where += $" and ValorNivel5 <= '{faixaValorNivel5.Ate.Value.ToSqlString()}'";
            }
            // The notification range filters on the push notification date. Rows where that date
            // is null fail any bound given here.
            if (faixaNotificacao != null)
            {
                if (faixaNotificacao.De.HasValue)
                    where += $" and [NotificacaoPush.Em] >= '{faixaNotificacao.De.Value.ToSqlString()}'";
                if (faixaNotificacao.Ate.HasValue)
                    where += $" and [NotificacaoPush.Em] <= '{faixaNotificacao.Ate.Value.ToSqlString()}'";
            }
            // Substring(5) removes the leading " and " of the first clause. For example, " and
            // Ativo = 'True'" becomes "Ativo = 'True'". The base query is wrapped as a subquery
            // aliased sw, so the filters apply to the columns it returns.
            if (!string.IsNullOrWhiteSpace(where))
                query = $"select * from ({query}) as sw where {where.Substring(5)}";
            return query;
        }

        /// <summary>
        /// Unpaged version: runs the whole filtered query and converts every row it returns.
        /// </summary>
        public List<ralmelio.entities.CampanhaCRM> GetAll(string chaves, ralmelio.entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao)
        {
            string query = QueryAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
            List<Dictionary<string, object>> data = Command.ExecuteReader(query);
            List<ralmelio.entities.CampanhaCRM> itens = ConvertData(data);
            return itens;
        }

        /// <summary>
        /// Paged version. It passes "Ativo desc, InicioEm desc" through ToDefault as the fallback
        /// order for sortExpression, and hands skip and take to ExecuteReader with the filtered
        /// query.
        /// </summary>
        public List<ralmelio.entities.CampanhaCRM> GetAll(string chaves, ralmelio.entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
            List<Dictionary<string, object>> data = Command.ExecuteReader(query, sortExpression.ToDefault("Ativo desc, InicioEm desc"), skip, take);
            List<ralmelio.entities.CampanhaCRM> itens = ConvertData(data);
            return itens;
        }

        /// <summary>
        /// Counts with the same filters as GetAll by wrapping the query in select count(0). ToInt32
        /// is given 0 as its fallback when the result is converted.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao)
        {
            string query = QueryAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
            query = $"select count(0) from ({query}) sc";
            int count = Command.ExecuteScalar(query).ToInt32(0);
            return count;
        }

        /// <summary>
        /// If the campaign exists, its exceptions are queued for deletion first and base.Delete is
        /// called afterwards. If Get finds nothing, only base.Delete runs.
        /// </summary>
        public override void Delete(Guid id)
        {
            var item = Get(id);
            if (item != null)
            {
                // Payment-term exceptions are removed with a raw delete statement for each ID,
                // added as a constant fragment, and not through the helper's own delete.
                var excecoes = GetExcecaoCondicaoPagamento(item.ID);
                foreach (var excecao in excecoes)
                {
                    string cmdText = $"delete from CRMCampaignPaymentTermException where ID = '{excecao.ID.ToString()}'";
                    CommandBuilder.AddConstantFragment(cmdText);
                }
                // Product exceptions are queued through the helper's BuildDeleteCommand, which
                // adds to the shared CommandBuilder.
                foreach (var excecao in GetExcecaoProduto(item.ID))
                    _excecaoProduto.BuildDeleteCommand(excecao);
            }
            base.Delete(id);
        }

        #endregion

        #region BuildSaveCommand

        /// <summary>
        /// Calls base.BuildSaveCommand first and then adds a separate table fragment for TableName
        /// with the campaign-specific columns. These columns use English names, unlike the columns
        /// read by GetQuery. The fragment's where clause matches on ID.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.CampanhaCRM entity)
        {
            base.BuildSaveCommand(entity);

            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Dates and levels are converted with ToSqlString before they are added. The boolean
            // and text values are passed as they are.
            fragment.DataQuery.AddColumnItem("StartedOn", entity.InicioEm.ToSqlString());
            fragment.DataQuery.AddColumnItem("FinishedOn", entity.TerminoEm.ToSqlString());
            fragment.DataQuery.AddColumnItem("Level1Value", entity.ValorNivel1.ToSqlString());
            fragment.DataQuery.AddColumnItem("Level2Value", entity.ValorNivel2.ToSqlString());
            fragment.DataQuery.AddColumnItem("Level3Value", entity.ValorNivel3.ToSqlString());
            fragment.DataQuery.AddColumnItem("Level4Value", entity.ValorNivel4.ToSqlString());
            fragment.DataQuery.AddColumnItem("Level5Value", entity.ValorNivel5.ToSqlString());
            // The null-conditional access means a missing Divulgacao or NotificacaoPush gives null
            // for the related columns instead of throwing.
            fragment.DataQuery.AddColumnItem("IsRestrict", entity.Divulgacao?.IndicaRestrita);
            fragment.DataQuery.AddColumnItem("Subtitle", entity.Subtitulo);
            fragment.DataQuery.AddColumnItem("Policy", entity.PoliticaCampanha);
            fragment.DataQuery.AddColumnItem("NotifiedOn", entity.NotificacaoPush?.Em.ToSqlString());
            fragment.DataQuery.AddColumnItem("ConsumerNotified", entity.NotificacaoPush?.IndicaConsumidoresNotificados);
            fragment.DataQuery.AddColumnItem("Url", entity.Divulgacao?.Url);
            fragment.DataQuery.AddColumnItem("NotificationTemplate", entity.NotificacaoPush?.Template);

            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        #endregion

        #region Excecao condicao de pagamento

        /// <summary>
        /// Returns the payment-term exceptions of one campaign through the helper. Delete also uses
        /// it to find what to remove.
        /// </summary>
        public List<ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento> GetExcecaoCondicaoPagamento(Guid campanhaCRMID)
        {
            return _excecaoCodicaoPagamento.GetAll(campanhaCRMID);
        }

        /// <summary>
        /// Passes the save to the helper and returns what the helper's Save returns.
        /// </summary>
        public ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento SaveExcecaoCondicaoPagamento(ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento item)
        {
            return _excecaoCodicaoPagamento.Save(item);
        }

        /// <summary>
        /// Deletes a single payment-term exception by its own ID through the helper, not by
        /// campaign ID.
        /// </summary>
        public void DeleteExcecaoCondicaoPagamento(Guid id)
        {
            _excecaoCodicaoPagamento.Delete(id);
        }

        #endregion

        #region Excecao produto

        /// <summary>
        /// Returns the product exceptions of one campaign through the helper. Delete uses this list
        /// when it removes a campaign.
        /// </summary>
        public List<ralmelio.entities.CampanhaCRMExcecaoProduto> GetExcecaoProduto(Guid campanhaCRMID)
        {
            return _excecaoProduto.GetAll(campanhaCRMID);
        }

        /// <summary>
        /// Passes the product exception to the helper's Save and returns its result.
        /// </summary>
        public ralmelio.entities.CampanhaCRMExcecaoProduto SaveExcecaoProduto(ralmelio.entities.CampanhaCRMExcecaoProduto item)
        {
            return _excecaoProduto.Save(item);
        }

        /// <summary>
        /// Deletes a single product exception by its own ID through the helper.
        /// </summary>
        public void DeleteExcecaoProduto(Guid id)
        {
            _excecaoProduto.Delete(id);
        }

        #endregion

    }
}
