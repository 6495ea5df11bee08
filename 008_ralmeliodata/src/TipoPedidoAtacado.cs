using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Objeto de acesso ao banco de dados
    /// </summary>
    public class TipoPedidoAtacado : BaseObject<entities.TipoPedidoAtacado>
    {
        public TipoPedidoAtacado(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.TipoPedidoAtacado)
        {
        }

        public TipoPedidoAtacado()
            : base(Classe.Default.TipoPedidoAtacado)
        {
        }

        protected override string GetQuery()
        {
            // The join keeps only rows whose ID is returned by dbo.GetItem for the current
            // Credentials. The QueryAll filters are applied on top of this result.
            return $@"select a.*
                        from [CTipoPedidoAtacado] a
                            join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
        }

        protected override List<entities.TipoPedidoAtacado> ConvertData(List<Dictionary<string, object>> data)
        {
            // Indicador is read through ToEnum and cast to the property's nullable enum type.
            // Related Usuario and Classe objects carry only their ID.
            var fields = data.Select(item => new entities.TipoPedidoAtacado
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                Indicador = (IndicadorTipoPedidoAtacado?)item.GetValue("Indicador").ToEnum<IndicadorTipoPedidoAtacado>(),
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
        public string QueryAll(string chaves, entities.TipoPedidoAtacado filtro, entities.TipoPedidoAtacado filtroDe, entities.TipoPedidoAtacado filtroAte, List<entities.TipoPedidoAtacado> filtroEm)
        {
            var query = Query;
            var where = string.Empty;

            // In SQL Server a null in a concatenation makes the result null. coalesce keeps rows
            // without Descricao searchable by Codigo and Nome.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $@" and (Codigo + Nome + coalesce(Descricao, '')
                    like '{ chaves.ToSqlSearchKey() }')";

            where += BuildPartialWhereBase(filtro, filtroDe, filtroAte, null);

            // The base filters above are appended whether or not filtro is null. Only the
            // Indicador clause below depends on filtro.
            if (filtro != null)
            {
                // Interpolating the nullable enum writes its member name (a number only for an
                // undefined value). So [Indicador] is compared as text against that name.
                if (filtro.Indicador != null)
                    where += $" and [Indicador] = '{filtro.Indicador}'";
            }

            // Every appended clause must start with " and " (5 characters). Substring(5) strips
            // the first, e.g. " and [Indicador] = 'X'" becomes "[Indicador] = 'X'".
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Recupera todos os itens da tabela com filtros e paginação
        /// </summary>
        /// <param name="chaves">Conteúdo da query</param>
        /// <param name="filtro">Limites de busca da query</param>
        /// <returns>Lista de objetos filtrada</returns>
        public List<entities.TipoPedidoAtacado> GetAll(string chaves = null, entities.TipoPedidoAtacado filtro = null, entities.TipoPedidoAtacado filtroDe = null, entities.TipoPedidoAtacado filtroAte = null, List<entities.TipoPedidoAtacado> filtroEm = null)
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
        public List<entities.TipoPedidoAtacado> GetAll(string chaves = null, entities.TipoPedidoAtacado filtro = null, entities.TipoPedidoAtacado filtroDe = null, entities.TipoPedidoAtacado filtroAte = null, List<entities.TipoPedidoAtacado> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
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
        public int Count(string chaves = null, entities.TipoPedidoAtacado filtro = null, entities.TipoPedidoAtacado filtroDe = null, entities.TipoPedidoAtacado filtroAte = null, List<entities.TipoPedidoAtacado> filtroEm = null)
        {
            // The count reuses the same QueryAll text, so it agrees with the unpaged GetAll for
            // the same arguments.
            var sql = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm)}) sc";
            var count = Command.ExecuteScalar(sql).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(entities.TipoPedidoAtacado entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Indicador.Value throws InvalidOperationException when Indicador is null, so it must
            // be set before saving. The column receives the enum's integer value, not the name the
            // Indicador filter compares against.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Indicador.Value);
            // The where item on ID limits the generated change to this entity's row.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }

        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.TipoPedidoAtacado filtro = null, entities.TipoPedidoAtacado filtroDe = null, entities.TipoPedidoAtacado filtroAte = null, List<entities.TipoPedidoAtacado> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Grouping runs over the filtered QueryAll text, so the same filters decide which rows
            // are aggregated.
            var data = GroupAll(sql, expressoes, agrupamentos, ordem, null);
            return data;
        }
    }
}
