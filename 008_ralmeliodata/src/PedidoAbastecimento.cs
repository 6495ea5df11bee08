#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using static ralmelio.data.Classe;
using ralmelio.entities;
using _Entity = ralmelio.entities.PedidoAbastecimento;

#endregion

namespace ralmelio.data
{
	//! crud de pedidos de abastecimento.
	public class PedidoAbastecimento : BaseObject<_Entity>
	{
		private readonly ItemPedidoAbastecimento _itemPedidoAbastecimento;
		private readonly ItemConferenciaPedidoAbastecimento _itemConferenciaPedidoAbastecimento;

		#region Implementações

		public ItemPedidoAbastecimento ItemPedidoAbastecimento { get; set; }
		public ItemConferenciaPedidoAbastecimento ItemConferenciaPedidoAbastecimento { get; set; }

		#endregion Implementações

		/// <summary>
		/// The item data-access objects share this instance's CommandBuilder, so their commands
		/// join the same batch.
		/// </summary>
		public PedidoAbastecimento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base(commandBuilder, syncTaskProvider, Default.PedidoAbastecimento)
		{
			#region Entidades

			ItemPedidoAbastecimento = new ItemPedidoAbastecimento(CommandBuilder, SyncTaskProvider);
			ItemConferenciaPedidoAbastecimento = new ItemConferenciaPedidoAbastecimento(CommandBuilder, SyncTaskProvider);
			
			#endregion Entidades
		}

		public PedidoAbastecimento()
			: base(Default.PedidoAbastecimento)
		{
			#region Implementações

			ItemPedidoAbastecimento = new ItemPedidoAbastecimento(CommandBuilder, SyncTaskProvider);
			ItemConferenciaPedidoAbastecimento = new ItemConferenciaPedidoAbastecimento(CommandBuilder, SyncTaskProvider);

			#endregion Implementações
		}

		protected override string GetQuery()
		{
			// Credentials is passed to string.Format, but the text has no placeholder, so it has
			// no effect on the query.
			return string.Format(@"
                select a.*
                    from [CPedidoAbastecimento] a 
                ",
			Credentials);
		}

		/// <summary>
		/// Each row must have every key read here. Reading a missing key from the dictionary throws
		/// instead of giving null. The branch names and codes are taken from the Empresa columns.
		/// </summary>
		protected override List<_Entity> ConvertData(List<Dictionary<string, object>> data)
		{
			var result = data.Select(
				item => new _Entity
					{
						ID = item["ID"].ToGuid(),
						Codigo = item["Codigo"]?.ToString(),
						Nome = item["Nome"]?.ToString(),
						Descricao = item["Descricao"]?.ToString(),
						Ativo = item["Ativo"].ToBoolean(),
						CriadoEm = item["CriadoEm"].ToDateTime(),
						DataAbastecimento = item["DataAbastecimento"].ToDateTimeNullable(),
						Status = item.GetValue("Status").ToEnum<StatusPedidoAbastecimento>(),
						DataConclusao = item["DataConclusao"].ToDateTimeNullable(),
						TotalQtty = item["QuantidadeProdutos"].ToDouble(),
						QuantidadeConferida = item["QuantidadeConferida"].ToDouble(),
						TotalConferencia = item["TotalConferencia"].ToDouble(),
						Conferente = new entities.Usuario
						{
							ID = item["Conferente.ID"].ToGuid(),
							Codigo = item["Conferente.Codigo"]?.ToString(),
							Nome = item["Conferente.Nome"]?.ToString()
						} ,
						PlanoAbastecimento = new entities.PlanoAbastecimento
						{
							ID = item["PlanoAbastecimento.ID"].ToGuid(),
							Codigo = item["PlanoAbastecimento.Codigo"]?.ToString(),
							Nome = item["PlanoAbastecimento.Nome"]?.ToString()
						} ,
						Filial = new Filial
						{
							ID = item["Filial.Empresa.ID"].ToGuid(),
							Codigo = item["Filial.Empresa.Codigo"]?.ToString(),
							Nome = item["Filial.Empresa.Nome"]?.ToString(),
							CodigoLoja = item["Filial.CodigoLoja"]?.ToString(),
							Empresa = new entities.Empresa
							{
								ID = item["Filial.Empresa.ID"].ToGuid(),
								Codigo = item["Filial.Empresa.Codigo"]?.ToString(),
								Nome = item["Filial.Empresa.Nome"]?.ToString(),
							}
						},
						FilialOrigem = new Filial
						{
							ID = item["FilialOrigem.Empresa.ID"].ToGuid(),
							Codigo = item["FilialOrigem.Empresa.Codigo"]?.ToString(),
							Nome = item["FilialOrigem.Empresa.Nome"]?.ToString(),
							CodigoLoja = item["FilialOrigem.CodigoLoja"]?.ToString(),
							Empresa = new entities.Empresa
							{
								ID = item["FilialOrigem.Empresa.ID"].ToGuid(),
								Codigo = item["FilialOrigem.Empresa.Codigo"]?.ToString(),
								Nome = item["FilialOrigem.Empresa.Nome"]?.ToString(),
							}
						}
						
					}).ToList();
			return result;
		}

