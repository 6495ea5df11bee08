/*
 * Reads consumer reviews from the [CAvaliacaoConsumidor] view into entity objects and writes new
 * reviews to the ConsumerReview table. Reads start from GetQuery's plain select, which QueryAll
 * wraps in an optional filter; GetAll and Count run that text through Command, and ConvertData
 * turns each row dictionary into the review subtype matching whichever target ID the row carries.
 * Saving lets the base class prepare the command before the common columns are added, and a
 * visitor over the entity adds the columns for its subtype. Every save is classified as an add.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class AvaliacaoConsumidor : Base<entities.AvaliacaoConsumidor>
    {

        /// <summary>
        /// "ConsumerReview" is handed to the base class and comes back as TableName when the save
        /// command is built.
        /// </summary>
        public AvaliacaoConsumidor(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ConsumerReview", commandBuilder, syncTaskProvider)
        {

        }

        public AvaliacaoConsumidor() : this(new SQLCommandBuilder(), new NullSyncTaskProvider())
        {

        }

        #region Query simples, que retornar todos os registros
        protected override string GetQuery()
        {
            return @"select a.*
	                from [CAvaliacaoConsumidor] a
                ";
        }

        protected override List<entities.AvaliacaoConsumidor> ConvertData(List<Dictionary<string, object>> data)
        {
            var entity = data.Select(item =>
                {
                    entities.AvaliacaoConsumidor ret = null;
                    // The checks run in a fixed order (seller, CRM campaign, branch, product), so
                    // a row with several target IDs becomes the first matching subtype, and a row
                    // with none of the four yields a null entry in the returned list.
                    if (item["Vendedor.ID"] != null)
                    {
                        var avaliacao = new entities.AvaliacaoVendedor();
                        avaliacao.Vendedor.Contato = new entities.Contato()
                        {
                            ID = item["Vendedor.ID"].ToGuid(),
                            Codigo = item["Vendedor.Codigo"]?.ToString(),
                            Nome = item["Vendedor.Nome"]?.ToString()
                        };
                        ret = avaliacao;
                    }
                    else if (item["CampanhaCRM.ID"] != null)
                    {

                        var avaliacao = new entities.AvaliacaoCampanhaCRM();
                        avaliacao.CampanhaCRM = new entities.CampanhaCRM()
                        {
                            ID = item["CampanhaCRM.ID"].ToGuid(),
                            Codigo = item["CampanhaCRM.Codigo"]?.ToString(),
                            Nome = item["CampanhaCRM.Nome"]?.ToString()
                        };
                        ret = avaliacao;
                    }
                    else if (item["Filial.ID"] != null)
                    {

                        var avaliacao = new entities.AvaliacaoFilial();
                        // The branch ID, code and name are stored on the branch's Empresa object,
                        // not on the Filial itself.
                        avaliacao.Filial = new entities.Filial()
                        {
                            Empresa = new entities.Empresa()
                            {
                                ID = item["Filial.ID"].ToGuid(),
                                Codigo = item["Filial.Codigo"]?.ToString(),
                                Nome = item["Filial.Nome"]?.ToString()
                            }
                        };
                        ret = avaliacao;
                    }
                    else if (item["Produto.ID"] != null)
                    {

                        var avaliacao = new entities.AvaliacaoProduto();
                        avaliacao.Produto = new entities.Produto()
                        {
                            ID = item["Produto.ID"].ToGuid(),
                            Codigo = item["Produto.Codigo"]?.ToString(),
                            Nome = item["Produto.Nome"]?.ToString()
                        };
                        ret = avaliacao;
                    }

                    // Shared fields are filled only after a subtype was chosen, so they are never
                    // written to a null reference.
                    if(ret != null)
                    {
                        ret.ID = item["ID"].ToGuid();

                        ret.Cliente.Contato.ID = item["Cliente.ID"].ToGuid();
                        ret.Cliente.Contato.Codigo = item["Cliente.Codigo"]?.ToString();
                        ret.Cliente.Contato.Nome = item["Cliente.Nome"]?.ToString();

                        // Avaliacao.Nulo is the fallback value given to ToEnum for the Avaliacao
                        // column.
                        ret.Avaliacao = item["Avaliacao"].ToEnum(entities.Avaliacao.Nulo);
                        ret.CriadoEm = item["CriadoEm"].ToDateTime();
                    }

                    return ret;
                }).ToList();

            return entity;
        }

        public string QueryAll(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao)
        {
            var query = Query;
            var where = string.Empty;

            // Each filter adds a clause starting with " and ", and bracketed names such as
            // [Cliente.ID] match the dotted column names the view exposes.
            if (clienteID != null)
                where += string.Format(" and [Cliente.ID] = '{0}'", clienteID.Value);

            if (vendedorID != null)
                where += string.Format(" and [Vendedor.ID] = '{0}'", vendedorID.Value);

            if (filialID != null)
                where += string.Format(" and [Filial.ID] = '{0}'", filialID.Value);

            if (campanhaCRMID != null)
                where += string.Format(" and [CampanhaCRM.ID] = '{0}'", campanhaCRMID.Value);

            if (produtoID != null)
                where += string.Format(" and [Produto.ID] = '{0}'", produtoID.Value);

            if (avaliacao != null)
                where += string.Format(" and [Avaliacao] = '{0}'", (int)avaliacao.Value);

            // Substring(5) drops the leading " and "; with only a client ID, the text " and
            // [Cliente.ID] = '…'" becomes "[Cliente.ID] = '…'" and is applied to the base query
            // wrapped as the derived table sw. With no filters the base query is returned
            // unchanged.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format(@"select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public List<entities.AvaliacaoConsumidor> GetAll(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao)
        {
            var query = QueryAll(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao);
            var list = Command.ExecuteReader(query);
            return ConvertData(list);
        }

        public List<entities.AvaliacaoConsumidor> GetAll(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao, string sortExpression, int skip, int take)
        {
            var query = QueryAll(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao);
            // ToDefault is given "CriadoEm desc" as the fallback sort expression; skip and take
            // are passed on for paging.
            var list = Command.ExecuteReader(query, sortExpression.ToDefault("CriadoEm desc"), skip, take);
            return ConvertData(list);
        }

        public int Count(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao)
        {
            // The filtered query is wrapped as derived table sc so the count covers exactly the
            // rows GetAll would return.
            string query = string.Format(@"select count(0) from ({0}) sc", QueryAll(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao));
            return Command.ExecuteScalar(query).ToInt32();
        }
        #endregion

        public override void BuildSaveCommand(entities.AvaliacaoConsumidor entity)

        {
            // The base call comes first, before TableName and ChangeKind are read to create the
            // table fragment.
            base.BuildSaveCommand(entity);

            var query = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            query.DataQuery.AddColumnItem("ID", entity.ID, true);
            query.DataQuery.AddColumnItem("Review", (int?)entity.Avaliacao);
            query.DataQuery.AddColumnItem("CustomerID", entity.Cliente.Contato.ID);
            // The entity's CriadoEm is not written here; CreatedOn is given the text GETDATE(),
            // with the two extra flags set to false and true.
            query.DataQuery.AddColumnItem("CreatedOn", "GETDATE()", false, true);

            // Accept hands the visitor this same fragment, so the columns that depend on the
            // concrete review subtype end up in the same command.
            var visitor = new TableFragmentAvaliacaoConsumidorVisitor(query);
            entity.Accept(visitor);

            query.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        protected override ChangeKind GetChangeKindFor(entities.AvaliacaoConsumidor item)
        {
            // Every review, whatever its state, is saved with ChangeKind.Add.
            return ChangeKind.Add;
        }
    }
}
