/*
 * Reads and saves invoice line items, turning flat rows whose column names use dotted paths such
 * as "NotaFiscal.Emitente.Codigo" into nested entities and turning an entity back into column
 * values for a save. QueryAll builds a SQL string from the filter entity, GetAll and Count run it
 * through the inherited Command, and GetAll passes the rows to ConvertData. BuildSaveCommand adds
 * one table fragment for the item to the shared CommandBuilder. It then asks the
 * ImpostoItemNotaFiscal child, which shares that builder, to add the item's tax entries after it.
 */
namespace ralmelio.data
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Entities = ralmelio.entities;

    /// <summary>
    /// Data access for invoice items. It passes "InvoiceItem" as the table name to Base and keeps a
    /// child data object for the item's taxes.
    /// </summary>
    public class ItemNotaFiscal : Base<Entities.ItemNotaFiscal>
    {
        #region [ Auto Complete Code ]
        /// <summary>
        /// The child is given this object's CommandBuilder and SyncTaskProvider, so its save
        /// fragments go into the same builder as the item's own fragment.
        /// </summary>
        public ItemNotaFiscal(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base("InvoiceItem", commandBuilder, syncTaskProvider)
        {
            this.ImpostoItemNotaFiscal = new ralmelio.data.ImpostoItemNotaFiscal(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Creates the child with whatever CommandBuilder and SyncTaskProvider the base holds after
        /// its one-argument constructor runs.
        /// </summary>
        public ItemNotaFiscal()
			: base("InvoiceItem")
        {
            this.ImpostoItemNotaFiscal = new ralmelio.data.ImpostoItemNotaFiscal(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Base query for every read. The filter and count wrappers place this text inside a
        /// subquery, so it must stay a complete select with no trailing clause.
        /// </summary>
        protected override string GetQuery()
        {
            return
                @"
                select a.*
                    from [CItemNotaFiscal] a (nolock)
                ";
        }

        /// <summary>
        /// Maps each row dictionary to an entity by reading dotted column names. Nested objects
        /// (NotaFiscal, Serie, Emitente, Filial, Variante, Posicao, Unidade, Fisco and its parts,
        /// ComposicaoImposto, IBPT) are created for every row even when their columns are empty, so
        /// callers never get null for them.
        /// </summary>
        protected override List<Entities.ItemNotaFiscal> ConvertData(List<Dictionary<string, object>> data)
        {
            // Sequencia passes 0 to ToInt32 and the IBPT fields pass 0 to ToDecimal and ToSingle
            // as fallbacks. The Quantidade and price conversions use the nullable forms, so those
            // fields can stay null.
            var r =
                (from item in data
                 select new Entities.ItemNotaFiscal()
                {
                  NotaFiscal = new Entities.NotaFiscal() 
                  { 
                      ID = item.GetValue("NotaFiscal.ID").ToGuid(), 
                      
                      Codigo = item.GetValue("NotaFiscal.Codigo").ToString(),
					            
                      Serie = new Entities.SerieNF() 
                      { 
                          Codigo = item.GetValue("NotaFiscal.Serie.Codigo").ToString(),
						            }
					   ,
                       Emitente = new Entities.Empresa()
                       {
                           Codigo = item.GetValue("NotaFiscal.Emitente.Codigo").ToString(),
						   
						               ID = item.GetValue("NotaFiscal.Emitente.ID").ToGuid(), 
						   Filial = new Entities.Filial()
						   {
                               CodigoLoja = item.GetValue("NotaFiscal.Emitente.Filial.CodigoLoja").ToString(),
							   
                           }
					   },
					   
                          
                  },
                  
					   ID = item.GetValue("ID").ToGuid(), 
					   
					   Sequencia = item.GetValue("Sequencia").ToInt32(0), 
					   
                    Codigo = item.GetValue("Codigo").ToString(),
                    Nome = item.GetValue("Nome").ToString(),
                    ClassificacaoTributariaIBSCBS = item.GetValue("ClassificacaoTributariaIBSCBS").ToString(),
                    SituacaoTributariaIBSCBS = item.GetValue("SituacaoTributariaIBSCBS").ToString(),
                    Variante = new Entities.Variante() 
                    { 
                        Codigo = item.GetValue("Variante.Codigo").ToString(),
						              }
					         ,
                    Posicao = new Entities.Posicao() 
                    { 
                        Codigo = item.GetValue("Posicao.Codigo").ToString(),
						              }
					         ,
                    Referencia = item.GetValue("Referencia").ToString(),
                    Quantidade = item.GetValue("Quantidade").ToDoubleNullable(),
                    PrecoUnitario = item.GetValue("PrecoUnitario").ToDecimalNullable(),
                    DescontoUnitario = item.GetValue("DescontoUnitario").ToDecimalNullable(),
                    PrecoLiquido = item.GetValue("PrecoLiquido").ToDecimalNullable(),
                    ValorTotal = item.GetValue("ValorTotal").ToDecimalNullable(),
                    Unidade = new Entities.Unidade() 
                    { 
                        Nome = item.GetValue("Unidade.Nome").ToString(),
						              }
					         ,
                    CFOP = item.GetValue("CFOP").ToString(),
					   
                     
					   
                   Fisco = new Entities.ProdutoFisco()
                   {
                       NCM = new Entities.NCM()
                       {
                           ID = item.GetValue("Fisco.NCM.ID").ToGuid(), 
						   Codigo = item.GetValue("Fisco.NCM.Codigo").ToString(),
                           Nome = item.GetValue("Fisco.NCM.Nome").ToString(),

						               },

                       OrigemTributo = new Entities.OrigemTributo()
                       {
                           ID = item.GetValue("Fisco.OrigemTributo.ID").ToGuid(), 
						   Codigo = item.GetValue("Fisco.OrigemTributo.Codigo").ToString(),
                           Nome = item.GetValue("Fisco.OrigemTributo.Nome").ToString(),

						               },

                       SituacaoTributaria = new Entities.SituacaoTributaria()
                       {
                           ID = item.GetValue("Fisco.SituacaoTributaria.ID").ToGuid(), 
						   Codigo = item.GetValue("Fisco.SituacaoTributaria.Codigo").ToString(),
                           Nome = item.GetValue("Fisco.SituacaoTributaria.Nome").ToString(),

						               },

                       SubstituicaoTributaria = new Entities.SubstituicaoTributaria()
                       {
                           ID = item.GetValue("Fisco.SubstituicaoTributaria.ID").ToGuid(), 
						   Codigo = item.GetValue("Fisco.SubstituicaoTributaria.Codigo").ToString(),
                           Nome = item.GetValue("Fisco.SubstituicaoTributaria.Nome").ToString(),

						               },

                       GrupoFiscalProduto = new Entities.GrupoFiscalProduto()
                       {
                           ID = item.GetValue("Fisco.GrupoFiscalProduto.ID").ToGuid(), 
						   Codigo = item.GetValue("Fisco.GrupoFiscalProduto.Codigo").ToString(),
                           Nome = item.GetValue("Fisco.GrupoFiscalProduto.Nome").ToString(),

						               },

                   }
				   
                     
                      ,
                      ComposicaoImposto = new Entities.ComposticaoImposto() 
                      { 
                         ID = item.GetValue("ComposicaoImposto.ID").ToGuid(), 
						   Codigo = item.GetValue("ComposicaoImposto.Codigo").ToString(),
                           Nome = item.GetValue("ComposicaoImposto.Nome").ToString(),

						              }
					         ,

                    IBPT = new Entities.ItemNotaFiscalIBPT()
                    {
                        Valor = item.GetValue("IBPT.Valor").ToDecimal(0),
                        AliquotaNacional = item.GetValue("IBPT.AliquotaNacional").ToSingle(0),
                        AliquotaEstadual = item.GetValue("IBPT.AliquotaEstadual").ToSingle(0),
                        AliquotaMunicipal = item.GetValue("IBPT.AliquotaMunicipal").ToSingle(0)
                    },
                    Notas = item.GetValue("Notas").ToString(),
                    
                    GTIN = item.GetValue("GTIN").ToString(),
                    
                }).ToList();
            
            // The list has one entity per input row, in the same order. An empty row list gives an
            // empty list.
            return r;
        }

        /// <summary>
        /// Builds the filtered SQL from filtro. Each filled field adds a clause that starts with "
        /// and ". A null filtro, or one with no filled fields, leaves where empty, and the base
        /// query is returned unchanged.
        /// </summary>
        public string QueryAll(Entities.ItemNotaFiscal filtro, Entities.ItemNotaFiscal filtroDe, Entities.ItemNotaFiscal filtroAte, List<Entities.ItemNotaFiscal> filtroEm)
        {
            var sql = this.GetQuery();
            var where = string.Empty;

			// All of the clauses below come only from filtro.
			if (filtro != null)
			{
                // IDs and Sequencia are matched with '=' against the quoted text of the value.
                // Code fields use like without a wildcard, so they match only what the value of
                // ToSqlString(true) matches as a pattern.
                if (filtro.ID.ToHasValue()) { where += string.Format(" and [ID] = '{0}'", filtro.ID); }
                
                // Each nested block runs only when its object is not null, so a partial filter
                // such as NotaFiscal with only Codigo set adds just that one clause.
                if (filtro.NotaFiscal != null) 
                {
                   
                    if (filtro.NotaFiscal.ID.ToHasValue()) { where += string.Format(" and [NotaFiscal.ID] = '{0}'", filtro.NotaFiscal.ID); }
                   
                    if(filtro.NotaFiscal.Codigo.ToHasValue()) { where += " and [NotaFiscal.Codigo] like '" + filtro.NotaFiscal.Codigo.ToSqlString(true) + "'"; }
                   
                    if (filtro.NotaFiscal.Serie != null) 
                    {
                       
                        // Serie.ID is tested against Guid.Empty rather than with ToHasValue, so an
                        // empty Guid adds no clause.
                        if (filtro.NotaFiscal.Serie.ID != Guid.Empty) { where += string.Format(" and [NotaFiscal.Serie.ID] = '{0}'", filtro.NotaFiscal.Serie.ID); }
                       
                        if(filtro.NotaFiscal.Serie.Codigo.ToHasValue()) { where += " and [NotaFiscal.Serie.Codigo] like '" + filtro.NotaFiscal.Serie.Codigo.ToSqlString(true) + "'"; }
                       
                        // Name fields append '%' and so match by prefix. For example, Nome "Cam"
                        // gives [Nome] like 'Cam%', while Codigo "Cam" gives [Codigo] like 'Cam'.
                        if(filtro.NotaFiscal.Serie.Nome.ToHasValue()) { where += " and [NotaFiscal.Serie.Nome] like '" + filtro.NotaFiscal.Serie.Nome.ToSqlString(true) + "%'"; }
                       
                    }
                    
                }
               
                // Sequencia is nullable, so a value of 0 still filters and only null is skipped.
                if (filtro.Sequencia.HasValue) { where += string.Format(" and [Sequencia] = '{0}'", filtro.Sequencia.Value); }
                
                if(filtro.Codigo.ToHasValue()) { where += " and [Codigo] like '" + filtro.Codigo.ToSqlString(true) + "'"; }
                
                if (filtro.Variante != null) 
                {
                    
                    if(filtro.Variante.Codigo.ToHasValue()) { where += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString(true) + "'"; }
                    
                }
                
                if (filtro.Posicao != null) 
                {
                    
                    if(filtro.Posicao.Codigo.ToHasValue()) { where += " and [Posicao.Codigo] like '" + filtro.Posicao.Codigo.ToSqlString(true) + "'"; }
                    
                }
               
                if(filtro.Nome.ToHasValue()) { where += " and [Nome] like '" + filtro.Nome.ToSqlString(true) + "%'"; }
               
                if(filtro.CFOP.ToHasValue()) { where += " and [CFOP] like '" + filtro.CFOP.ToSqlString(true) + "'"; }
               
                // Fisco filters cover NCM, OrigemTributo, SituacaoTributaria and
                // SubstituicaoTributaria, each by ID, code and name prefix.
                if (filtro.Fisco != null) 
                {
                    if (filtro.Fisco.NCM != null) 
                    {
                       
                        if (filtro.Fisco.NCM.ID != Guid.Empty) { where += string.Format(" and [Fisco.NCM.ID] = '{0}'", filtro.Fisco.NCM.ID); }
                       
                        if(filtro.Fisco.NCM.Codigo.ToHasValue()) { where += " and [Fisco.NCM.Codigo] like '" + filtro.Fisco.NCM.Codigo.ToSqlString(true) + "'"; }
                       
                        if(filtro.Fisco.NCM.Nome.ToHasValue()) { where += " and [Fisco.NCM.Nome] like '" + filtro.Fisco.NCM.Nome.ToSqlString(true) + "%'"; }
                       
                    }
                    
                    if (filtro.Fisco.OrigemTributo != null) 
                    {
                       
                        if (filtro.Fisco.OrigemTributo.ID != Guid.Empty) { where += string.Format(" and [Fisco.OrigemTributo.ID] = '{0}'", filtro.Fisco.OrigemTributo.ID); }
                       
                        if(filtro.Fisco.OrigemTributo.Codigo.ToHasValue()) { where += " and [Fisco.OrigemTributo.Codigo] like '" + filtro.Fisco.OrigemTributo.Codigo.ToSqlString(true) + "'"; }
                       
                        if(filtro.Fisco.OrigemTributo.Nome.ToHasValue()) { where += " and [Fisco.OrigemTributo.Nome] like '" + filtro.Fisco.OrigemTributo.Nome.ToSqlString(true) + "%'"; }
                       
                    }
                    
                    if (filtro.Fisco.SituacaoTributaria != null) 
                    {
                       
                        if (filtro.Fisco.SituacaoTributaria.ID != Guid.Empty) { where += string.Format(" and [Fisco.SituacaoTributaria.ID] = '{0}'", filtro.Fisco.SituacaoTributaria.ID); }
                       
                        if(filtro.Fisco.SituacaoTributaria.Codigo.ToHasValue()) { where += " and [Fisco.SituacaoTributaria.Codigo] like '" + filtro.Fisco.SituacaoTributaria.Codigo.ToSqlString(true) + "'"; }
                       
                        if(filtro.Fisco.SituacaoTributaria.Nome.ToHasValue()) { where += " and [Fisco.SituacaoTributaria.Nome] like '" + filtro.Fisco.SituacaoTributaria.Nome.ToSqlString(true) + "%'"; }
                       
                    }
                    
                    if (filtro.Fisco.SubstituicaoTributaria != null) 
                    {
                       
                        if (filtro.Fisco.SubstituicaoTributaria.ID != Guid.Empty) { where += string.Format(" and [Fisco.SubstituicaoTributaria.ID] = '{0}'", filtro.Fisco.SubstituicaoTributaria.ID); }
                       
                        if(filtro.Fisco.SubstituicaoTributaria.Codigo.ToHasValue()) { where += " and [Fisco.SubstituicaoTributaria.Codigo] like '" + filtro.Fisco.SubstituicaoTributaria.Codigo.ToSqlString(true) + "'"; }
                       
                        if(filtro.Fisco.SubstituicaoTributaria.Nome.ToHasValue()) { where += " and [Fisco.SubstituicaoTributaria.Nome] like '" + filtro.Fisco.SubstituicaoTributaria.Nome.ToSqlString(true) + "%'"; }
                       
                    }
                    
                }
                
                if (filtro.ComposicaoImposto != null) 
                {
                   
                    if (filtro.ComposicaoImposto.ID != Guid.Empty) { where += string.Format(" and [ComposicaoImposto.ID] = '{0}'", filtro.ComposicaoImposto.ID); }
                   
                    if(filtro.ComposicaoImposto.Codigo.ToHasValue()) { where += " and [ComposicaoImposto.Codigo] like '" + filtro.ComposicaoImposto.Codigo.ToSqlString(true) + "'"; }
                   
                    if(filtro.ComposicaoImposto.Nome.ToHasValue()) { where += " and [ComposicaoImposto.Nome] like '" + filtro.ComposicaoImposto.Nome.ToSqlString(true) + "%'"; }
                   
                }
                
            }
            
            // Substring(5) removes the leading " and " (space, a, n, d, space) from the first
            // clause. For example, " and [ID] = 'x' and [CFOP] like '5102'" becomes "[ID] = 'x'
            // and [CFOP] like '5102'", placed after "where" on the subquery aliased sw so that the
            // bracketed dotted names refer to its columns.
            if (where.ToHasValue()) { sql = "select * from (" + sql + ") sw where " + where.Substring(5); }
			return sql;
        
        }

        /// <summary>
        /// Unpaged read. It builds the SQL, runs it through Command.ExecuteReader and converts the
        /// rows, so it returns every matching item.
        /// </summary>
        public virtual List<Entities.ItemNotaFiscal> GetAll(Entities.ItemNotaFiscal filtro, Entities.ItemNotaFiscal filtroDe, Entities.ItemNotaFiscal filtroAte, List<Entities.ItemNotaFiscal> filtroEm)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(sql);
            var convert = this.ConvertData(data);

            return convert;
        }

        /// <summary>
        /// Paged read. The same filtered SQL is passed with sortExpression, skip and take to the
        /// ExecuteReader overload, and only the rows it returns are converted.
        /// </summary>
        public virtual List<Entities.ItemNotaFiscal> GetAll(Entities.ItemNotaFiscal filtro, Entities.ItemNotaFiscal filtroDe, Entities.ItemNotaFiscal filtroAte, List<Entities.ItemNotaFiscal> filtroEm,
            string sortExpression, int skip, int take)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(sql, sortExpression, skip, take);
            var convert = this.ConvertData(data);

            return convert;
        }

        /// <summary>
        /// Counts the rows the same filter would return in GetAll, so paging totals stay in step
        /// with the pages.
        /// </summary>
        public virtual int Count(Entities.ItemNotaFiscal filtro, Entities.ItemNotaFiscal filtroDe, Entities.ItemNotaFiscal filtroAte, List<Entities.ItemNotaFiscal> filtroEm)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // The filtered query becomes a subquery aliased sc, so the count applies after the
            // where wrapper from QueryAll.
            sql = "select count(0) from (" + sql + ") sc";

            // The scalar goes through ToInt32 with 0 passed as the fallback.
            var data = this.Command.ExecuteScalar(sql).ToInt32(0);

            return data;
        }

        /// <summary>
        /// Adds the item's save fragment to the shared CommandBuilder and then the fragments for
        /// its taxes. base.BuildSaveCommand runs first, before this.TableName and this.ChangeKind
        /// are read to create the fragment.
        /// </summary>
        public override void BuildSaveCommand(Entities.ItemNotaFiscal entity)
        {
            base.BuildSaveCommand(entity);

            var r = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            r.DataQuery.AddColumnItem("ID", entity.ID, true);
            // entity.NotaFiscal is read without a null check, so an item without its invoice
            // throws NullReferenceException here, before any column after ID is added.
            r.DataQuery.AddColumnItem("InvoiceID", entity.NotaFiscal.ID);
            // Optional references add their column only when the object is set. A null Variante,
            // Posicao or Unidade leaves that column out of the fragment instead of writing null to
            // it.
            if (entity.Variante != null) r.DataQuery.AddColumnItem("ProductVariantCode", entity.Variante.Codigo);
            if (entity.Posicao != null) r.DataQuery.AddColumnItem("GridOfProductItemCode", entity.Posicao?.Codigo);
            r.DataQuery.AddColumnItem("Code", entity.Codigo);
            r.DataQuery.AddColumnItem("Name", entity.Nome);
            r.DataQuery.AddColumnItem("Quantity", entity.Quantidade);
            r.DataQuery.AddColumnItem("UnitPrice", entity.PrecoUnitario);
            r.DataQuery.AddColumnItem("UnitDiscount", entity.DescontoUnitario);
            r.DataQuery.AddColumnItem("NetPrice", entity.PrecoLiquido);
            r.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
            // The IBS/CBS situation and classification strings are stored under the Replace…Code
            // columns exactly as they are held on the entity.
            r.DataQuery.AddColumnItem("ReplaceTaxSituationIBSCBSCode", entity.SituacaoTributariaIBSCBS);
            r.DataQuery.AddColumnItem("ReplaceClassificationIBSCBSCode", entity.ClassificacaoTributariaIBSCBS);
            if(entity.Unidade != null) r.DataQuery.AddColumnItem("Unit", entity.Unidade?.Nome);
            r.DataQuery.AddColumnItem("TaxCodeOperationCode", entity.CFOP);
            r.DataQuery.AddColumnItem("Reference", entity.Referencia);
            // Sequence comes from the entity as it is. ConvertData fills it with 0 when the column
            // is missing, so a loaded item always carries a number here.
            r.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
			            
            // For each Fisco part the code is saved, except for GrupoFiscalProduto, whose ID is
            // saved instead.
            if (entity.Fisco != null)
            {
                if (entity.Fisco.NCM != null) r.DataQuery.AddColumnItem("TaxClassificationCode", entity.Fisco.NCM?.Codigo);
                if (entity.Fisco.OrigemTributo != null) r.DataQuery.AddColumnItem("TaxOriginCode", entity.Fisco.OrigemTributo?.Codigo);
                if (entity.Fisco.SituacaoTributaria != null) r.DataQuery.AddColumnItem("TaxSituationCode", entity.Fisco.SituacaoTributaria?.Codigo);
                if (entity.Fisco.SubstituicaoTributaria != null) r.DataQuery.AddColumnItem("TaxSubstitutionCode", entity.Fisco.SubstituicaoTributaria?.Codigo);
                // ToNullIfEmpty is applied to the group ID before it is saved, and the same
                // happens for the composition ID below.
                if (entity.Fisco.GrupoFiscalProduto != null) r.DataQuery.AddColumnItem("TaxGroupOfProductID", entity.Fisco.GrupoFiscalProduto?.ID.ToNullIfEmpty());
            }

            if (entity.ComposicaoImposto != null) r.DataQuery.AddColumnItem("TaxCompositionID", entity.ComposicaoImposto?.ID.ToNullIfEmpty());

            // The four IBPT columns are added only when IBPT is set. An item loaded through
            // ConvertData always has it, with 0 as the fallback for missing values.
            if (entity.IBPT != null)
            {
                r.DataQuery.AddColumnItem("IBPTAmount", entity.IBPT.Valor);
                r.DataQuery.AddColumnItem("IBPTFederalTax", entity.IBPT.AliquotaNacional);
                r.DataQuery.AddColumnItem("IBPTStateTax", entity.IBPT.AliquotaEstadual);
                r.DataQuery.AddColumnItem("IBPTMunicipalTax", entity.IBPT.AliquotaMunicipal);
            }

            r.DataQuery.AddColumnItem("Notes", entity.Notas);
            r.DataQuery.AddColumnItem("GTIN", entity.GTIN);

            // The fragment is keyed on the item ID with an equality condition, the same ID that
            // was added as the first column.
            r.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);          
			          
            // A null Impostos list is treated as empty, so an item with no taxes still saves. Each
            // tax is added after the item fragment, in list order.
            var impostos = entity.Impostos ?? new List<Entities.ImpostoItemNotaFiscal>();
            foreach (var item in impostos) this.ImpostoItemNotaFiscal.BuildSaveCommand(item);
        }

        #region [ Children ]

        /// <summary>
        /// Child data object for item taxes, created by both constructors. Assigning a different
        /// instance changes which builder receives the tax fragments in BuildSaveCommand.
        /// </summary>
        public ralmelio.data.ImpostoItemNotaFiscal ImpostoItemNotaFiscal { get; set; }

        #endregion

        #endregion

    }
}