		public string QueryAll(string chaves, _Entity filtro, _Entity filtroDe, _Entity filtroAte)
		{
			var result = Query;
			var filter = string.Empty;
			if (!string.IsNullOrWhiteSpace(chaves))
				filter += string.Format(" and (Codigo + Nome + Descricao like '{0}')", chaves.ToSqlSearchKey());
			if (filtro != null)
			{
				if (filtro.Filial != null)
				{
					// Comparing ID with Guid.Empty means an unset ID adds no condition. Codigo
					// must match exactly, while Nome and CodigoLoja go through ToSqlSearchKey for
					// a like match.
					if (filtro.Filial.Empresa?.ID != null &&
					    filtro.Filial.Empresa?.ID != Guid.Empty)
						filter += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
					if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Codigo))
						filter += string.Format(" and [Filial.Empresa.Codigo] = '{0}'", EscapeSql(filtro.Filial.Empresa.Codigo));
					if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa?.Nome))
						filter += string.Format(" and [Filial.Empresa.Nome] like '{0}'", filtro.Filial.Empresa.Nome.ToSqlSearchKey());
					if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
						filter += string.Format(" and [Filial.CodigoLoja] like '{0}'", filtro.Filial.CodigoLoja.ToSqlSearchKey());
				}

				if (filtro.FilialOrigem != null)
				{
					if (filtro.FilialOrigem.Empresa?.ID != null &&
					    filtro.FilialOrigem.Empresa?.ID != Guid.Empty)
						filter += string.Format(" and [FilialOrigem.Empresa.ID] = '{0}'", filtro.FilialOrigem.Empresa.ID);
					if (!string.IsNullOrWhiteSpace(filtro.FilialOrigem.Empresa?.Codigo))
						filter += string.Format(" and [FilialOrigem.Empresa.Codigo] = '{0}'", EscapeSql(filtro.FilialOrigem.Empresa.Codigo));
					if (!string.IsNullOrWhiteSpace(filtro.FilialOrigem.Empresa?.Nome))
						filter += string.Format(" and [FilialOrigem.Empresa.Nome] like '{0}'", filtro.FilialOrigem.Empresa.Nome.ToSqlSearchKey());
					if (!string.IsNullOrWhiteSpace(filtro.FilialOrigem.CodigoLoja))
						filter += string.Format(" and [FilialOrigem.CodigoLoja] like '{0}'", filtro.FilialOrigem.CodigoLoja.ToSqlSearchKey());
				}

				if (filtro.Status != null)
				{
					// The status is compared by its integer value.
					filter += string.Format(" and [Status] = '{0}'", (int)filtro.Status);
				}

				if (filtro.PlanoAbastecimento != null)
				{
					if (!string.IsNullOrWhiteSpace(filtro.PlanoAbastecimento.Codigo))
						filter += string.Format(" and [PlanoAbastecimento.Codigo] like '{0}'", filtro.PlanoAbastecimento.Codigo.ToSqlSearchKey());
					if (!string.IsNullOrWhiteSpace(filtro.PlanoAbastecimento.Nome))
						filter += string.Format(" and [PlanoAbastecimento.Nome] like '{0}'", filtro.PlanoAbastecimento.Nome.ToSqlSearchKey());
				}
				
			}

			if (filtroDe != null)
			{
				// The From and To entities act only as date bounds. Both ends are inclusive, and a
				// null date on either side leaves that end open.
				if (filtroDe.DataConclusao != null)
					filter += string.Format(" and [DataConclusao] >= '{0}' ",
						filtroDe.DataConclusao.Value.ToSqlString());

				if (filtroDe.DataAbastecimento != null)
					filter += string.Format(" and [DataAbastecimento] >= '{0}' ",
						filtroDe.DataAbastecimento.Value.ToSqlString());

				if (filtroDe.CriadoEm != null)
					filter += string.Format(" and [CriadoEm] >= '{0}' ",
						filtroDe.CriadoEm.Value.ToSqlString());
			}

			if (filtroAte != null)
			{
				if (filtroAte.DataConclusao != null)
					filter += string.Format(" and [DataConclusao] <= '{0}' ",
						filtroAte.DataConclusao.Value.ToSqlString());

				if (filtroAte.DataAbastecimento != null)
					filter += string.Format(" and [DataAbastecimento] <= '{0}' ",
						filtroAte.DataAbastecimento.Value.ToSqlString());

				if (filtroAte.CriadoEm != null)
					filter += string.Format(" and [CriadoEm] <= '{0}' ",
						filtroAte.CriadoEm.Value.ToSqlString());
			}

			if (!string.IsNullOrWhiteSpace(filter))
				result = string.Format("select * from ({0}) as sw where {1}", result, filter.Substring(5));

			return result;
		}

		public override List<_Entity> GetAll(string sortExpression, int skip, int take)
		{
			// With no sort expression, the most recently modified orders come first.
			return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
		}

		//!Busca cadastro base de produtos
		public List<entities.Produto> GetAllProdutos(string chaves, entities.Produto filtro, Filial filialOrigem, Filial filial, entities.PlanoAbastecimento planoAbastecimento)
		{
			var sql = GetQueryProdutos(chaves, filtro, filialOrigem, filial, planoAbastecimento);
			// Returns the first 600 rows from offset 0, sorted by ModificadoEm desc. There is no
			// paging argument for callers.
			var reader = Command.ExecuteReader(sql, "ModificadoEm desc", 0, 600);

			var result = ConvertDataProdutos(reader);

			return result;
		}

		//!Gera os Romaneios
		public void GenerateRomaneio(Guid id)
		{
			string sql = $"exec [dbo].[GenerateRomaneioPedidoAbastecimentoCore] '{id}'";
			Command.ExecuteNonQuery(sql);
		}
		
		//!Gera os Romaneios de Conferencia
		public void GenerateRomaneioConferencia(Guid id)
		{
			var usuario = Credentials;
			// The current Credentials value is passed to the procedure as its second argument.
			string sql = $"exec [dbo].[GenerateRomaneioConferenciaAbastecimentoCore] '{id}', '{usuario}'";
			Command.ExecuteNonQuery(sql);
		}
		
		//!Gera os Conferencia
		public void GenerateConferencia(Guid id)
		{
			string sql = $"exec [dbo].[GenerateConferenciaAbastecimento] '{id}'";
			Command.ExecuteNonQuery(sql);
		}
		
		//!Converte os dados do reader do Entity Produto
		protected List<entities.Produto> ConvertDataProdutos(List<Dictionary<string, object>> data)
		{
			// Saldo, SaldoOrigem, EstoqueCritico and EstoqueIdeal come from the columns built in
			// GetQueryProdutos, so those aliases must stay in step with it.
			var result = data.Select(
				item => new entities.Produto
					{
						ID = item["ID"].ToGuid(),
						Codigo = item["Codigo"]?.ToString(),
						Saldo = item["Saldo"]?.ToDouble(),
						SaldoOrigem = item["SaldoOrigem"]?.ToDouble(),
						EstoqueCritico = item["EstoqueCritico"]?.ToDouble(),
						EstoqueIdeal = item["EstoqueIdeal"]?.ToDouble(),
						Nome = item["Nome"]?.ToString(),
						Descricao = item["Descricao"]?.ToString(),
						Ativo = item["Ativo"].ToBoolean(),
						CriadoEm = item["CriadoEm"].ToDateTime(),
						CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
						ModificadoEm = item["ModificadoEm"].ToDateTime(),
						ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
						NivelAvaliacao = item["NivelAvaliacao"].ToInt32Nullable(),
						IndicaCadastroSimplificado = item["IndicaCadastroSimplificado"].ToBoolean(),
						Imagem = new entities.Arquivo { ID = item["Imagem.ID"].ToGuid(), Url = item["Imagem.Url"].ToString() },
						Tipo = new entities.TipoProduto
						{
							ID = item["Tipo.ID"].ToGuid(),
							Codigo = item["Tipo.Codigo"]?.ToString(),
							Nome = item["Tipo.Nome"]?.ToString()
						} ,
						CadastradoEm = item["CadastradoEm"].ToDateTime(),
						Colecao = new entities.Colecao
						{
							ID = item["Colecao.ID"].ToGuid(),
							Codigo = item["Colecao.Codigo"]?.ToString(),
							Nome = item["Colecao.Nome"]?.ToString()
						} ,
						Composicao = new entities.Composicao
						{
							ID = item["Composicao.ID"].ToGuid(),
							Codigo = item["Composicao.Codigo"]?.ToString(),
							Nome = item["Composicao.Nome"]?.ToString()
						} ,
						Grupo = new entities.Grupo
						{
							ID = item["Grupo.ID"].ToGuid(),
							Codigo = item["Grupo.Codigo"]?.ToString(),
							Nome = item["Grupo.Nome"]?.ToString()
						} ,
						Subgrupo = new entities.Grupo
						{
							ID = item["Subgrupo.ID"].ToGuid(),
							Codigo = item["Subgrupo.Codigo"]?.ToString(),
							Nome = item["Subgrupo.Nome"]?.ToString()
						} ,
						Linha = new entities.Linha
						{
							ID = item["Linha.ID"].ToGuid(),
							Codigo = item["Linha.Codigo"]?.ToString(),
							Nome = item["Linha.Nome"]?.ToString()
						} ,
						Marca = new entities.Marca
						{
							ID = item["Marca.ID"].ToGuid(),
							Codigo = item["Marca.Codigo"]?.ToString(),
							Nome = item["Marca.Nome"]?.ToString()
						} ,
						Unidade = new entities.Unidade
						{
							ID = item["Unidade.ID"].ToGuid(),
							Codigo = item["Unidade.Codigo"]?.ToString(),
							Nome = item["Unidade.Nome"]?.ToString()
						}
					}).ToList();
			return result;
		}
		
		//!Query responsável por buscar os produtos disponíveis para montagem do pedido.
		private string GetQueryProdutos(string chaves, entities.Produto filtro, Filial filialOrigem, Filial filial, entities.PlanoAbastecimento planoAbastecimento)
		{
			// Column order in the select matters: a.* first, then saldo, the stock levels and
			// SaldoOrigem, with the commas added by each branch. SaldoOrigem is last and has no
			// trailing comma before "from".
			var cmdQueryGrupoFull = @" select a.*, isnull(b.saldo, 0) saldo, ";

			var joinCSaldoAbastecimento = "";
			
			if (planoAbastecimento != null && planoAbastecimento.ID != Guid.Empty)
			{
				// The stock levels come from the plan's line for each product. A product outside
				// the plan, or a call with no plan, gets 0 for both EstoqueCritico and
				// EstoqueIdeal.
				joinCSaldoAbastecimento += $@"  left join [CItemPlanoAbastecimento] c on c.[planoabastecimento.id] = '{planoAbastecimento.ID}' and c.[Produto.ID] = a.ID ";
				cmdQueryGrupoFull += $@" isnull(c.EstoqueCritico, 0) EstoqueCritico, isnull(c.EstoqueIdeal, 0) EstoqueIdeal, ";
			}
			else
				cmdQueryGrupoFull += $@" 0 EstoqueCritico, 0 EstoqueIdeal, ";

			if (filialOrigem != null && filialOrigem.Empresa != null && filialOrigem.Empresa.ID != Guid.Empty)
			{
				// The source branch balance is joined only when its Empresa ID is set. Otherwise
				// SaldoOrigem is the constant 0, and the SaldoOrigem > 0 filter then removes every
				// row.
				joinCSaldoAbastecimento += $@" left join [CSaldoAbastecimento] d on a.ID = d.productid and d.businessunitid = '{filialOrigem.Empresa.ID}' ";
				cmdQueryGrupoFull += $@" isnull(d.saldo, 0) SaldoOrigem ";
			}
			else
				cmdQueryGrupoFull += $@" 0 SaldoOrigem ";
			
			cmdQueryGrupoFull += $@" 
                        from [CProduto] a 
						left join [CSaldoAbastecimento] b on a.ID = b.productid and b.businessunitid = '{filial.Empresa.ID}'
                        {joinCSaldoAbastecimento}
                ";

			var filter = BuildPartialWhereBase(filtro);
			if (chaves.ToHasValue()) filter += " and (Codigo + Nome + Descricao + coalesce([Fabricacao.ReferenciaFabricante], '') + coalesce([Composicao.Nome], '')) like '" + chaves.ToSqlSearchKey() + "'";
			if (chaves.ToHasValue()) filter += " and (Codigo + Nome + Descricao + coalesce([Fabricacao.ReferenciaFabricante], '') + coalesce([Composicao.Nome], '')) like '" + chaves.ToSqlSearchKey() + "'";
			if (filtro != null)
			{
				if (filtro.Marca != null)
				{
					if (filtro.Marca.ID.ToHasValue()) filter += $@" and [Marca.ID] = '{filtro.Marca.ID}'";
					if (filtro.Marca.Codigo.ToHasValue()) filter += " and [Marca.Codigo] like '" + EscapeSql(filtro.Marca.Codigo) + "'";
					if (filtro.Marca.Nome.ToHasValue()) filter += " and [Marca.Nome] like '" + EscapeSql(filtro.Marca.Nome) + "%'";

				}
				if (filtro.Colecao != null)
				{
					if (filtro.Colecao.ID.ToHasValue()) filter += $@" and [Colecao.ID] = '{filtro.Colecao.ID}'";
					if (filtro.Colecao.Codigo.ToHasValue()) filter += " and [Colecao.Codigo] like '" + EscapeSql(filtro.Colecao.Codigo) + "'";
					if (filtro.Colecao.Nome.ToHasValue()) filter += " and [Colecao.Nome] like '" + EscapeSql(filtro.Colecao.Nome) + "%'";

				}
				if (filtro.IndicaCadastroSimplificado != null)
				{
					filter += $@" and [IndicaCadastroSimplificado] = '{filtro.IndicaCadastroSimplificado}'";
				}
				if (filtro.Tipo != null)
				{
					if (filtro.Tipo.ID.ToHasValue()) filter += $@" and [Tipo.ID] = '{filtro.Tipo.ID}'";
					if (filtro.Tipo.Codigo.ToHasValue()) filter += " and [Tipo.Codigo] like '" + EscapeSql(filtro.Tipo.Codigo) + "'";
					if (filtro.Tipo.Nome.ToHasValue()) filter += " and [Tipo.Nome] like '" + EscapeSql(filtro.Tipo.Nome) + "%'";

				}
				if (filtro.Grupo != null)
				{
					if (filtro.Grupo.ID.ToHasValue()) filter += $@" and [Grupo.ID] = '{filtro.Grupo.ID}'";
					if (filtro.Grupo.Codigo.ToHasValue()) filter += " and [Grupo.Codigo] like '" + EscapeSql(filtro.Grupo.Codigo) + "'";
					if (filtro.Grupo.Nome.ToHasValue()) filter += " and [Grupo.Nome] like '" + EscapeSql(filtro.Grupo.Nome) + "%'";

				}
				
				// Any positive SaldoOrigem on the filter only acts as a flag. For example, 3 and
				// 0.5 both produce "SaldoOrigem > 0", and the number itself is never compared.
				if (filtro.SaldoOrigem > 0)
				{
					filter += $@" and SaldoOrigem > 0 ";
				}
				
				if (filtro.Subgrupo != null)
				{
					if (filtro.Subgrupo.ID.ToHasValue()) filter += $@" and [Subgrupo.ID] = '{filtro.Subgrupo.ID}'";
					if (filtro.Subgrupo.Codigo.ToHasValue()) filter += " and [Subgrupo.Codigo] like '" + EscapeSql(filtro.Subgrupo.Codigo) + "'";
					if (filtro.Subgrupo.Nome.ToHasValue()) filter += " and [Subgrupo.Nome] like '" + EscapeSql(filtro.Subgrupo.Nome) + "%'";

				}
				if (filtro.Linha != null)
				{
					if (filtro.Linha.ID.ToHasValue()) filter += $@" and [Linha.ID] = '{filtro.Linha.ID}'";
					if (filtro.Linha.Codigo.ToHasValue()) filter += " and [Linha.Codigo] like '" + EscapeSql(filtro.Linha.Codigo) + "'";
					if (filtro.Linha.Nome.ToHasValue()) filter += " and [Linha.Nome] like '" + EscapeSql(filtro.Linha.Nome) + "%'";

				}
				if (filtro.Grade != null)
				{
					if (filtro.Grade.ID.ToHasValue()) filter += $@" and [Grade.ID] = '{filtro.Grade.ID}'";
					if (filtro.Grade.Codigo.ToHasValue()) filter += " and [Grade.Codigo] like '" + EscapeSql(filtro.Grade.Codigo) + "'";
					if (filtro.Grade.Nome.ToHasValue()) filter += " and [Grade.Nome] like '" + EscapeSql(filtro.Grade.Nome) + "%'";

				}
				if (filtro.Composicao != null)
				{
					if (filtro.Composicao.ID.ToHasValue()) filter += $@" and [Composicao.ID] = '{filtro.Composicao.ID}'";
					if (filtro.Composicao.Codigo.ToHasValue()) filter += " and [Composicao.Codigo] like '" + EscapeSql(filtro.Composicao.Codigo) + "'";
					if (filtro.Composicao.Nome.ToHasValue()) filter += " and [Composicao.Nome] like '" + EscapeSql(filtro.Composicao.Nome) + "%'";

				}
				if (filtro.Fabricacao != null)
				{
					if (!string.IsNullOrWhiteSpace(filtro.Fabricacao?.ReferenciaFabricante)) filter += " and [Fabricacao.ReferenciaFabricante] = '" + EscapeSql(filtro.Fabricacao?.ReferenciaFabricante) + "'";
					if (filtro.Fabricacao.Fornecedor?.Empresa != null)
					{
						if (filtro.Fabricacao.Fornecedor?.Empresa.Nome.ToHasValue() == true) filter += " and [Fabricacao.Fornecedor.Empresa.Nome] like '" + filtro.Fabricacao.Fornecedor.Empresa.Nome.ToSqlSearchKey() + "'";
					}

				}
				if (filtro.Genero != null) filter += $@" and [Genero] = '{(int)filtro.Genero}'";
				if (filtro.CanalVenda != null)
				{
					if (filtro.CanalVenda.Loja != null) filter += $@" and [CanalVenda.Loja] = '{filtro.CanalVenda.Loja}'";
					if (filtro.CanalVenda.Franquia != null) filter += $@" and [CanalVenda.Franquia] = '{filtro.CanalVenda.Franquia}'";
					if (filtro.CanalVenda.LojaVirtual != null) filter += $@" and [CanalVenda.LojaVirtual] = '{filtro.CanalVenda.LojaVirtual}'";
					if (filtro.CanalVenda.AFV != null) filter += $@" and [CanalVenda.AFV] = '{filtro.CanalVenda.AFV}'";
					if (filtro.CanalVenda.B2B != null) filter += $@" and [CanalVenda.B2B] = '{filtro.CanalVenda.B2B}'";

				}
				if (filtro.Status != null) filter += $@" and [Status] = '{(int)filtro.Status}'";
				if (filtro.Unidade != null)
				{
					if (filtro.Unidade.ID.ToHasValue()) filter += $@" and [Unidade.ID] = '{filtro.Unidade.ID}'";
					if (filtro.Unidade.Codigo.ToHasValue()) filter += " and [Unidade.Codigo] = '" + EscapeSql(filtro.Unidade.Codigo) + "'";
					if (filtro.Unidade.Nome.ToHasValue()) filter += " and [Unidade.Nome] like '" + EscapeSql(filtro.Unidade.Nome) + "%'";

				}
				if (filtro.Fisco != null)
				{
					if (filtro.Fisco.NCM != null)
					{
						if (filtro.Fisco.NCM.ID != Guid.Empty) filter += $@" and [Fisco.NCM.ID] = '{filtro.Fisco.NCM.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Codigo)) filter += " and [Fisco.NCM.Codigo] = '" + EscapeSql(filtro.Fisco.NCM.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Nome)) filter += " and [Fisco.NCM.Nome] like '" + EscapeSql(filtro.Fisco.NCM.Nome) + "%'";

					}
					if (filtro.Fisco.OrigemTributo != null)
					{
						if (filtro.Fisco.OrigemTributo.ID != Guid.Empty) filter += $@" and [Fisco.OrigemTributo.ID] = '{filtro.Fisco.OrigemTributo.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Codigo)) filter += " and [Fisco.OrigemTributo.Codigo] = '" + EscapeSql(filtro.Fisco.OrigemTributo.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Nome)) filter += " and [Fisco.OrigemTributo.Nome] like '" + EscapeSql(filtro.Fisco.OrigemTributo.Nome) + "%'";

					}
					if (filtro.Fisco.SituacaoTributaria != null)
					{
						if (filtro.Fisco.SituacaoTributaria.ID != Guid.Empty) filter += $@" and [Fisco.SituacaoTributaria.ID] = '{filtro.Fisco.SituacaoTributaria.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Codigo)) filter += " and [Fisco.SituacaoTributaria.Codigo] = '" + EscapeSql(filtro.Fisco.SituacaoTributaria.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Nome)) filter += " and [Fisco.SituacaoTributaria.Nome] like '" + EscapeSql(filtro.Fisco.SituacaoTributaria.Nome) + "%'";

					}
					if (filtro.Fisco.SubstituicaoTributaria != null)
					{
						if (filtro.Fisco.SubstituicaoTributaria.ID != Guid.Empty) filter += $@" and [Fisco.SubstituicaoTributaria.ID] = '{filtro.Fisco.SubstituicaoTributaria.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Codigo)) filter += " and [Fisco.SubstituicaoTributaria.Codigo] = '" + EscapeSql(filtro.Fisco.SubstituicaoTributaria.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Nome)) filter += " and [Fisco.SubstituicaoTributaria.Nome] like '" + EscapeSql(filtro.Fisco.SubstituicaoTributaria.Nome) + "%'";

					}
					if (filtro.Fisco.GrupoFiscalProduto != null)
					{
						if (filtro.Fisco.GrupoFiscalProduto.ID != Guid.Empty) filter += $@" and [Fisco.GrupoFiscalProduto.ID] = '{filtro.Fisco.GrupoFiscalProduto.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Codigo)) filter += " and [Fisco.GrupoFiscalProduto.Codigo] = '" + EscapeSql(filtro.Fisco.GrupoFiscalProduto.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Nome)) filter += " and [Fisco.GrupoFiscalProduto.Nome] like '" + EscapeSql(filtro.Fisco.GrupoFiscalProduto.Nome) + "%'";

					}
					if (filtro.Fisco.GrupoComposicaoImposto != null)
					{
						if (filtro.Fisco.GrupoComposicaoImposto.ID != Guid.Empty) filter += $@" and [Fisco.GrupoComposicaoImposto.ID] = '{filtro.Fisco.GrupoComposicaoImposto.ID}'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Codigo)) filter += " and [Fisco.GrupoComposicaoImposto.Codigo] = '" + EscapeSql(filtro.Fisco.GrupoComposicaoImposto.Codigo) + "'";
						if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Nome)) filter += " and [Fisco.GrupoComposicaoImposto.Nome] like '" + EscapeSql(filtro.Fisco.GrupoComposicaoImposto.Nome) + "%'";

					}
				}

			}

			// Substring(5) removes the leading " and " of the first clause. The wrapper also lets
			// SaldoOrigem, which is an alias in the select list, be used in the where clause.
			if (!string.IsNullOrWhiteSpace(filter)) cmdQueryGrupoFull = $@"select * from ({cmdQueryGrupoFull}) as sw where {filter.Substring(5)}";
			return cmdQueryGrupoFull;
		}

		//! busca todos os registros com filtro
		public List<_Entity> GetAll(string chaves, _Entity filtro, _Entity filtroDe, _Entity filtroAte)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
			var reader = Command.ExecuteReader(query);

			var result = ConvertData(reader);
			return result;
		}

		//! busca paginada com filtro
		public List<_Entity> GetAll(
			string chaves, _Entity filtro, _Entity filtroDe, _Entity filtroAte,
			string sortExpression, int skip, int take)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
			var reader = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

			var result = ConvertData(reader);
			return result;
		}

		//! conta o número de registros da consulta com filtro
		public int Count(string chaves, _Entity filtro, _Entity filtroDe, _Entity filtroAte)
		{
			// Counts the same filtered query that GetAll uses, so totals and pages agree for the
			// same filters.
			var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro, filtroDe, filtroAte));
			var result = Command.ExecuteScalar(query).ToInt32();
			return result;
		}

		public _Entity SaveByExternalKey(_Entity entity)
		{
			var ct = ChangeKind.Create;

			var query = @"
                select top 1 a.ID
                    from CPedidoAbastecimento a (nolock)
                    where a.Codigo = '" + EscapeSql(entity.Codigo) + @"' 
                        and a.[Filial.CodigoLoja] = '" + EscapeSql(entity.Filial.CodigoLoja) + @"'";
			// An order is matched by Codigo together with Filial.CodigoLoja. The same Codigo in
			// another store creates a new order. When a match exists, its ID replaces entity.ID so
			// that the save becomes an update.
			var idCurrent = Command.ExecuteScalar(query).ToGuidNullable();
			if (idCurrent != null)
			{
				ct = ChangeKind.Update;
				entity.ID = idCurrent.Value;
			}
			return Save(entity, ct);
		}

		public override void BuildSaveCommand(_Entity entity)
		{
			base.BuildSaveCommand(entity);

			var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

			table.DataQuery.AddColumnItem("ID", entity.ID);
			if (entity.Filial != null)
				table.DataQuery.AddColumnItem("BusinessUnitId", entity.Filial.Empresa.ID);
			if (entity.FilialOrigem != null &&
			    entity.FilialOrigem.Empresa != null &&
			    entity.FilialOrigem.Empresa.ID != Guid.Empty)
				table.DataQuery.AddColumnItem("BusinessUnitOriginID", entity.FilialOrigem.Empresa.ID);

			int qtd = 0;
			if (entity.Itens != null)
				qtd = entity.Itens.Count;

			table.DataQuery.AddColumnItem("Status", (int)entity.Status);
			// TotalQtty stores the number of item lines, not the sum of their Qtty. Three lines
			// with 10 units each save 3.
			table.DataQuery.AddColumnItem("TotalQtty", qtd);
			if (entity.DataAbastecimento != null)
				table.DataQuery.AddColumnItem("SupplyDate", entity.DataAbastecimento);
			if (entity.DataConclusao != null)
				table.DataQuery.AddColumnItem("EndDate", entity.DataConclusao);
			if (entity.PlanoAbastecimento != null && 
				entity.PlanoAbastecimento.ID != Guid.Empty)
			{
				table.DataQuery.AddColumnItem("SupplyPlanID", entity.PlanoAbastecimento.ID);
			}
			table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

			// Every save deletes all lines of this order and inserts the current Itens again, so
			// the list passed in must be complete. A null Itens still runs the delete and leaves
			// the order with no lines. The delete is queued before the inserts, so lines kept with
			// an existing ID are written back rather than removed.
			CommandBuilder.AddConstantFragment($@"delete SupplyOrderItem where SupplyOrderID = '{entity.ID}' ");
			
			if (entity.Itens != null)
			{
				foreach (var itemPedidoAbastecimento in entity.Itens)
				{
					// Lines without an ID get a new Guid before insert. An ID that is already set
					// is reused as is.
					if (itemPedidoAbastecimento.ID == Guid.Empty)
						itemPedidoAbastecimento.ID = Guid.NewGuid();
					var table2 = CommandBuilder.AddTableFragment("SupplyOrderItem", ChangeKind.Create);
					table2.DataQuery.AddColumnItem("ID", itemPedidoAbastecimento.ID, true);
					table2.DataQuery.AddColumnItem("ProductID", itemPedidoAbastecimento.Produto.ID);
					table2.DataQuery.AddColumnItem("SupplyOrderID", entity.ID);
					table2.DataQuery.AddColumnItem("Qtty", itemPedidoAbastecimento.Qtty);
					// A where item is set on an insert fragment. It uses the order ID, not the
					// line ID.
					table2.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
				}
			}
		}

		public override void Delete(Guid id)
		{
			// The item delete is queued only when the order exists. The base delete runs in both
			// cases.
			var pedidoAbastecimento = Get(id);
			if (pedidoAbastecimento != null)
			{
				// The items are removed before the order through the same command builder, so
				// SupplyOrderItem rows are not left pointing at a deleted order.
				var sql = $"delete from SupplyOrderItem where SupplyOrderID = '{id.ToString()}'";
				CommandBuilder.AddConstantFragment(sql);
			}
			base.Delete(id);
		}

		private static string EscapeSql(string value)
		{
			// Doubles single quotes so the value can sit inside a SQL string literal. Null stays
			// null.
			return value?.Replace("'", "''");
		}
	}
}
