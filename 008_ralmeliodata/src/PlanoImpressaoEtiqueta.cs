using System;
using System.Collections.Generic;
using System.Linq;
using static ralmelio.data.Classe;

namespace ralmelio.data
{
    public class PlanoImpressaoEtiqueta : BaseObject<entities.PlanoImpressaoEtiqueta>
    {
        #region Construtores

        /// <summary>
        /// Cria uma nova instância da função.
        /// </summary>
        /// <param name="commandBuilder"></param>
        /// <param name="syncTaskProvider"></param>
        public PlanoImpressaoEtiqueta(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.PlanoImpressaoEtiqueta)
        {
            // EtiquetaProduto is built on this instance's CommandBuilder and SyncTaskProvider, so
            // its commands go into the same builder.
            EtiquetaProduto = new EtiquetaProduto(CommandBuilder, SyncTaskProvider);
        }


        /// <summary>
        /// Cria uma nova instância da função.
        /// </summary>
        public PlanoImpressaoEtiqueta()
            : base(Default.PlanoImpressaoEtiqueta)
        {
            EtiquetaProduto = new EtiquetaProduto(CommandBuilder, SyncTaskProvider);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Obtém a query padrão da função.
        /// </summary>
        /// <returns></returns>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CPlanoImpressaoEtiqueta] a  
                ", Credentials);
        }

        /// <summary>
        /// Converte o dado.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override List<entities.PlanoImpressaoEtiqueta> ConvertData(List<Dictionary<string, object>> data)
        {
            // Modelo is always set to 0, whatever the row holds. Qtty is read from the
            // "Quantidade" column with 0 as the default. Status is converted with Novo given as
            // the fallback.
            var result = data.Select(
                            item => new entities.PlanoImpressaoEtiqueta
                            {
                                ID = item["ID"].ToGuid(),
                                Codigo = item["Codigo"]?.ToString(),
                                Nome = item["Nome"]?.ToString(),
                                Ativo = item["ativo"].ToBoolean(),
                                CriadoEm = item["CriadoEm"].ToDateTime(),
                                CriadoPor = new entities.Usuario()
                                {
                                    ID = item["CriadoPor.ID"].ToGuid()
                                },
                                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                                ModificadoPor = new entities.Usuario()
                                {
                                    ID = item["ModificadoPor.ID"].ToGuid()
                                },
                                Qtty = item["Quantidade"].ToInt32(0),
                                Descricao = item["Descricao"]?.ToString(),
                                Modelo = 0,
                                Impressora = new entities.Impressora
                                {
                                    ID = item["Impressora.ID"].ToGuid(),
                                    Nome = item["Impressora.Nome"]?.ToString()
                                },
                                Status = item.GetValue("Status").ToEnum(entities.StatusImpressaoEtiqueta.Novo)
                            }).ToList();

            return result;
        }

        /// <summary>
        /// Consulta todos os dados.
        /// </summary>
        /// <param name="chaves">Informação da chave a ser utilizada.</param>
        /// <param name="filtro">filtro a ser utilizado.</param>
        /// <returns></returns>
        public string QueryAll(string chaves, entities.PlanoImpressaoEtiqueta filtro)
        {
            string query = Query;
            string where = string.Empty;

            // The search key is matched against Codigo, Nome and Descricao concatenated into one
            // string.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + Descricao like '{0}')", chaves.ToSqlSearchKey());

            // The printer filter applies only when a printer with a non-empty ID is given.
            if (filtro.Impressora != null && filtro.Impressora?.ID != Guid.Empty)
                where += string.Format(" and   [Impressora.ID] = '{0}'", filtro.Impressora.ID);

            if (filtro.Status.HasValue)
                where += string.Format(" and   [status] = '{0}'", (int)filtro.Status.Value);

            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        /// <summary>
        /// Consulta todos os dados.
        /// </summary>
        /// <param name="chaves">Informação da chave a ser utilizada.</param>
        /// <param name="filtro">filtro a ser utilizado.</param>
        /// <returns></returns>
        public string QueryAll(string chaves, entities.PlanoImpressaoEtiqueta filtro, int top)
        {
            string query = Query;
            string where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + Descricao like '{0}')", chaves.ToSqlSearchKey());

            if (filtro.Impressora != null && filtro.Impressora?.ID != Guid.Empty)
                where += string.Format(" and   [Impressora.ID] = '{0}'", filtro.Impressora.ID);

            if (filtro.Status.HasValue)
                where += string.Format(" and   [status] = '{0}'", (int)filtro.Status.Value);

            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select top {2} * from ({0}) as sw where {1}", query, where.Substring(5), top);
            else
                query = string.Format("select top {1} * from ({0}) as sw", query, top);

            return query;
        }

