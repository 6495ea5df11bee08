/*
 * Reads and writes navigation entries stored in CNavegacao, each tied to a route and carrying
 * module, group, type and an ordering sequence. QueryAll wraps the base select with optional
 * filters. GetAll and Count wrap that text again for ordering, paging or counting, run it through
 * Command, and map the rows with ConvertData. BuildSaveCommand adds column values and an ID
 * condition to the shared CommandBuilder after the base class has built its part. GenerateUpdate
 * runs a stored procedure for the Rota table and then the Navegacao table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class Navegacao : Base<entities.Navegacao>
    {
        public Navegacao(SQLCommandBuilder commandBuilder, data.ISyncTaskProvider syncTaskProvider) :
            base("Navegacao", commandBuilder, syncTaskProvider)
        {
        }

        public Navegacao() : this(new SQLCommandBuilder(), new NullSyncTaskProvider())
        {
        }

        protected override string GetQuery()
        {
            // The nolock hint reads without shared locks, so rows that other transactions have not
            // yet committed can be returned.
            return @"
                select a.*
                    from [CNavegacao] a (nolock)
                    ";
        }

        protected override List<entities.Navegacao> ConvertData(List<Dictionary<string, object>> data)
        {
            // Every listed key must be present in each row, or the dictionary indexer throws. The
            // route is rebuilt from the flattened "Rota.*" columns.
            var entities = data.Select(item => new entities.Navegacao
            {
                ID = item["ID"].ToGuid(),
                Rota = new entities.Rota
                {
                    ID = item["Rota.ID"].ToGuid(),
                    Codigo = item["Rota.Codigo"].ToString(),
                    Url = item["Rota.Url"].ToString(),
                    UrlTemplate = item["Rota.UrlTemplate"].ToString(),
                    Controlador = item["Rota.Controlador"].ToString(),
                },
                Nome = item["Nome"].ToString(),
                Descricao = item["Descricao"].ToString(),
                MaterialIcon = item["MaterialIcon"].ToString(),
                Modulo = item["Modulo"].ToString(),
                ModuloPrincipal = item["ModuloPrincipal"].ToString(),
                SequenciaEstruturada = item["SequenciaEstruturada"].ToString(),
                Tipo = item["Tipo"].ToString(),
                Grupo = item["Grupo"].ToString(),
                Ativo = item["Ativo"].ToBoolean(),
            }).ToList();

            return entities;
        }

        public string QueryAll(string chaves, entities.Navegacao filtro)
        {
            var sql = this.Query;
            var filterlist = string.Empty;

            // The keyword search matches against one concatenation of the searchable columns.
            // Coalesce stops a null column from making the whole string null, but Nome is not
            // coalesced, so a row with a null Nome never matches the keywords.
            if (!string.IsNullOrWhiteSpace(chaves))
                filterlist += " and (Nome + coalesce([Rota.Codigo], '') + coalesce(Descricao, '') + coalesce(Modulo, '') + coalesce(ModuloPrincipal, '') + coalesce(Tipo, '') + coalesce(Grupo, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // Guid.Empty means that no ID filter is applied.
                if (filtro.ID != Guid.Empty)
                    filterlist += string.Format(" and ID = '{0}'", filtro.ID);

                // Single quotes are doubled before each value is embedded. Nome and Descricao get
                // a trailing % and so match as prefixes. Modulo, ModuloPrincipal, Tipo and Grupo
                // use like with no added wildcard, so they match exactly unless the value itself
                // holds % or _.
                if (!string.IsNullOrWhiteSpace(filtro.Rota?.Codigo)) filterlist += " and [Rota.Codigo] = '" + filtro.Rota.Codigo.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Nome)) filterlist += " and Nome like '" + filtro.Nome.Replace("'", "''") + "%'";
                if (!string.IsNullOrWhiteSpace(filtro.Descricao)) filterlist += " and Descricao like '" + filtro.Descricao.Replace("'", "''") + "%'";
                if (!string.IsNullOrWhiteSpace(filtro.Modulo)) filterlist += " and Modulo like '" + filtro.Modulo.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.ModuloPrincipal)) filterlist += " and ModuloPrincipal like '" + filtro.ModuloPrincipal.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Tipo)) filterlist += " and Tipo like '" + filtro.Tipo.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Grupo)) filterlist += " and Grupo like '" + filtro.Grupo.Replace("'", "''") + "'";
                // Ativo is formatted as True or False and compared with the column as text.
                if (filtro.Ativo.HasValue) filterlist += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
            }

            // Every fragment starts with " and " (five characters), so Substring(5) drops the
            // first one, for example turning " and Nome like 'A%'" into "Nome like 'A%'". The
            // filters apply to the derived table sw, so columns are named as the base select
            // returns them.
            if (!string.IsNullOrWhiteSpace(filterlist))
                sql = "select * from (" + sql + ") as sw where " + filterlist.Substring(5);

            return sql;
        }

        public override List<entities.Navegacao> GetAll(string sortExpression, int skip, int take)
        {
            // SequenciaEstruturada is the fallback sort passed to ToDefault.
            return base.GetAll(sortExpression.ToDefault("SequenciaEstruturada"), skip, take);
        }

        public List<entities.Navegacao> GetAll(string chaves, entities.Navegacao filtro)
        {
            var expression = QueryAll(chaves, filtro);
            // Ordering is applied outside the filtered query and is not paged.
            expression = "select * from (" + expression + ") so order by SequenciaEstruturada";

            var dataSet = this.Command.ExecuteReader(expression);
            var entities = ConvertData(dataSet);
            return entities;
        }

        public List<entities.Navegacao> GetAll(string chaves, entities.Navegacao filtro, string sortExpression,
            int skip, int take)
        {
            var expression = QueryAll(chaves, filtro);

            // Sorting and skip/take paging are left to ExecuteReader, which receives the filtered
            // text.
            var dataSet = this.Command.ExecuteReader(expression, sortExpression.ToDefault("SequenciaEstruturada"), skip, take);
            var entities = ConvertData(dataSet);
            return entities;
        }

        public int Count(string chaves, entities.Navegacao filtro)
        {
            var expression = QueryAll(chaves, filtro);

            // Counts the rows of the filtered set; ToInt32(0) gives 0 as the fallback.
            expression = "select count(0) from (" + expression + ") sc";
            var count = this.Command.ExecuteScalar(expression).ToInt32(0);
            return count;
        }

        public override void BuildSaveCommand(entities.Navegacao entity)
        {
            // The base call runs before this table fragment is added.
            base.BuildSaveCommand(entity);

            var data = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // ID is added with the extra true flag and is also the where condition, so a change
            // targets the row with that ID. A null Rota writes a null code, and a null Descricao
            // is stored as an empty string.
            data.DataQuery.AddColumnItem("ID", entity.ID, true);
            data.DataQuery.AddColumnItem("[Rota.Codigo]", entity.Rota?.Codigo);
            data.DataQuery.AddColumnItem("Nome", entity.Nome);
            data.DataQuery.AddColumnItem("Descricao", entity.Descricao ?? string.Empty);
            data.DataQuery.AddColumnItem("MaterialIcon", entity.MaterialIcon);
            data.DataQuery.AddColumnItem("Modulo", entity.Modulo);
            data.DataQuery.AddColumnItem("ModuloPrincipal", entity.ModuloPrincipal);
            data.DataQuery.AddColumnItem("Grupo", entity.Grupo);
            data.DataQuery.AddColumnItem("Tipo", entity.Tipo);
            data.DataQuery.AddColumnItem("SequenciaEstruturada", entity.SequenciaEstruturada);
            data.DataQuery.AddColumnItem("Ativo", entity.Ativo);

            data.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        public void GenerateUpdate()
        {
            var sql = @"
                exec[GenerateSystemUpdateInsertScript] Rota, 0, 1
                exec[GenerateSystemUpdateInsertScript] Navegacao, 0, 1
                ";
            // Runs the procedure for Rota and then for Navegacao, with arguments 0 and 1; any
            // result is not read.
            this.Command.ExecuteNonQuery(sql);
        }
    }
}
