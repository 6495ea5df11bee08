/*
 * Reads, filters and saves tax composition items. The read path selects from
 * [CItemComposicaoImposto], whose dotted column names (such as "Imposto.Codigo") are what
 * ConvertData reads and what QueryAll filters on. QueryAll wraps that base query in an outer
 * select built from a filter entity. GetAll runs the result through Command and then ConvertData.
 * The write path uses different, English column names on the TaxCompositionItem table, which
 * BuildSaveCommand queues as a fragment keyed by ID after the base class has prepared the save.
 */
namespace ralmelio.data
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using entities;

    #endregion using

    /// <summary>
    /// The base class receives the table name "TaxCompositionItem" and supplies Query, Command,
    /// CommandBuilder, TableName and ChangeKind to the members below.
    /// </summary>
    public class ItemComposicaoImposto : Base<entities.ItemComposicaoImposto>
    {
        public ItemComposicaoImposto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("TaxCompositionItem", commandBuilder, syncTaskProvider)
        {
        }

        public ItemComposicaoImposto()
            : base("TaxCompositionItem")
        {
        }

        protected override string GetQuery()
        {
            var query = @"select a.*
                    from [CItemComposicaoImposto] a
                ";

            return query;
        }

        /// <summary>
        /// Turns each row into one entity. A row missing any listed key throws KeyNotFoundException
        /// from the dictionary indexer. The three nested objects are built for every row, whatever
        /// their column values are.
        /// </summary>
        protected override List<entities.ItemComposicaoImposto> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.ItemComposicaoImposto
            {
                ID = item["ID"].ToGuid(),
                ComposicaoImposto = new entities.ComposticaoImposto { ID = item["ComposicaoImposto.ID"].ToGuid(), Codigo = item["ComposicaoImposto.Codigo"].ToString(), Nome = item["ComposicaoImposto.Nome"].ToString() },
                Imposto = new entities.Imposto { ID = item["Imposto.ID"].ToGuid(), Codigo = item["Imposto.Codigo"].ToString(), Nome = item["Imposto.Nome"].ToString() },
                SituacaoTributaria = new entities.SituacaoTributaria { ID = item["SituacaoTributaria.ID"].ToGuid(), Codigo = item["SituacaoTributaria.Codigo"].ToString(), Nome = item["SituacaoTributaria.Nome"].ToString() },
                PercentualReducaoBase = item["PercentualReducaoBase"].ToDouble(),
                CodigoBeneficiario = item["CodigoBeneficiario"].ToString(),
                Aliquota = item["Aliquota"].ToDouble(),
                TextoLegal = item["TextoLegal"].ToString(),
                Incidencia = item["Incidencia"].ToEnumNullable<ImpostoIncidencia>(),
                AgregarAposDescontos = item["AgregarAposDescontos"].ToBoolean(),
                AgregarAposEncargos = item["AgregarAposEncargos"].ToBoolean(),
                PercentualReducaoAliquota = item["PercentualReducaoAliquota"].ToDouble()

            })
            .ToList();

            return result;
        }

        /// <summary>
        /// Each filter value that is set appends a clause starting with " and ". For example,
        /// setting only Imposto.Codigo = "IC" gives "select * from (…) as sw where [Imposto.Codigo]
        /// like 'IC%'". With a null filter, or a filter with nothing set, the base query comes back
        /// unchanged.
        /// </summary>
        public string QueryAll(entities.ItemComposicaoImposto filtro)
        {
            var sql = Query;
            var cond = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    cond += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.Imposto != null)
                {
                    if (filtro.Imposto.ID != Guid.Empty)
                        cond += string.Format(" and [Imposto.ID] = '{0}'", filtro.Imposto.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Imposto.Codigo))
                        cond += " and [Imposto.Codigo] like '" + filtro.Imposto.Codigo.Replace("'", "''") + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Imposto.Nome))
                        cond += " and [Imposto.Nome] like '" + filtro.Imposto.Nome.Replace("'", "''") + "%'";
                }
                if (filtro.ComposicaoImposto != null)
                {
                    if (filtro.ComposicaoImposto.ID != Guid.Empty)
                        cond += string.Format(" and [ComposicaoImposto.ID] = '{0}'", filtro.ComposicaoImposto.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.ComposicaoImposto.Codigo))
                        cond += " and [ComposicaoImposto.Codigo] like '" + filtro.ComposicaoImposto.Codigo.Replace("'", "''") + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.ComposicaoImposto.Nome))
                        cond += " and [ComposicaoImposto.Nome] like '" + filtro.ComposicaoImposto.Nome.Replace("'", "''") + "%'";
                }
                if (!string.IsNullOrWhiteSpace(filtro.TextoLegal))
                    cond += " and [TextoLegal] like '" + filtro.TextoLegal.ToSqlSearchKey() + "'";
                if (filtro.AgregarAposDescontos.HasValue)
                    cond += string.Format(" and [AgregarAposDescontos] = '{0}'", filtro.AgregarAposDescontos.Value);
                if (filtro.AgregarAposEncargos.HasValue)
                    cond += string.Format(" and [AgregarAposEncargos] = '{0}'", filtro.AgregarAposEncargos.Value);
                if (filtro.Incidencia.HasValue)
                    cond += string.Format(" and [Incidencia] = '{0}'", (int)filtro.Incidencia.Value);
            }
            // Substring(5) strips the leading " and " (five characters) from the first clause so
            // the WHERE starts with a condition.
            if (!string.IsNullOrWhiteSpace(cond))
                sql = "select * from (" + sql + ") as sw where " + cond.Substring(5);
            return sql;
        }

        public virtual List<entities.ItemComposicaoImposto> GetAll(entities.ItemComposicaoImposto filtro)
        {
            var sql = QueryAll(filtro);

            var data = Command.ExecuteReader(sql);
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// The base call must run first because ChangeKind, used to add the fragment, comes from
        /// the base class. Empty Guids in the related IDs become null through ToNullIfEmpty. A
        /// missing ComposicaoImposto or Imposto also yields null through ?. access.
        /// TaxSituationCode stores the situation's Codigo, not its ID, and is only added when
        /// SituacaoTributaria is set. The row to write is matched on ID.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemComposicaoImposto entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator fragment = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("TaxCompositionID", entity.ComposicaoImposto?.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("TaxID", entity.Imposto?.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("BaseReduction", entity.PercentualReducaoBase);
            fragment.DataQuery.AddColumnItem("Rate", entity.Aliquota);
            fragment.DataQuery.AddColumnItem("RateReduction", entity.PercentualReducaoAliquota);
            fragment.DataQuery.AddColumnItem("CodigoBeneficiario", entity.CodigoBeneficiario);
            fragment.DataQuery.AddColumnItem("LegalNotes", entity.TextoLegal);
            fragment.DataQuery.AddColumnItem("AddAfterDiscounts", entity.AgregarAposDescontos);
            fragment.DataQuery.AddColumnItem("AddAfterCharges", entity.AgregarAposEncargos);
            fragment.DataQuery.AddColumnItem("IncidenceCode", (int?)entity.Incidencia);
            if (entity.SituacaoTributaria != null)
                fragment.DataQuery.AddColumnItem("TaxSituationCode", entity.SituacaoTributaria.Codigo.ToNullIfEmpty());

            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
