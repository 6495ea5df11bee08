/*
 * Reads, searches, counts and saves stock movement headers, and can cancel a movement. Reads start
 * from [CRomaneio] (nolock) joined with dbo.GetItem on Credentials, and QueryAll wraps that select
 * with optional free-text, exact-match and range conditions that GetAll and Count share. Saving
 * writes a header fragment into the shared CommandBuilder, then passes each item to the owned
 * ItemRomaneio accessor, which in turn passes positions to its own accessor, so one builder
 * collects header, item and position fragments. AdjustEstoque and CancelRomaneio do not use the
 * builder; they run SQL at once through Command.
 */
namespace ralmelio.data
{
    using System.Collections.Generic;
    using System.Linq;
    using entities;

    public class Romaneio : BaseObject<entities.Romaneio>
    {
        /// <summary>
        /// Both constructors build ItemRomaneio over this.CommandBuilder after the base
        /// constructor, so item fragments are added to the same builder as the header.
        /// </summary>
        public Romaneio(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.Romaneio) { this.ItemRomaneio = new ItemRomaneio(this.CommandBuilder, base.SyncTaskProvider); }
        public Romaneio() : base(Classe.Default.Romaneio) { this.ItemRomaneio = new ItemRomaneio(this.CommandBuilder, base.SyncTaskProvider); }
        virtual public ItemRomaneio ItemRomaneio { get; set; }

        protected override string GetQuery()
        {
            return $@"
                select 
                    a.*
                    from [CRomaneio] a (nolock) 
                        join dbo.GetItem('{this.Credentials}') ai on a.ID = ai.ID
                ";
        }

