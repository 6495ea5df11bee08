using System;

using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;

using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for groups. It is built with Classe.Default.Grupo and, unlike the read-only tax
    /// classes, it also builds a save command.
    /// </summary>
    public class Grupo : BaseObject<ralmelio.entities.Grupo>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public Grupo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, classe: Classe.Default.Grupo) { }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public Grupo() : base(classe : Classe.Default.Grupo) { }

        /// <summary>
        /// Gets the base Query that should be used by all searching methods
        /// </summary>
        /// <returns>A string</returns>
        protected override string GetQuery()
        {
            // Rows are limited to the IDs that dbo.GetItem returns for the current Credentials.
            // Because this is an inner join, a group appears once for each matching ID the
            // function returns.
            return
            string.Format
            (
                @"
                select a.*
                    from [CGrupo] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ",
                Credentials
            );
        }

        /// <summary>
        /// Converts the results retrieved from the database to a more appropriate format
        /// </summary>
        /// <param name="data">The DataBase query results</param>
        /// <returns>A List of entity objects</returns>
        protected override List<ralmelio.entities.Grupo> ConvertData
        (
            List<Dictionary<string, object>> data
        )
        {
            // CriadoPor and ModificadoPor receive only their ID. Every other Usuario field stays
            // at its default.
            List<ralmelio.entities.Grupo> objs = data.Select(item => new ralmelio.entities.Grupo()
            {
                ID                                  = item["ID"]            .ToGuid(),
                Codigo                              = item["Codigo"]        ?.ToString(),
                Nome                                = item["Nome"]          ?.ToString(),
                Descricao                           = item["Descricao"]     ?.ToString(),
                Ativo                               = item["Ativo"]         .ToBoolean(),
                CriadoEm                            = item["CriadoEm"]      .ToDateTime(),
                CriadoPor                           = new entities.Usuario
                                                      {
                                                         ID                    = item["CriadoPor.ID"]  .ToGuid(),
                                                      },
                ModificadoEm                        = item["ModificadoEm"]  .ToDateTime(),
                ModificadoPor                       = new entities.Usuario
                                                      {
                                                          ID                   = item["ModificadoPor.ID"].ToGuid(),
                                                      },
            }).ToList();

            return objs;
        }

        public string QueryAll
        (
            string chaves,
            bool? ativo
        )
        {
            string query                        = this.Query;
            string filter                       = string.Empty;

            // Codigo and Nome are not coalesced. If either is null, the concatenation is null and
            // that group never matches the key.
            if (string.IsNullOrWhiteSpace(chaves) == false)
                filter                         += string.Format
                                                (
                                                    " and (Codigo + Nome + coalesce(Descricao, '') like '{0}')",
                                                    chaves.ToSqlSearchKey()
                                                );

            if (ativo != null)
                filter                         += $" and Ativo = '{ativo}'";

            // Substring(5) removes the leading " and " that every fragment starts with.
            if (string.IsNullOrWhiteSpace(filter) == false)
                query                          = string.Format("select * from ({0}) as sw where {1}", query, filter.Substring(5));

            return query;
        }

        /// <summary>
        /// Executes a query for all values in the database table
        /// </summary>
        /// <returns>A list of entity objects containing all of database table values</returns>
        public override List<ralmelio.entities.Grupo> GetAll
        (
            string sortExpression,
            int skip,
            int take
        )
        {
            // "ModificadoEm desc" is the fallback sort, so the most recently modified groups come
            // first.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }
        /// <summary>
        /// Executes a query for all values in the database table
        /// </summary>
        /// <returns>A list of entity objects containing all of database table values</returns>
        public List<ralmelio.entities.Grupo> GetAll
        (
            string chaves,
            bool? ativo
        )
        {
            string query                        = this.QueryAll(chaves, ativo);

            List<Dictionary<string, object>> queryResult
                                                = this.Command.ExecuteReader(query);

            List<ralmelio.entities.Grupo> objs
                                                = ConvertData(queryResult);

            return objs;
        }
        public List<ralmelio.entities.Grupo> GetAll
        (
            string chaves,
            bool? ativo,
            string sortExpression, int skip, int take
        )
        {
            string query                        = this.QueryAll(chaves, ativo);

            List<Dictionary<string, object>> queryResult
                                                = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            List<ralmelio.entities.Grupo> objs
                                                = ConvertData(queryResult);

            return objs;
        }

        public Int32 Count
        (
            string chaves,
            bool? ativo
        )
        {
            // Counting wraps the same filtered query, so the total matches what the paged GetAll
            // walks through.
            string query                        = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, ativo));

            Int32 result                        = this.Command.ExecuteScalar(query).ToInt32(0);

            return result;
        }

        /// <summary>
        /// The base command is built first. This fragment then targets the group row by ID, using
        /// ID both as a column item and as the where key.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.Grupo entity)
        {
            base.BuildSaveCommand(entity);

            var tf = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tf.DataQuery.AddColumnItem("ID",                            entity.ID, true);

            tf.DataQuery.AddWhereItem(new PairColumnValue("ID",          entity.ID), Conditional.Equal);
        }
    }
}
