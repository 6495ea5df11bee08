/*
 * Reads and writes Lookbook records in the same way as Look. GetQuery limits [CLookbook] rows to
 * the IDs that dbo.GetItem returns for the current Credentials. QueryAll adds optional filters on
 * the lookbook and on its brand (Marca) and collection (Colecao). ConvertData maps the flat dotted
 * columns into nested entities. An owned Look instance serves this lookbook's look queries, and
 * saves queue a single table fragment on the CommandBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classe = ralmelio.data.Classe.Default;

namespace ralmelio.data
{
    public class Lookbook : BaseObject<entities.Lookbook>
    {

        #region Constructors
        /// <summary>
        /// Look accessor built from this object's CommandBuilder and SyncTaskProvider. It is
        /// public, so callers can also reach the Look methods through it.
        /// </summary>
        public readonly Look _look;

        public Lookbook(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(
                  commandBuilder: commandBuilder,
                  syncTaskProvider: syncTaskProvider,
                  classe: data.Classe.Default.Lookbook)
        {
            // This must run after the base constructor, because it reads the CommandBuilder and
            // SyncTaskProvider properties the base sets.
            this._look = new Look(CommandBuilder, SyncTaskProvider);
        }

        public Lookbook()
            : base(data.Classe.Default.Lookbook)
        {
            this._look = new Look(CommandBuilder, SyncTaskProvider);
        }
        #endregion

        protected override string GetQuery()
        {
            string query = string.Format
            (
                @"
                select a.*
                    from [CLookbook] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ",
                Credentials
            );

            return query;
        }

        protected override List<entities.Lookbook> ConvertData(List<Dictionary<string, object>> data)
        {
            // Marca and Colecao are filled only with the ID, Codigo and Nome columns of this row,
            // not loaded in full.
            var result = data.Select(item => new entities.Lookbook()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario()
                {
                    ID = item["CriadoPor.ID"].ToGuid()
                }
                ,
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario()
                {
                    ID = item["ModificadoPor.ID"].ToGuid()
                },
                Marca = new entities.Marca()
                {
                    ID = item["Marca.ID"].ToGuid(),
                    Codigo = item["Marca.Codigo"]?.ToString(),
                    Nome = item["Marca.Nome"]?.ToString()
                },
                Colecao = new entities.Colecao()
                {
                    ID = item["Colecao.ID"].ToGuid(),
                    Codigo = item["Colecao.Codigo"]?.ToString(),
                    Nome = item["Colecao.Nome"]?.ToString()
                }
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, entities.Lookbook filtro)
        {
            string query = Query;

            string where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Marca.Nome], '') + coalesce([Colecao.Nome], '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += " and [Codigo] = '" + filtro.Codigo.Replace("'", "''") + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += " and [Nome] like '" + filtro.Nome.Replace("'", "''") + "%'";

                if (filtro.Ativo.HasValue)
                    where += string.Format(" and [Ativo] = '{0}'", filtro.Ativo.Value);

                if (filtro.Marca != null)
                {
                    if (filtro.Marca.ID != Guid.Empty)
                        where += string.Format(" and [Marca.ID] = '{0}'", filtro.Marca.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Marca.Codigo))
                        where += " and [Marca.Codigo] = '" + filtro.Marca.Codigo.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Marca.Nome))
                        where += " and [Marca.Nome] like '" + filtro.Marca.Nome.Replace("'", "''") + "%'";
                }

                if (filtro.Colecao != null)
                {
                    if (filtro.Colecao.ID != Guid.Empty)
                        where += string.Format(" and [Colecao.ID] = '{0}'", filtro.Colecao.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Colecao.Codigo))
                        where += " and [Colecao.Codigo] = '" + filtro.Colecao.Codigo.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Colecao.Nome))
                        where += " and [Colecao.Nome] like '" + filtro.Colecao.Nome.Replace("'", "''") + "%'";
                }
            }


            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public List<entities.Lookbook> GetAll(string chaves, entities.Lookbook filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public List<entities.Lookbook> GetAll(string chaves, entities.Lookbook filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro);
            // "ModificadoEm desc" is passed through ToDefault as the fallback sort for this paged
            // read.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public int Count(string chaves, entities.Lookbook filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            // Counts the filtered query as a derived table, so the total matches the rows GetAll
            // would return.
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public virtual List<Dictionary<string, dynamic>> GroupAll(string chaves, entities.Lookbook filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = this.QueryAll(chaves, filtro);
            var result = GroupAll(query, expressoes, agrupamentos, ordem);

            return result;
        }

        public override void BuildSaveCommand(entities.Lookbook entity)
        {
            // The base fragments are queued before this lookbook's own table fragment, which uses
            // the same ChangeKind.
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // When Marca or Colecao is null, the column gets a null value instead of throwing.
            // Unlike Look, no Active column is written.
            table.DataQuery.AddColumnItem("BrandID", entity?.Marca?.ID);
            table.DataQuery.AddColumnItem("CollectionID", entity?.Colecao?.ID);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
        }

        public virtual entities.Look GetLook(Guid lookID)
        {
            // Fetches a single look by ID through the owned Look instance, which keeps its own
            // Credentials-based row filter.
            var result = this._look.Get(lookID);

            return result;
        }

        public virtual List<entities.Look> GetAllLook(entities.Look filtro)
        {
            // chaves is null, so only the fields set in filtro narrow the result. A null filtro
            // returns every look the base query allows.
            var result = this._look.GetAll(chaves: null, filtro: filtro);

            return result;
        }

        public virtual List<entities.Look> GetAllLook(entities.Look filtro, string sortExpression, int skip, int take)
        {
            // Paging and sorting are passed on to Look.GetAll, which falls back to "ModificadoEm
            // desc" through ToDefault.
            var result = this._look.GetAll(chaves: null, filtro: filtro, sortExpression: sortExpression, skip: skip, take: take);

            return result;
        }

        public virtual int CountLook(entities.Look filtro)
        {
            // Counts with the same filters as GetAllLook, so a paged list and its total agree.
            var result = this._look.Count(chaves: null, filtro: filtro);

            return result;
        }
    }
}
