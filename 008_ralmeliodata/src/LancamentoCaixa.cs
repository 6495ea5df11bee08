/*
 * Reads, filters, counts and saves cash register entries in a SQL database. GetQuery supplies a
 * base select over [CLancamentoCaixa] whose dotted column aliases ConvertData maps into nested
 * entity objects. QueryAll wraps that select in an outer query with a where clause built from a
 * free-text key, a filter entity and lower and upper bound entities, and GetAll and Count run that
 * text through the inherited Command. SaveByExternalKey finds an existing row by code, terminal
 * and store code to choose Modify or Add and the ID, then passes the entity to the inherited Save.
 * BuildSaveCommand maps the entity to CashRegisterEntry columns, first generating a code through a
 * database function when a new entry has none.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Reads come from the [CLancamentoCaixa] select with dotted aliases, while writes use the
    /// "CashRegisterEntry" name given to the base and the English column names in BuildSaveCommand,
    /// so each mapping must be changed on its own side.
    /// </summary>
    public class LancamentoCaixa : Base<ralmelio.entities.LancamentoCaixa>
    {
        public LancamentoCaixa(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("CashRegisterEntry", commandBuilder, syncTaskProvider) { }
        /// <summary>
        /// Builds its own SQLCommandBuilder and a NullSyncTaskProvider, for callers that don't
        /// inject them.
        /// </summary>
        public LancamentoCaixa() : this(new SQLCommandBuilder(), new NullSyncTaskProvider()) { }

        protected override string GetQuery()
        {
            // ConvertData and QueryAll refer to the aliases this select returns, such as
            // "Filial.Empresa.ID", by their exact text, so renaming a column here breaks both.
            return @"select a.*
	                from [CLancamentoCaixa] a
                ";
        }
        protected override List<ralmelio.entities.LancamentoCaixa> ConvertData(List<Dictionary<string, object>> data)
        {
            // One entity is built per row dictionary, and every nested object is created whatever
            // the row holds. A key missing from a row makes the Dictionary indexer throw
            // KeyNotFoundException, which stops the whole conversion.
            var result = data.Select(item => new ralmelio.entities.LancamentoCaixa() {
                ID =  item["ID"].ToGuid(),
                Codigo = item["Codigo"].ToString(),
                Filial =   new ralmelio.entities.Filial()
                {
                    Empresa = new ralmelio.entities.Empresa()
                    {
                        ID = item["Filial.Empresa.ID"].ToGuid(),
                        Codigo = item["Filial.Empresa.Codigo"].ToString(),
                        Nome = item["Filial.Empresa.Nome"].ToString(),
                        CNPJ = item["Filial.Empresa.CNPJ"].ToString()
                    },
                    CodigoLoja = item["Filial.CodigoLoja"].ToString()
                },
                Terminal =  new ralmelio.entities.Terminal()
                {
                    ID = item["Terminal.ID"].ToGuid(),
                    Codigo = item["Terminal.Codigo"].ToString(),
                    IP =  item["Terminal.IP"].ToString()
                },
                Emissao =  item["Emissao"].ToDateTimeNullable(),
                LancadoEm =   item["LancadoEm"].ToDateTimeNullable(),
                Historico = item["Historico"].ToString(),
                Tipo =  new ralmelio.entities.TipoLancamentoCaixa()
                {
                    ID = item["TipoLancamentoCaixa.ID"].ToGuid(),
                    Codigo = item["TipoLancamentoCaixa.Codigo"].ToString(),
                    Nome = item["TipoLancamentoCaixa.Nome"].ToString(),
                    TipoMovimentacao = item["TipoLancamentoCaixa.TipoMovimentacao"].ToEnumNullable<IndicadorTipoMovimentacao>()
                },
                Valor = item["Valor"].ToDecimal(),
                PeriodoFechamento = item["PeriodoFechamento"].ToString(),
                OperadorCaixa = new ralmelio.entities.Vendedor(){
                    Contato = new ralmelio.entities.Contato(){
                        ID = item["OperadorCaixa.Contato.ID"].ToGuid(),
                        Codigo = item["OperadorCaixa.Contato.Codigo"].ToString(),
                        Nome = item["OperadorCaixa.Contato.Nome"].ToString()
                    }
                },
               Cancelamento = new ralmelio.entities.LancamentoCaixaCancelamento(){
                    Valor = item["Cancelamento.Valor"].ToDecimal(),
                    Motivo = item["Cancelamento.Motivo"].ToString(),
                    Em = item["Cancelamento.Em"].ToDateTimeNullable()
                }
           }).ToList();
            return result;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, so O'Brien
        /// becomes O''Brien. A null input stays null, and string.Format prints it as an empty
        /// string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }
        /// <summary>
        /// Returns SQL text without running it. Each condition added starts with " and ", and the
        /// leading one is removed at the end. Null filter objects, empty strings, Guid.Empty and
        /// null nullable values all mean "no condition" for that field.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.LancamentoCaixa filtro, ralmelio.entities.LancamentoCaixa filtroDe, ralmelio.entities.LancamentoCaixa filtroAte)
        {
            var query = Query;
            // The free-text key is matched against one string made by joining several columns,
            // using chaves.ToSqlSearchKey() as the like pattern.
            var where = string.Empty;

            //filtro chave
            if (!string.IsNullOrWhiteSpace(chaves)) where += string.Format(" and [Codigo] + [Historico] + [TipoLancamentoCaixa.Nome]+ [Filial.CodigoLoja] + [Terminal.Codigo] + [OperadorCaixa.Contato.Codigo] + [Historico] like '{0}'", SqlEscape(chaves.ToSqlSearchKey()));

            //filtro
            if (filtro != null)
            {
                // Code fields match as prefixes by appending '%', while name, history and reason
                // fields take their pattern from ToSqlSearchKey with nothing appended.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo)) where += string.Format(" and [Codigo] like '{0}%'", SqlEscape(filtro.Codigo));

                // Nested conditions are reached only when each parent object on the path is
                // non-null, so a Filial without Empresa still allows the CodigoLoja condition.
                if (filtro.Filial != null)
                {
                    if (filtro.Filial.Empresa != null)
                    {
                        // GUIDs go into the text through Guid.ToString, so only hex digits and
                        // hyphens appear inside the quotes.
                        if (filtro.Filial.Empresa.ID != Guid.Empty) where += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo)) where += string.Format(" and [Filial.Empresa.Codigo] like '{0}%'", SqlEscape(filtro.Filial.Empresa.Codigo));
                        if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome)) where += string.Format(" and [Filial.Empresa.Nome] like '{0}'", SqlEscape(filtro.Filial.Empresa.Nome.ToSqlSearchKey()));
                        if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ)) where += string.Format(" and [Filial.Empresa.CNPJ] = '{0}'", SqlEscape(filtro.Filial.Empresa.CNPJ));
                    }

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja)) where += string.Format(" and [Filial.CodigoLoja] like '{0}%'", SqlEscape(filtro.Filial.CodigoLoja));
                }

                if (filtro.Terminal != null)
                {
                    if (filtro.Terminal.ID != Guid.Empty) where += string.Format(" and [Terminal.ID] = '{0}'", filtro.Terminal.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Terminal.Codigo)) where += string.Format(" and [Terminal.Codigo] like '{0}%'", SqlEscape(filtro.Terminal.Codigo));
                    if (!string.IsNullOrWhiteSpace(filtro.Terminal.IP)) where += string.Format(" and [Terminal.IP] = '{0}'", SqlEscape(filtro.Terminal.IP));
                }
                
                // Emissao is matched by equality with its full ToSqlString value, not by day.
                if (filtro.Emissao.HasValue) where += string.Format(" and [Emissao] = '{0}'", filtro.Emissao.Value.ToSqlString());
                // LancadoEm matches the whole calendar day of the given value. A value at 14:30
                // becomes a range from that day's midnight to 23:59:59.999 of the same day, both
                // ends inclusive.
                if (filtro.LancadoEm.HasValue) where += string.Format(" and [LancadoEm] between '{0}' and '{1}'", filtro.LancadoEm.Value.Date.ToSqlString(), filtro.LancadoEm.Value.Date.AddDays(1).AddMilliseconds(-1).ToSqlString());
                if (filtro.OperadorCaixa != null)
                {
                    if (filtro.OperadorCaixa.Contato != null)
                    {
                        if (filtro.OperadorCaixa.Contato.ID != Guid.Empty) where += string.Format(" and [OperadorCaixa.Contato.ID] = '{0}'", filtro.OperadorCaixa.Contato.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.OperadorCaixa.Contato.Codigo)) where += string.Format(" and [OperadorCaixa.Contato.Codigo] like '{0}%'", SqlEscape(filtro.OperadorCaixa.Contato.Codigo));
                        if (!string.IsNullOrWhiteSpace(filtro.OperadorCaixa.Contato.Nome)) where += string.Format(" and [OperadorCaixa.Contato.Nome] like '{0}'", SqlEscape(filtro.OperadorCaixa.Contato.Nome.ToSqlSearchKey()));
                    }
                }
                if (!string.IsNullOrWhiteSpace(filtro.Historico)) where += string.Format(" and [Historico] like '{0}'", SqlEscape(filtro.Historico.ToSqlSearchKey()));
                if (filtro.Tipo != null)
                {
                    if (filtro.Tipo.ID != Guid.Empty) where += string.Format(" and [Tipo.ID] = '{0}'", filtro.Tipo.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Tipo.Codigo)) where += string.Format(" and [Tipo.Codigo] like '{0}%'", SqlEscape(filtro.Tipo.Codigo));
                    if (!string.IsNullOrWhiteSpace(filtro.Tipo.Nome)) where += string.Format(" and [Tipo.Nome] like '{0}'", SqlEscape(filtro.Tipo.Nome.ToSqlSearchKey()));
                }

                if (!string.IsNullOrWhiteSpace(filtro.PeriodoFechamento)) where += string.Format(" and [PeriodoFechamento] = '{0}'", SqlEscape(filtro.PeriodoFechamento));
                // Decimal amounts are compared as quoted literals built by ToSqlString.
                if (filtro.Valor.HasValue) where += string.Format(" and [Valor] = '{0}'", filtro.Valor.ToSqlString());
                if (filtro.Cancelamento != null)
                {
                    // Same whole-day range as LancadoEm, built from the cancellation date.
                    if(filtro.Cancelamento.Em.HasValue) where += string.Format(" and [Cancelamento.Em] between '{0}' and '{1}'", filtro.Cancelamento.Em.Value.Date.ToSqlString(), filtro.Cancelamento.Em.Value.Date.AddDays(1).AddMilliseconds(-1).ToSqlString());
                    if (!string.IsNullOrWhiteSpace(filtro.Cancelamento.Motivo)) where += string.Format(" and [Cancelamento.Motivo] like '{0}'", SqlEscape(filtro.Cancelamento.Motivo.ToSqlSearchKey()));
                    if (filtro.Cancelamento.Valor.HasValue) where += string.Format(" and [Cancelamento.Valor] = '{0}'", filtro.Cancelamento.Valor.ToSqlString());
                }
                
            }

            //filtroDe
            if (filtroDe != null)
            {
                // Lower bounds are inclusive and keep the full timestamp rather than the day,
                // unlike the day ranges in filtro.
                if (filtroDe.Emissao.HasValue) where += " and Emissao >= '" + filtroDe.Emissao.Value.ToSqlString() + "'";
                if (filtroDe.LancadoEm.HasValue) where += " and LancadoEm >= '" + filtroDe.LancadoEm.Value.ToSqlString() + "'";
                if (filtroDe.Valor.HasValue) where += " and Valor >= '" + filtroDe.Valor.Value.ToSqlString() + "'";
            }

            //filtroAte
            if (filtroAte != null)
            {
                // Upper bounds are inclusive and compare full timestamps, so a filtroAte.LancadoEm
                // at midnight leaves out entries later that same day.
                if (filtroAte.Emissao.HasValue) where += " and Emissao <= '" + filtroAte.Emissao.Value.ToSqlString() + "'";
                if (filtroAte.LancadoEm.HasValue) where += " and LancadoEm <= '" + filtroAte.LancadoEm.Value.ToSqlString() + "'";
                if (filtroAte.Valor.HasValue) where += " and Valor <= '" + filtroAte.Valor.Value.ToSqlString() + "'";
            }

            // Substring(5) drops the first " and ": " and [Codigo] like 'A%'" becomes "[Codigo]
            // like 'A%'". The derived table alias sw lets the conditions use the inner select's
            // aliased columns. With no conditions the base query comes back unchanged.
            if (!string.IsNullOrWhiteSpace(where)) query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));
            return query;
        }
        /// <summary>
        /// Runs the full filtered query with no paging and converts every returned row.
        /// </summary>
        public List<ralmelio.entities.LancamentoCaixa> GetAll(string chaves, ralmelio.entities.LancamentoCaixa filtro, ralmelio.entities.LancamentoCaixa filtroDe, ralmelio.entities.LancamentoCaixa filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var source = Command.ExecuteReader(query);
            var result = ConvertData(source);
            return result;
        }
        /// <summary>
        /// Takes the same filtered query and hands sorting and paging to Command.ExecuteReader
        /// through sortExpression, skip and take.
        /// </summary>
        public List<ralmelio.entities.LancamentoCaixa> GetAll(string chaves, ralmelio.entities.LancamentoCaixa filtro, ralmelio.entities.LancamentoCaixa filtroDe, ralmelio.entities.LancamentoCaixa filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var source = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(source);
            return result;
        }
        
        public int Count(string chaves, ralmelio.entities.LancamentoCaixa filtro, ralmelio.entities.LancamentoCaixa filtroDe, ralmelio.entities.LancamentoCaixa filtroAte)
        {
            // Counting over the same QueryAll text keeps Count in step with GetAll's filters. The
            // derived table needs an alias, here sc.
            var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro, filtroDe, filtroAte));
            var result = Command.ExecuteScalar(query).ToInt32();
            return result;
        }
        /// <summary>
        /// Entity.Terminal and entity.Filial are dereferenced here without checks, so both must be
        /// set. Any ID the caller put on the entity is replaced.
        /// </summary>
        public ralmelio.entities.LancamentoCaixa SaveByExternalKey(ralmelio.entities.LancamentoCaixa entity)
        {
            var query = string.Format(@"select a.ID from CashRegisterEntry a 
                         join BusinessUnit c on c.ID = a.BusinessUnitID
                        where a.Code = '{0}' and a.CashRegisterID = '{1}' and c.StoreCode = '{2}'", 
                        SqlEscape(entity.Codigo), entity.Terminal.ID , SqlEscape(entity.Filial.CodigoLoja));

            var data = Command.ExecuteReader(query);
            // A match on code, terminal ID and store code means the row exists and is updated.
            // Otherwise the entity is inserted.
            var changeKind = data.Any() ? ChangeKind.Modify : ChangeKind.Add;

            // If several rows match, the first row's ID is used. A new entry gets a fresh Guid
            // before Save.
            if (data.Any()) entity.ID = data.FirstOrDefault()["ID"].ToGuid();
            else entity.ID = Guid.NewGuid();

            return Save(entity, changeKind);
        }
        public override void BuildSaveCommand(ralmelio.entities.LancamentoCaixa entity)
        {
            // The base call runs first, and the ChangeKind read just below decides whether the
            // fragment inserts or updates.
            base.BuildSaveCommand(entity);

            var tblCms = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // Before "Code" is written, a new entry without a code gets one from GetNewCodigo, but
            // only when store code, terminal code and Emissao are all present. In any other case
            // the code is written as it is, possibly empty.
            tblCms.DataQuery.AddColumnItem("ID", entity.ID, true);

            // if new and no code, creates code
            if (!entity.Codigo.ToHasValue() && ChangeKind == ChangeKind.Add && entity.Filial?.CodigoLoja?.ToHasValue() == true && entity.Terminal?.Codigo?.ToHasValue() == true && entity.Emissao.HasValue)
                entity.Codigo = GetNewCodigo(entity.Filial.CodigoLoja, entity.Terminal.Codigo, entity.Emissao.Value);

            tblCms.DataQuery.AddColumnItem("Code", entity.Codigo);
            // Nested references add their column only when the parent object exists. A missing
            // Filial.Empresa or Terminal adds no item at all rather than a null.
            if (entity.Filial?.Empresa != null) tblCms.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa?.ID);
            if (entity.Terminal != null) tblCms.DataQuery.AddColumnItem("CashRegisterID", entity.Terminal.ID);
            tblCms.DataQuery.AddColumnItem("Date", entity.Emissao);
            tblCms.DataQuery.AddColumnItem("EntryOn", entity.LancadoEm);
            if (entity.Tipo != null) tblCms.DataQuery.AddColumnItem("CashRegisterEntryTypeID", entity.Tipo.ID);
            tblCms.DataQuery.AddColumnItem("Amount", entity.Valor);
            tblCms.DataQuery.AddColumnItem("History", entity.Historico);
            tblCms.DataQuery.AddColumnItem("Period", entity.PeriodoFechamento);
            // SellerID comes from the operator's Contato and is null when the operator has no
            // Contato.
            if (entity.OperadorCaixa != null) tblCms.DataQuery.AddColumnItem("SellerID", entity.OperadorCaixa.Contato?.ID);
            // The three cancellation columns are written together, and only when a Cancelamento
            // object is attached.
            if (entity.Cancelamento != null)
            {
                tblCms.DataQuery.AddColumnItem("CancelledOn", entity.Cancelamento.Em);
                tblCms.DataQuery.AddColumnItem("CancelledAmount", entity.Cancelamento.Valor);
                tblCms.DataQuery.AddColumnItem("CancelledReason", entity.Cancelamento.Motivo);
            }
            
            //parameters
            tblCms.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Asks the scalar database function dbo.GetNewCodigoLancamentoCaixa for the next code for
        /// a store, terminal and date, and returns the result's ToString. It is public, so callers
        /// can also use it outside BuildSaveCommand.
        /// </summary>
        public string GetNewCodigo(string codigoLoja, string codigoTerminal, DateTime data)
        {
            // Both codes are escaped and quoted, and the date is passed as its ToSqlString text.
            var query = "select dbo.GetNewCodigoLancamentoCaixa('" + SqlEscape(codigoLoja) + "','" + SqlEscape(codigoTerminal) + "','" + data.ToSqlString() + "')";
            var result = Command.ExecuteScalar(query).ToString();
            return result;

        }
    }
}
