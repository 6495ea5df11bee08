using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.SqlTypes;
using ralmelio.data;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for ARInvoiceOrigin, which links a receivable invoice (Fatura) to the object it
    /// came from (Origem). Unlike ContaContabil, the read query applies no credential filter.
    /// </summary>
    public class OrigemFaturaReceber : Base<ralmelio.entities.OrigemFaturaReceber>
    {
        #region Constructors

        public OrigemFaturaReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ARInvoiceOrigin", commandBuilder, syncTaskProvider) { }

        public OrigemFaturaReceber()
            : base("ARInvoiceOrigin") { }

        #endregion

        protected override string GetQuery()
        {
            return @"
                select * 
                    from [COrigemFaturaReceber] a (nolock)
                    ";
        }

        protected override List<entities.OrigemFaturaReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.OrigemFaturaReceber
            {
                ID = item.GetValue("ID").ToGuid(),
                Fatura = new entities.FaturaReceber
                {
                    ID = item.GetValue("Fatura.ID").ToGuid(),
                    Codigo = item.GetValue("Fatura.Codigo").ToString()
                },
                Origem = new entities.ObjetoGenerico
                {
                    ID = item.GetValue("Origem.ID").ToGuid(),
                    Codigo = item.GetValue("Origem.Codigo").ToString(),
                    Nome = item.GetValue("Origem.Nome").ToString()
                }
            }).ToList();

            return result;
        }

        /// <summary>
        /// Returns SQL only. Every piece starts with " and ", which Substring(5) removes from the
        /// first one. With no filter set, the base query is returned unwrapped. All Codigo and Nome
        /// matches use the pattern as given, with no trailing % added.
        /// </summary>
        public string QueryAll(entities.OrigemFaturaReceber filtro)
        {
            var result = this.Query;

            var filter = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    filter += string.Format(" and ID = '{0}'", filtro.ID);

                if (filtro.Fatura != null)
                {
                    if (filtro.Fatura.ID != Guid.Empty)
                        filter += string.Format(" and [Fatura.ID] = '{0}'", filtro.Fatura.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Fatura.Codigo))
                        filter += " and [Fatura.Codigo] like '" + filtro.Fatura.Codigo.ToSqlWildcard() + "'";
                }

                if (filtro.Origem != null)
                {
                    if (filtro.Origem.ID != Guid.Empty)
                        filter += string.Format(" and [Origem.ID] = '{0}'", filtro.Origem.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Origem.Codigo))
                        filter += " and [Origem.Codigo] like '" + filtro.Origem.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Origem.Nome))
                        filter += " and [Origem.Nome] like '" + filtro.Origem.Nome.ToSqlWildcard() + "'";
                }
            }

            if (!string.IsNullOrWhiteSpace(filter))
                result = "select * from (" + result + ") sw where " + filter.Substring(5);

            return result;
        }

        public virtual List<entities.OrigemFaturaReceber> GetAll(entities.OrigemFaturaReceber filtro)
        {
            var query = this.QueryAll(filtro);

            var dados = Command.ExecuteReader(query);

            var result = ConvertData(dados);

            return result;
        }

        public virtual List<entities.OrigemFaturaReceber> GetAll(entities.OrigemFaturaReceber filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(filtro);

            // sortExpression is passed through without a fallback.
            var dados = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dados);

            return result;
        }

        public virtual int Count(entities.OrigemFaturaReceber filtro)
        {
            var qry = "select count(0) from (" + this.QueryAll(filtro) + ") sc";

            // A null or non-numeric scalar gives 0.
            var result = Command.ExecuteScalar(qry).ToInt32(0);

            return result;
        }

        public override void BuildSaveCommand(entities.OrigemFaturaReceber entity)
        {
            base.BuildSaveCommand(entity);

            var table = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            // ARInvoiceID and ObjectID are added only for a non-empty ID. An empty or missing
            // reference therefore leaves the column out of the command instead of writing null.
            if (entity.Fatura?.ID.ToNullIfEmpty() != null)
                table.DataQuery.AddColumnItem("ARInvoiceID", entity.Fatura.ID);

            if (entity.Origem?.ID.ToNullIfEmpty() != null)
                table.DataQuery.AddColumnItem("ObjectID", entity.Origem.ID);

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