        /// <summary>
        /// Status and Tipo go through ToEnum with RomaneioStatus.Aberto and
        /// IndicadorTipoMovimentacao.Entrada as its second argument. Filial is filled only through
        /// its Empresa, and CriadoPor and ModificadoPor carry only an ID.
        /// </summary>
        protected override List<entities.Romaneio> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.Romaneio()
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                Filial = new entities.Filial { Empresa = new entities.Empresa { ID = item.GetValue("Filial.Empresa.ID").ToGuid(), Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(), Nome = item.GetValue("Filial.Empresa.Nome").ToString() } },
                Status = item.GetValue("Status").ToEnum(RomaneioStatus.Aberto),
                TabelaPreco = new entities.TabelaPreco { ID = item.GetValue("TabelaPreco.ID").ToGuid(), Codigo = item.GetValue("TabelaPreco.Codigo").ToString() },
                TipoEntradaSaida = new entities.TipoEntradaSaida { ID = item.GetValue("TipoEntradaSaida.ID").ToGuid(), Codigo = item.GetValue("TipoEntradaSaida.Codigo").ToString() },
                Emissao = item.GetValue("Emissao").ToDateTime(),
                Tipo = item.GetValue("Tipo").ToEnum(IndicadorTipoMovimentacao.Entrada),
                Quantidade = item.GetValue("Quantidade").ToDouble(),
                CodigoOrigem = item.GetValue("CodigoOrigem").ToString()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Public so callers can get the SQL text itself; every condition is appended with a
        /// leading " and " that Substring(5) later removes from the first one.
        /// </summary>
        public string QueryAll(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte)
        {
            var query = Query;

            var where = string.Empty;

            // In SQL Server, concatenating NULL normally yields NULL, so coalesce keeps a null
            // Descricao or Empresa name from blanking the whole search string; the pattern comes
            // from ToSqlSearchKey.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Filial.Empresa.Nome], '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.Ativo.HasValue)
                    where += $" and [Ativo] = '{filtro.Ativo.Value}'";
                if (filtro.Tipo.HasValue)
                    where += $" and [Tipo] = '{(int)filtro.Tipo.Value}'";
                // Codigo and Empresa.Codigo are exact matches; doubling single quotes keeps a
                // value such as O'Neil a valid literal, 'O''Neil'.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += " and [Codigo] = '" + filtro.Codigo.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Filial?.Empresa?.Codigo))
                    where += " and [Filial.Empresa.Codigo] = '" + filtro.Filial?.Empresa?.Codigo?.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Filial?.Empresa?.Nome))
                    where += " and [Filial.Empresa.Nome] like '" + filtro.Filial?.Empresa?.Nome.ToSqlSearchKey() + "'";
            }

            // filtroDe gives inclusive lower bounds and filtroAte inclusive upper bounds, each
            // optional on its own; filtroDe.Quantidade 10 and filtroAte.Quantidade 20 add
            // [Quantidade] >= and [Quantidade] <= conditions.
            if (filtroDe != null)
            {
                if (filtroDe.Emissao.HasValue)
                    where += " and [Emissao] >= '" + filtroDe.Emissao.Value.ToSqlString() + "'";
                if (filtroDe.Quantidade.HasValue)
                    where += " and [Quantidade] >= '" + filtroDe.Quantidade.Value.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.Quantidade.HasValue)
                    where += " and [Quantidade] <= '" + filtroAte.Quantidade.Value.ToSqlString() + "'";
                if (filtroAte.Emissao.HasValue)
                    where += " and [Emissao] <= '" + filtroAte.Emissao.Value.ToSqlString() + "'";
            }

            if (!string.IsNullOrWhiteSpace(where))
                query = $"select * from ({query}) as sw where " + where.Substring(5);

            return query;
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query);
            var result = this.ConvertData(data);

            return result;
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = this.ConvertData(data);

            return result;
        }

        /// <summary>
        /// Counts over the same QueryAll text, so the total agrees with the unpaged GetAll for
        /// equal arguments.
        /// </summary>
        public int Count(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte)
        {
            var query = "select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";

            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        /// <summary>
        /// Tipo.Value and Status.Value throw InvalidOperationException when those are null.
        /// PriceTableID and MovementTypeID are added only when their objects exist, with empty IDs
        /// turned into null by ToNullIfEmpty, and a null TipoOrigem is written as 0.
        /// </summary>
        public override void BuildSaveCommand(entities.Romaneio entity)
        {
            base.BuildSaveCommand(entity);

            var item = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            item.DataQuery.AddColumnItem("ID", entity.ID, true);
            item.DataQuery.AddColumnItem("Date", entity.Emissao.ToSqlString());
            item.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade.GetValueOrDefault().ToSqlString());
            item.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);
            if (entity.TabelaPreco != null)
                item.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco?.ID.ToNullIfEmpty());
            item.DataQuery.AddColumnItem("OriginTypeCode", (int)entity.TipoOrigem.GetValueOrDefault());
            if (entity.TipoEntradaSaida != null)
                item.DataQuery.AddColumnItem("MovementTypeID", entity.TipoEntradaSaida?.ID.ToNullIfEmpty());
            item.DataQuery.AddColumnItem("StatusCode", (int)entity.Status.Value);
            // A movement without Filial or Filial.Empresa is rejected here, after the fragment was
            // already added to CommandBuilder and partly filled with the columns above.
            if (entity.Filial?.Empresa == null || entity.Filial.Empresa == null)
                throw new System.Exception("Necessário definir uma filial para romaneio.");
            item.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial?.Empresa?.ID);
            item.DataQuery.AddColumnItem("OriginCode", entity.CodigoOrigem);
            item.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Itens list is treated as empty; each item's Romaneio is set to this header
            // before its fragment is built.
            foreach (var subEntity in entity.Itens ?? new List<entities.ItemRomaneio>())
            {
                subEntity.Romaneio = entity;
                this.ItemRomaneio.BuildSaveCommand(subEntity);
            }
        }

        /// <summary>
        /// Runs the stock adjustment procedure for one movement at once through Command, outside
        /// the CommandBuilder batch.
        /// </summary>
        public void AdjustEstoque(System.Guid romaneioID)
        {
            this.Command.ExecuteNonQuery($"exec [dbo].[AdjustEstoqueRomaneio]'{romaneioID}'");
        }

        /// <summary>
        /// Zeroes SKU quantities, then item Qtty and Total, then header TotalQtty and Total with
        /// Date set to GETDATE(), and finally runs AdjustEstoqueRomaneio, so the procedure sees the
        /// zeroed figures. Each UPDATE inner-joins StockIO, StockIOItem and StockIOSKU, so only
        /// movements with at least one item that has at least one SKU row are changed.
        /// </summary>
        internal void CancelRomaneio(System.Guid id)
        {
            var queryRomaneio = $@"
                        UPDATE A 
	                        SET A.[Date] = GETDATE(), A.TotalQtty = 0, A.Total = 0
                        FROM StockIO A
	                        INNER JOIN StockIOItem B on A.ID = B.StockIOID
	                        INNER JOIN StockIOSKU  C on B.ID = C.StockIOItemID
                        WHERE A.ID = '{id}'";

            var queryItem = $@"
                        UPDATE B
	                        SET B.Qtty = 0, B.Total = 0
                        FROM StockIO A
	                        INNER JOIN StockIOItem B on A.ID = B.StockIOID
	                        INNER JOIN StockIOSKU  C on B.ID = C.StockIOItemID
                        WHERE A.ID = '{id}'";

            var queryPosicao = $@"
                        UPDATE C 
	                        SET C.Qtty = 0
                        FROM StockIO A
	                        INNER JOIN StockIOItem B on A.ID = B.StockIOID
	                        INNER JOIN StockIOSKU  C on B.ID = C.StockIOItemID
                        WHERE A.ID = '{id}'";

            var execRomaneio = $"exec dbo.AdjustEstoqueRomaneio '{id}'";

            this.Command.ExecuteReader(queryPosicao);
            this.Command.ExecuteReader(queryItem);
            this.Command.ExecuteReader(queryRomaneio);
            this.Command.ExecuteReader(execRomaneio);
        }
    }
}
