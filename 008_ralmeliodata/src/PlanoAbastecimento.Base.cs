/*
 * Reads and writes supply plans through SQL text built at run time. Reads go from QueryAll, which
 * wraps the base query in an outer filtered select, to GetAll or Count, which run it through
 * Command and map each row dictionary with ConvertData. Writes go through BuildSaveCommand, which
 * adds fragments to the shared CommandBuilder: the plan row, then a delete of the plan's item rows
 * and one insert per item, so the item list is replaced on every save. SaveByExternalKey looks up
 * an existing plan by code and store code before saving, and Delete queues removal of the item
 * rows before the base delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class PlanoAbastecimento : BaseObject<entities.PlanoAbastecimento>
    {
        private readonly ItemPlanoAbastecimento _itemPlanoAbastecimento = null;
        /// <summary>
        /// Both constructors create this with the CommandBuilder and SyncTaskProvider this instance
        /// holds, so its fragments are added to the same builder as the plan's.
        /// </summary>
        public ItemPlanoAbastecimento ItemPlanoAbastecimento { get; set; }



        public PlanoAbastecimento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.PlanoAbastecimento)
        {
            ItemPlanoAbastecimento = new ItemPlanoAbastecimento(CommandBuilder, SyncTaskProvider);
        }

        public PlanoAbastecimento() : base(Classe.Default.PlanoAbastecimento)
        {
            ItemPlanoAbastecimento = new ItemPlanoAbastecimento(CommandBuilder, SyncTaskProvider);
        }

        #region Funções específicas para este tipo de entidade

        protected override string GetQuery()
        {
            // The join with dbo.GetItem, fed with Credentials, keeps only the plan IDs that
            // function returns for the current credentials; every query built by QueryAll and
            // Count starts from this text.
            return $@"
                select a.*
                    from [CPlanoAbastecimento] a 
                        join dbo.GetItem('{Credentials}') b on a.ID = b.ID
                ";
        }

        protected override List<entities.PlanoAbastecimento> ConvertData(List<Dictionary<string, object>> data)
        {

            // Filial takes its ID, Codigo and Nome from the Filial.Empresa.* columns, so Filial
            // and its Empresa carry the same values and only CodigoLoja comes from a branch
            // column. TotalQtty is read from the QuantidadeProdutos column, and numeric fields use
            // 0 when the value is missing.
            var list = data.Select(item => new entities.PlanoAbastecimento()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                TotalQtty = item["QuantidadeProdutos"].ToDouble(0),
                Filial = new entities.Filial()
                {
                    ID = item["Filial.Empresa.ID"].ToGuid(),
                    Codigo = item["Filial.Empresa.Codigo"]?.ToString(),
                    Nome = item["Filial.Empresa.Nome"]?.ToString(),
                    CodigoLoja = item["Filial.CodigoLoja"]?.ToString(),
                    Empresa = new entities.Empresa()
                    {
                        ID = item["Filial.Empresa.ID"].ToGuid(),
                        Codigo = item["Filial.Empresa.Codigo"]?.ToString(),
                        Nome = item["Filial.Empresa.Nome"]?.ToString(),
                    }
                }


            }).ToList();



            return list;
        }

        #region QueryAll
        /// <summary>
        /// Each condition is appended with a leading " and ", and Substring(5) strips the first
        /// one. For example, a company ID alone gives " and [Filial.Empresa.ID] = '...'", which
        /// becomes "select * from (base) as sw where [Filial.Empresa.ID] = '...'".
        /// </summary>
        public string QueryAll(string chaves, entities.PlanoAbastecimento filtro, entities.PlanoAbastecimento filtroDe, entities.PlanoAbastecimento filtroAte)
        {
            string _result = Query;

            string _where = string.Empty;

            // The search key is matched against the code, name and description joined into one
            // string, so a hit in any of the three counts.
            if (!string.IsNullOrWhiteSpace(chaves)) _where += $" and (Codigo + Nome + Descricao like '{chaves.ToSqlSearchKey()}')";

            if (filtro != null)
            {
                if (filtro.Filial != null)
                {
                    // The null-conditional access skips this test when Empresa is null, and an
                    // empty Guid adds no condition.
                    if (filtro.Filial.Empresa?.ID != null && filtro.Filial.Empresa?.ID != System.Guid.Empty) _where += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Codigo)) _where += string.Format(" and [Filial.Empresa.Codigo] = '{0}'", filtro.Filial.Empresa.Codigo.Replace("'", "''"));
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Nome)) _where += string.Format(" and [Filial.Empresa.Nome] like '{0}'", filtro.Filial.Empresa.Nome.ToSqlSearchKey());
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja)) _where += string.Format(" and [Filial.CodigoLoja] like '{0}'", filtro.Filial.CodigoLoja.ToSqlSearchKey());
                }
            }

            // With no conditions the base query is returned unwrapped, so GetAll and Count see all
            // rows allowed by the credentials.
            if (!string.IsNullOrWhiteSpace(_where)) _result = $"select * from ({_result}) as sw where {_where.Substring(5)}";
            return _result;
        }
        #endregion


        #region GetAll
        /// <summary>
        /// Pesquisa uma lista pelo parâmetro filtro
        /// </summary>
        /// <param name="filtro">Entidade usada para pesquisa</param>	
        /// <param name="sortExpression">Campos a ordenação da pesquisa</param>
        /// <param name="skip">Qtde de registros a pular na paginação</param>
        /// <param name="take">Qtde de registros a retornar na paginação</param>
        /// <returns>Lista de Plano de Abastecimento da Pesquisa</returns>
        public List<entities.PlanoAbastecimento> GetAll(string chaves, entities.PlanoAbastecimento filtro, string sortExpression, int skip, int take)
        {
            // Only filtro and chaves shape this query. sortExpression.ToDefault supplies
            // "ModificadoEm desc" as the default order for paging.
            string _sql = QueryAll(chaves, filtro, null, null);

            var _data = Command.ExecuteReader(_sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(_data);
            return result;
        }

        public List<entities.PlanoAbastecimento> GetAll(string chaves, entities.PlanoAbastecimento filtro, entities.PlanoAbastecimento filtroDe, entities.PlanoAbastecimento filtroAte)
        {
            string _sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var _data = Command.ExecuteReader(_sql);
            var result = ConvertData(_data);
            return result;
        }


        public List<entities.PlanoAbastecimento> GetAll(string chaves, entities.PlanoAbastecimento filtro, entities.PlanoAbastecimento filtroDe, entities.PlanoAbastecimento filtroAte, string sortExpression, int skip, int take)
        {
            string _sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var _data = Command.ExecuteReader(_sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(_data);
            return result;
        }
        #endregion


        public int Count(string chaves, entities.PlanoAbastecimento filtro, entities.PlanoAbastecimento filtroDe, entities.PlanoAbastecimento filtroAte)
        {

            // Wrapping the filtered query in a derived table counts exactly the rows GetAll would
            // page through, without any ordering or paging.
            string _sql = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte)}) sc";

            int _data = Command.ExecuteScalar(_sql).ToInt32();
            return _data;
        }



        /// <summary>
        /// Entity.Filial must not be null here, because its CodigoLoja is read. A null Codigo or
        /// CodigoLoja becomes an empty string in the comparison. When a row with the same code and
        /// store code exists, its ID is copied onto the entity and the save runs as an Update;
        /// otherwise it is an Insert with the entity's own ID.
        /// </summary>
        public entities.PlanoAbastecimento SaveByExternalKey(entities.PlanoAbastecimento entity)
        {
            //Salva por referencia externa
            var changeKind = entities.ChangeKind.Insert;
            //Procura pelo código e pela loja; se já existir, marca para atualizar
            string _sql = @"
                select top 1 a.ID
                    from CPlanoAbastecimento a (nolock)
                    where a.Codigo = '" + entity.Codigo?.Replace("'", "''") + @"' 
                        and a.[Filial.CodigoLoja] = '" + entity.Filial.CodigoLoja?.Replace("'", "''") + "'";
            var exists = Command.ExecuteScalar(_sql).ToGuidNullable();
            if (exists != null)
            {
                changeKind = entities.ChangeKind.Update;
                entity.ID = exists.Value;
            }
            return Save(entity, changeKind);
        }


        #endregion Funções específicas para este tipo de entidade


        public override void BuildSaveCommand(entities.PlanoAbastecimento entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);



            table.DataQuery.AddColumnItem("ID", entity.ID);
            // When Filial is set, its Empresa must also be set. BusinessUnitId is left out of the
            // fragment when Filial is null.
            if (entity.Filial != null) table.DataQuery.AddColumnItem("BusinessUnitId", entity.Filial.Empresa.ID);

            //Contabiliza a quantidade de itens do plano (no caso de reenvio, a contabilização será correta)
            int QuantidadeProdutos = 0;
            // TotalQtty is recounted from the list on every save, so resending a plan stores the
            // current item count; a null list stores 0.
            if (entity.Itens != null) QuantidadeProdutos = entity.Itens.Count;

            table.DataQuery.AddColumnItem("TotalQtty", QuantidadeProdutos);

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);


            //Exclui os itens do plano de reposição e reinsere da lista
            CommandBuilder.AddConstantFragment($"delete SupplyPlanItem where SupplyPlanID = '{entity.ID}' ");
            // The delete fragment above is queued even when Itens is null, so saving a plan
            // without a list removes all of its stored items.
            if (entity.Itens != null)
            {
                foreach (var item in entity.Itens)
                {
                    // Items without an ID get a new Guid written back into the item object, so the
                    // caller can see the key that was inserted.
                    if (item.ID == Guid.Empty) item.ID = System.Guid.NewGuid();

                    // Every item becomes a new Insert fragment added after the delete, so the rows
                    // are written in list order and removed items do not remain.
                    var detalhe = CommandBuilder.AddTableFragment("SupplyPlanItem", entities.ChangeKind.Insert);

                    detalhe.DataQuery.AddColumnItem("ID", item.ID, true);
                    detalhe.DataQuery.AddColumnItem("ProductID", item.Produto.ID);
                    detalhe.DataQuery.AddColumnItem("SupplyPlanID", entity.ID);
                    detalhe.DataQuery.AddColumnItem("IdealStock", item.EstoqueIdeal);
                    detalhe.DataQuery.AddColumnItem("CriticalStock", item.EstoqueCritico);

                    detalhe.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
                }
            }


        }

        /// <summary>
        /// Get is used only to check that the plan exists. Its item rows are queued for deletion
        /// only when it is found, and base.Delete runs in either case.
        /// </summary>
        public override void Delete(Guid id)
        {
            var item = Get(id);
            if (item != null)
            {
                var sqlDeleteItens = $"delete from SupplyPlanItem where SupplyPlanID = '{id.ToString()}'";
                CommandBuilder.AddConstantFragment(sqlDeleteItens);
            }
            base.Delete(id);
        }




    }

}
