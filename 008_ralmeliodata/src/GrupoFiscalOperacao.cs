using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class GrupoFiscalOperacao : BaseRestrict<ralmelio.entities.GrupoFiscalOperacao>
    {
        #region Construtores

        /// <summary>
        /// The string passed to the base constructor is the only configuration this class gives it.
        /// </summary>
        public GrupoFiscalOperacao()
            : base("taxoperationtype")
        {

        }

        #endregion
        #region GetAll

        /// <summary>
        /// Base select over every row; QueryAll wraps it when filters apply.
        /// </summary>
        protected override string GetQuery()
        {
            var query = "\r\n                    select a.*\r\n                        from [CGrupoFiscalOperacao] a (nolock)\r\n                    ";
            return query;
        }

        /// <summary>
        /// Maps each row dictionary by column name. A missing key throws, so GetQuery must keep
        /// returning these columns.
        /// </summary>
        protected override List<ralmelio.entities.GrupoFiscalOperacao> ConvertData(List<Dictionary<string, object>> data)
        {
            var ret = data.Select(item =>
            {
                var entity = new ralmelio.entities.GrupoFiscalOperacao();
                entity.ID = item["ID"].ToGuid();
                entity.Codigo = item["Codigo"]?.ToString();
                entity.Nome = item["Nome"]?.ToString();
                entity.Descricao = item["Descricao"]?.ToString();
                entity.Ativo = item["Ativo"].ToBoolean();
                entity.GerarFinanceiro = item["GerarFinanceiro"].ToBoolean();
                // ToEnum is given the enum's default value to use when the stored value does not
                // convert.
                entity.TipoMovimentacao = item["TipoMovimentacao"].ToEnum(default(ralmelio.entities.IndicadorTipoMovimentacao));
                entity.IndicadorOperacao = item["IndicadorOperacao"].ToEnum(default(ralmelio.entities.IndicadorOperacao));
                return entity;
            }).ToList();
            return ret;
        }

        public string QueryAll(string chaves
            , ralmelio.entities.GrupoFiscalOperacao filtro
            , ralmelio.entities.GrupoFiscalOperacao filtroDe
            , ralmelio.entities.GrupoFiscalOperacao filtroAte
            , List<ralmelio.entities.GrupoFiscalOperacao> filtroEm)
        {
            // Every clause below starts with " and ", so the five-character prefix can be dropped
            // once at the end.
            var ret = this.Query;
            var where = String.Empty;

            #region filtro
            if (!String.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + coalesce(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += $" and ID = '{filtro.ID}'";
                if (filtro.Ativo != null)
                    where += $" and Ativo = '{filtro.Ativo}'";
                if (filtro.Codigo.ToHasValue())
                    where += " and Codigo like '" + filtro.Codigo.ToSqlString(true) + "'";
                if (filtro.Nome.ToHasValue())
                    where += " and Nome like '" + filtro.Nome.ToSqlString(true) + "%'";
            }
            // filtroDe and filtroAte together give an inclusive Codigo range, compared as strings.
            if (filtroDe != null)
            {
                if (filtroDe.Codigo.ToHasValue())
                    where += " and Codigo >= '" + filtroDe.Codigo.ToSqlString(true) + "'";
            }
            if (filtroAte != null)
            {
                if (filtroAte.Codigo.ToHasValue())
                    where += " and Codigo <= '" + filtroAte.Codigo.ToSqlString(true) + "'";
            }
            #endregion

            // Wrapping the base query lets the where clause refer to its output columns by name.
            // For example, " and Ativo = 'True'" becomes "where Ativo = 'True'" after
            // Substring(5).
            if (where.ToHasValue())
                ret = "select * from (" + ret + ") as sw where " + where.Substring(5);

            return ret;
        }

        public List<ralmelio.entities.GrupoFiscalOperacao> GetAll(string chaves
            , ralmelio.entities.GrupoFiscalOperacao filtro
            , ralmelio.entities.GrupoFiscalOperacao filtroDe
            , ralmelio.entities.GrupoFiscalOperacao filtroAte
            , List<ralmelio.entities.GrupoFiscalOperacao> filtroEm)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query);
            var ret = ConvertData(data);

            return ret;
        }

        public List<ralmelio.entities.GrupoFiscalOperacao> GetAll(string chaves
            , ralmelio.entities.GrupoFiscalOperacao filtro
            , ralmelio.entities.GrupoFiscalOperacao filtroDe
            , ralmelio.entities.GrupoFiscalOperacao filtroAte
            , List<ralmelio.entities.GrupoFiscalOperacao> filtroEm
            , string sortExpression
            , int skip
            , int take)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Codigo is the sort used when no sortExpression is given.
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);
            var ret = ConvertData(data);

            return ret;
        }

        public int Count(
            string chaves
            , ralmelio.entities.GrupoFiscalOperacao filtro
            , ralmelio.entities.GrupoFiscalOperacao filtroDe
            , ralmelio.entities.GrupoFiscalOperacao filtroAte
            , List<ralmelio.entities.GrupoFiscalOperacao> filtroEm)
        {
            // Counts over the same filtered query, so the total matches what GetAll pages through.
            var query = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            var ret = this.Command.ExecuteScalar(query).ToInt32();
            return ret;
        }
        #endregion
        #region Save
        #endregion
    }
}
