/*
 * Reads payment conditions from the CCondicaoPagamento source and writes them back through a
 * shared SQL command builder, together with their installments. QueryAll turns the optional search
 * key and filter objects into one SQL string, which GetAll runs and maps through ConvertData, and
 * which Count wraps to count rows. BuildSaveCommand queues the condition row and one PaymentMethod
 * fragment for each installment into CommandBuilder. The installment helpers pass through to a
 * ParcelaPagamento instance built on the same CommandBuilder and SyncTaskProvider, so both objects
 * queue into one builder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class CondicaoPagamento : BaseObject<entities.CondicaoPagamento>
    {
        private readonly ParcelaPagamento _parcelaPagamento;

        public CondicaoPagamento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.CondicaoPagamento)
        {
            // The installment helper gets this object's builder and sync provider, so its save
            // fragments join the same command as the condition's.
            _parcelaPagamento = new ParcelaPagamento(CommandBuilder, SyncTaskProvider);
        }

        public CondicaoPagamento()
            : base(Classe.Default.CondicaoPagamento)
        {
            // The helper is created after the base constructor has run, so it takes whatever
            // CommandBuilder and SyncTaskProvider the base set up.
            _parcelaPagamento = new ParcelaPagamento(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // The current Credentials value is formatted straight into the dbo.GetItem call, so
            // the rows returned depend on it.
            return string.Format(@"
                select a.*
                    from [CCondicaoPagamento] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);
        }

        protected override List<entities.CondicaoPagamento> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each dictionary key is read by column name. A missing or unparseable Mercado falls
            // back to DoisOuCincoCentavos. CriadoPor and ModificadoPor carry only their IDs, not
            // full user records.
            return
                data.Select(
                    item =>
                        new entities.CondicaoPagamento
                        {
                            ID = item.GetValue("ID").ToGuid(),
                            Codigo = item.GetValue("Codigo").ToString(),
                            Nome = item.GetValue("Nome").ToString(),
                            Descricao = item.GetValue("Descricao").ToString(),
                            Ativo = item.GetValue("Ativo").ToBoolean(),
                            CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                            CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                            ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                            ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                            IndicaPreVenda = item.GetValue("IndicaPreVenda").ToBoolean(),
                            InicioEm = item.GetValue("InicioEm").ToDateTime(),
                            TerminoEm = item.GetValue("TerminoEm").ToDateTime(),
                            Mercado = item.GetValue("Mercado").ToEnum<entities.Mercado>(entities.Mercado.DoisOuCincoCentavos),
                            PercentualDesconto = item.GetValue("PercentualDesconto").ToDouble(),
                            ValorMinimo = item.GetValue("ValorMinimo").ToDecimal()
                        }
                ).ToList();
        }

        /// <summary>
        /// Every filter piece is built as text starting with " and ". The combined text becomes the
        /// WHERE clause of an outer select that wraps the base query. With no filters, the base
        /// query is returned unchanged.
        /// </summary>
        public string QueryAll(string chave = null, entities.CondicaoPagamento filtro = null, entities.CondicaoPagamento filtroDe = null, entities.CondicaoPagamento filtroAte = null, List<entities.CondicaoPagamento> filtroEm = null)
        {
            var finalQuery = Query;
            var filter = string.Empty;

            if (!string.IsNullOrWhiteSpace(chave))
                filter += $" and (Codigo + Nome + coalesce(Descricao, '') like '{chave.ToSqlSearchKey()}')";

            // The list is cast to the base entity type, because the shared where-builder takes a
            // list of entities.Base.
            var filtroEmAsBase = (filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null);
            filter += BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEmAsBase);

            if (filtro != null)
            {
                if (filtro.Mercado != null)
                    filter += $" and ( [Mercado] = '{(int) filtro.Mercado}' or  [Mercado] = '{(int) entities.Mercado.AmbosOsMercados}' )";
            }

            if (filtroDe != null)
            {
                if (filtroDe.PercentualDesconto != null)
                    filter += " and [PercentualDesconto] >= '" + filtroDe.PercentualDesconto.Value.ToSqlString() + "'";

                if (filtroDe.ValorMinimo != null)
                    filter += " and [ValorMinimo] >= '" + filtroDe.ValorMinimo.Value.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.PercentualDesconto != null)
                    filter += " and [PercentualDesconto] <= '" + filtroAte.PercentualDesconto.Value.ToSqlString() + "'";

                if (filtroAte.ValorMinimo != null)
                    filter += " and [ValorMinimo] <= '" + filtroAte.ValorMinimo.Value.ToSqlString() + "'";
            }

            if (!string.IsNullOrWhiteSpace(filter))
                finalQuery = string.Format("select * from ({0}) as sw where {1}", finalQuery, filter.Substring(5));

            return finalQuery;
        }

        public List<entities.CondicaoPagamento> GetAll(string chave = null, entities.CondicaoPagamento filtro = null, entities.CondicaoPagamento filtroDe = null, entities.CondicaoPagamento filtroAte = null, List<entities.CondicaoPagamento> filtroEm = null, string sortExpression = null, int? skip = null, int? take = null)
        {
            var finalQuery = QueryAll(chave, filtro, filtroDe, filtroAte, filtroEm);
            List<Dictionary<string, object>> queryResult;
            // Paging is used as soon as any of sort, skip or take is given; the missing ones get
            // defaults. For example, skip=40 alone runs with "ModificadoEm desc", skip 40 and take
            // 20.
            if (sortExpression == null && skip == null && take == null)
                queryResult = Command.ExecuteReader(finalQuery);
            else
                queryResult = Command.ExecuteReader(finalQuery, sortExpression.ToDefault("ModificadoEm desc"),
                    skip.GetValueOrDefault(), take.GetValueOrDefault(20));

            var queryConverted = ConvertData(queryResult);
            return queryConverted;
        }

        public int Count(string chave = null, entities.CondicaoPagamento filtro = null, entities.CondicaoPagamento filtroDe = null, entities.CondicaoPagamento filtroAte = null, List<entities.CondicaoPagamento> filtroEm = null)
        {
            // The count wraps the same filtered query without paging, so it gives the total that
            // GetAll pages through.
            var queryCount = string.Format("select count(0) from ({0}) sc", QueryAll(chave, filtro, filtroDe, filtroAte, filtroEm));
            var executeQueryScalar = Command.ExecuteScalar(queryCount).ToInt32();
            return executeQueryScalar;
        }

        public override void BuildSaveCommand(entities.CondicaoPagamento entity)
        {
            // The base call runs first. ChangeKind, used on the next line, is read only after it.
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // The columns written here use different names from the columns read in ConvertData,
            // because saving targets TableName and not the CCondicaoPagamento source.
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableFragment.DataQuery.AddColumnItem("IsPreSale", entity.IndicaPreVenda.GetValueOrDefault());
            tableFragment.DataQuery.AddColumnItem("StartsOn", entity.InicioEm);
            tableFragment.DataQuery.AddColumnItem("FinishesOn", entity.TerminoEm);
            tableFragment.DataQuery.AddColumnItem("MarketCode", (int?)entity.Mercado);
            tableFragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
            tableFragment.DataQuery.AddColumnItem("MinimumAllowed", entity.ValorMinimo);
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));

            // Parcelas must not be null, because the foreach loop reads it directly.
            foreach (var parcela in entity.Parcelas)
            {
                // An installment without an ID gets a new one before its change kind is worked
                // out. The fragment's ID column and its WHERE item then use that same value.
                parcela.ID = parcela.ID == Guid.Empty ? Guid.NewGuid() : parcela.ID;

                var parcelaPagamentoChange = GetChangeKindFor("PaymentMethod", parcela);
                var parcelaTableFragment = CommandBuilder.AddTableFragment("PaymentMethod", parcelaPagamentoChange);

                parcelaTableFragment.DataQuery.AddColumnItem("ID", parcela.ID, true);
                // The link to the parent comes from the condition being saved, whatever the
                // installment's own CondicaoPagamento holds.
                parcelaTableFragment.DataQuery.AddColumnItem("PaymentTermID", entity.ID);
                
                parcelaTableFragment.DataQuery.AddColumnItem("Code", parcela.Codigo ?? string.Empty);
                parcelaTableFragment.DataQuery.AddColumnItem("ParcialRate", parcela.Percentual);
                // A missing Tipo is saved as TipoPagamento.Nenhum, so TypeCode always gets a
                // number.
                parcelaTableFragment.DataQuery.AddColumnItem("TypeCode", !parcela.Tipo.HasValue ? (int)TipoPagamento.Nenhum : (int)parcela.Tipo);
                parcelaTableFragment.DataQuery.AddColumnItem("TermInDays", parcela.PrazoEmDias);
                parcelaTableFragment.DataQuery.AddColumnItem("CardBrandID", parcela.BandeiraCartao?.ID.ToNullIfEmpty());
                parcelaTableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", parcela.ID));
            }
        }

        public entities.ParcelaPagamento GetParcelaPagamento(Guid id)
        {
            var get = _parcelaPagamento.Get(id);
            return get;
        }

        public List<entities.ParcelaPagamento> GetAllParcelaPagamento(Guid condicaoPagamentoID)
        {
            var getAll = _parcelaPagamento.GetAllParcelaPagamento(condicaoPagamentoID);
            return getAll;
        }

        public entities.ParcelaPagamento SaveParcelaPagamento(entities.ParcelaPagamento item)
        {
            return _parcelaPagamento.Save(item);
        }

        public void DeleteParcelaPagamento(Guid id)
        {
            _parcelaPagamento.Delete(id);
        }

        /// <summary>
        /// Removes every installment of one condition in a single statement.
        /// </summary>
        public void DeleteParcelaCondicaoPagamento(Guid idCondicaoPagamento)
        {
            var queryConstant = $"delete from PaymentMethod where PaymentTermID = '{idCondicaoPagamento.ToString()}'";
            // The fragment is built and run at once. Clear then empties the shared builder, so the
            // delete is not sent again with a later save.
            CommandBuilder.AddConstantFragment(queryConstant);
            var toString = CommandBuilder.Build();
            Command.ExecuteNonQuery(toString);
            CommandBuilder.Clear();
        }
    }
}
