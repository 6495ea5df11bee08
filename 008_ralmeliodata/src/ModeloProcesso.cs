using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using ralmelio.entities;

namespace ralmelio.data
{

    /// <summary>
    /// Data access for process models: it builds a SQL query restricted by the caller's
    /// credentials, optionally wraps it with search filters, and maps each result row into a
    /// ModeloProcesso graph.
    /// </summary>
    public class ModeloProcesso: BaseRestrict<ralmelio.entities.ModeloProcesso>
    {

        public ModeloProcesso() : base("ProcessModel")
        {
        }

        /// <summary>
        /// Joins the table with the table-valued function dbo.GetModeloProcesso, called with
        /// Credentials embedded as a quoted literal. Only rows whose ID the function returns are
        /// kept. The nolock hint reads without taking shared locks, so uncommitted rows can appear.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                    from [CModeloProcesso] a (nolock)
                        join dbo.GetModeloProcesso('{0}') b on a.ID = b.ID                    
                ", Credentials);
        }

        /// <summary>
        /// Maps each row dictionary to one entity. Dotted column names such as "Tarefa.Empresa.ID"
        /// fill nested objects. Every nested object (Classe, ProcessoPai, ProcessoPredecessor,
        /// Tarefa and its children) is always constructed, so callers get non-null references even
        /// for rows with no parent or predecessor.
        /// </summary>
        protected override List<ralmelio.entities.ModeloProcesso> ConvertData(List<Dictionary<string, object>> data)
        {
            var list = data.Select(item => new ralmelio.entities.ModeloProcesso
            {
                ID = item.GetValue("ID").ToGuid(),
                Sequencia = item.GetValue("Sequencia").ToInt32(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Classe = new entities.Classe
                {
                    ID = item.GetValue("Classe.ID").ToGuid(),
                    Nome = item.GetValue("Classe.Nome").ToString(),
                    Titulo = item.GetValue("Classe.Titulo").ToString()
                },
                ProcessoPai = new ralmelio.entities.ModeloProcesso
                {
                    ID = item.GetValue("ProcessoPai.ID").ToGuid(),
                    Sequencia = item.GetValue("ProcessoPai.Sequencia").ToInt32(),
                    Nome = item.GetValue("ProcessoPai.Nome").ToString()
                },
                ProcessoPredecessor = new ralmelio.entities.ModeloProcesso
                {
                    ID = item.GetValue("ProcessoPredecessor.ID").ToGuid(),
                    Sequencia = item.GetValue("ProcessoPredecessor.Sequencia").ToInt32(),
                    Nome = item.GetValue("ProcessoPredecessor.Nome").ToString()
                },
                Grupo = item.GetValue("Grupo").ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                Tarefa = new ralmelio.entities.ModeloProcesso.ModeloTarefa
                {
                    Nome = item.GetValue("Tarefa.Nome").ToString(),
                    Corpo = item.GetValue("Tarefa.Corpo").ToString(),
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Tarefa.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Tarefa.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Tarefa.Empresa.Nome").ToString(),
                    },
                    Categoria = new entities.CategoriaTarefa
                    {
                        ID = item.GetValue("Tarefa.Categoria.ID").ToGuid(),
                        Codigo = item.GetValue("Tarefa.Categoria.Codigo").ToString(),
                        Nome = item.GetValue("Tarefa.Categoria.Nome").ToString(),
                    },
                    Previsao = new ralmelio.entities.ModeloProcesso.ModeloTarefa.ModeloTarefaDuracao
                    {
                        InicioEm = item.GetValue("Tarefa.Previsao.InicioEm").ToDateTimeNullable(),
                        TerminoEm = item.GetValue("Tarefa.Previsao.TerminoEm").ToDateTimeNullable(),
                        Duracao = item.GetValue("Tarefa.Previsao.Duracao").ToDoubleNullable()
                    },
                    HorasPrevistas = item.GetValue("Tarefa.HorasPrevistas").ToInt32(),
                    Solicitante = new entities.Usuario
                    {
                        ID = item.GetValue("Tarefa.Solicitante.ID").ToGuid(),
                        Codigo = item.GetValue("Tarefa.Solicitante.Codigo").ToString(),
                        Nome = item.GetValue("Tarefa.Solicitante.Nome").ToString(),
                    },
                    Responsavel = new entities.Usuario
                    {
                        ID = item.GetValue("Tarefa.Responsavel.ID").ToGuid(),
                        Codigo = item.GetValue("Tarefa.Responsavel.Codigo").ToString(),
                        Nome = item.GetValue("Tarefa.Responsavel.Nome").ToString(),
                    },
                    Projeto = new entities.Projeto
                    {
                        ID = item.GetValue("Tarefa.Projeto.ID").ToGuid(),
                        Codigo = item.GetValue("Tarefa.Projeto.Codigo").ToString(),
                        Nome = item.GetValue("Tarefa.Projeto.Nome").ToString(),
                    }
                }
            }).ToList();

            return list;
        }

