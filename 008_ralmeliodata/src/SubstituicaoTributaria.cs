using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ralmelio.data
{
    /// <summary>
    /// Objeto de acesso ao banco de dados
    /// </summary>
    public class SubstituicaoTributaria : BaseRestrict<entities.SubstituicaoTributaria>
    {
        public SubstituicaoTributaria()
            : base("tax")
        {
        }

        /// <summary>
        /// Consulta SQL principal
        /// </summary>
        protected override string GetQuery()
        {
            // The nolock hint reads without shared locks, so rows from uncommitted transactions
            // can appear in results.
            return @"
                    select a.*
                        from [CSubstituicaoTributaria] a (nolock)
                    ";
        }

        /// <summary>
        /// Método responsável por converter os dados do select para entidade
        /// </summary>
        /// <param name="data">Dados do banco</param>
        /// <returns>Entidade de negócio</returns>
        protected override List<entities.SubstituicaoTributaria> ConvertData(List<Dictionary<string, object>> data)
        {
            // Indexing requires every listed column to be in the result, otherwise a
            // KeyNotFoundException is thrown. ?.ToString() turns null columns into null strings.
            var fields = data.Select(item => new entities.SubstituicaoTributaria
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean()
            })
            .ToList();
            return fields;
        }

        /// <summary>
        /// Monta select completo de acordo com parâmetros passados
        /// </summary>
        /// <param name="chaves">Query de busca efetiva se necessário</param>
        /// <param name="filtro">Limites dos filtros</param>
        /// <returns>Query completa</returns>
        public string QueryAll(string chaves, entities.SubstituicaoTributaria filtro)
        {
            var query = Query;
            var where = string.Empty;

            // isnull keeps a null Descricao from making the whole concatenation null, which would
            // exclude the row from every search.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $" and (Codigo + Nome + isnull(Descricao, '') like '{ chaves.ToSqlSearchKey() }')";

            if (filtro != null)
            {
                // Guid.Empty means no ID filter.
                if (filtro.ID != Guid.Empty)
                    where += $" and ID = '{filtro.ID}'";
                // Doubling single quotes keeps the value inside the SQL literal, e.g. D'agua is
                // written as 'D''agua'.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += $" and Codigo = '{filtro.Codigo.Replace("'", "''")}'";
                // The trailing % makes Nome, and Descricao below, match by prefix.
                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += $" and Nome like '{filtro.Nome.Replace("'", "''")}%'";
                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += $" and Descricao like '{filtro.Descricao.Replace("'", "''")}%'";
                // A null Ativo applies no filter. Otherwise the bool is written as 'True' or
                // 'False', which SQL Server converts to a bit.
                if (filtro.Ativo != null)
                    where += $" and Ativo = '{filtro.Ativo}'";
            }

            // Each clause above starts with " and " (5 characters). Substring(5) removes the first
            // one so the where begins with a condition.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Recupera todos os itens da tabela
        /// </summary>
        /// <param name="skip">Lote a ser pulado</param>
        /// <param name="take">Tamanho da lote a retornar</param>
        /// <returns>Lista de objetos</returns>
        public override List<entities.SubstituicaoTributaria> GetAll(string sortExpression, int skip, int take)
        {
            // Left-padding Codigo with zeros to 8 characters makes numeric codes sort by value as
            // text. For example, "12" becomes "00000012" and sorts before "100" ("00000100").
            // Codes longer than 8 keep only their last 8 characters for ordering.
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }

        /// <summary>
        /// Recupera todos os itens da tabela com filtros e paginação
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <returns>Lista de objetos filtrada</returns>
        public List<entities.SubstituicaoTributaria> GetAll(string chaves, entities.SubstituicaoTributaria filtro)
        {
            var sql = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(sql);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// Recupera todos os itens da tabela com filtros e paginação
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <param name="skip">Lote a ser pulado</param>
        /// <param name="take">Tamanho da lote a retornar</param>
        /// <returns>Lista de objetos filtrada com paginação</returns>
        public List<entities.SubstituicaoTributaria> GetAll(string chaves, entities.SubstituicaoTributaria filtro, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// Recupera a contagem de itens da tabela com filtros
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <returns>Lista de objetos filtrada</returns>
        public int Count(string chaves, entities.SubstituicaoTributaria filtro)
        {
            var sql = QueryAll(chaves, filtro);
            // The count wraps the same filtered query, so it matches the unpaged GetAll for the
            // same arguments.
            var count = Command.ExecuteScalar($"select count(0) from ({sql}) sc").ToInt32();
            return count;
        }

    }
}
