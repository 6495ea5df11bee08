using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for file objects. Reads come from the [CArquivo] view and saves write to the
    /// File table, so read and write column names differ (Tamanho is read as Tamanho and written as
    /// Length).
    /// </summary>
    public class Arquivo : BaseObject<entities.Arquivo>
    {
        public Arquivo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.Arquivo)
        {
        }

        public Arquivo() : base(Classe.Default.Arquivo)
        {
        }

        /// <summary>
        /// Only rows whose ID appears in dbo.GetItem for the current Credentials are returned.
        /// </summary>
        protected override string GetQuery()
        {
            return
                $@"
                select a.*
                    from [CArquivo] a (nolock)
                        join dbo.GetItem('{Credentials}') b on a.ID = b.ID
                    ";
        }

        protected override List<entities.Arquivo> ConvertData(List<Dictionary<string, object>> data)
        {
            // A row without a content type still yields an object, because ToDefault supplies
            // "plain/text".
            var enumerable =
                data.Select(item => new entities.Arquivo
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Codigo = item.GetValue("Codigo").ToString(),
                    Nome = item.GetValue("Nome").ToString(),
                    Descricao = item.GetValue("Descricao").ToString(),
                    Ativo = item.GetValue("Ativo").ToBoolean(),
                    TipoConteudo = item.GetValue("TipoConteudo").ToString().ToDefault("plain/text"),
                    Tamanho = item.GetValue("Tamanho").ToInt32(),
                    DataModificacao = item.GetValue("DataModificacao").ToDateTime(),
                    Url = item.GetValue("Url").ToString(),
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid()
                    },
                    ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                    ModificadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("ModificadoPor.ID").ToGuid()
                    },
                });
            return enumerable.ToList();
        }

        public string QueryAll(string chaves, entities.Arquivo filtro)
        {
            var result = Query;

            var where = BuildPartialWhereBase(filtro);
            where += BuildChavesWhereBase(new[] { "Nome", "Codigo", "coalesce(Descricao, '')", "coalesce(TipoConteudo, '')" }, chaves);

            if (filtro != null)
            {
                if (filtro.TipoConteudo.ToHasValue())
                    where += " and [TipoConteudo] like '" + filtro.TipoConteudo.ToSqlString(true) + "'";
            }


            // Every filter fragment starts with " and ", so Substring(5) drops the first one: "
            // and [X] = 1" becomes "[X] = 1". Wrapping the query lets the filters use the view's
            // column names.
            if (where.ToHasValue()) result = "select * from (" + result + ") as sw where " + where.Substring(5);

            return result;
        }

        public string GetContentBase64(Guid id)
        {
            var query = $"select ContentBase64 from [file] where ID = '{id}'";

            var result = Command.ExecuteScalar(query).ToString();
            return result;
        }

        public List<entities.Arquivo> GetAll(string chaves, entities.Arquivo filtro)
        {
            var query = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(query);
            var items = ConvertData(data);
            return items;
        }

        public List<entities.Arquivo> GetAll(string chaves, entities.Arquivo filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);

            // With no sort expression, the newest modification comes first.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var items = ConvertData(data);
            return items;
        }

        public int Count(string chaves, entities.Arquivo filtro)
        {
            var query = QueryAll(chaves, filtro);
            // Counts over the same filtered query, so the count matches what GetAll returns.
            query = "select count(0) from (" + query + ") sc";

            var count = Command.ExecuteScalar(query).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(entities.Arquivo entity)
        {
            base.BuildSaveCommand(entity);

            var item = CommandBuilder.AddTableFragment("File", ChangeKind);
            // Nulls are replaced on the caller's entity itself, before any column is added.
            entity.TipoConteudo = entity.TipoConteudo ?? string.Empty;
            entity.Tamanho = entity.Tamanho ?? 0;
            entity.DataModificacao = entity.DataModificacao ?? DateTime.Now;
            entity.Base64 = entity.Base64 ?? string.Empty;
            entity.ThumbBase64 = entity.ThumbBase64 ?? string.Empty;

            item.DataQuery.AddColumnItem("ID", entity.ID, true);
            item.DataQuery.AddColumnItem("Length", entity.Tamanho);
            item.DataQuery.AddColumnItem("ContentType", entity.TipoConteudo);
            // On an update, an empty Base64 leaves the stored content unchanged. On an add it is
            // always written, as an empty string if null.
            if (ChangeKind == ChangeKind.Add || entity.Base64.ToHasValue()) item.DataQuery.AddColumnItem("ContentBase64", entity.Base64);
            if (ChangeKind == ChangeKind.Add || entity.ThumbBase64.ToHasValue()) item.DataQuery.AddColumnItem("ThumbBase64", entity.ThumbBase64);
            item.DataQuery.AddColumnItem("IconBase64", string.Empty);
            item.DataQuery.AddColumnItem("LastWriteTime", entity.DataModificacao);
            item.DataQuery.AddColumnItem("ThumbLength", 0);
            item.DataQuery.AddColumnItem("IconLength", 0);
            item.DataQuery.AddColumnItem("IsSystemObject", false);
            item.DataQuery.AddColumnItem("Url", entity.Url);

            item.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
