/*
 * Reads and saves collection records. GetQuery joins the CColecao table to dbo.GetItem with the
 * Credentials value, and ConvertData turns each row dictionary into a collection entity. QueryAll
 * starts from this.Query and can wrap it in an outer filter. The list, paged-list and count
 * methods all run that same text, so they always apply identical filters. BuildSaveCommand calls
 * the base implementation and then adds one table fragment holding the column values and an ID
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ColecaoEntity = ralmelio.entities.Colecao;

namespace ralmelio.data
{
    public class Colecao : BaseObject<ColecaoEntity>
    {
        public Colecao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Colecao)
        {
        }

        public Colecao()
            : base(Classe.Default.Colecao)
        {

        }

        protected override string GetQuery()
        {
            // Only rows whose ID is returned by dbo.GetItem for the current Credentials are
            // selected.
            var query = string.Format(@"
                select a.*
                    from [CColecao] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);

            return query;
        }

        protected override List<ColecaoEntity> ConvertData(List<Dictionary<string, object>> data)
        {
            // Row keys with a dot, such as "Periodo.Inicio", fill nested objects. For the creator
            // and modifier users, only the ID is set. Temporada.Sempre is passed as the default to
            // the enum conversion.
            var list = data.Select(item =>
                new ColecaoEntity()
                {
                    ID = item["ID"].ToGuid(),
                    Codigo = item["Codigo"]?.ToString(),
                    Nome = item["Nome"]?.ToString(),
                    Descricao = item["Descricao"]?.ToString(),
                    Ativo = item["Ativo"].ToBoolean(),
                    CriadoEm = item["CriadoEm"].ToDateTime(),
                    CriadoPor = new ralmelio.entities.Usuario() { ID = item["CriadoPor.ID"].ToGuid() },
                    ModificadoEm = item["ModificadoEm"].ToDateTime(),
                    ModificadoPor = new ralmelio.entities.Usuario() { ID = item["ModificadoPor.ID"].ToGuid() },
                    Temporada = item["Temporada"].ToEnum<Temporada>(Temporada.Sempre),
                    Periodo = new Periodo()
                    {
                        Inicio = item["Periodo.Inicio"].ToDateTimeNullable(),
                        Termino = item["Periodo.Termino"].ToDateTimeNullable(),
                    },
                    CanalVenda = new CanalVenda()
                    {
                        Loja = item["CanalVenda.Loja"].ToBoolean(),
                        Franquia = item["CanalVenda.Franquia"].ToBoolean(),
                        LojaVirtual = item["CanalVenda.LojaVirtual"].ToBoolean(),
                        AFV = item["CanalVenda.AFV"].ToBoolean(),
                        B2B = item["CanalVenda.B2B"].ToBoolean(),
                        Catalogo = item["CanalVenda.Catalogo"].ToBoolean(),
                    }
                }
            ).ToList();

            return list;
        }

        public string QueryAll(string chaves, bool? ativo, Temporada? temporada)
        {
            var sql = this.Query;
            var where = string.Empty;

            // Each condition starts with " and ", so the conditions can be appended in any
            // combination.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + isnull(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (ativo.HasValue)
                where += string.Format(" and Ativo = '{0}'", ativo);

            if (temporada.HasValue)
                where += string.Format(" and Temporada = '{0}'", (int)temporada);

            if (!string.IsNullOrWhiteSpace(where))
                sql = string.Format("select * from ({0}) as sw where {1}", sql, where.Substring(5));

            return sql;
        }

        public List<ColecaoEntity> GetAll(string chaves, bool? ativo, Temporada? temporada)
        {
            var commandText = this.QueryAll(chaves, ativo, temporada);
            var data = Command.ExecuteReader(commandText);
            var list = this.ConvertData(data);

            return list;
        }

        public List<ColecaoEntity> GetAll(string chaves, bool? ativo, Temporada? temporada, string sortExpression, int skip, int take)
        {
            var commandText = this.QueryAll(chaves, ativo, temporada);
            // "ModificadoEm desc" is passed through ToDefault as the fallback sort. Skip and take
            // go to the reader together with the filtered text.
            var data = Command.ExecuteReader(commandText, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var list = this.ConvertData(data);

            return list;
        }

        public int Count(string chaves, bool? ativo, Temporada? temporada)
        {
            var query = this.QueryAll(chaves, ativo, temporada);
            // The count uses the same filtered query as GetAll, so paging totals match the listed
            // rows.
            var commandText = string.Format("select count(0) from ({0}) sc", query);
            var count = Command.ExecuteScalar(commandText).ToInt32();

            return count;
        }

        public override void BuildSaveCommand(ColecaoEntity entity)
        {
            // The base save logic runs first, and this.TableName and this.ChangeKind are read
            // after it.
            base.BuildSaveCommand(entity);

            var fragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // When no period is given, the start is the current time and the end is 50 days later.
            fragment.DataQuery.AddColumnItem("StartedOn", entity?.Periodo?.Inicio ?? DateTime.Now);
            fragment.DataQuery.AddColumnItem("FinishedOn", entity?.Periodo?.Termino ?? DateTime.Now.AddDays(50));
            // A missing sales-channel object saves every channel flag as false.
            fragment.DataQuery.AddColumnItem("AllowedToStore", entity.CanalVenda?.Loja ?? false);
            fragment.DataQuery.AddColumnItem("AllowedToFranchising", entity.CanalVenda?.Franquia ?? false);
            fragment.DataQuery.AddColumnItem("AllowedToB2C", entity.CanalVenda?.LojaVirtual ?? false);
            fragment.DataQuery.AddColumnItem("AllowedToSFA", entity.CanalVenda?.AFV ?? false);
            fragment.DataQuery.AddColumnItem("AllowedToB2B", entity.CanalVenda?.B2B ?? false);
            fragment.DataQuery.AddColumnItem("AllowedToCatalog", entity.CanalVenda?.Catalogo ?? false);
            // Temporada.Todas is passed as the default when Temporada is converted for the Season
            // column.
            fragment.DataQuery.AddColumnItem("Season", (int)entity.Temporada.ToEnum<Temporada>(Temporada.Todas));

            // The fragment is limited to the row whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
