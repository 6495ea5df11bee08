/*
 * Reads and saves the per-installment settings of a card brand. GetQuery reads the
 * CParcelamentoBandeiraCartao view, keeping rows whose brand ID is returned by dbo.GetItem for the
 * current Credentials. QueryAll adds filters, and GetAll, Count and GroupAll run its text.
 * ConvertData maps each row to an entity carrying a partial brand with ID, code and name.
 * BuildSaveCommand writes to the CardSettings table through the SQLCommandBuilder, which the brand
 * class shares when it saves its installments along with the brand.
 */
namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    
    using ralmelio.entities;

    public class ParcelamentoBandeiraCartao : Base<ralmelio.entities.ParcelamentoBandeiraCartao>
    {
        /// <summary>
        /// CardSettings is given explicitly as the table name; it is the same table the brand's
        /// Delete clears by CardBrandID.
        /// </summary>
        public ParcelamentoBandeiraCartao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) 
            : base("CardSettings", commandBuilder, syncTaskProvider)
        {
        }

        public ParcelamentoBandeiraCartao()
            : base("CardSettings")
        {
        }

        
        protected override string GetQuery()
        {
            // The nolock hint reads the view without waiting on locks. Visibility is checked
            // through the parent brand's ID, not the installment's own ID.
            return String.Format(@"
                select 
                    a.*
                    from [CParcelamentoBandeiraCartao] a (nolock)
                        join dbo.GetItem('{0}') ai on a.[BandeiraCartao.ID] = ai.ID
                    ", Credentials);
        }

        protected override List<ralmelio.entities.ParcelamentoBandeiraCartao> ConvertData(List<Dictionary<string, object>> data)
        {
                // NumeroParcelas falls back to 1 and ValorMinimoParcela to 0. PercentualTaxa stays
                // nullable, so an unset rate stays distinct from zero.
                var entityData = (from item in data
                                select new ralmelio.entities.ParcelamentoBandeiraCartao
                                        {
                                            ID = item.GetValue("ID").ToGuid(),
                                            BandeiraCartao = new ralmelio.entities.BandeiraCartao ()
                                            {
                                                ID = item.GetValue("BandeiraCartao.ID").ToGuid(),
                                                Codigo = item.GetValue("BandeiraCartao.Codigo").ToString(),
                                                Nome = item.GetValue("BandeiraCartao.Nome").ToString(),
                                            },
                                            NumeroParcelas = item.GetValue("NumeroParcelas").ToInt32(1),
                                            ValorMinimoParcela = item.GetValue("ValorMinimoParcela").ToDecimal(0),
                                            PercentualTaxa = item.GetValue("PercentualTaxa").ToFloatNullable(),
                                        }).ToList();

                return entityData;
        }

        public string QueryAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm)
        {
            var qry = GetQuery();
            
            // No base conditions are added here, so partialWhere starts empty and every clause
            // begins with " and ".
            var partialWhere = string.Empty;
            if (filtro != null)
            {
                // Guid.Empty means no ID filter, so a filter entity built with a default ID does
                // not restrict by ID.
                if (filtro.ID != Guid.Empty) partialWhere += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.BandeiraCartao != null)
                {
                    if (filtro.BandeiraCartao.ID.ToHasValue()) partialWhere += string.Format(" and [BandeiraCartao.ID] = '{0}'", filtro.BandeiraCartao.ID);
                    // Code uses ToSqlString(true) while name uses ToSqlSearchKey, so the two LIKE
                    // patterns are built by different helpers.
                    if (filtro.BandeiraCartao.Codigo.ToHasValue())
                        partialWhere += " and [BandeiraCartao.Codigo] like '" + filtro.BandeiraCartao.Codigo.ToSqlString(true) + "'";
                    if (filtro.BandeiraCartao.Nome.ToHasValue())
                        partialWhere += " and [BandeiraCartao.Nome] like '" + filtro.BandeiraCartao.Nome.ToSqlSearchKey() + "'";
                }
                // Unlike filtroDe and filtroAte below, filtro gives an exact match on the
                // installment count.
                if (filtro.NumeroParcelas != null)
                    partialWhere += " and [NumeroParcelas] = '" + filtro.NumeroParcelas.ToSqlString() + "'";
            }
            

            if (filtroDe != null)
            {
                // Inclusive lower bounds; with filtroAte below, NumeroParcelas 2 and 6 keep plans
                // of 2 through 6 installments.
                if (filtroDe.NumeroParcelas != null)
                    partialWhere += " and [NumeroParcelas] >= '" + filtroDe.NumeroParcelas.ToSqlString() + "'";
                if (filtroDe.ValorMinimoParcela != null)
                    partialWhere += " and [ValorMinimoParcela] >= '" + filtroDe.ValorMinimoParcela.Value.ToSqlString() + "'";
                if (filtroDe.PercentualTaxa != null)
                    partialWhere += " and [PercentualTaxa] >= '" + filtroDe.PercentualTaxa.Value.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.NumeroParcelas != null)
                    partialWhere += " and [NumeroParcelas] <= '" + filtroAte.NumeroParcelas.ToSqlString() + "'";
                if (filtroAte.ValorMinimoParcela != null)
                    partialWhere += " and [ValorMinimoParcela] <= '" + filtroAte.ValorMinimoParcela.Value.ToSqlString() + "'";
                if (filtroAte.PercentualTaxa != null)
                    partialWhere += " and [PercentualTaxa] <= '" + filtroAte.PercentualTaxa.Value.ToSqlString() + "'";
            }

            if (filtroEm != null)
            {

            }

            // The query is wrapped only when a condition exists. Substring(5) drops the five
            // characters of the first " and ".
            if (partialWhere.ToHasValue()) qry = "select * from (" + qry + ") sw where " + partialWhere.Substring(5);

            return qry;
        }

        public virtual List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm)
        {
            var qry = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
                
            var data = Command.ExecuteReader(qry);
            var entityData = ConvertData(data);                
            
            return entityData;
        }
        
        public virtual List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm, string sortExpression, int skip, int take)
        {
            var qry = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
                
            // No default sort is supplied here, so sortExpression is passed to ExecuteReader as
            // given.
            var data = Command.ExecuteReader(qry, sortExpression, skip, take);
            var entityData = ConvertData(data);
                
            return entityData;
        }
        
        public virtual int Count(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm)
        {
            // Counts over the same filtered text as GetAll, so totals match the paged results.
            var qry = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            
            var count = Command.ExecuteScalar(qry).ToInt32(0);
            
            return count;
        }
        
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var qry = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // Hands the filtered query text to the base GroupAll overload.
            var result = GroupAll(qry, expressoes, agrupamentos, ordem, contendo);
            return result;
        }
        

        public override void BuildSaveCommand(ralmelio.entities.ParcelamentoBandeiraCartao entity)
        {
            // The base call runs before this fragment is added, so its fragments come first.
            base.BuildSaveCommand(entity);

            var command = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            command.DataQuery.AddColumnItem("ID", entity.ID, true);
            // CardBrandID is written only when a brand is attached, passed through ToNullIfEmpty.
            // The brand's save attaches one carrying its ID before calling this method.
            if (entity.BandeiraCartao != null) command.DataQuery.AddColumnItem("CardBrandID", entity.BandeiraCartao.ID.ToNullIfEmpty());
            // View fields map to table columns: NumeroParcelas to Installment, ValorMinimoParcela
            // to MinimumAmountValue, PercentualTaxa to TaxRate.
            command.DataQuery.AddColumnItem("Installment", entity.NumeroParcelas);
            command.DataQuery.AddColumnItem("MinimumAmountValue", entity.ValorMinimoParcela);
            command.DataQuery.AddColumnItem("TaxRate", entity.PercentualTaxa);
            // Restricts the fragment to the row whose ID was also written as the key column.
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
