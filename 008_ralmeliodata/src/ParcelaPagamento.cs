/*
 * Reads payment installments from CParcelaPagamento and saves them into the PaymentMethod table. A
 * query for one condition's installments is wrapped and ordered by Codigo, run, and mapped by
 * ConvertData into entities with partly filled parent and card-brand objects. BuildSaveCommand
 * queues one PaymentMethod row into the CommandBuilder passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ParcelaPagamento : Base<entities.ParcelaPagamento>
    {
        public ParcelaPagamento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("PaymentMethod", commandBuilder, syncTaskProvider)
        {
        }

        public ParcelaPagamento(): base("PaymentMethod")
        {
        }

        /// <summary>
        /// Dotted keys such as "CondicaoPagamento.ID" fill nested objects that hold only ID, Codigo
        /// and Nome. Tipo is read from the "TipoPagamento" column.
        /// </summary>
        protected override List<entities.ParcelaPagamento> ConvertData(List<Dictionary<string, object>> data)
        {
            return (from item in data
                select new entities.ParcelaPagamento
                {
                    ID = item.GetValue("ID").ToGuid(),
                    CondicaoPagamento =
                        new entities.CondicaoPagamento
                        {
                            ID = item.GetValue("CondicaoPagamento.ID").ToGuid(),
                            Codigo = item.GetValue("CondicaoPagamento.Codigo").ToString(),
                            Nome = item.GetValue("CondicaoPagamento.Nome").ToString(),
                        },
                    BandeiraCartao =
                        new entities.BandeiraCartao
                        {
                            ID = item.GetValue("BandeiraCartao.ID").ToGuid(),
                            Codigo = item.GetValue("BandeiraCartao.Codigo").ToString(),
                            Nome = item.GetValue("BandeiraCartao.Nome").ToString(),
                        },
                    Codigo = item.GetValue("Codigo").ToString(),
                    Percentual = item.GetValue("Percentual").ToDouble(),
                    PrazoEmDias = item.GetValue("PrazoEmDias").ToInt32(),
                    Tipo = item.GetValue("TipoPagamento").ToEnum<TipoPagamento>(),
                }).ToList();
        }

        private string QueryAllParcelaPagamento (Guid condicaoPagamentoID)
        {
            var finalQuery = Query;

            var filter = string.Empty;
            // This filter is never empty, so the query is always wrapped. Substring(5) removes the
            // leading " and ", leaving "[CondicaoPagamento.ID] = '…'" as the WHERE clause.
            filter += string.Format(" and [CondicaoPagamento.ID] = '{0}'", condicaoPagamentoID);

            if (!string.IsNullOrWhiteSpace(filter))
                finalQuery = string.Format("select * from ({0}) as sw where {1}", finalQuery, filter.Substring(5));

            return finalQuery;
        }
        public List<entities.ParcelaPagamento> GetAllParcelaPagamento(Guid condicaoPagamentoID)
        {
            var finalQuery = QueryAllParcelaPagamento(condicaoPagamentoID);
            // The result is wrapped once more, so the ordering applies after the filter.
            finalQuery = $"select * from ({finalQuery}) o order by o.Codigo";
            var queryResult = Command.ExecuteReader(finalQuery);
            var queryConverted = ConvertData(queryResult);
            return queryConverted;
        }

        public override void BuildSaveCommand(entities.ParcelaPagamento entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null CondicaoPagamento writes a null PaymentTermID.
            tableFragment.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento?.ID);
            tableFragment.DataQuery.AddColumnItem("Code", entity.Codigo);
            tableFragment.DataQuery.AddColumnItem("ParcialRate", entity.Percentual);
            tableFragment.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo);
            tableFragment.DataQuery.AddColumnItem("TermInDays", entity.PrazoEmDias);
            // CardBrandID is null both when there is no brand and when the brand's ID is
            // Guid.Empty. Otherwise it is the brand's ID.
            tableFragment.DataQuery.AddColumnItem("CardBrandID", entity.BandeiraCartao?.ID.Equals(Guid.Empty) == true ? null : entity.BandeiraCartao?.ID );
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
        }

        protected override string GetQuery()
        {
            return @"select a.* 
                    from [CParcelaPagamento] a
                ";
        }
    }
}