        /// <summary>
        /// Returns SQL text only and runs nothing. GetAll and Count share it, so the listed and
        /// counted rows stay consistent. Every filter fragment starts with " and " so fragments can
        /// be appended in any order.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm)
        {
            var query = Query;
            var filter = string.Empty;

            // coalesce keeps a null Descricao or Grupo from turning the whole concatenation into
            // null, which would make the like fail for that row. Sequencia is converted to varchar
            // so it can be concatenated with the text columns.
            if (!string.IsNullOrWhiteSpace(chaves)) filter += string.Format(" and (convert(varchar(128), Sequencia) + Nome + coalesce(Descricao, '') + coalesce(Grupo, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                // Guid.Empty means no ID filter.
                if (filtro.ID != Guid.Empty) filter += string.Format(" and ID = '{0}'", filtro.ID);
                // The number is quoted, e.g. Sequencia = '3', and the database converts it on
                // comparison.
                if (filtro.Sequencia.HasValue) filter += string.Format(" and Sequencia = '{0}'", filtro.Sequencia.Value);
                // Single quotes are doubled so a name like O'Neil stays inside the literal. The
                // trailing % makes this a prefix match.
                if (!string.IsNullOrWhiteSpace(filtro.Nome)) filter += string.Format(" and Nome like '{0}%'", filtro.Nome.Replace("'", "''"));
                if (!string.IsNullOrWhiteSpace(filtro.Descricao)) filter += string.Format(" and Descricao like '{0}%'", filtro.Descricao.Replace("'", "''"));
                // A bool formats as 'True' or 'False' inside the quotes.
                if (filtro.Ativo.HasValue) filter += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
            }

            // Substring(5) drops the leading " and " (five characters), e.g. " and ID = 'x'"
            // becomes "ID = 'x'". The base query is wrapped as a derived table so the filters
            // apply to its columns. With no filters, the query is returned unwrapped.
            if (!string.IsNullOrWhiteSpace(filter)) query = "select * from (" + query + ") as sw where " + filter.Substring(5);

            return query;
        }

        public override List<ralmelio.entities.ModeloProcesso> GetAll(string sortExpression, int skip, int take)
        {
            // right('00000000' + Codigo, 8) left-pads to eight characters so text order matches
            // numeric order: '9' becomes '00000009' and sorts before '00000012'. Values longer
            // than eight characters keep only their last eight.
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }

        /// <summary>
        /// Unpaged variant: it runs the filtered query as-is and converts every row returned.
        /// </summary>
        public List<ralmelio.entities.ModeloProcesso> GetAll(string chaves, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var cursor = Command.ExecuteReader(query);
            var list = ConvertData(cursor);

            return list;
        }

        public List<ralmelio.entities.ModeloProcesso> GetAll(string chaves, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Sorting and skip/take are handed to the command together with the filtered query,
            // using the same padded Codigo default as the overload above.
            var cursor = Command.ExecuteReader(query, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
            var list = ConvertData(cursor);

            return list;
        }

        /// <summary>
        /// Counts over the same unpaged filtered query, so the total matches what the paged GetAll
        /// would return across all pages.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // The derived table needs an alias (sc) for SQL Server to accept the subquery.
            // count(0) counts rows regardless of column nulls.
            query = "select count(0) from (" + query + ") sc";
            int count = Command.ExecuteScalar(query).ToInt32();

            return count;
        }

    }
}
