/*
 * Reads and writes inventory headers. On the read side, GetQuery supplies the base SQL and
 * QueryAll adds an optional filter. The result runs through Command, and ConvertData turns each
 * row dictionary into an entities.Inventario. GetAll, Count and GroupAll all build their SQL
 * through QueryAll, so a change to the filter affects listing, counting and grouping alike. On the
 * write side, BuildSaveCommand settles insert or update and fills a missing code on insert. It
 * then adds a table fragment to the shared CommandBuilder and passes each item on to
 * ItemInventario, which in turn passes on its positions. GenerateRomaneioAjusteInventario and
 * Cancel each run a single statement by inventory id.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Inventory header accessor bound to the Inventario class descriptor, owning the item and
    /// adjustment-item accessors that share its command builder.
    /// </summary>
    public class Inventario : BaseObject<entities.Inventario>
    {
        /// <summary>
        /// The children get the same builder and sync provider instances, so fragments added while
        /// saving items land in the same builder as the header's fragment.
        /// </summary>
        public Inventario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, data.Classe.Default.Inventario)
        {
            ItemInventario = new ItemInventario(commandBuilder, syncTaskProvider);
            ItemAjusteInventario = new ItemAjusteInventario(commandBuilder, syncTaskProvider);
        }

        /// <summary>
        /// The base constructor runs first and sets CommandBuilder and SyncTaskProvider, so the
        /// child accessors can be built from those properties here.
        /// </summary>
        public Inventario()
            : base(data.Classe.Default.Inventario)
        {
            ItemInventario = new ItemInventario(this.CommandBuilder, this.SyncTaskProvider);
            ItemAjusteInventario = new ItemAjusteInventario(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Rows come from CINVENTARIO and are limited to the IDs returned by dbo.GetItem for the
        /// current Credentials value, which is formatted into the SQL text.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CINVENTARIO] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);
        }

        /// <summary>
        /// Each row dictionary is mapped by column name, and dotted names such as
        /// "Filial.Empresa.ID" fill nested objects. Nested entities carry only the few columns the
        /// row provides, and the two Romaneio objects are created even when their ID columns are
        /// empty. AjustadoEm is the one date read as nullable.
        /// </summary>
        protected override List<entities.Inventario> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = from item in data
                        select new entities.Inventario()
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
                            ChaveExterna = item.GetValue("ChaveExterna").ToString(),

                            Classe = new entities.Classe() { ID = item.GetValue("ID").ToGuid() },

                            Filial = new entities.Filial()
                            {
                                CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                                Empresa = new entities.Empresa()
                                {
                                    ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                                    Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                                    Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                                    CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString()
                                }
                            },
                            Quantidade = item.GetValue("Quantidade").ToInt32(),
                            Emissao = item.GetValue("Emissao").ToDateTime(),
                            IndicaTodosProdutos = item.GetValue("IndicaTodosProdutos").ToBoolean(),
                            IndicaAjustado = item.GetValue("IndicaAjustado").ToBoolean(),
                            IndicaEncerrado = item.GetValue("IndicaEncerrado").ToBoolean(),
                            AjustadoEm = item.GetValue("AjustadoEm").ToDateTimeNullable(),
                            RomaneioAjusteEntrada = new entities.Romaneio()
                            {
                                ID = item.GetValue("RomaneioAjusteEntrada.ID").ToGuid(),
                                Codigo = item.GetValue("RomaneioAjusteEntrada.Codigo").ToString(),
                                Nome = item.GetValue("RomaneioAjusteEntrada.Nome").ToString()
                            },
                            RomaneioAjusteSaida = new entities.Romaneio()
                            {
                                ID = item.GetValue("RomaneioAjusteSaida.ID").ToGuid(),
                                Codigo = item.GetValue("RomaneioAjusteSaida.Codigo").ToString(),
                                Nome = item.GetValue("RomaneioAjusteSaida.Nome").ToString()
                            },
                            Local = item.GetValue("Local").ToString(),
                            Departamento = item.GetValue("Departamento").ToString(),
                            Responsavel = item.GetValue("Responsavel").ToString()
                        };

            return query.ToList();
        }

        /// <summary>
        /// Each filter field that is set appends one " and ..." fragment. Substring(5) then strips
        /// the leading " and ", which is five characters. For example, Codigo "A1" with Ativo true
        /// gives "[Codigo] like ... and [Ativo] = 'True'", and the base query is wrapped as derived
        /// table sw. Bracketed dotted names refer to columns of the base query.
        /// </summary>
        public string QueryAll(string chaves, entities.Inventario filtro, entities.Inventario filtroDe, entities.Inventario filtroAte)
        {
            var query = this.GetQuery();
            var where = string.Empty;

            // The free-text key is matched against Codigo, Nome and Descricao joined together. A
            // null Descricao is replaced by '' so that the joined value does not become null.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(@" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                // Guid.Empty means no ID filter.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(@" and [ID] = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += string.Format(@" and [Codigo] like '{0}'", filtro.Codigo.ToSqlWildcard());

                // Ativo is nullable: null skips the filter, while false still filters. The bool is
                // formatted as 'True' or 'False', which SQL Server converts for a bit comparison.
                if (filtro.Ativo.HasValue)
                    where += string.Format(@" and [Ativo] = '{0}'", filtro.Ativo.Value);

                if (!string.IsNullOrWhiteSpace(filtro.ChaveExterna))
                    where += string.Format(@" and [ChaveExterna] like '{0}'", filtro.ChaveExterna.ToSqlWildcard());


                if (filtro.IndicaTodosProdutos.HasValue)
                    where += string.Format(@" and [IndicaTodosProdutos] = '{0}'", filtro.IndicaTodosProdutos.Value);

                if (filtro.IndicaAjustado.HasValue)
                    where += string.Format(@" and [IndicaAjustado] = '{0}'", filtro.IndicaAjustado.Value);

                if (filtro.IndicaEncerrado.HasValue)
                    where += string.Format(@" and [IndicaEncerrado] = '{0}'", filtro.IndicaEncerrado.Value);

                if (filtro.RomaneioAjusteEntrada != null)
                {
                    // ToNullIfEmpty turns an empty Guid into null, so an empty ID adds no
                    // condition.
                    if (filtro.RomaneioAjusteEntrada.ID.ToNullIfEmpty().HasValue)
                        where += string.Format(@" and [RomaneioAjusteEntrada.ID] = '{0}'", filtro.RomaneioAjusteEntrada.ID);

                    if (filtro.RomaneioAjusteEntrada.Codigo.ToHasValue())
                        where += string.Format(@" and [RomaneioAjusteEntrada.Codigo] like '{0}'", filtro.RomaneioAjusteEntrada.Codigo.ToSqlWildcard());

                    // The Nome filters add '%' after the wildcard-converted text, while the Codigo
                    // filters use the converted text as it is.
                    if (filtro.RomaneioAjusteEntrada.Nome.ToHasValue())
                        where += string.Format(@" and [RomaneioAjusteEntrada.Nome] like '{0}%'", filtro.RomaneioAjusteEntrada.Nome.ToSqlWildcard());
                }

                if (filtro.RomaneioAjusteSaida != null)
                {
                    if (filtro.RomaneioAjusteSaida.ID.ToNullIfEmpty().HasValue)
                        where += string.Format(@" and [RomaneioAjusteSaida.ID] = '{0}'", filtro.RomaneioAjusteSaida.ID);

                    if (filtro.RomaneioAjusteSaida.Codigo.ToHasValue())
                        where += string.Format(@" and [RomaneioAjusteSaida.Codigo] like '{0}'", filtro.RomaneioAjusteSaida.Codigo.ToSqlWildcard());

                    if (filtro.RomaneioAjusteSaida.Nome.ToHasValue())
                        where += string.Format(@" and [RomaneioAjusteSaida.Nome] like '{0}%'", filtro.RomaneioAjusteSaida.Nome.ToSqlWildcard());
                }

                // Only positive quantities filter, so zero cannot be used to select zero-quantity
                // inventories.
                if (filtro.Quantidade > 0)
                    where += string.Format(@" and [Quantidade] = '{0}'", filtro.Quantidade);

                if (filtro.Filial != null)
                {
                    if (filtro.Filial.CodigoLoja.ToHasValue())
                        where += string.Format(@" and [Filial.CodigoLoja] like '{0}%'", filtro.Filial.CodigoLoja.ToSqlWildcard());

                    if (filtro.Filial.Empresa != null)
                    {
                        if (filtro.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                            where += string.Format(@" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);

                        if (filtro.Filial.Empresa.Codigo.ToHasValue())
                            where += string.Format(@" and [Filial.Empresa.Codigo] like '{0}'", filtro.Filial.Empresa.Codigo.ToSqlWildcard());

                        if (filtro.Filial.Empresa.Nome.ToHasValue())
                            where += string.Format(@" and [Filial.Empresa.Nome] like '{0}%'", filtro.Filial.Empresa.Nome.ToSqlWildcard());
                    }
                }
            }

            // With no conditions, the base query is returned without wrapping.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format(@"select * from ({0}) sw where {1}", query, where.Substring(5));

            return query;
        }

        /// <summary>
        /// Runs the whole filtered query without paging.
        /// </summary>
        public List<entities.Inventario> GetAll(string chaves, entities.Inventario filtro, entities.Inventario filtroDe, entities.Inventario filtroAte)
        {
            var queryWhere = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(queryWhere);
            var list = ConvertData(data);
            return list;
        }

        /// <summary>
        /// ToDefault supplies "ModificadoEm desc" as the sort when none is given, and skip and take
        /// page the filtered rows.
        /// </summary>
        public List<entities.Inventario> GetAll(string chaves, entities.Inventario filtro, entities.Inventario filtroDe, entities.Inventario filtroAte, string sortExpression, int skip, int take)
        {
            var queryWhere = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(queryWhere, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var list = ConvertData(data);
            return list;
        }

        public int Count(string chaves, entities.Inventario filtro, entities.Inventario filtroDe, entities.Inventario filtroAte)
        {
            var queryWhere = QueryAll(chaves, filtro, filtroDe, filtroAte);

            // The filtered query becomes derived table sc, so the count applies the same
            // conditions as GetAll.
            queryWhere = string.Format(@"select count(0) from ({0}) sc", queryWhere);
            var count = Command.ExecuteScalar(queryWhere).ToInt32();
            return count;
        }

        /// <summary>
        /// ChangeKind must be set first, because the code generation, the base save and
        /// AddTableFragment all depend on it.
        /// </summary>
        public override void BuildSaveCommand(entities.Inventario entity)
        {
            this.ChangeKind = this.GetChangeKindFor(entity);

            if (this.ChangeKind == ChangeKind.Insert)
            {
                // A code is generated only on insert and only when none is given. The prefix is
                // the company code trimmed, plus "R". For example, " 01 " gives "01R". If Filial
                // or Empresa is null, the null string plus "R" leaves just "R".
                if (!entity.Codigo.ToHasValue())
                    entity.Codigo = data.Classe.GetNewCodigo(entity.Filial?.Empresa?.Codigo?.Trim() + "R", data.Classe.Default.Inventario.ID);
            }
            // The base save runs after code generation, so it receives the entity with Codigo
            // already filled.
            base.BuildSaveCommand(entity);

            var tfc = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            tfc.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Optional references are written only when their object exists, and then an empty
            // Guid is stored as null. When the object itself is null, the column is left out of
            // the fragment.
            if (entity.Filial?.Empresa != null) tfc.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.RomaneioAjusteEntrada != null) tfc.DataQuery.AddColumnItem("StockAdjustInID", entity.RomaneioAjusteEntrada.ID.ToNullIfEmpty());
            if (entity.RomaneioAjusteSaida != null) tfc.DataQuery.AddColumnItem("StockAdjustOutID", entity.RomaneioAjusteSaida.ID.ToNullIfEmpty());
            tfc.DataQuery.AddColumnItem("Date", entity.Emissao);
            tfc.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade);
            tfc.DataQuery.AddColumnItem("AllProducts", entity.IndicaTodosProdutos);
            tfc.DataQuery.AddColumnItem("Checked", entity.IndicaEncerrado);
            tfc.DataQuery.AddColumnItem("DateofAdjustment", entity.AjustadoEm);
            tfc.DataQuery.AddColumnItem("IsAdjusted", entity.IndicaAjustado);
            tfc.DataQuery.AddColumnItem("LocalName", entity.Local);
            tfc.DataQuery.AddColumnItem("DepartmentName", entity.Departamento);
            tfc.DataQuery.AddColumnItem("ResponsibleName", entity.Responsavel);

            // The update targets the row whose ID matches the entity.
            tfc.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Itens counts as no items. Each item gets its back-reference before saving,
            // because ItemInventario writes InventoryID from item.Inventario.ID.
            foreach (var item in entity.Itens ?? new List<entities.ItemInventario>())
            {
                item.Inventario = entity;
                this.ItemInventario.BuildSaveCommand(item);
            }
        }

        /* MÉTODOS ADICIONAIS */

        public void GenerateRomaneioAjusteInventario(Guid id)
        {
            // Runs the stored procedure dbo.GenerateRomaneioAjusteInventario with the inventory id
            // as its only argument.
            string sql = string.Format(@"
                exec dbo.GenerateRomaneioAjusteInventario '{0}'
                ", id);
            this.Command.ExecuteNonQuery(sql);
        }

        public void Cancel(Guid id)
        {
            // Writes straight to the Inventory table, bypassing BuildSaveCommand. It sets the
            // columns that BuildSaveCommand maps from IndicaEncerrado (true), IndicaAjustado
            // (false) and AjustadoEm (null).
            string sql = string.Format(@"
                update [Inventory] set 
                    Checked = 1, 
                    IsAdjusted = 0, 
                    DateofAdjustment = null 
                    where ID = '{0}'
                ", id);
            this.Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Accessors used to save child rows, and public so callers can query items directly.
        /// </summary>
        public ItemInventario ItemInventario { get; set; }
        public ItemAjusteInventario ItemAjusteInventario { get; set; }

        /// <summary>
        /// Applies the same filter as GetAll, then hands the filtered SQL to the base GroupAll with
        /// its last argument null.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.Inventario filtro, entities.Inventario filtroDe, entities.Inventario filtroAte,
           string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var queryWhere = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var items = GroupAll(queryWhere, expressoes, agrupamentos, ordem, null);
            return items;
        }
    }
}
