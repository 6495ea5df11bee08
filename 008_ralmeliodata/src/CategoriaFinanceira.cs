/*
 * Maps financial categories between the CCategoriaFinanceira data source and entity objects: it
 * builds filtered SQL text, reads rows into entities and queues save and delete commands. QueryAll
 * builds a where clause from a free-text key and four filter shapes (exact match, lower bound,
 * upper bound and value list). GetAll and Count wrap that same text to order, page or count.
 * Saving and deleting also handle child categories through a second helper that gets the same
 * command builder and sync task provider. Delete loads the children first, so their commands are
 * queued before the parent's own delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class CategoriaFinanceira : ralmelio.data.BaseObject<entities.CategoriaFinanceira>
    {
        public CategoriaFinanceira(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.CategoriaFinanceira)
        {
            // The child helper is built with the avoidRecursivity constructor, which sets no
            // helper of its own. Without it, every constructor would create another helper and
            // never stop.
            this.SubcategoriaFinanceira = new data.CategoriaFinanceira(this.CommandBuilder, this.SyncTaskProvider, avoidRecursivity: true);
        }

        public CategoriaFinanceira()
            : base(Classe.Default.CategoriaFinanceira)
        {
            // Passes whatever CommandBuilder and SyncTaskProvider the base constructor left on
            // this instance, so parent and child helpers queue into the same builder.
            this.SubcategoriaFinanceira = new data.CategoriaFinanceira(this.CommandBuilder, this.SyncTaskProvider, avoidRecursivity: true);
        }

        // construtor que determina reutilização do command builder caso já exista instanciado
        public CategoriaFinanceira(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider, bool avoidRecursivity)
            : base(commandBuilder, syncTaskProvider, Classe.Default.CategoriaFinanceira)
        {
        }

        protected override string GetQuery()
        {
            // Rows are limited to the IDs returned by dbo.GetItem, which is called with the
            // credentials formatted into the query text.
            return string.Format(
                @"
                select a.*
                    from [CCategoriaFinanceira] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", this.Credentials);
        }

        protected override List<entities.CategoriaFinanceira> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row dictionary becomes one entity. Dotted columns such as CategoriaSuperior.ID
            // become stub related objects that carry only those fields. Tipo falls back to None,
            // and IndicadorDRE stays null when no value is read.
            List<entities.CategoriaFinanceira> temp = data.Select(item => new entities.CategoriaFinanceira()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario() { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario() { ID = item["ModificadoPor.ID"].ToGuid() },
                ChaveExterna = item["ChaveExterna"].ToString(),
                Tipo = item["Tipo"].ToEnum(entities.CategoriaFinanceiraTipo.None),
                IndicaAnalitica = item["IndicaAnalitica"].ToBoolean(),
                CategoriaSuperior = new entities.CategoriaFinanceira() { ID = item["CategoriaSuperior.ID"].ToGuid(), Codigo = item["CategoriaSuperior.Codigo"].ToString(), Nome = item["CategoriaSuperior.Nome"].ToString() },
                IndicadorDRE = item.GetValue("IndicadorDRE").ToEnumNullable<entities.IndicadorDRE>()
            }).ToList();
            return temp;
        }

        public string QueryAll(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm)
        {
            // Returns SQL text, not rows. Each condition is appended with a leading " and ", and
            // the final Substring(5) cuts off the first one. For example, filtro.Tipo = 2 alone
            // gives " and Tipo = '2'", which becomes "Tipo = '2'". The base part must follow the
            // same form for that cut to be right.
            string v_result = this.Query; // base

            // primeira instrução
            string v_where = string.Empty;

            // The list is converted to the base entity type to fit BuildPartialWhereBase. A null
            // list stays null.
            List<entities.Base> subFilters = filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null;
            v_where += this.BuildPartialWhereBase(filtro, filtroDe, filtroAte, subFilters);            
            if (chaves.ToHasValue())
                v_where += " and (Codigo + Nome + coalesce(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.Tipo != null)
                    v_where += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo);
                if (filtro.IndicaAnalitica != null)
                    v_where += string.Format(" and IndicaAnalitica = '{0}'", filtro.IndicaAnalitica);
                if (filtro.CategoriaSuperior != null)
                {
                    // An empty Guid means no parent ID filter.
                    if (filtro.CategoriaSuperior.ID != Guid.Empty)
                        v_where += string.Format(" and [CategoriaSuperior.ID] = '{0}'", filtro.CategoriaSuperior.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.CategoriaSuperior.Codigo))
                        v_where += " and [CategoriaSuperior.Codigo] like '" + filtro.CategoriaSuperior.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.CategoriaSuperior.Nome))
                        v_where += " and [CategoriaSuperior.Nome] like '" + filtro.CategoriaSuperior.Nome.ToSqlWildcard() + "%'";
                }
                if (filtro.IndicadorDRE != null)
                    v_where += string.Format(" and IndicadorDRE = '{0}'", (int)filtro.IndicadorDRE);
            }

            if (filtroDe != null)
            {
                if (filtroDe.Tipo != null)
                    v_where += string.Format(" and Tipo >= '{0}'", (int)filtroDe.Tipo);
            }
            

            if (filtroAte != null)
            {
                if (filtroAte.Tipo != null)
                    v_where += string.Format(" and Tipo <= '{0}'", (int)filtroAte.Tipo);
            }

            if (filtroEm != null && filtroEm.Count > 0)
            {
                // Items without Tipo are skipped. For example, items with Tipo 1, null and 3 give
                // "Tipo in (1,3)". If no item has a Tipo, no clause is added.
                string v_valid = string.Join(",", filtroEm.Where(a => a.Tipo != null).Select(a => ((int)a.Tipo).ToString()).ToArray());
                if (v_valid.ToHasValue())
                    v_where += " and Tipo in (" + v_valid + ")";

                // IndicadorDRE values are gathered the same way, independently of Tipo.
                v_valid = string.Join(",", filtroEm.Where(a => a.IndicadorDRE != null).Select(a => ((int)a.IndicadorDRE).ToString()).ToArray());
                if (v_valid.ToHasValue())
                    v_where += " and IndicadorDRE in (" + v_valid + ")";
            }


            // organiza a query
            if (v_where.ToHasValue())
                v_result = "select * from (" + v_result + ") as sw where " + v_where.Substring(5);

            return v_result;
        }

        public virtual List<entities.CategoriaFinanceira> GetAll(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm)
        {
            // Unpaged variant that always orders by Codigo.
            string v_query = "select * from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") so order by Codigo";
            var result = this.Command.ExecuteReader(v_query);
            List<entities.CategoriaFinanceira> retorno = ConvertData(result);
            return retorno;
        }

        public virtual List<entities.CategoriaFinanceira> GetAll(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm, string sortExpression, int skip, int take)
        {
            string v_query = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Paging and sorting are passed to the command. With no sort expression, the newest
            // modifications come first.
            var result = this.Command.ExecuteReader(v_query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            List<entities.CategoriaFinanceira> retorno = ConvertData(result);
            return retorno;
        }

        public virtual int Count(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm)
        {
            // Counts over the same QueryAll text, so the count agrees with the filters GetAll
            // applies.
            string v_query = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            return this.Command.ExecuteScalar(v_query).ToInt32();
        }

        public override void BuildSaveCommand(entities.CategoriaFinanceira entity)
        {
            // The base step runs first, then this table fragment is added. The written column
            // names (IsAnalytical, TypeCode, ParentID) differ from the names read back in
            // ConvertData.
            base.BuildSaveCommand(entity);

            // cria um novo fragmento de comando
            TableCommandFragmentGenerator v_tableFragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            // adiciona os campos de sistema
            v_tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null IndicaAnalitica is stored as false.
            v_tableFragment.DataQuery.AddColumnItem("IsAnalytical", entity.IndicaAnalitica ?? false);
            v_tableFragment.DataQuery.AddColumnItem("IndicadorDRE", (int?)entity.IndicadorDRE);

            // Tipo is written only on insert, so an update never changes a category's type.
            if (entity.Tipo != null && this.ChangeKind == entities.ChangeKind.Insert)
            {
                v_tableFragment.DataQuery.AddColumnItem("TypeCode", (int)(entity.Tipo ?? 0));
            }
            if (entity.CategoriaSuperior != null)
            {
                // An empty parent ID is turned into null by ToNullIfEmpty, which clears the parent
                // link.
                v_tableFragment.DataQuery.AddColumnItem("ParentID", entity.CategoriaSuperior.ID.ToNullIfEmpty());
            }
            // The ID condition limits this fragment to the entity's own row.
            v_tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // sub-entidades
            if (this.SubcategoriaFinanceira != null)
            {
                // The child helper has no helper of its own, so this loop saves direct children
                // only. Subcategorias lists nested further down are not visited.
                foreach (var item in entity.Subcategorias ?? new List<entities.CategoriaFinanceira>())
                    this.SubcategoriaFinanceira.BuildSaveCommand(item); // salva as contas filhas
            }

        }

        public override void BuildDeleteCommand(entities.CategoriaFinanceira entity)
        {
            // The children are reloaded from the data source by parent ID, replacing whatever
            // Subcategorias held. Because this goes through GetAll, they pass the same credential
            // filter as any other read.
            entity.Subcategorias = this.GetAll(null, new entities.CategoriaFinanceira() { CategoriaSuperior = new entities.CategoriaFinanceira() { ID = entity.ID } }, null, null, null);
            // elimina as contas filhas; o helper das filhas, que não tem o seu, elimina as netas por si mesmo
            foreach (var item in entity.Subcategorias ?? new List<entities.CategoriaFinanceira>())
                (this.SubcategoriaFinanceira ?? this).BuildDeleteCommand(item);
            // remove a entidade
            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// This is null on child helpers, which is what stops the recursion in save and delete.
        /// </summary>
        public data.CategoriaFinanceira SubcategoriaFinanceira { get; set; }
    }
}
