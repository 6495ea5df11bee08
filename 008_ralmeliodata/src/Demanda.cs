using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Objeto de acesso ao banco de dados
    /// </summary>
    public class Demanda : BaseObject<entities.Demanda>
    {
        public Demanda(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Demanda)
        {
        }

        public Demanda()
            : base(Classe.Default.Demanda)
        {
        }

        protected override string GetQuery()
        {
            // The join keeps only rows whose ID is returned by dbo.GetItem for the current
            // Credentials. Every QueryAll filter is applied on top of this result.
            return $@"select a.*
                        from [CDemanda] a
                            join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
        }

        protected override List<entities.Demanda> ConvertData(List<Dictionary<string, object>> data)
        {
            // Keys such as "CriadoPor.ID" are column names in the query result. The related
            // Usuario and Classe objects get only their ID, and their other fields stay unset.
            var fields = data.Select(item => new entities.Demanda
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
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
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
        public string QueryAll(string chaves, entities.Demanda filtro, entities.Demanda filtroDe, entities.Demanda filtroAte, List<entities.Demanda> filtroEm)
        {
            var query = Query;
            var where = string.Empty;

            // In SQL Server, concatenating a null yields null. Without coalesce, a row with no
            // Descricao would never match the search key.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $@" and 
                    (Codigo + Nome + coalesce(Descricao, '')
                    like '{ chaves.ToSqlSearchKey() }')";

            // When filtro is null, filtroDe, filtroAte and filtroEm are ignored as well. filtroEm
            // is cast element by element to entities.Base for the shared helper.
            if (filtro != null)
                where += BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm?.Select(a => (entities.Base)a).ToList());

            // Every clause appended to where must start with " and " (5 characters), because
            // Substring(5) drops the first one. For example, " and ID = 1 and Ativo = 1" becomes
            // "ID = 1 and Ativo = 1". Wrapping the query as sw lets the filters name its output
            // columns directly.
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
        public override List<entities.Demanda> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" is passed through ToDefault as the order to use for
            // sortExpression.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        /// <summary>
        /// Recupera todos os itens da tabela com filtros e paginação
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <returns>Lista de objetos filtrada</returns>
        public List<entities.Demanda> GetAll(string chaves = null, entities.Demanda filtro = null, entities.Demanda filtroDe = null, entities.Demanda filtroAte = null, List<entities.Demanda> filtroEm = null)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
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
        public List<entities.Demanda> GetAll(string chaves = null, entities.Demanda filtro = null, entities.Demanda filtroDe = null, entities.Demanda filtroAte = null, List<entities.Demanda> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // With the defaults, this skips 0 rows and takes 20, ordered by "ModificadoEm desc"
            // unless sortExpression is given.
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// Recupera a contagem de itens da tabela com filtros
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <returns>Lista de objetos filtrada</returns>
        public int Count(string chaves = null, entities.Demanda filtro = null, entities.Demanda filtroDe = null, entities.Demanda filtroAte = null, List<entities.Demanda> filtroEm = null)
        {
            // Counting over the same QueryAll text keeps the total in line with the filters used
            // by GetAll. No sort or paging is involved.
            var sql = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm)}) sc";
            var count = Command.ExecuteScalar(sql).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(entities.Demanda entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The where item on ID limits the generated change to this entity's row.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }

        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.Demanda filtro = null, entities.Demanda filtroDe = null, entities.Demanda filtroAte = null, List<entities.Demanda> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Grouping runs over the filtered QueryAll text, so the same filters decide which rows
            // are aggregated.
            var data = GroupAll(sql, expressoes, agrupamentos, ordem, null);
            return data;
        }
    }
}
