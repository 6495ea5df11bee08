/*
 * Maps consumer feedback between SQL Server and entity objects. Rows come back with dotted column
 * names and are rebuilt into feedback entities with nested client, seller, business unit, CRM
 * campaign and product objects. QueryAll builds one filtered SQL string, which the filtered GetAll
 * overloads and Count wrap, so listing and counting share the same filter rules. Saving is
 * insert-only: GetChangeKindFor fills in a missing ID and picks Insert, and BuildSaveCommand adds
 * the insert's column values after the base class has built its part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ralmelio.entities;

namespace ralmelio.data
{
    public class FeedbackConsumidor : Base<entities.FeedbackConsumidor>
    {
        /// <summary>
        /// The full constructor passes "ConsumerFeedback" to the base as the table name. The
        /// parameterless one chains to it with a new SQLCommandBuilder and a NullSyncTaskProvider.
        /// </summary>
        public FeedbackConsumidor(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ConsumerFeedback", commandBuilder, syncTaskProvider) { } public FeedbackConsumidor() : this(new SQLCommandBuilder(), new NullSyncTaskProvider()) { }

        protected override string GetQuery()
        {
            // The source's columns carry dotted names such as "Cliente.Contato.ID", which
            // ConvertData and QueryAll refer to in brackets.
            var sql = @"select a.*
	                from [CFeedbackConsumidor] a
                ";

            return sql;
        }

        protected override List<entities.FeedbackConsumidor> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row dictionary becomes one entity, and every nested object is always
            // constructed, so Vendedor or Produto is non-null even when the row has no seller or
            // product. Text fields use ?.ToString(), so a null column gives a null string. A
            // column missing from a row makes the Dictionary indexer throw KeyNotFoundException.
            var result = data.Select(item => new entities.FeedbackConsumidor
            {
                ID = item["ID"].ToGuid(),
                Cliente = new Cliente
                {
                    Contato = new entities.Contato
                    {
                        ID = item["Cliente.Contato.ID"].ToGuid(),
                        Codigo = item["Cliente.Contato.Codigo"]?.ToString(),
                        Nome = item["Cliente.Contato.Nome"]?.ToString(),
                        CPF = item["Cliente.Contato.CPF"]?.ToString(),
                    },
                    NivelAvaliacao = item["Cliente.NivelAvaliacao"].ToInt32Nullable(),
                },
                Vendedor = new Vendedor
                {
                    Contato = new entities.Contato
                    {
                        ID = item["Vendedor.Contato.ID"].ToGuid(),
                        Codigo = item["Vendedor.Contato.Codigo"]?.ToString(),
                        Nome = item["Vendedor.Contato.Nome"]?.ToString(),
                        CPF = item["Vendedor.Contato.CPF"]?.ToString(),
                    },
                    NivelAvaliacao = item["Vendedor.NivelAvaliacao"].ToInt32Nullable(),
                },
                Filial = new Filial
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item["Filial.Empresa.ID"].ToGuid(),
                        Codigo = item["Filial.Empresa.Codigo"]?.ToString(),
                        Nome = item["Filial.Empresa.Nome"]?.ToString(),
                        CNPJ = item["Filial.Empresa.CNPJ"]?.ToString(),
                    },
                    NivelAvaliacao = item["Filial.NivelAvaliacao"].ToInt32Nullable(),
                },
                CampanhaCRM = new entities.CampanhaCRM
                {
                    ID = item["CampanhaCRM.ID"].ToGuid(),
                    Codigo = item["CampanhaCRM.Codigo"]?.ToString(),
                    Nome = item["CampanhaCRM.Nome"]?.ToString(),
                    NivelAvaliacao = item["CampanhaCRM.NivelAvaliacao"].ToInt32Nullable(),
                },
                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString(),
                    NivelAvaliacao = item["Produto.NivelAvaliacao"].ToInt32Nullable(),
                },
                Comentario = item["Comentario"]?.ToString(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto)
        {
            var sqlQuery = this.Query;
            // Every filter starts with " and " (five characters), and the Substring(5) below
            // removes the first one. For example, if only clienteID is set, the result is "where
            // [Cliente.Contato.ID] = '...'".
            var sqlWhere = string.Empty;
            // Each column is wrapped in coalesce because in SQL Server, adding a NULL to a string
            // makes the whole sum NULL, which would hide rows whose other fields still match. The
            // combined text of comment, client name and CPF is matched with LIKE against the key
            // from ToSqlSearchKey.
            if (!string.IsNullOrWhiteSpace(chaves))
                sqlWhere += $" and coalesce([Comentario], '') + coalesce([Cliente.Contato.Nome], '') + coalesce([Cliente.Contato.CPF], '') like '{chaves.ToSqlSearchKey()}'";
            if (!string.IsNullOrWhiteSpace(chavesVendedor))
                sqlWhere += $" and coalesce([Vendedor.Contato.Nome], '') + coalesce([Vendedor.Contato.CPF], '') like '{chavesVendedor.ToSqlSearchKey()}'";
            if (!string.IsNullOrWhiteSpace(chavesFilial))
                sqlWhere += $" and coalesce([Filial.Empresa.Nome], '') + coalesce([Filial.Empresa.CNPJ], '') like '{chavesFilial.ToSqlSearchKey()}'";
            if (!string.IsNullOrWhiteSpace(chavesCampanhaCRM))
                sqlWhere += $" and coalesce([CampanhaCRM.Nome], '') like '{chavesCampanhaCRM.ToSqlSearchKey()}'";
            if (!string.IsNullOrWhiteSpace(chavesProduto))
                sqlWhere += $" and coalesce([Produto.Codigo], '') + coalesce([Produto.Nome], '') like '{chavesProduto.ToSqlSearchKey()}'";
            // The nullable Guid is written in its default hyphenated text form inside quotes. Each
            // ID filter is added independently, so several IDs must all match.
            if (clienteID.HasValue)
                sqlWhere += $" and [Cliente.Contato.ID] = '{clienteID}'";
            if (vendedorID.HasValue)
                sqlWhere += $" and [Vendedor.Contato.ID] = '{vendedorID}'";
            if (filialID.HasValue)
                sqlWhere += $" and [Filial.Empresa.ID] = '{filialID}'";
            if (campanhaCRMID.HasValue)
                sqlWhere += $" and [CampanhaCRM.ID] = '{campanhaCRMID}'";
            if (produtoID.HasValue)
                sqlWhere += $" and [Produto.ID] = '{produtoID}'";
            // The indica flags test whether a relation is present. True keeps rows with a seller
            // ID, false keeps rows without one, and null adds no clause. Setting vendedorID
            // together with indicaVendedor false can match nothing.
            if (indicaVendedor.HasValue)
                sqlWhere += $" and [Vendedor.Contato.ID] {(indicaVendedor.Value ? "is not null" : "is null")}";
            if (indicaFilial.HasValue)
                sqlWhere += $" and [Filial.Empresa.ID] {(indicaFilial.Value ? "is not null" : "is null")}";
            if (indicaCampanhaCRM.HasValue)
                sqlWhere += $" and [CampanhaCRM.ID] {(indicaCampanhaCRM.Value ? "is not null" : "is null")}";
            if (indicaProduto.HasValue)
                sqlWhere += $" and [Produto.ID] {(indicaProduto.Value ? "is not null" : "is null")}";

            // Wrapping the base query as the derived table sw lets the WHERE clause use the inner
            // select's dotted column names. With no filters, the base query is returned unchanged.
            if (!string.IsNullOrWhiteSpace(sqlWhere)) sqlQuery = $"select * from ({sqlQuery}) as sw where {sqlWhere.Substring(5)}";

            return sqlQuery;
        }

        public override List<entities.FeedbackConsumidor> GetAll(string sortExpression = "CriadoEm desc", int skip = 0, int take = 200)
        {
            // The sort expression goes through ToDefault with "CriadoEm desc" as the fallback, so
            // the default order is newest first.
            var result = base.GetAll(sortExpression: sortExpression.ToDefault("CriadoEm desc"), skip: skip, take: take);
            return result;
        }
        public List<entities.FeedbackConsumidor> GetAll(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto)
        {
            // This overload runs the filtered query with no sort, skip or take, so it returns
            // every matching row in whatever order the server gives.
            var sqlQuery = QueryAll(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto);
            var data = Command.ExecuteReader(sqlQuery);
            var result = ConvertData(data);

            return result;
        }
        public List<entities.FeedbackConsumidor> GetAll(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto, string sortExpression, int skip, int take)
        {
            var sqlQuery = QueryAll(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto);
            // The paged overload uses the same filtered SQL and passes sorting and paging to
            // ExecuteReader, with "CriadoEm desc" as the sort fallback.
            var data = Command.ExecuteReader(sqlQuery, sortExpression: sortExpression.ToDefault("CriadoEm desc"), skip: skip, take: take);
            var result = ConvertData(data);

            return result;
        }

        public int Count(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto)
        {
            // Counting over the same QueryAll text keeps the total consistent with what the
            // filtered GetAll overloads return. ToInt32(0) supplies 0 as the fallback value.
            var sql = $"select count(0) from ({QueryAll(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto)}) sc";
            int result = Command.ExecuteScalar(sql).ToInt32(0);

            return result;
        }

        public override void BuildSaveCommand(entities.FeedbackConsumidor entity)
        {
            // The base implementation runs first, and the table fragment for this.TableName is
            // added afterwards using the current ChangeKind.
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator commandToTable = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);
            commandToTable.DataQuery.AddColumnItem("ID", entity.ID, true);
            // CustomerID reads entity.Cliente.Contato.ID with no null checks, so the client and
            // its contact must be set. The other relations use ?. and pass null when absent.
            commandToTable.DataQuery.AddColumnItem("CustomerID", entity.Cliente.Contato.ID);
            commandToTable.DataQuery.AddColumnItem("SellerID", entity?.Vendedor?.Contato?.ID);
            commandToTable.DataQuery.AddColumnItem("BusinessUnitID", entity?.Filial?.Empresa?.ID);
            commandToTable.DataQuery.AddColumnItem("CRMCampaignID", entity?.CampanhaCRM?.ID);
            commandToTable.DataQuery.AddColumnItem("ProductID", entity?.Produto?.ID);
            commandToTable.DataQuery.AddColumnItem("Comment", entity.Comentario);
            // The entity's CriadoEm is not written. CreatedOn receives the text "GETDATE()"
            // flagged with isPartOfTheCommand.
            commandToTable.DataQuery.AddColumnItem("CreatedOn", "GETDATE()", isPrimaryKey: false, isPartOfTheCommand: true);
            // The ID condition ties the generated command to the row whose key is the entity's ID.
            commandToTable.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        protected override ChangeKind GetChangeKindFor(entities.FeedbackConsumidor item)
        {
            // An empty ID is replaced on the passed entity itself, so the caller sees the
            // generated key after saving. Insert is always returned, so this path never produces
            // an update, even for an entity whose ID already exists.
            if (item.ID == Guid.Empty) item.ID = Guid.NewGuid();
            return ChangeKind.Insert;
        }
    }
}