        /// <summary>
        /// Consulta os dados utilizando a query padrão.
        /// </summary>
        /// <param name="sortExpression"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public override List<entities.PlanoImpressaoEtiqueta> GetAll(string sortExpression, int skip, int take)
        {
            // Sorts by most recent modification when no sort expression is given.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        /// <summary>
        /// Consulta todos os dados.
        /// </summary>
        /// <param name="chaves">Informação da chave a ser utilizada.</param>
        /// <param name="filtro">filtro a ser utilizado.</param>
        /// <returns></returns>
        public List<entities.PlanoImpressaoEtiqueta> GetAll(string chaves, entities.PlanoImpressaoEtiqueta filtro)
        {
            string query = QueryAll(chaves, filtro);
            List<Dictionary<string, object>> reader = Command.ExecuteReader(query);
            List<entities.PlanoImpressaoEtiqueta> result = ConvertData(reader);
            return result;
        }

        /// <summary>
        /// Consulta o primeiro plano pendente da impressora.
        /// </summary>
        /// <param name="impressoraID">Impressora a ser utilizada.</param>
        /// <returns></returns>
        public entities.PlanoImpressaoEtiqueta GetPendente(Guid impressoraID)
        {
            var filtro = new entities.PlanoImpressaoEtiqueta
            {
                Status = entities.StatusImpressaoEtiqueta.Pendente,
                Impressora = new entities.Impressora
                {
                    ID = impressoraID
                }
            };

            // A zero count returns null straight away, so callers get null when the printer has no
            // pending plan.
            var count = Count("", filtro);
            if (count == 0)
                return null;


            // Takes a single row with no ORDER BY, so the pending plan returned is whichever row
            // the database yields first.
            string query = QueryAll("", filtro, 1);
            List<Dictionary<string, object>> reader = Command.ExecuteReader(query);
            List<entities.PlanoImpressaoEtiqueta> result = ConvertData(reader);
            return result.FirstOrDefault();
        }
        /// <summary>
        /// Consulta todos os dados.
        /// </summary>
        /// <param name="chaves">Informação da chave a ser utilizada.</param>
        /// <param name="filtro">filtro a ser utilizado.</param>
        /// <param name="sortExpression">sortExpression a ser utilizado.</param>
        /// <param name="skip">skip a ser utilizado.</param>
        /// <param name="take">take a ser utilizado.</param>
        /// <returns></returns>
        public List<entities.PlanoImpressaoEtiqueta> GetAll(string chaves, entities.PlanoImpressaoEtiqueta filtro, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, filtro);
            // Filtering comes from QueryAll, while sorting and paging are applied by
            // ExecuteReader. The default order is ModificadoEm desc.
            List<Dictionary<string, object>> reader = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            List<entities.PlanoImpressaoEtiqueta> result = ConvertData(reader);
            return result;
        }

