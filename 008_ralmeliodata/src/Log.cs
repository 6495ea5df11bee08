using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class Log : Base<entities.Log>
    {
        public Log(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Log", commandBuilder, syncTaskProvider) { }

        public Log()
            : this(new SQLCommandBuilder(), new NullSyncTaskProvider()) { }

        protected override string GetQuery()
        {
            // The nolock hint lets reads see rows from uncommitted transactions and skips waiting
            // on locks.
            return @"
                    select a.*
                        from [CLog] a (nolock)
                    ";
        }

        protected override List<entities.Log> ConvertData(List<Dictionary<string, object>> data)
        {
            // Only Cliente.Empresa is filled for the customer. Cliente's own fields stay at their
            // defaults even though QueryAll can filter on them.
            var result = data.Select(item => new entities.Log()
                                                 {
                                                     ID = item.GetValue("ID").ToGuid(),
                                                     Evento = item.GetValue("Evento").ToString(),
                                                     Dado = item.GetValue("Dado").ToString(),
                                                     Cliente = new Cliente
                                                                   {
                                                                       Empresa = new entities.Empresa
                                                                                     {
                                                                                         ID = item.GetValue("Cliente.Empresa.ID").ToGuid(),
                                                                                         Codigo = item.GetValue("Cliente.Empresa.Codigo").ToString(),
                                                                                         Nome = item.GetValue("Cliente.Empresa.Nome").ToString(),
                                                                                         CNPJ = item.GetValue("Cliente.Empresa.CNPJ").ToString(),
                                                                                     }
                                                                   },
                                                     CriadoPor = new entities.Usuario
                                                                     {
                                                                         ID = item.GetValue("CriadoPor.ID").ToGuid(),
                                                                         Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                                                                         Nome = item.GetValue("CriadoPor.Nome").ToString()
                                                                     },
                                                     CriadoEm = item.GetValue("CriadoEm").ToDateTime()
                                                 })
                .ToList();
            return result;
        }

        public string QueryAll(string chaves, entities.Log filtro)
        {
            var query = Query;
            var where = string.Empty;
            if (chaves.ToHasValue())
                where = where + " and (coalesce([Evento],'') + coalesce([Cliente.Nome], '') + coalesce([CriadoPor.Nome], '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);

                if (filtro.Evento.ToHasValue())
                    where = where + " and Evento like '" + filtro.Evento.Replace("'", "''") + "%'";

                if (filtro.Dado.ToHasValue())
                    where = where + " and Dado like '" + filtro.Dado.ToSqlSearchKey() + "'";

                if (filtro.Cliente != null)
                {
                    if (filtro.Cliente.ID.ToHasValue())
                        where += string.Format(" and [Cliente.ID] = '{0}'", filtro.Cliente.ID);

                    if (filtro.Cliente.Codigo.ToHasValue())
                        where = where + " and [Cliente.Codigo] like '" + filtro.Cliente.Codigo.Replace("'", "''") + "'";

                    if (filtro.Cliente.Nome.ToHasValue())
                        where = where + " and [Cliente.Nome] like '" + filtro.Cliente.Nome.Replace("'", "''") + "%'";
                }

                if (filtro.CriadoPor != null)
                {
                    if (filtro.CriadoPor.ID.ToHasValue())
                        where += string.Format(" and [CriadoPor.ID] = '{0}'", filtro.CriadoPor.ID);

                    if (filtro.CriadoPor.Codigo.ToHasValue())
                        where = where + " and [CriadoPor.Codigo] like '" + filtro.CriadoPor.Codigo.Replace("'", "''") + "'";

                    if (filtro.CriadoPor.Nome.ToHasValue())
                        where = where + " and [CriadoPor.Nome] like '" + filtro.CriadoPor.Nome.Replace("'", "''") + "%'";
                }
            }
            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);
            return query;
        }

        /// <summary>
        /// When no sort is given, rows come newest first.
        /// </summary>
        public override List<entities.Log> GetAll(string sortExpression, int skip, int take) { return base.GetAll(sortExpression.ToDefault("CriadoEm desc"), skip, take); }

        public List<entities.Log> GetAll(string chaves, entities.Log filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var response = ConvertData(data);
            return response;
        }

        public List<entities.Log> GetAll(string chaves, entities.Log filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("CriadoEm desc"), skip, take);
            var response = ConvertData(data);
            return response;
        }

        public int Count(string chaves, entities.Log filtro)
        {
            var query = QueryAll(chaves, filtro);
            // Counts the same filtered set that GetAll returns, so a pager total agrees with the
            // rows listed.
            var response = Command.ExecuteScalar("select count(0) from (" + query + ") sc").ToInt32();
            return response;
        }

        public override entities.Log Save(entities.Log item) { return base.Save(item); }

        public override void BuildSaveCommand(entities.Log entity)
        {
            base.BuildSaveCommand(entity);
            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID,true);
            fragment.DataQuery.AddColumnItem("Event", entity.Evento);
            fragment.DataQuery.AddColumnItem("Data", entity.Dado);
            // The customer is stored by its Empresa ID. A missing Cliente or Empresa writes null
            // rather than throwing.
            fragment.DataQuery.AddColumnItem("CustomerID", entity.Cliente?.Empresa?.ID);
            fragment.DataQuery.AddColumnItem("CreatedByID", entity.CriadoPor?.ID);
            fragment.DataQuery.AddColumnItem("GetOn", entity.CriadoEm);
            // The write targets the row whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);            
        }
    }       
}
