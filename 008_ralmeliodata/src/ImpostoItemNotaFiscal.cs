/*
 * Maps rows of a tax-per-invoice-item query to entity objects and builds the SQL to read and save
 * them. QueryAll wraps the base select in an outer filter built from the filled fields of a filter
 * entity. Both GetAll overloads and Count reuse that text, run it through the inherited Command,
 * and GetAll turns the rows into entities with ConvertData. BuildSaveCommand works the other way,
 * writing entity fields into a table fragment under the table name given to the base constructor.
 * Reads use dotted column aliases, while writes use separate column names.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class ImpostoItemNotaFiscal : Base<ralmelio.entities.ImpostoItemNotaFiscal>
    {
        public ImpostoItemNotaFiscal(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("InvoiceTax", commandBuilder, syncTaskProvider)
        {
        }
        public ImpostoItemNotaFiscal()
            : base("InvoiceTax")
        {
        }

        /// <summary>
        /// QueryAll nests this select as a subquery, so filters can refer to its dotted aliases
        /// such as [Item.ID] by name.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CImpostoItemNotaFiscal] a (nolock)
                ";
        }

        /// <summary>
        /// Each row yields one entity whose Item, SituacaoTributaria and Imposto objects are always
        /// created, with only the listed columns filled in.
        /// </summary>
        protected override List<ralmelio.entities.ImpostoItemNotaFiscal> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new ralmelio.entities.ImpostoItemNotaFiscal
            {
                ID = item.GetValue("ID").ToGuid(),
                Item = new ralmelio.entities.ItemNotaFiscal
                {
                    ID = item.GetValue("Item.ID").ToGuid()
                },
                SituacaoTributaria = new ralmelio.entities.SituacaoTributaria
                {
                    Codigo = item.GetValue("SituacaoTributaria.Codigo").ToString(),
                    Nome = item.GetValue("SituacaoTributaria.Nome").ToString(),
                    ID = item.GetValue("SituacaoTributaria.ID").ToGuid()
                },
                Aliquota = item.GetValue("Aliquota").ToFloatNullable(),
                BaseCalculo = item.GetValue("BaseCalculo").ToDecimalNullable(),
                AliquotaBase = item.GetValue("AliquotaBase").ToDecimalNullable(),
                PercentualReducaoAliquota = item.GetValue("PercentualReducaoAliquota").ToFloatNullable(),
                Valor = item.GetValue("Valor").ToDecimalNullable(),
                Imposto = new ralmelio.entities.Imposto
                {
                    ID = item.GetValue("Imposto.ID").ToGuid(),
                    Codigo = item.GetValue("Imposto.Codigo").ToString(),
                    Nome = item.GetValue("Imposto.Nome").ToString()
                },
                Incidencia = item.GetValue("Incidencia").ToEnumNullable<ImpostoIncidencia>(),
                AgregarAposDescontos = item.GetValue("AgregarAposDescontos").ToBoolean(),
                AgregarAposEncargos = item.GetValue("AgregarAposEncargos").ToBoolean()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Each condition is added with a leading " and ", and the first one is cut off at the end,
        /// so filters can be added in any order. A null filtro, or one with no usable fields,
        /// returns the plain GetQuery text.
        /// </summary>
        public string QueryAll(ralmelio.entities.ImpostoItemNotaFiscal filtro, ralmelio.entities.ImpostoItemNotaFiscal filtroDe, ralmelio.entities.ImpostoItemNotaFiscal filtroAte, List<ralmelio.entities.ImpostoItemNotaFiscal> filtroEm)
        {
            var result = GetQuery();
            var parameters = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    parameters += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.Item != null)
                {
                    if (filtro.Item.ID != Guid.Empty)
                        parameters += string.Format(" and [Item.ID] = '{0}'", filtro.Item.ID);
                }

                if (filtro.Imposto != null)
                {
                    if (filtro.Imposto.ID != Guid.Empty)
                        parameters += string.Format(" and [Imposto.ID] = '{0}'", filtro.Imposto.ID);
                    // Single quotes are doubled before the text is embedded, so ab'c becomes
                    // 'ab''c'.
                    if (filtro.Imposto.Codigo.ToHasValue())
                        parameters += " and [Imposto.Codigo] = '" + filtro.Imposto.Codigo.Replace("'", "''") + "'";
                    // Nome is a prefix match: a value of ab becomes like 'ab%'.
                    if (filtro.Imposto.Nome.ToHasValue())
                        parameters += " and [Imposto.Nome] like '" + filtro.Imposto.Nome.Replace("'", "''") + "%'";
                }

                // The enum is compared as its integer value.
                if (filtro.Incidencia != null)
                    parameters += string.Format(" and [Incidencia] = {0}", (int)filtro.Incidencia.Value);
                // string.Format writes the bool as True or False inside quotes.
                if (filtro.AgregarAposDescontos != null)
                    parameters += string.Format(" and [AgregarAposDescontos] = '{0}'", filtro.AgregarAposDescontos.Value);
                if (filtro.AgregarAposEncargos != null)
                    parameters += string.Format(" and [AgregarAposEncargos] = '{0}'", filtro.AgregarAposEncargos.Value);
            }

            if (filtroDe != null)
            {
            }

            if (filtroAte != null)
            {
            }

            if (filtroEm != null)
            {
            }

            // Substring(5) removes the first " and ". A filter on ID alone gives "select * from
            // (...) sw where [ID] = '...'".
            if (parameters.ToHasValue())
                result = "select * from (" + result + ") sw where " + parameters.Substring(5);

            return result;
        }

        /// <summary>
        /// Returns every row that matches the filters, in the order the query gives them.
        /// </summary>
        public virtual List<ralmelio.entities.ImpostoItemNotaFiscal> GetAll(ralmelio.entities.ImpostoItemNotaFiscal filtro, ralmelio.entities.ImpostoItemNotaFiscal filtroDe, ralmelio.entities.ImpostoItemNotaFiscal filtroAte, List<ralmelio.entities.ImpostoItemNotaFiscal> filtroEm)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Sorting and paging go to ExecuteReader as separate arguments, so the filtered query text
        /// is the same one that Count uses.
        /// </summary>
        public virtual List<ralmelio.entities.ImpostoItemNotaFiscal> GetAll(ralmelio.entities.ImpostoItemNotaFiscal filtro, ralmelio.entities.ImpostoItemNotaFiscal filtroDe, ralmelio.entities.ImpostoItemNotaFiscal filtroAte, List<ralmelio.entities.ImpostoItemNotaFiscal> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);

            return result;
        }

        public virtual int Count(ralmelio.entities.ImpostoItemNotaFiscal filtro, ralmelio.entities.ImpostoItemNotaFiscal filtroDe, ralmelio.entities.ImpostoItemNotaFiscal filtroAte, List<ralmelio.entities.ImpostoItemNotaFiscal> filtroEm)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);

            // Counting the same filtered subquery makes the total match what GetAll returns for
            // the same filters. The derived table needs the alias sc.
            query = "select count(0) from (" + query + ") sc";

            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override void BuildSaveCommand(ralmelio.entities.ImpostoItemNotaFiscal entity)
        {
            // The base call runs before the fragment is created. ChangeKind, which is passed to
            // AddTableFragment, is inherited from the base class.
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("InvoiceItemID", entity.Item.ID);
            // TaxID is only added when Imposto is set. Otherwise that column is not in the command
            // at all.
            if (entity.Imposto != null) fragment.DataQuery.AddColumnItem("TaxID", entity.Imposto.ID);
            fragment.DataQuery.AddColumnItem("Rate", entity.Aliquota);
            fragment.DataQuery.AddColumnItem("AmountBase", entity.BaseCalculo);
            fragment.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Null flags are saved as false, and a null Incidencia is saved as the integer of the
            // enum's default value.
            fragment.DataQuery.AddColumnItem("AddAfterDiscounts", entity.AgregarAposDescontos.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("AddAfterCharges", entity.AgregarAposEncargos.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("IncidenceCode", (int)entity.Incidencia.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("RateReduction", entity.PercentualReducaoAliquota);
            fragment.DataQuery.AddColumnItem("RateBase", entity.AliquotaBase);
            // TaxSituationCode is only added when SituacaoTributaria is set, and its Codigo passes
            // through ToNullIfEmpty first.
            if (entity.SituacaoTributaria != null) fragment.DataQuery.AddColumnItem("TaxSituationCode", entity.SituacaoTributaria.Codigo.ToNullIfEmpty());

            // The command targets the single record whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
