using System;
using System.Collections.Generic;
using System.Linq;
using entities = ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Boards are read only through dbo.GetItem for the current Credentials. QueryAll, Count and
    /// GroupAll all build on that base query, so the same visibility applies to them.
    /// </summary>
    public class Quadro : BaseObject<entities.Quadro>
    {
        #region Constructor

        public Quadro(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Quadro)
        {
        }

        public Quadro()
            : base(Classe.Default.Quadro)
        {
        }

        #endregion

        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                        from [CQuadro] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", this.Credentials);
        }

        protected override List<entities.Quadro> ConvertData(List<Dictionary<string, object>> data)
        {
            //retorno
            var arr = data.Select(item => new entities.Quadro
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario() { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario() { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                Classe = new entities.Classe { ID = item.GetValue("Classe.ID").ToGuid() },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
            }).ToList();

            return arr;
        }

        /// <summary>
        /// Searching the concatenation of code, name and description lets a key match across field
        /// boundaries. coalesce turns a null Descricao into empty text, because one null operand
        /// would make the whole expression null and drop the row.
        /// </summary>
        public string QueryAll(string chaves, entities.Quadro filtro, entities.Quadro filtroDe, entities.Quadro filtroAte, List<entities.Quadro> filtroEm)
        {
            //variaveis
            var sb = this.Query;

            //montagem do sql
            var w = string.Empty;

            //busca textual
            if (!string.IsNullOrWhiteSpace(chaves))
                w += $@" and 
                    (Codigo + Nome + coalesce(Descricao, '')
                    like '{chaves.ToSqlSearchKey()}')";

            //filtro
            if (filtro != null)
            {
                // Range and list filters are applied only when filtro is not null. Each fragment
                // must start with " and ", since the first such prefix is removed below.
                w += this.BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm?.Select(a => (entities.Base)a).ToList());
            }

            // Dropping five characters strips the leading " and ", e.g. " and Ativo = 1" becomes
            // "Ativo = 1". Without conditions the query stays unwrapped.
            if (!string.IsNullOrWhiteSpace(w)) sb = string.Concat("select * from (", sb, ") as sw where ", w.Substring(5));

            return sb;
        }

        public override List<entities.Quadro> GetAll(string sortExpression, int skip, int take)
        {
            // An empty sort falls back to ModificadoEm descending.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.Quadro> GetAll(string chaves = null,
            entities.Quadro filtro = null,
            entities.Quadro filtroDe = null,
            entities.Quadro filtroAte = null,
            List<entities.Quadro> filtroEm = null)
        {
            //montagem do sql
            var sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            //execução
            var data = this.Command.ExecuteReader(sql);

            //retorno
            var entities = ConvertData(data);
            return entities;
        }

        /// <summary>
        /// With defaults this pages from row 0 and takes 20.
        /// </summary>
        public List<entities.Quadro> GetAll(string chaves = null,
            entities.Quadro filtro = null,
            entities.Quadro filtroDe = null,
            entities.Quadro filtroAte = null,
            List<entities.Quadro> filtroEm = null,
            string sortExpression = null, int skip = 0, int take = 20)
        {
            //montagem do sql
            var sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            //execução
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            //retorno
            var entities = ConvertData(data);
            return entities;
        }

        /// <summary>
        /// The derived table alias sc is required by SQL Server for the count.
        /// </summary>
        public int Count(string chaves = null,
            entities.Quadro filtro = null,
            entities.Quadro filtroDe = null,
            entities.Quadro filtroAte = null,
            List<entities.Quadro> filtroEm = null)
        {
            //montagem do sql
            var sql = $@"select count(0) from ({this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm)}) sc";

            //execução
            var count = this.Command.ExecuteScalar(sql).ToInt32(0);

            return count;
        }

        /// <summary>
        /// Only the ID goes into this table fragment. The where item ties the change to that ID.
        /// </summary>
        public override void BuildSaveCommand(entities.Quadro entity)
        {
            base.BuildSaveCommand(entity);
            var fragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            fragment.DataQuery
                .AddColumnItem("ID", entity.ID, true);

            fragment.DataQuery
                .AddWhereItem(new PairColumnValue("ID", entity.ID));
        }

        public List<Dictionary<string, object>> GroupAll(string chaves = null,
            entities.Quadro filtro = null,
            entities.Quadro filtroDe = null,
            entities.Quadro filtroAte = null,
            List<entities.Quadro> filtroEm = null,
            String[] expressoes = null, String[] agrupamentos = null, string[] ordem = null)
        {
            var sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var grupos = base.GroupAll(sql, expressoes, agrupamentos, ordem);
            return grupos;
        }
    }
}
