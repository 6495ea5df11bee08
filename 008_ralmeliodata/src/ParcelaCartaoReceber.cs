/*
 * Reads, filters, counts, groups and saves card-receivable installment rows from the
 * CParcelaCartaoReceber view. QueryAll starts from this.Query and wraps it in an outer select
 * whose where clause combines three inputs: a free-text key, a filter entity matched by equality
 * or like, and two entities giving inclusive lower and upper bounds. The GetAll, Count and
 * GroupAll overloads run that SQL; GetAll also maps each row through ConvertData into nested
 * entities. BuildSaveCommand queues the installment's columns on the shared command builder,
 * refreshes the linked Object code and cascades to each settlement through the
 * LiquidacaoCartaoReceber helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace ralmelio.data
{
	public class ParcelaCartaoReceber : BaseObject<ralmelio.entities.ParcelaCartaoReceber>
	{ 
		#region Constructors
		/// <summary>
		/// Builds the settlement helper from this instance's CommandBuilder and SyncTaskProvider,
		/// so any settlement commands it queues go to the same builder as the installment.
		/// </summary>
		public ParcelaCartaoReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base(commandBuilder, syncTaskProvider, Classe.Default.ParcelaCartaoReceber)
        {
			this.LiquidacaoCartaoReceber = new LiquidacaoCartaoReceber(this.CommandBuilder, this.SyncTaskProvider);
        }

		/// <summary>
		/// Parameterless form that passes only the class descriptor to the base; the settlement
		/// helper is still built from whatever CommandBuilder and SyncTaskProvider the base exposes
		/// afterwards.
		/// </summary>
		public ParcelaCartaoReceber()
			: base(Classe.Default.ParcelaCartaoReceber)
        {
			this.LiquidacaoCartaoReceber = new LiquidacaoCartaoReceber(this.CommandBuilder, this.SyncTaskProvider);
        }
		#endregion

		#region Methods
		/// <summary>
		/// Selects every column of the view and inner-joins it to dbo.GetItem called with the
		/// credentials, so only rows whose ID that function returns come back. The credentials are
		/// formatted straight into the SQL text.
		/// </summary>
		protected override string GetQuery()
		{
			return string.Format(@"
                select a.*
                    from [CParcelaCartaoReceber] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", this.Credentials);
		}

		/// <summary>
		/// Maps each row dictionary to one entity by reading dotted column names such as
		/// "Cartao.Cliente.Empresa.CNPJ" into the matching nested property. Every nested object
		/// (card, client, branch, categories, cost-center split, account movement, analytic
		/// account) is created for each row, even when its ID column is empty. Numeric columns fall
		/// back to the given default, such as 0.00m or 0, through the conversion helpers.
		/// </summary>
		protected override List<ralmelio.entities.ParcelaCartaoReceber> ConvertData(List<Dictionary<string, object>> data)
        {
			// The view column "Cartao.CodigoTrancacao" fills the CodigoTransacao property; the
			// range filters in QueryAll compare against the same column name.
			var ret = data.Select(item => new ralmelio.entities.ParcelaCartaoReceber
			{
				#region Parcela Cartão a Receber properties				
				ID = item.GetValue("ID").ToGuid(),
				Codigo = item.GetValue("Codigo").ToString(),				
				Parcela = item.GetValue("Parcela").ToString(),
				Nome = item.GetValue("Nome").ToString(),
				Descricao = item.GetValue("Descricao").ToString(),
				Ativo = item.GetValue("Ativo").ToBoolean(),
				CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
				CriadoPor = new ralmelio.entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid()},
				ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
				ModificadoPor = new ralmelio.entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid()},
				ChaveExterna = item.GetValue("ChaveExterna").ToString(),									
				Cartao = new ralmelio.entities.CartaoReceber
				{
					ID = item.GetValue("Cartao.ID").ToGuid(),
					Codigo = item.GetValue("Cartao.Codigo").ToString(),
					Ativo = item.GetValue("Cartao.Ativo").ToBoolean(),
					Cliente = new ralmelio.entities.Cliente
					{
						Empresa = new ralmelio.entities.Empresa
						{
							ID = item.GetValue("Cartao.Cliente.Empresa.ID").ToGuid(),
							Codigo = item.GetValue("Cartao.Cliente.Empresa.Codigo").ToString(),							
							Nome = item.GetValue("Cartao.Cliente.Empresa.Nome").ToString(),
							CNPJ = item.GetValue("Cartao.Cliente.Empresa.CNPJ").ToString(),
						},
						Contato = new ralmelio.entities.Contato
						{
							ID = item.GetValue("Cartao.Cliente.Contato.ID").ToGuid(),
							Codigo = item.GetValue("Cartao.Cliente.Contato.Codigo").ToString(),	
							Nome = item.GetValue("Cartao.Cliente.Contato.Nome").ToString(),							
							CPF = item.GetValue("Cartao.Cliente.Contato.CPF").ToString(),
						},
					},
					Filial = new ralmelio.entities.Filial
					{
						CodigoLoja = item.GetValue("Cartao.Filial.CodigoLoja").ToString(),
						Empresa = new ralmelio.entities.Empresa
						{
							ID = item.GetValue("Cartao.Filial.Empresa.ID").ToGuid(),
							Codigo = item.GetValue("Cartao.Filial.Empresa.Codigo").ToString(),							
							Nome = item.GetValue("Cartao.Filial.Empresa.Nome").ToString(),
							CNPJ = item.GetValue("Cartao.Filial.Empresa.CNPJ").ToString(),
						},
					},
					Emissao = item.GetValue("Cartao.Emissao").ToDateTime(),
					PercentualTaxa = item.GetValue("Cartao.PercentualTaxa").ToFloat(0.00f),
					ValorOriginal = item.GetValue("Cartao.ValorOriginal").ToDecimal(0.00m),
					ValorEmAberto = item.GetValue("Cartao.ValorEmAberto").ToDecimal(0.00m),
					ValorLiquidado = item.GetValue("Cartao.ValorLiquidado").ToDecimal(0.00m),
					ValorAbatido = item.GetValue("Cartao.ValorAbatido").ToDecimal(0.00m),
					NumeroParcelas = item.GetValue("Cartao.NumeroParcelas").ToInt32(0),
					NumeroCartaoParcial = item.GetValue("Cartao.NumeroCartaoParcial").ToString(),
					CodigoAutorizacao = item.GetValue("Cartao.CodigoAutorizacao").ToString(),
					CodigoTransacao = item.GetValue("Cartao.CodigoTrancacao").ToString(),
					Bandeira = new ralmelio.entities.BandeiraCartao
					{
						ID = item.GetValue("Cartao.Bandeira.ID").ToGuid(),
						Codigo = item.GetValue("Cartao.Bandeira.Codigo").ToString(),						
						Nome = item.GetValue("Cartao.Bandeira.Nome").ToString(),
					},
					Origem = new ralmelio.entities.ObjetoGenerico
					{
						ID = item.GetValue("Cartao.Origem.ID").ToGuid(),
						Codigo = item.GetValue("Cartao.Origem.Codigo").ToString(),						
						Nome = item.GetValue("Cartao.Origem.Nome").ToString(),
					},
				},
				Categoria = new ralmelio.entities.CategoriaFinanceira
				{
					ID = item.GetValue("Categoria.ID").ToGuid(),
					Codigo = item.GetValue("Categoria.Codigo").ToString(),					
					Nome = item.GetValue("Categoria.Nome").ToString(),
				},
				Subcategoria = new ralmelio.entities.CategoriaFinanceira
				{
					ID = item.GetValue("Subcategoria.ID").ToGuid(),
					Codigo = item.GetValue("Subcategoria.Codigo").ToString(),					
					Nome = item.GetValue("Subcategoria.Nome").ToString(),
					IndicadorDRE = item.GetValue("Subcategoria.IndicadorDRE").ToEnumNullable<ralmelio.entities.IndicadorDRE>(),
				},
				RateioCentroCusto = new ralmelio.entities.RateioCentroCusto
				{
					ID = item.GetValue("RateioCentroCusto.ID").ToGuid(),
					Codigo = item.GetValue("RateioCentroCusto.Codigo").ToString(),					
					Nome = item.GetValue("RateioCentroCusto.Nome").ToString(),
				},
				Vencimento = item.GetValue("Vencimento").ToDateTime(),
				VencimentoOriginal = item.GetValue("VencimentoOriginal").ToDateTime(),
				ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(0.00m),
				ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(0.00m),
				ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(0.00m),
				ValorAbatido = item.GetValue("ValorAbatido").ToDecimal(0.00m),
				ValorTaxa = item.GetValue("ValorTaxa").ToDecimal(0.00m),
				MovimentacaoConta = new ralmelio.entities.MovimentacaoConta
				{
					ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
					Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
					Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
					IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean(),
				},
				ContaAnalitica = new ralmelio.entities.ContaContabil
				{
					ID = item.GetValue("ContaAnalitica.ID").ToGuid(),
					Codigo = item.GetValue("ContaAnalitica.Codigo")?.ToString(),
					Nome = item.GetValue("ContaAnalitica.Nome")?.ToString(),
				},
				IndicaConciliado = item.GetValue("IndicaConciliado").ToBoolean(),
				#endregion
			}).ToList();
            // Returns an empty list when data is empty, since Select over no rows yields nothing.
            return ret;
        }

		/// <summary>
		/// Builds the SQL for every read path. Each condition is appended as " and ..." to one
		/// string, so their order does not change the result. A null filter entity, or a null
		/// nested object inside one, adds no conditions for that part. Equality conditions compare
		/// IDs and flags, like conditions match codes and names, and filtroDe and filtroAte add
		/// inclusive &gt;= and &lt;= bounds. With no conditions at all, the base query is returned
		/// unchanged.
		/// </summary>
		public string QueryAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
		{
			string sqlQuery = this.Query;

				var where = string.Empty;

            #region chaves (filtro)
            // The key is matched against one concatenation of code, name, client company name and
            // CNPJ, and contact name and CPF. The coalesce calls keep a null client part from
            // making the whole concatenation null.
            if (ConversionExtensionMethods.ToHasValue(chaves)) 
				where += " and (Codigo + Nome + coalesce([Cartao.Cliente.Empresa.Nome], '') + coalesce([Cartao.Cliente.Empresa.CNPJ], '') + coalesce([Cartao.Cliente.Contato.Nome], '') + coalesce([Cartao.Cliente.Contato.CPF], '')  like '" + chaves.ToSqlSearchKey() + "')";
		    #endregion

			// BuildPartialWhereBase runs first and adds the conditions shared by all entities; its
			// text is expected to start with " and " like the rest, because the leading five
			// characters are stripped at the end.
			if(filtro != null)
			{
				where += this.BuildPartialWhereBase(filtro);
				#region Cartão (filtro)
				if(filtro.Cartao != null)
				{
					if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.ID))
						where += string.Format(" and [Cartao.ID] = '{0}'", filtro.Cartao.ID);
					if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Codigo))
						where += " and [Cartao.Codigo] like '" + filtro.Cartao.Codigo.ToSqlWildcard() + "'";
					if(filtro.Cartao.Ativo != null)
						where += string.Format(" and [Cartao.Ativo] = '{0}'", filtro.Cartao.Ativo);

					if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.CodigoAutorizacao))
						where += " and [Cartao.CodigoAutorizacao] like '" + filtro.Cartao.CodigoAutorizacao.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.CodigoTransacao))
						where += " and [Cartao.CodigoTrancacao] like '" + filtro.Cartao.CodigoTransacao.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.NumeroCartaoParcial))
						where += " and [Cartao.NumeroCartaoParcial] like '" + filtro.Cartao.NumeroCartaoParcial.ToSqlWildcard() + "'";
					#region Cliente (filtro)
					if(filtro.Cartao.Cliente?.Empresa != null)
					{
						#region Empresa (filtro)
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Empresa.ID))
							where += string.Format(" and [Cartao.Cliente.Empresa.ID] = '{0}'", filtro.Cartao.Cliente.Empresa.ID);
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Empresa.Codigo))
							where += " and [Cartao.Cliente.Empresa.Codigo] like '" + filtro.Cartao.Cliente.Empresa.Codigo.ToSqlWildcard() + "'";
						// Name filters append "%" after ToSqlWildcard, so a name also matches rows
						// whose name starts with the given text. Code filters get no extra "%".
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Empresa.Nome))
							where += " and [Cartao.Cliente.Empresa.Nome] like '" + filtro.Cartao.Cliente.Empresa.Nome.ToSqlWildcard() + "%'";
				        if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Empresa.CNPJ))
				        {
				            // Normalises the CNPJ and overwrites it on the caller's filter object.
				            // Non-digits are removed, the digits are parsed as UInt64 and then
				            // formatted with the mask. For example, "12.345.678/0001-95" gives
				            // 12345678000195 and then "12.345.678/0001-95" again. Input with no
				            // digits makes Convert.ToUInt64 throw a FormatException.
				            filtro.Cartao.Cliente.Empresa.CNPJ = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Cliente.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
				            where += " and [Cartao.Cliente.Empresa.CNPJ] in ('" + filtro.Cartao.Cliente.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Cliente.Empresa.CNPJ, "[^\\d]", "") + "')";
				        }
                        #endregion
                    }
					if(filtro.Cartao.Cliente?.Contato != null)
					{
						#region Contato (filtro)
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Contato.ID))
							where += string.Format(" and [Cartao.Cliente.Contato.ID] = '{0}'", filtro.Cartao.Cliente.Contato.ID);
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Contato.Codigo))
							where += " and [Cartao.Cliente.Contato.Codigo] like '" + filtro.Cartao.Cliente.Contato.Codigo.ToSqlWildcard() + "'";
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Contato.Nome))
							where += " and [Cartao.Cliente.Contato.Nome] like '" + filtro.Cartao.Cliente.Contato.Nome.ToSqlWildcard() + "%'";
				        if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Cliente.Contato.CPF))
				        {
				            // Same normalisation as the CNPJ with an 11-digit mask. For example,
				            // "123.456.789-09" parses to 12345678909 and formats back to
				            // "123.456.789-09". It also overwrites the caller's CPF, and input
				            // with no digits throws.
				            filtro.Cartao.Cliente.Contato.CPF = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Cliente.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");
				            where += " and [Cartao.Cliente.Contato.CPF] in ('" + filtro.Cartao.Cliente.Contato.CPF + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Cliente.Contato.CPF, "[^\\d]", "") + "')";
				        }
                        #endregion
                    }
					#endregion
					#region Filial (filtro)
					// Branch conditions use string.IsNullOrWhiteSpace and Guid.Empty rather than
					// ToHasValue. They are applied only when Filial.Empresa is set, so a
					// CodigoLoja given without an Empresa adds no condition.
					if(filtro.Cartao.Filial?.Empresa != null)
					{
				        if(!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.CodigoLoja))
							where += " and [Cartao.Filial.CodigoLoja] like '" + filtro.Cartao.Filial.CodigoLoja.ToSqlWildcard() + "'";
						#region Empresa (filtro)
						if(filtro.Cartao.Filial.Empresa.ID != System.Guid.Empty)
							where += string.Format(" and [Cartao.Filial.Empresa.ID] = '{0}'", filtro.Cartao.Filial.Empresa.ID);
						if(!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.Codigo))
							where += " and [Cartao.Filial.Empresa.Codigo] like '" + filtro.Cartao.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
						if(!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.Nome))
							where += " and [Cartao.Filial.Empresa.Nome] like '" + filtro.Cartao.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
				        if(!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.CNPJ))
				        {
				            filtro.Cartao.Filial.Empresa.CNPJ = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Filial.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
				            where += " and [Cartao.Filial.Empresa.CNPJ] in ('" + filtro.Cartao.Filial.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Filial.Empresa.CNPJ, "[^\\d]", "") + "')";
				        }
                        #endregion
                    }
					#endregion
					#region Bandeira (filtro)
					if(filtro.Cartao.Bandeira != null)
					{
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Bandeira.ID))
							where += string.Format(" and [Cartao.Bandeira.ID] = '{0}'", filtro.Cartao.Bandeira.ID);
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Bandeira.Codigo))
							where += " and [Cartao.Bandeira.Codigo] like '" + filtro.Cartao.Bandeira.Codigo.ToSqlWildcard() + "'";
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Bandeira.Nome))
							where += " and [Cartao.Bandeira.Nome] like '" + filtro.Cartao.Bandeira.Nome.ToSqlWildcard() + "%'";
					}
					#endregion
					#region Origem (filtro)
					if(filtro.Cartao.Origem != null)
					{
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Origem.ID))
							where += string.Format(" and [Cartao.Origem.ID] = '{0}'", filtro.Cartao.Origem.ID);
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Origem.Codigo))
							where += " and [Cartao.Origem.Codigo] like '" + filtro.Cartao.Origem.Codigo.ToSqlWildcard() + "'";
						if(ConversionExtensionMethods.ToHasValue(filtro.Cartao.Origem.Nome))
							where += " and [Cartao.Origem.Nome] like '" + filtro.Cartao.Origem.Nome.ToSqlWildcard() + "%'";
					}
					#endregion
				}
				#endregion
				#region Categoria (filtro)
				if(filtro.Categoria != null)
				{
					if(ConversionExtensionMethods.ToHasValue(filtro.Categoria.ID))
						where += string.Format(" and [Categoria.ID] = '{0}'", filtro.Categoria.ID);
					if(ConversionExtensionMethods.ToHasValue(filtro.Categoria.Codigo))
						where += " and [Categoria.Codigo] like '" + filtro.Categoria.Codigo.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.Categoria.Nome))
						where += " and [Categoria.Nome] like '" + filtro.Categoria.Nome.ToSqlWildcard() + "%'";
				}
				#endregion
				#region Subcategoria (filtro)
				if(filtro.Subcategoria != null)
				{
					if(ConversionExtensionMethods.ToHasValue(filtro.Subcategoria.ID))
						where += string.Format(" and [Subcategoria.ID] = '{0}'", filtro.Subcategoria.ID);
					if(ConversionExtensionMethods.ToHasValue(filtro.Subcategoria.Codigo))
						where += " and [Subcategoria.Codigo] like '" + filtro.Subcategoria.Codigo.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.Subcategoria.Nome))
						where += " and [Subcategoria.Nome] like '" + filtro.Subcategoria.Nome.ToSqlWildcard() + "%'";
				}
				#endregion
				#region RateioCentroCusto (filtro)
				if(filtro.RateioCentroCusto != null)
				{
					if(ConversionExtensionMethods.ToHasValue(filtro.RateioCentroCusto.ID))
						where += string.Format(" and [RateioCentroCusto.ID] = '{0}'", filtro.RateioCentroCusto.ID);
					if(ConversionExtensionMethods.ToHasValue(filtro.RateioCentroCusto.Codigo))
						where += " and [RateioCentroCusto.Codigo] like '" + filtro.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.RateioCentroCusto.Nome))
						where += " and [RateioCentroCusto.Nome] like '" + filtro.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
				}
				#endregion
				#region ContaAnalitica (filtro)
				if(filtro.ContaAnalitica != null)
				{
					if(ConversionExtensionMethods.ToHasValue(filtro.ContaAnalitica.ID))
						where += string.Format(" and [ContaAnalitica.ID] = '{0}'", filtro.ContaAnalitica.ID);
					if(ConversionExtensionMethods.ToHasValue(filtro.ContaAnalitica.Codigo))
						where += " and [ContaAnalitica.Codigo] like '" + filtro.ContaAnalitica.Codigo.ToSqlWildcard() + "'";
					if(ConversionExtensionMethods.ToHasValue(filtro.ContaAnalitica.Nome))
						where += " and [ContaAnalitica.Nome] like '" + filtro.ContaAnalitica.Nome.ToSqlWildcard() + "%'";
				}
				#endregion
				// The flag is formatted into quotes, so true becomes 'True'. SQL Server converts
				// that string when comparing it with a bit column.
				if(filtro.IndicaConciliado != null)
					where += string.Format(" and [IndicaConciliado] = '{0}'", filtro.IndicaConciliado);
			}
			// Lower bounds, all inclusive. Dates and money go through ToSqlString. NumeroParcelas
			// is formatted as a quoted number, and the two card codes are compared as text after
			// doubling any single quote.
			if(filtroDe != null)
			{
				#region Cartão (de-filtro)
				if(filtroDe.Cartao != null)
				{
					if(filtroDe.Cartao.Emissao != null)
					{
						where += " and [Cartao.Emissao] >= '" + filtroDe.Cartao.Emissao.ToSqlString() + "'";
					}
					if(filtroDe.Cartao.NumeroParcelas != null)
					{
						where += string.Format(" and [Cartao.NumeroParcelas] >= '{0}'", filtroDe.Cartao.NumeroParcelas);
					}
					if(filtroDe.Cartao.ValorOriginal != null)
					{
						where += " and [Cartao.ValorOriginal] >= '" + filtroDe.Cartao.ValorOriginal.ToSqlString() + "'";
					}
					if(filtroDe.Cartao.ValorEmAberto != null)
					{
						where += " and [Cartao.ValorEmAberto] >= '" + filtroDe.Cartao.ValorEmAberto.ToSqlString() + "'";
					}
					if(filtroDe.Cartao.ValorLiquidado != null)
					{
						where += " and [Cartao.ValorLiquidado] >= '" + filtroDe.Cartao.ValorLiquidado.ToSqlString() + "'";
					}
					if(filtroDe.Cartao.ValorAbatido != null)
					{
						where += " and [Cartao.ValorAbatido] >= '" + filtroDe.Cartao.ValorAbatido.ToSqlString() + "'";
					}
					if(filtroDe.Cartao.PercentualTaxa != null)
					{
						where += " and [Cartao.PercentualTaxa] >= '" + filtroDe.Cartao.PercentualTaxa.ToSqlString() + "'";
					}
					if(ConversionExtensionMethods.ToHasValue(filtroDe.Cartao.CodigoAutorizacao))
					{
						where += " and [Cartao.CodigoAutorizacao] >= '" + filtroDe.Cartao.CodigoAutorizacao.Replace("'", "''") + "'";
					}
					if(ConversionExtensionMethods.ToHasValue(filtroDe.Cartao.CodigoTransacao))
					{
						where += " and [Cartao.CodigoTrancacao] >= '" + filtroDe.Cartao.CodigoTransacao.Replace("'", "''") + "'";
					}
				}
				#endregion
				if(filtroDe.Vencimento != null)
				{
					where += " and [Vencimento] >= '" + filtroDe.Vencimento.ToSqlString() + "'";
				}
				if(filtroDe.VencimentoOriginal != null)
				{
					where += " and [VencimentoOriginal] >= '" + filtroDe.VencimentoOriginal.ToSqlString() + "'";
				}
				if(filtroDe.ValorOriginal != null)
				{
					where += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
				}
				if(filtroDe.ValorEmAberto != null)
				{
					where += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
				}
				if(filtroDe.ValorLiquidado != null)
				{
					where += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
				}
				if(filtroDe.ValorAbatido != null)
				{
					where += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
				}
				if(filtroDe.ValorTaxa != null)
				{
					where += " and [ValorTaxa] >= '" + filtroDe.ValorTaxa.ToSqlString() + "'";
				}
			}
			// Upper bounds mirror filtroDe field for field with <=, so passing the same value in
			// both entities gives an exact match on that field.
			if(filtroAte != null)
			{
				#region Cartão (até-filtro)
				if(filtroAte.Cartao != null)
				{
					if(filtroAte.Cartao.Emissao != null)
					{
						where += " and [Cartao.Emissao] <= '" + filtroAte.Cartao.Emissao.ToSqlString() + "'";
					}
					if(filtroAte.Cartao.NumeroParcelas != null)
					{
						where += string.Format(" and [Cartao.NumeroParcelas] <= '{0}'", filtroAte.Cartao.NumeroParcelas);
					}
					if(filtroAte.Cartao.ValorOriginal != null)
					{
						where += " and [Cartao.ValorOriginal] <= '" + filtroAte.Cartao.ValorOriginal.ToSqlString() + "'";
					}
					if(filtroAte.Cartao.ValorEmAberto != null)
					{
						where += " and [Cartao.ValorEmAberto] <= '" + filtroAte.Cartao.ValorEmAberto.ToSqlString() + "'";
					}
					if(filtroAte.Cartao.ValorLiquidado != null)
					{
						where += " and [Cartao.ValorLiquidado] <= '" + filtroAte.Cartao.ValorLiquidado.ToSqlString() + "'";
					}
					if(filtroAte.Cartao.ValorAbatido != null)
					{
						where += " and [Cartao.ValorAbatido] <= '" + filtroAte.Cartao.ValorAbatido.ToSqlString() + "'";
					}
					if(filtroAte.Cartao.PercentualTaxa != null)
					{
						where += " and [Cartao.PercentualTaxa] <= '" + filtroAte.Cartao.PercentualTaxa.ToSqlString() + "'";
					}
					if(ConversionExtensionMethods.ToHasValue(filtroAte.Cartao.CodigoAutorizacao))
					{
						where += " and [Cartao.CodigoAutorizacao] <= '" + filtroAte.Cartao.CodigoAutorizacao.Replace("'", "''") + "'";
					}
					if(ConversionExtensionMethods.ToHasValue(filtroAte.Cartao.CodigoTransacao))
					{
						where += " and [Cartao.CodigoTrancacao] <= '" + filtroAte.Cartao.CodigoTransacao.Replace("'", "''") + "'";
					}
				}
				#endregion
				if(filtroAte.Vencimento != null)
				{
					where += " and [Vencimento] <= '" + filtroAte.Vencimento.ToSqlString() + "'";
				}
				if(filtroAte.VencimentoOriginal != null)
				{
					where += " and [VencimentoOriginal] <= '" + filtroAte.VencimentoOriginal.ToSqlString() + "'";
				}
				if(filtroAte.ValorOriginal != null)
				{
					where += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
				}
				if(filtroAte.ValorEmAberto != null)
				{
					where += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
				}
				if(filtroAte.ValorLiquidado != null)
				{
					where += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
				}
				if(filtroAte.ValorAbatido != null)
				{
					where += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
				}
				if(filtroAte.ValorTaxa != null)
				{
					where += " and [ValorTaxa] <= '" + filtroAte.ValorTaxa.ToSqlString() + "'";
				}
			}

			// Every condition starts with " and ", which is five characters. Substring(5) drops
			// the first one, so " and [Vencimento] >= '...'" becomes "[Vencimento] >= '...'". The
			// base query is then wrapped as a derived table named sw, so the bracketed dotted view
			// columns can be filtered directly.
			if (where.ToHasValue()) sqlQuery = "select * from (" + sqlQuery + ") sw where " + where.Substring(5);

			return sqlQuery;
		}

		/// <summary>
		/// Convenience overload with no range bounds and no paging.
		/// </summary>
		public virtual List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro)
		{
			return this.GetAll(chaves, filtro, null, null);
		}

		/// <summary>
		/// Paged form without range bounds. Sorting, skip and take are handed to ExecuteReader,
		/// which applies them to the built query.
		/// </summary>
		public virtual List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, string sortExpression, int skip, int take)
		{
			return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take);
		}

		/// <summary>
		/// Counts rows that match the key and filter only, with both range entities null.
		/// </summary>
		public virtual int Count(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro)
		{
			return this.Count(chaves, filtro, null, null);
		}

 		/// <summary>
 		/// Groups over the filtered query without range bounds; the expressions, groupings and
 		/// ordering are passed unchanged to the base GroupAll overload that takes SQL text.
 		/// </summary>
 		public virtual List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
		{
			var sqlQuery = this.QueryAll(chaves, filtro, null, null);
			var ret = this.GroupAll(sqlQuery, expressoes, agrupamentos, ordem);
			return ret;
		}

		/// <summary>
		/// Runs the full filtered query unpaged and converts every returned row.
		/// </summary>
		public virtual List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
		{ 
			var sqlQuery = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
			var data = this.Command.ExecuteReader(sqlQuery);
			var ret = this.ConvertData(data);		
			return ret;
		}

		/// <summary>
		/// Same as the unpaged overload, except ExecuteReader gets the sort expression with skip
		/// and take, so only one page of rows is converted.
		/// </summary>
		public virtual List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte, string sortExpression, int skip, int take)
		{ 
			var sqlQuery = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
			var data = this.Command.ExecuteReader(sqlQuery, sortExpression, skip, take);
			var ret = this.ConvertData(data);		
			return ret;
		}

		/// <summary>
		/// Wraps the filtered query as derived table sc and counts its rows. A null or
		/// unconvertible scalar becomes 0 through ToInt32(0).
		/// </summary>
		public virtual int Count(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
		{ 
			var sqlQuery = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
			var ret = this.Command.ExecuteScalar(sqlQuery).ToInt32(0);		
			return ret;
		}

		/// <summary>
		/// Groups over the fully filtered query, range bounds included, by handing its SQL to the
		/// base GroupAll.
		/// </summary>
		public virtual List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
		{ 
			var sqlQuery = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
			var ret = this.GroupAll(sqlQuery, expressoes, agrupamentos, ordem);
			return ret;
		}
		#endregion

        #region Commands

		/// <summary>
		/// The base call runs first and appears to set ChangeKind, which the table fragment then
		/// reads. The fragment uses the physical table's column names, such as DueDate and Amount,
		/// which differ from the view's names used when reading. Foreign keys are added only when
		/// their navigation object is present, and an empty Guid among them is sent as null through
		/// ToNullIfEmpty.
		/// </summary>
		public override void BuildSaveCommand(ralmelio.entities.ParcelaCartaoReceber entity)
		{
			base.BuildSaveCommand(entity);
			var cf = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            cf.DataQuery.AddColumnItem("ID", entity.ID, true);
			cf.DataQuery.AddColumnItem("InstallmentCode", entity.Parcela);
			if (entity.Cartao != null)
				cf.DataQuery.AddColumnItem("ARCardID", entity.Cartao.ID.ToNullIfEmpty());
			cf.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
			cf.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal);
			cf.DataQuery.AddColumnItem("Amount", entity.ValorOriginal);
			cf.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto);
			cf.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado);
			cf.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido);
			cf.DataQuery.AddColumnItem("TaxAmount", entity.ValorTaxa);
			if (entity.Subcategoria != null)
				cf.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());
			if (entity.RateioCentroCusto != null)
				cf.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());
			if (entity.ContaAnalitica != null)
				cf.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());
			if (entity.MovimentacaoConta != null)
				cf.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
			cf.DataQuery.AddColumnItem("IsReconciled", entity.IndicaConciliado);
			// Restricts the fragment to the row whose ID equals the entity's ID.
			cf.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
			// Except on removal, rebuilds the Code of the matching Object row as the card code, a
			// hyphen and the installment code, both read from the view. For example, card "C10"
			// with installment "2" gives "C10-2". The ID is interpolated directly into the SQL.
			if (this.ChangeKind != ralmelio.entities.ChangeKind.Removed)
			{
				this.CommandBuilder.AddConstantFragment($@"
                    update [ao] set 
                        Code = [a].[Cartao.Codigo] + '-' + [a].[Parcela]
                        from [CParcelaCartaoReceber][a] (nolock)
                            join [Object][ao] on [a].[ID] = [ao].[ID]
                        where [a].[ID] = '{entity.ID}'
                    ");
			}
			#region Relação do objeto: Liquidacoes [ManyRelationship]
			// Each settlement in the list is passed to the helper's BuildSaveCommand; a null list
			// adds nothing.
			if (entity.Liquidacoes != null)
			{
				foreach (var item in entity.Liquidacoes)
				{
					LiquidacaoCartaoReceber.BuildSaveCommand(item);
				}
			}
			#endregion
		}

		#endregion

		#region Properties
		/// <summary>
		/// Created in both constructors and used by BuildSaveCommand to queue settlement saves on
		/// the same command builder.
		/// </summary>
		public LiquidacaoCartaoReceber LiquidacaoCartaoReceber { get; set; }
		public CartaoReceber CartaoReceber { get; set; }
		#endregion

    }
}