        /// <summary>
        /// Efetua a contagem da query.
        /// </summary>
        /// <param name="chaves">Chaves a serem utilizadas.</param>
        /// <param name="filtro">filtro a ser utilizado.</param>
        /// <returns></returns>
        public int Count(string chaves, entities.PlanoImpressaoEtiqueta filtro)
        {
            // The filtered query is wrapped as the derived table "sc", so the count follows the
            // same filters as QueryAll.
            string query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro));
            int result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }

        #endregion

        #region Transação

        public override void BuildDeleteCommand(entities.PlanoImpressaoEtiqueta entity)
        {
            // Deletes the printtag rows tied to the plan first, then the LabelPrintPlan row, then
            // the [object] row. All three use the same entity ID.
            string query = string.Format(@"
                         delete printtag where LabelPrintJobID = '{0}'
                            delete LabelPrintPlan where  ID = '{1}'
                            delete from [object] where ID = '{2}'", entity.ID, entity.ID, entity.ID);
            CommandBuilder.AddConstantFragment(query);
        }

        public override void BuildSaveCommand(entities.PlanoImpressaoEtiqueta entity)
        {
            base.BuildSaveCommand(entity);

            // Status defaults to Novo here, before the (int)entity.Status.Value cast below, which
            // would throw on a null status.
            if (!entity.Status.HasValue)
                entity.Status = entities.StatusImpressaoEtiqueta.Novo;

            TableCommandFragmentGenerator tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);


            if (entity.Etiquetas != null)
            {
                // Qtty is recomputed only when Etiquetas is set, with a null Quantidade counted as
                // 0. For example, quantities 3, null and 2 give 5. With Etiquetas null, the
                // caller's Qtty is kept.
                entity.Qtty = entity.Etiquetas.Sum(a => a.Quantidade.GetValueOrDefault());
            }



            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);

            tableFragment.DataQuery.AddColumnItem("Qtty", entity.Qtty);
            tableFragment.DataQuery.AddColumnItem("Status", (int)entity.Status.Value);
            tableFragment.DataQuery.AddColumnItem("Modelo", entity.Modelo);
            // The ImpressoraID column is written only when a printer with a non-empty ID is set.
            if (entity.Impressora != null && entity.Impressora.ID != Guid.Empty)
                tableFragment.DataQuery.AddColumnItem("ImpressoraID", entity.Impressora.ID);

            // This runs on every save, so the saved tags replace all previous ones. When Etiquetas
            // is null, the plan is left with no printtag rows.
            CommandBuilder.AddConstantFragment(string.Format("delete printtag where LabelPrintJobID = '{0}' ", entity.ID));


            if (entity.Etiquetas != null)
            {
                // Only tags with a quantity above zero are written. Null and zero quantities are
                // skipped.
                foreach (var item in entity.Etiquetas.Where(a => a.Quantidade > 0))
                {
                    // Each tag gets a fresh ID on every save, because its old rows were deleted
                    // above. The ID is written back onto the caller's item.
                    item.ID = Guid.NewGuid();
                    TableCommandFragmentGenerator etq = CommandBuilder.AddTableFragment("printtag", entities.ChangeKind.New);
                    etq.DataQuery.AddColumnItem("ID", item.ID, true);
                    etq.DataQuery.AddColumnItem("CodigoBarra", item.CodigoBarra);
                    etq.DataQuery.AddColumnItem("CodigoProduto", item.CodigoProduto);
                    etq.DataQuery.AddColumnItem("Cor", item.Cor);
                    etq.DataQuery.AddColumnItem("Grade", item.Grade);
                    etq.DataQuery.AddColumnItem("Preco", item.Preco);
                    etq.DataQuery.AddColumnItem("Quantidade", item.Quantidade);
                    etq.DataQuery.AddColumnItem("DescontoProduto", item.Desconto);
                    etq.DataQuery.AddColumnItem("NomeProduto", item.NomeProduto);
                    etq.DataQuery.AddColumnItem("Terminal", item.Terminal);
                    // New tags always start with StatusImpressao 0.
                    etq.DataQuery.AddColumnItem("StatusImpressao", 0);
                    etq.DataQuery.AddColumnItem("Tecido", item.TipoTecido);
                    etq.DataQuery.AddColumnItem("Dimensao", item.Dimensao);
                    etq.DataQuery.AddColumnItem("LabelPrintJobID", entity.ID);
                    etq.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }

        public void SetImpresso(Guid id, bool impresso)
        {
            // A printed plan is stored with Status 2, and one that was not printed with Status 3.
            var query = string.Format("update LabelPrintPlan set Status = {0} where id = '{1}'", impresso ? "2" : "3", id);
            Command.ExecuteNonQuery(query);
        }
        #endregion

        public EtiquetaProduto EtiquetaProduto { get; set; }
    }
}
