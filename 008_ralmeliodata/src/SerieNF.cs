using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class SerieNF : BaseObject<ralmelio.entities.SerieNF>
    {
        #region Construtores

        public SerieNF(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.SerieNF)
        {

        }

        public SerieNF()
            : base(Default.SerieNF)
        {

        }

        #endregion
        #region GetAll

        /// <summary>
        /// The join keeps only rows whose ID is returned by dbo.GetItem for the current
        /// Credentials.
        /// </summary>
        protected override string GetQuery()
        {
            var ret = String.Format(
                    @"select a.*
                        from [CSerieNF] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ",
                    this.Credentials);
            return ret;
        }
        /// <summary>
        /// Keys such as "Especie.ID" are read as single column names, so the query must return
        /// columns with those exact dotted names. A missing key throws.
        /// </summary>
        protected override List<ralmelio.entities.SerieNF> ConvertData(List<Dictionary<string, object>> data)
        {
            var ret = data.Select(item =>
                new ralmelio.entities.SerieNF
                {
                    ID = item["ID"].ToGuid(),
                    Codigo = item["Codigo"]?.ToString(),
                    Nome = item["Nome"]?.ToString(),
                    Descricao = item["Descricao"]?.ToString(),
                    Ativo = item["Ativo"].ToBoolean(),
                    CriadoEm = item["CriadoEm"].ToDateTime(),
                    CriadoPor = new ralmelio.entities.Usuario()
                    {
                        ID = item["CriadoPor.ID"].ToGuid()
                    },
                    ModificadoEm = item["ModificadoEm"].ToDateTime(),
                    ModificadoPor = new ralmelio.entities.Usuario()
                    {
                        ID = item["ModificadoPor.ID"].ToGuid()
                    },
                    Especie = new ralmelio.entities.EspecieSerie()
                    {
                        ID = item["Especie.ID"].ToGuid(),
                        Codigo = item["Especie.Codigo"]?.ToString(),
                        Nome = item["Especie.Nome"]?.ToString(),
                        NumeroModeloFiscal = item["Especie.NumeroModeloFiscal"]?.ToString()
                    }
                }).ToList();
            return ret;
        }

        public string QueryAll(string chaves
            , bool? ativo)
        {
            var ret = this.Query;
            var where = String.Empty;

            // Columns with dots in their names need brackets. coalesce keeps a null part from
            // making the whole search expression null.
            if (!String.IsNullOrWhiteSpace(chaves))
                where += $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Especie.Codigo], '') + coalesce([Especie.Nome], '') + coalesce([Especie.NumeroModeloFiscal], '') like '{chaves.ToSqlSearchKey()}')";
            if (ativo != null)
                where += $" and Ativo = '{ativo}'";

            // Each clause starts with " and ", which Substring(5) removes from the first one.
            if (!String.IsNullOrWhiteSpace(where))
                ret = $@"select * from ({ret}) as sw where {where.Substring(5)}";

            return ret;
        }

        /// <summary>
        /// When no sortExpression is given, the most recently modified rows come first.
        /// </summary>
        public override List<ralmelio.entities.SerieNF> GetAll(string sortExpression, int skip, int take)
        {
            var ret = base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            return ret;
        }

        public List<ralmelio.entities.SerieNF> GetAll(string chaves
            , bool? ativo)
        {
            var query = this.QueryAll(chaves, ativo);
            var data = this.Command.ExecuteReader(query);
            var ret = ConvertData(data);

            return ret;
        }

        public List<ralmelio.entities.SerieNF> GetAll(string chaves
            , bool? ativo
            , string sortExpression
            , int skip
            , int take)
        {
            var query = this.QueryAll(chaves, ativo);
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var ret = ConvertData(data);

            return ret;
        }

        public List<ralmelio.entities.SerieNF> GetAll(string chaves
            , bool? ativo
            , string sortExpression
            , int skip
            , int take
            , ralmelio.entities.SerieNF filtro)
        {
            var query = this.QueryAll(filtro, chaves, ativo);
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var ret = ConvertData(data);

            return ret;
        }

        public int Count(string chaves
            , bool? ativo)
        {
            // Counts over the same filtered query that the two-argument GetAll uses.
            var query = $"select count(0) from ({this.QueryAll(chaves, ativo)}) sc";
            var ret = this.Command.ExecuteScalar(query).ToInt32();
            return ret;
        }

        public string QueryAll(ralmelio.entities.SerieNF filtro
            , string chaves
            , bool? ativo)
        {
            var ret = this.GetQuery();
            var where = String.Empty;

            if (!String.IsNullOrWhiteSpace(chaves))
                where += $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Especie.Codigo], '') + coalesce([Especie.Nome], '') + coalesce([Especie.NumeroModeloFiscal], '') like '{chaves.ToSqlSearchKey()}')";
            if (ativo != null)
                where += $" and Ativo = '{ativo}'";

            if (!String.IsNullOrWhiteSpace(where))
                ret = $@"select * from ({ret}) as sw where {where.Substring(5)}";

            // This clause is appended after the first wrap, so the second wrap applies the
            // accumulated where string again, this time including this clause.
            if (filtro != null)
                if (filtro.Especie != null)
                    if (!String.IsNullOrEmpty(filtro.Especie.NumeroModeloFiscal))
                        where += $" and [Especie.NumeroModeloFiscal] = '{filtro.Especie.NumeroModeloFiscal.Replace("'", "''")}'";

            if (!String.IsNullOrWhiteSpace(where))
                ret = $@"select * from ({ret}) sw where {where.Substring(5)}";

            return ret;
        }

        #endregion
        #region Save
        public override void BuildSaveCommand(ralmelio.entities.SerieNF entity)
        {
            // The base save work runs first; the fragment below adds this table's columns to the
            // same CommandBuilder.
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // KindSerieID is written as null when there is no Especie.
            table.DataQuery.AddColumnItem("KindSerieID", entity.Especie?.ID);

            // Limits the statement to the row with this entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        #endregion
    }
}
