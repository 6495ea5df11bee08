using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for Chamado rows. Reads are limited to IDs returned by dbo.GetItem for the
    /// current Credentials.
    /// </summary>
    public class Chamado: BaseObject<ralmelio.entities.Chamado>
    {
        public Chamado(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.Chamado) { }
        public Chamado() : base(Classe.Default.Chamado) { }

        /// <summary>
        /// The join with dbo.GetItem is the only row restriction here. Every other query wraps this
        /// one.
        /// </summary>
        protected override string GetQuery()
        {
            string str = string.Format(@"select a.*
                        from [CChamado] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);

            return str;
        }

        protected override List<entities.Chamado> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.Chamado> result = data.Select(item => new entities.Chamado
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
                Classe = new entities.Classe { ID = item.GetValue("Classe.ID").ToGuid() },
                ChaveExterna = item.GetValue("ChaveExterna").ToString()
            }).ToList();
            return result;
        }

        /// <summary>
        /// Builds the filtered query for all reads. With no keys and no filtro it returns the base
        /// query as is.
        /// </summary>
        public string QueryAll(string chaves, entities.Chamado filtro, entities.Chamado filtroDe, entities.Chamado filtroAte, List<entities.Chamado> filtroEm)
        {
            string query = Query;

            string sql2 = string.Empty;

            // Only Descricao is coalesced. A null Codigo or Nome makes the concatenation null, so
            // that row never matches.
            if (!String.IsNullOrWhiteSpace(chaves))
                sql2 += string.Format(@" and 
                    (Codigo + Nome + coalesce(Descricao, '')
                    like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                // filtroEm is upcast to entities.Base for the shared builder. A null list is
                // passed through as null.
                sql2 += BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm == null ? null : filtroEm.Select(a => (entities.Base)a).ToList());
            }
            // Substring(5) strips the leading " and " of the first fragment, so every appended
            // fragment has to begin with it. Wrapping as "sw" lets conditions name columns without
            // an alias.
            if (!String.IsNullOrWhiteSpace(sql2))
                query = "select * from (" + query + ") as sw where " + sql2.Substring(5);
            return query;
        }

        /// <summary>
        /// Falls back to newest-modified first when no sort expression is given.
        /// </summary>
        public override List<entities.Chamado> GetAll(string sortExpression, int skip, int take)
        {
            var result = base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            return result;
        }

        public List<entities.Chamado> GetAll(string chaves = null,
                                            entities.Chamado filtro = null,
                                            entities.Chamado filtroDe = null,
                                            entities.Chamado filtroAte = null,
                                            List<entities.Chamado> filtroEm = null)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Paged variant with defaults skip 0 and take 20. The filter is identical to the unpaged
        /// overload.
        /// </summary>
        public List<entities.Chamado> GetAll(string chaves = null,
                                            entities.Chamado filtro = null,
                                            entities.Chamado filtroDe = null,
                                            entities.Chamado filtroAte = null,
                                            List<entities.Chamado> filtroEm = null,
                                            string sortExpression = null, int skip = 0, int take = 20)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(data);

            return result;
        }

        public int Count(string chaves = null,
                            entities.Chamado filtro = null,
                            entities.Chamado filtroDe = null,
                            entities.Chamado filtroAte = null,
                            List<entities.Chamado> filtroEm = null)
        {
            // Counts the full filtered set, not one page, so it matches the paged GetAll's total.
            var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm));

            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }
        
        /// <summary>
        /// The base save fragments come first. This fragment writes and matches the row by ID.
        /// </summary>
        public override void BuildSaveCommand(entities.Chamado entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Keys and filtro are applied before grouping, not after.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves = null,
                                            entities.Chamado filtro = null,
                                            entities.Chamado filtroDe = null,
                                            entities.Chamado filtroAte = null,
                                            List<entities.Chamado> filtroEm = null,
                                            string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var result = this.GroupAll(query,
                                        expressoes,
                                        agrupamentos,
                                        ordem);

            return result;
        }


    }
}
