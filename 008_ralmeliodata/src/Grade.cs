/*
 * Maps grade records between the database and entity objects, and saves a grade together with its
 * positions. GetQuery selects from the CGrade view, joined to dbo.GetItem for the current
 * Credentials. QueryAll wraps that select in a filter, and GetAll, Count and GroupAll all start
 * from its text, so they filter the same way. ConvertData turns each reader row into a Grade.
 * BuildSaveCommand adds the grade's table fragment to the CommandBuilder, then has the Posicao
 * data object add one for each position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class Grade : BaseObject<ralmelio.entities.Grade>
    {
        public Grade(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.Grade)
        {
            // Built here rather than at the property so it reuses the CommandBuilder and
            // SyncTaskProvider the base constructor just set. Position save commands then join the
            // same batch as the grade's own command.
            Posicao = new Posicao(CommandBuilder, SyncTaskProvider);
        }

        public Grade()
            : base(ralmelio.data.Classe.Default.Grade)
        {
            // Same as in the other constructor: the child object shares this instance's builder,
            // so a grade and its positions are saved through one command set.
            Posicao = new Posicao(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // Credentials is formatted straight into the dbo.GetItem call. The inner join keeps
            // only the CGrade rows whose ID that function returns for those credentials.
            return string.Format(@"
                select a.*
                    from [CGrade] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);
        }

        protected override List<ralmelio.entities.Grade> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.Grade> lista = (from item in data                                                              
                                                      select new ralmelio.entities.Grade()
                                                      {
                                                          // Columns with dotted names, such as "Tipo.ID",
                                                          // become nested objects. The creator and modifier
                                                          // users get only their ID set, so other user fields
                                                          // stay at their defaults.
                                                          ID = item["ID"].ToGuid(),
                                                          Codigo = item["Codigo"]?.ToString(),
                                                          Nome = item["Nome"]?.ToString(),
                                                          Descricao = item["Descricao"]?.ToString(),
                                                          Ativo = item["Ativo"].ToBoolean(),
                                                          CriadoEm = item["CriadoEm"].ToDateTime(),
                                                          CriadoPor = new ralmelio.entities.Usuario() { ID = item["CriadoPor.ID"].ToGuid() },
                                                          ModificadoEm = item["ModificadoEm"].ToDateTime(),
                                                          ModificadoPor = new ralmelio.entities.Usuario() { ID = item["ModificadoPor.ID"].ToGuid() },
                                                          Tipo = new ralmelio.entities.TipoVariante()
                                                          {
                                                              ID = item["Tipo.ID"].ToGuid(),
                                                              Codigo = item["Tipo.Codigo"].ToString(),
                                                              Nome = item["Tipo.Nome"].ToString()
                                                          }
                                                      }).ToList();
            return lista;
        }

        public string QueryAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm)
        {
            string sql = this.Query;
            string where = string.Empty;

            // The free-text key is matched against Codigo, Nome, Descricao and the type name
            // joined into one string. A key found anywhere in that combined text selects the row.
            if (chaves.ToHasValue())
                where += @" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Tipo.Nome], '') like '" + chaves.ToSqlSearchKey() + "')";
            where += this.BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm?.Select(a => (ralmelio.entities.Base)a).ToList());
            //Respeita a criação dos filtros adicionais no getall
            if (filtro != null)
            {
                // These type conditions are added on top of whatever BuildPartialWhereBase
                // produced for the common fields. Every condition starts with " and ".
                if (filtro.Tipo != null)
                {
                    if (filtro.Tipo.Codigo.ToHasValue())
                        where += @" and [Tipo.Codigo] like '" + filtro.Tipo.Codigo.ToSqlString(true) + "'";

                    // Only the type name gets a trailing %, so it works as a prefix match: a
                    // filter of "Cal" becomes like 'Cal%'. The type code gets no wildcard.
                    if (filtro.Tipo.Nome.ToHasValue())
                        where += @" and [Tipo.Nome] like '" + filtro.Tipo.Nome.ToSqlString(true) + "%'";
                }
            }
            // Substring(5) removes the leading " and " of the first condition. For example, " and
            // [Tipo.Codigo] like 'X'" becomes "[Tipo.Codigo] like 'X'" after "where". If no filter
            // applies, the base query is returned unwrapped.
            if (where.ToHasValue())
                sql = @"select * from (" + sql + ") as sw where " + where.Substring(5);

            return sql;
        }

        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm)
        {
            string sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);
            List<ralmelio.entities.Grade> lista = ConvertData(data);
            return lista;
        }

        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Sorting and paging are left to ExecuteReader. If sortExpression is empty, ToDefault
            // supplies "ModificadoEm desc" as the fallback sort.
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            List<ralmelio.entities.Grade> lista = ConvertData(data);
            return lista;
        }

        public int Count(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm)
        {
            // The row count is taken over the same filtered text GetAll runs, so paged lists and
            // their totals agree.
            var sql = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm));
            var count = Command.ExecuteScalar(sql).ToInt32();
            return count;
        }

        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            string sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Passes the filtered SQL to the base GroupAll overload, which takes a query string.
            var lista = this.GroupAll(sql, expressoes, agrupamentos, ordem, contendo);
            return lista;
        }

        public override void BuildSaveCommand(ralmelio.entities.Grade entity)
        {
            // The base call runs first, because TableName and ChangeKind are read right after it
            // to add this grade's fragment.
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A missing type or an empty type ID both store null. For a null Tipo, Tipo?.ID is
            // null, which differs from Guid.Empty, so the null branch's value is itself null.
            table.DataQuery.AddColumnItem("GridOfProductTypeID", entity.Tipo?.ID == Guid.Empty ? null : entity.Tipo?.ID);

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            // A null Posicoes list is treated as empty, so a grade with no positions still saves.
            foreach (var posicao in entity.Posicoes ?? new List<ralmelio.entities.Posicao>())
            {
                // Each position gets a fresh Grade that carries only the parent ID. This links it
                // to the grade being saved, whatever Grade object it held before.
                posicao.Grade = new ralmelio.entities.Grade { ID = entity.ID };
                Posicao.BuildSaveCommand(posicao);
            }
        }

        public override void Delete(Guid id)
        {
            ralmelio.entities.Grade grade = this.Get(id);
            // Loads the grade first so each of its positions can be flagged Deleted before the
            // base Delete runs for the same id.
            grade.Posicoes?.ForEach(a => a.Deleted = true);

            base.Delete(id);
        }

        public Posicao Posicao { get; set; }
    }
}
