namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ralmelio.entities;
    using static ralmelio.data.Classe;

    /// <summary>
    /// Interação com o banco de dados para a entidade Grupo de composição de imposto.
    /// </summary>
    public class GrupoComposicaoImposto : BaseObject<entities.GrupoComposicaoImposto>
    {
        public GrupoComposicaoImposto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.GrupoComposicaoImposto)
        {
        }

        public GrupoComposicaoImposto()
            : base(Default.GrupoComposicaoImposto)
        {
        }

        /// <summary>
        /// Retorna a query que irá trazer o objeto com suas principais propriedades carregada.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CGrupoComposicaoImposto] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);
        }

        /// <summary>
        /// Converte os dados do banco para os objetos.
        /// </summary>
        protected override List<entities.GrupoComposicaoImposto> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new entities.GrupoComposicaoImposto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario
                {
                    ID = item["CriadoPor.ID"].ToGuid(),
                },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item["ModificadoPor.ID"].ToGuid(),
                },
            }).ToList();

            return retorno;
        }

        /// <summary>
        /// Builds the list query. Conditions are joined with AND. With no keys and a null filter,
        /// the base query comes back unwrapped.
        /// </summary>
        public string QueryAll(string chaves, entities.GrupoComposicaoImposto filtro)
        {
            string query = Query;
            string where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                // A bool formats as 'True' or 'False', which SQL Server converts to bit when
                // comparing.
                if (filtro.Ativo != null)
                    where += string.Format(" and [Ativo] = '{0}'", filtro.Ativo.Value);

                // Guid.Empty means no ID filter.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += string.Format(" and [Codigo] like '{0}%'", filtro.Codigo.Replace("'", "''"));

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += string.Format(" and [Nome] like '{0}%'", filtro.Nome.Replace("'", "''"));
            }

            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public override List<ralmelio.entities.GrupoComposicaoImposto> GetAll(string sortExpression, int skip, int take)
        {
            // Default sort left-pads Codigo with zeros to 8 characters so numeric codes sort by
            // value: "12" becomes "00000012" and comes before "00000100". Codes longer than 8 keep
            // only their last 8 characters.
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }

        public List<ralmelio.entities.GrupoComposicaoImposto> GetAll(string chaves, ralmelio.entities.GrupoComposicaoImposto filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var entity = ConvertData(data);
            return entity;
        }

        public List<ralmelio.entities.GrupoComposicaoImposto> GetAll(string chaves, ralmelio.entities.GrupoComposicaoImposto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
            var entity = ConvertData(data);
            return entity;
        }

        public int Count(string chaves, ralmelio.entities.GrupoComposicaoImposto filtro)
        {
            // Counts over the same filtered query that GetAll uses, so the total matches the rows
            // that can be paged.
            var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro));
            var count = Command.ExecuteScalar(query).ToInt32(0);
            return count;
        }

        public List<entities.ComposticaoImposto> GetComposticaoImpostoByGrupo(Guid grupoComposicaoID)
        {
            var query = string.Format("select * from ccomposicaoimposto where [criterios.grupocomposicaoimposto.ID] = '{0}'", grupoComposicaoID);
            var data = Command.ExecuteReader(query);
            var entity = data.Select(item => new entities.ComposticaoImposto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Deleted = false,
            }).ToList();
            return entity;
        }

        public List<entities.Produto> GetProdutoByGrupo(Guid grupoComposicaoID)
        {
            var query = string.Format("select * from cproduto where  [fisco.grupocomposicaoimposto.ID] = '{0}'", grupoComposicaoID);
            var data = Command.ExecuteReader(query);
            var entity = data.Select(item => new entities.Produto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Deleted = false,
            }).ToList();
            return entity;
        }

        /// <summary>
        /// Constroi o comando que irá salvar o registro.
        /// </summary>
        public override void BuildSaveCommand(entities.GrupoComposicaoImposto entity)
        {
            base.BuildSaveCommand(entity);

            #region Entidade Master

            var master = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            master.DataQuery.AddColumnItem("ID", entity.ID, true);
            master.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            #endregion

            #region mesclando Produtos

            if (entity.Produtos != null)
            {
                // A Deleted item unlinks the product by nulling its group. Any other item is
                // linked to this group. A null list leaves the links as they are.
                foreach (var produto in entity.Produtos)
                {
                    if (produto.Deleted)
                        CommandBuilder.AddConstantFragment(string.Format("update product set taxcompositiongroupid = null where id = '{0}'", produto.ID));
                    else
                        CommandBuilder.AddConstantFragment(string.Format("update product set taxcompositiongroupid = '{0}' where id = '{1}'", entity.ID, produto.ID));
                }
            }

            if (entity.ComposicoesImposto != null)
            {
                // Same link/unlink rule as for products, applied to tax compositions.
                foreach (var composicao in entity.ComposicoesImposto)
                {
                    if (composicao.Deleted)
                        CommandBuilder.AddConstantFragment(string.Format("update taxcomposition set [criteriataxcompositiongroupid] = null where id = '{0}'", composicao.ID));
                    else
                        CommandBuilder.AddConstantFragment(string.Format("update taxcomposition set [criteriataxcompositiongroupid] = '{0}' where id = '{1}'", entity.ID, composicao.ID));
                }
            }
            #endregion
        } 
    }
}
