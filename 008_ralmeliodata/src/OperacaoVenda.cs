/*
 * Serves sale operations: it reads them, filters and pages them, and saves or deletes them
 * together with their allowed payment terms, business units and customer types. Reads use a view
 * joined to dbo.GetItem with the current Credentials, so only rows whose ID that function returns
 * can appear. QueryAll adds search-key, exact, prefix and range clauses on top of that query.
 * GetAll and Count run the result, and ConvertData maps the rows. Saving writes the operation's
 * own fragment and then asks three child data objects to add their fragments. All of them share
 * one command builder. Deleting queues removal of the three link tables before the base delete.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using System.Data;

namespace ralmelio.data
{
    public class OperacaoVenda : BaseObject<ralmelio.entities.OperacaoVenda>
    {
        /// <summary>
        /// Each child data object gets this object's CommandBuilder. Their fragments therefore go
        /// into the same builder as the parent's when BuildSaveCommand walks the child lists.
        /// </summary>
        public OperacaoVenda(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.OperacaoVenda)
        {
            CondicaoPagamentoOperacao = new CondicaoPagamentoOperacao(this.CommandBuilder, base.SyncTaskProvider);
            FilialOperacao = new FilialOperacao(this.CommandBuilder, base.SyncTaskProvider);
            TipoClienteOperacao = new TipoClienteOperacao(this.CommandBuilder, base.SyncTaskProvider);
        }

        /// <summary>
        /// Repeats the child setup of the other constructor. Both constructors must leave the three
        /// child properties set, because BuildSaveCommand uses them without a null check.
        /// </summary>
        public OperacaoVenda() : base(Classe.Default.OperacaoVenda)
        {
            CondicaoPagamentoOperacao = new CondicaoPagamentoOperacao(this.CommandBuilder, base.SyncTaskProvider);
            FilialOperacao = new FilialOperacao(this.CommandBuilder, base.SyncTaskProvider);
            TipoClienteOperacao = new TipoClienteOperacao(this.CommandBuilder, base.SyncTaskProvider);
        }

        /// <summary>
        /// Credentials is placed into the dbo.GetItem call as text. The inner join drops every view
        /// row whose ID is absent from that function's result.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [COperacaoVenda] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);
        }

        protected override List<ralmelio.entities.OperacaoVenda> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.OperacaoVenda> result = new List<ralmelio.entities.OperacaoVenda>();

            result = data.Select(item => new ralmelio.entities.OperacaoVenda()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario() { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario() { ID = item["ModificadoPor.ID"].ToGuid() },
                InicioEm = item["InicioEm"].ToDateTimeNullable(),
                TerminoEm = item["TerminoEm"].ToDateTimeNullable(),
                TabelaPreco = new ralmelio.entities.TabelaPreco() { ID = item["TabelaPreco.ID"].ToGuid(), Codigo = item["TabelaPreco.Codigo"]?.ToString(), Nome = item["TabelaPreco.Nome"]?.ToString() },
                Permitir = new ralmelio.entities.OperacaoVendaPermissao()
                {
                    AlterarDesconto = item["Permitir.AlterarDesconto"].ToBoolean(),
                    AlterarPreco = item["Permitir.AlterarPreco"].ToBoolean(),
                    AlterarTabelaPreco = item["Permitir.AlterarTabelaPreco"].ToBoolean(),
                    CadastrarCliente = item["Permitir.CadastrarCliente"].ToBoolean(),
                    FormaMista = item["Permitir.FormaMista"].ToBoolean()
                },
                Desconto = new ralmelio.entities.OperacaoVendaDesconto()
                {
                    PercentualPadrao = item["Desconto.PercentualPadrao"].ToDouble(0D),
                    LimiteVendedor = item["Desconto.LimiteVendedor"].ToDouble(0D),
                    LimiteVendedorItem = item["Desconto.LimiteVendedorItem"].ToDouble(0D),
                    LimiteGerente = item["Desconto.LimiteGerente"].ToDouble(0D),
                    LimiteGerenteItem = item["Desconto.LimiteGerenteItem"].ToDouble(0D)
                },
                
            }).ToList();

            return result;
        }

        /// <summary>
        /// The common clauses come from BuildPartialWhereBase, which gets filtroEm cast to the base
        /// entity type, or null when no list is given. The clauses below append to that string with
        /// the same " and " prefix.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.OperacaoVenda filtro, ralmelio.entities.OperacaoVenda filtroDe, ralmelio.entities.OperacaoVenda filtroAte, List<ralmelio.entities.OperacaoVenda> filtroEm)
        {
            string sql = this.Query;

            string where = BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null);
            // Codigo, Nome and Descricao are joined into one string and matched against the search
            // key. Without the coalesce, a null Descricao would make the whole concatenation null
            // in SQL Server, and the row would never match.
            if (chaves.ToHasValue()) where += " and (Codigo + Nome + coalesce(Descricao, '')) like '" + chaves.ToSqlSearchKey() + "'";

            if (filtro != null)
            {               
                if (filtro.Atacado != null)
                {
                    if (filtro.Atacado.TipoPedidoAtacado != null)
                    {
                        if (filtro.Atacado.TipoPedidoAtacado.ID.ToHasValue()) where += string.Format(" and [Atacado.TipoPedidoAtacado.ID] = '{0}'", filtro.Atacado.TipoPedidoAtacado.ID);
                        // The codes for TipoPedidoAtacado and TabelaPreco are compared with
                        // equality, while the names use like with a trailing %, giving a prefix
                        // match.
                        if (filtro.Atacado.TipoPedidoAtacado.Codigo.ToHasValue()) where += " and [Atacado.TipoPedidoAtacado.Codigo] = '" + filtro.Atacado.TipoPedidoAtacado.Codigo.ToSqlString(true) + "'";
                        if (filtro.Atacado.TipoPedidoAtacado.Nome.ToHasValue()) where += " and [Atacado.TipoPedidoAtacado.Nome] like '" + filtro.Atacado.TipoPedidoAtacado.Nome.ToSqlString(true) + "%'";
                    }
                }
                if (filtro.Permitir != null)
                {
                    // A bool? formatted through {0} becomes 'True' or 'False'. SQL Server converts
                    // those strings when it compares them to a bit column. Each flag is filtered
                    // only when it has a value, so null means "either".
                    if (filtro.Permitir.AlterarDesconto.HasValue) where += string.Format(" and [Permitir.AlterarDesconto] = '{0}'", filtro.Permitir.AlterarDesconto);
                    if (filtro.Permitir.AlterarPreco.HasValue) where += string.Format(" and [Permitir.AlterarPreco] = '{0}'", filtro.Permitir.AlterarPreco);
                    if (filtro.Permitir.AlterarTabelaPreco.HasValue) where += string.Format(" and [Permitir.AlterarTabelaPreco] = '{0}'", filtro.Permitir.AlterarTabelaPreco);
                    if (filtro.Permitir.CadastrarCliente.HasValue) where += string.Format(" and [Permitir.CadastrarCliente] = '{0}'", filtro.Permitir.CadastrarCliente);
                    if (filtro.Permitir.FormaMista.HasValue) where += string.Format(" and [Permitir.FormaMista] = '{0}'", filtro.Permitir.FormaMista);
                }
                if (filtro.TabelaPreco != null)
                {
                    if (filtro.TabelaPreco.ID.ToHasValue()) where += string.Format(" and [TabelaPreco.ID] = '{0}'", filtro.TabelaPreco.ID);
                    if (filtro.TabelaPreco.Codigo.ToHasValue()) where += " and [TabelaPreco.Codigo] = '" + filtro.TabelaPreco.Codigo.ToSqlString(true) + "'";
                    if (filtro.TabelaPreco.Nome.ToHasValue()) where += " and [TabelaPreco.Nome] like '" + filtro.TabelaPreco.Nome.ToSqlString(true) + "%'";
                }
                
            }

            // filtroDe gives inclusive lower bounds and filtroAte gives inclusive upper bounds, so
            // setting both forms a range. For example, filtroDe.Desconto.LimiteGerente = 5 and
            // filtroAte.Desconto.LimiteGerente = 10 keep rows with a manager limit from 5 to 10.
            // The values are quoted after passing through ToSqlString.
            if (filtroDe != null)
            {
                if (filtroDe.Desconto != null)
                {
                    if (filtroDe.Desconto.LimiteGerente.HasValue) where += " and [Desconto.LimiteGerente] >= '" + filtroDe.Desconto.LimiteGerente.ToSqlString() + "'";
                    if (filtroDe.Desconto.LimiteGerenteItem.HasValue) where += " and [Desconto.LimiteGerenteItem] >= '" + filtroDe.Desconto.LimiteGerenteItem.ToSqlString() + "'";
                    if (filtroDe.Desconto.LimiteVendedor.HasValue) where += " and [Desconto.LimiteVendedor] >= '" + filtroDe.Desconto.LimiteVendedor.ToSqlString() + "'";
                    if (filtroDe.Desconto.LimiteVendedorItem.HasValue) where += " and [Desconto.LimiteVendedorItem] >= '" + filtroDe.Desconto.LimiteVendedorItem.ToSqlString() + "'";
                    if (filtroDe.Desconto.PercentualPadrao.HasValue) where += " and [Desconto.PercentualPadrao] >= '" + filtroDe.Desconto.PercentualPadrao.ToSqlString() + "'";
                }
                if (filtroDe.InicioEm.HasValue) where += " and [InicioEm] >= '" + filtroDe.InicioEm.ToSqlString() + "'";
                if (filtroDe.TerminoEm.HasValue) where += " and [TerminoEm] >= '" + filtroDe.TerminoEm.ToSqlString() + "'";
            }
            if (filtroAte != null)
            {
                if (filtroAte.Desconto != null)
                {
                    if (filtroAte.Desconto.LimiteGerente.HasValue) where += " and [Desconto.LimiteGerente] <= '" + filtroAte.Desconto.LimiteGerente.ToSqlString() + "'";
                    if (filtroAte.Desconto.LimiteGerenteItem.HasValue) where += " and [Desconto.LimiteGerenteItem] <= '" + filtroAte.Desconto.LimiteGerenteItem.ToSqlString() + "'";
                    if (filtroAte.Desconto.LimiteVendedor.HasValue) where += " and [Desconto.LimiteVendedor] <= '" + filtroAte.Desconto.LimiteVendedor.ToSqlString() + "'";
                    if (filtroAte.Desconto.LimiteVendedorItem.HasValue) where += " and [Desconto.LimiteVendedorItem] <= '" + filtroAte.Desconto.LimiteVendedorItem.ToSqlString() + "'";
                    if (filtroAte.Desconto.PercentualPadrao.HasValue) where += " and [Desconto.PercentualPadrao] <= '" + filtroAte.Desconto.PercentualPadrao.ToSqlString() + "'";
                }
                if (filtroAte.InicioEm.HasValue) where += " and [InicioEm] <= '" + filtroAte.InicioEm.ToSqlString() + "'";
                if (filtroAte.TerminoEm.HasValue) where += " and [TerminoEm] <= '" + filtroAte.TerminoEm.ToSqlString() + "'";
            }
            if (filtroEm != null)
            {

            }

            // Strips the first " and " with Substring(5), as in CondicaoPagamentoOperacao. When
            // neither BuildPartialWhereBase nor the code here added anything, the base query is
            // returned as it is.
            if (where.ToHasValue()) sql = "select * from (" + sql + ") as sw where " + where.Substring(5);
            return sql;
        }

        public List<ralmelio.entities.OperacaoVenda> GetAll(string chaves, ralmelio.entities.OperacaoVenda filtro, ralmelio.entities.OperacaoVenda filtroDe, ralmelio.entities.OperacaoVenda filtroAte, List<ralmelio.entities.OperacaoVenda> filtroEm)
        {
            var sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(sql);
            var result = this.ConvertData(data);
            return result;
        }

        public List<ralmelio.entities.OperacaoVenda> GetAll(string chaves, ralmelio.entities.OperacaoVenda filtro, ralmelio.entities.OperacaoVenda filtroDe, ralmelio.entities.OperacaoVenda filtroAte, List<ralmelio.entities.OperacaoVenda> filtroEm, string sortExpression, int skip, int take)
        {
            var sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // The paged read falls back to the sort expression "ModificadoEm desc" through
            // ToDefault, so pages have a stable order even when the caller gives no sort.
            var data = this.Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.OperacaoVenda filtro, ralmelio.entities.OperacaoVenda filtroDe, ralmelio.entities.OperacaoVenda filtroAte, List<ralmelio.entities.OperacaoVenda> filtroEm)
        {
            // Wraps the same filtered query that GetAll uses, so the total matches the unpaged
            // list. A scalar that cannot be converted gives 0.
            string sql = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm));
            var result = this.Command.ExecuteScalar(sql).ToInt32(0);
            return result;
        }
        /// <summary>
        /// The base step runs first, then the operation's own fragment, then one fragment per child
        /// item. Every child item goes after the parent in the shared builder. A null Permitir or
        /// Desconto leaves its group of columns out of the command. A null TabelaPreco leaves out
        /// PriceTableID.
        /// </summary>
        public override void BuildSaveCommand(entities.OperacaoVenda entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, this.ChangeKind);
            
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddColumnItem("StartsOn", entity.InicioEm);
            table.DataQuery.AddColumnItem("FinishesOn", entity.TerminoEm);            
            if (entity.TabelaPreco != null) table.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID.ToNullIfEmpty());
            if (entity.Permitir != null)
            {
                table.DataQuery.AddColumnItem("CanChangeDiscount", entity.Permitir.AlterarDesconto.GetValueOrDefault()); 
                table.DataQuery.AddColumnItem("CanChangePrice", entity.Permitir.AlterarPreco.GetValueOrDefault());
                table.DataQuery.AddColumnItem("CanChangePriceTable", entity.Permitir.AlterarTabelaPreco.GetValueOrDefault());
                table.DataQuery.AddColumnItem("CanRegisterCustomer", entity.Permitir.CadastrarCliente.GetValueOrDefault());
                // The unset permission flags are written as false, except AllowMixedPayment, which
                // is written as true when FormaMista is null.
                table.DataQuery.AddColumnItem("AllowMixedPayment", entity.Permitir.FormaMista.GetValueOrDefault(true));
            }
            if (entity.Desconto != null)
            {
                // Each unset discount value is written as 0.
                table.DataQuery.AddColumnItem("DiscountRate", entity.Desconto.PercentualPadrao.GetValueOrDefault());
                table.DataQuery.AddColumnItem("LimitDiscount", entity.Desconto.LimiteVendedor.GetValueOrDefault());
                table.DataQuery.AddColumnItem("ItemLimitDiscount", entity.Desconto.LimiteVendedorItem.GetValueOrDefault());
                table.DataQuery.AddColumnItem("ManagerLimitDiscount", entity.Desconto.LimiteGerente.GetValueOrDefault());
                table.DataQuery.AddColumnItem("ManagerItemLimitDiscount", entity.Desconto.LimiteGerenteItem.GetValueOrDefault());
            }
            
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null child list is treated as empty. Each item is passed to the matching child
            // data object, which adds its own fragment to the same builder.
            foreach (var item in entity.TiposCliente ?? new List<ralmelio.entities.TipoClienteOperacao>()) this.TipoClienteOperacao.BuildSaveCommand(item);
            foreach (var item in entity.CondicoesPagamento ?? new List<ralmelio.entities.CondicaoPagamentoOperacao>()) this.CondicaoPagamentoOperacao.BuildSaveCommand(item);
            foreach (var item in entity.Filiais ?? new List<ralmelio.entities.FilialOperacao>()) this.FilialOperacao.BuildSaveCommand(item);
        }
        /// <summary>
        /// The three link-table deletes are queued before base.BuildDeleteCommand. The rows that
        /// point at this operation through SalePresetID are then removed ahead of the operation
        /// row.
        /// </summary>
        public override void BuildDeleteCommand(entities.OperacaoVenda entity)
        {
            // Remove PaymentTerms
            CommandBuilder.AddConstantFragment(string.Format("delete from [SalePresetPaymentTermAllowed] where [SalePresetID] = '{0}'", entity.ID));
            // Remove BusinessUnits
            CommandBuilder.AddConstantFragment(string.Format("delete from [SalePresetBusinessUnitAllowed] where [SalePresetID] = '{0}'", entity.ID));
            // Remove CustomerTypes
            CommandBuilder.AddConstantFragment(string.Format("delete from [SalePresetCustomerTypeAllowed] where [SalePresetID] = '{0}'", entity.ID));

            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// These properties are set in both constructors to objects sharing this builder. A
        /// replacement instance built over a different builder would collect the child fragments
        /// apart from the parent's.
        /// </summary>
        public virtual CondicaoPagamentoOperacao CondicaoPagamentoOperacao { get; set; }
        public virtual TipoClienteOperacao TipoClienteOperacao { get; set; }
        public virtual FilialOperacao FilialOperacao { get; set; }
    }
}
