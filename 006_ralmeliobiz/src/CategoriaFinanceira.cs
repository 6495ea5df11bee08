using Entities = ralmelio.entities;

namespace ralmelio.biz
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


	/// <summary>
	/// Serviço para gestão de Categoria de Movimentação Financeira.
	/// </summary>
	public class CategoriaFinanceira : Base
    {

		#region Objecto de acesso aos dados

		private data.CategoriaFinanceira _data;

		/// <summary>
		/// Setting credentials on the category or subcategory service also sets them on the data
		/// object that saves the subcategories.
		/// </summary>
		public override Guid Credentials
		{
			get => _data.Credentials;
			set => SetCredentials(_data, value);
		}

		internal static void SetCredentials(data.CategoriaFinanceira data, Guid value)
		{
			data.Credentials = value;
			data.SubcategoriaFinanceira.Credentials = value;
		}

		/// <summary>
		/// Constroi o objeto com acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
		/// </summary>
		/// <param name="data">Objeto de acesso ao tipo de dados usado para a persistência dos dados do dominio em questão.</param>
		public CategoriaFinanceira(data.CategoriaFinanceira data)
		{
			_data = data;

			// The subcategory service shares this data object.
			this.SubcategoriaFinanceira = new SubcategoriaFinanceira(_data);

		}

		/// <summary>
		/// Constroi o objeto já criando o acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
		/// </summary>
		public CategoriaFinanceira() : this(new data.CategoriaFinanceira()) { }

		#endregion

		#region CategoriaFinanceira

		/// <summary>
		/// Pesquisa a Categoria de Movimentação Financeira procurando pela chave primária: Id.
		/// </summary>
		/// <param name="id">Id da Categoria de Movimentação Financeira.</param>
		/// <returns>Retorna a Categoria de Movimentação Financeira. Se não haver retorna null.</returns>
		public Entities.CategoriaFinanceira Get(Guid id)
        {
            Entities.CategoriaFinanceira ret = _data.Get(id);

			if (ret != null)
			{
				// Only direct subcategories, those whose CategoriaSuperior has this id, are
				// loaded.
				ret
					.Subcategorias = 
					_data
					.GetAll(
						null,
						new Entities.CategoriaFinanceira()
						{
							CategoriaSuperior = new Entities.CategoriaFinanceira() { ID = id }
						},
						null,
						null,
						null
					);
			}

			return ret;

        }

		/// <summary>
		/// Pesquisa a Categoria Superior de uma categoria com base no seu ID.
		/// </summary>
		/// <param name="id">Id da Categoria de Movimentação Financeira.</param>
		/// <returns>Retorna a Categoria Superior. Se não haver retorna Categoria de entrada.</returns>
		public Entities.CategoriaFinanceira GetCategoriaSuperior(Guid id)
		{
			// Get returns null for an unknown id, which makes the next check throw
			// NullReferenceException. Only one level is climbed; a category without a parent is
			// returned itself.
			var ret = Get(id);

			if (
				ret.CategoriaSuperior != null &&
				ret.CategoriaSuperior.ID.ToNullIfEmpty().HasValue
			)
				ret = Get(ret.CategoriaSuperior.ID);
				   
			return ret;
		}

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAll(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
        {
            var ret = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return ret;
        }

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAll(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm, string sortExpression, int skip, int take)
        {
            // With no sort given, results are ordered by Codigo.
            var ret = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Codigo"), skip, take);

            return ret;
        }

		/// <summary>
		/// Retorna a quantidade da Categoria de Movimentação Financeira mapeada através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna a quantidade da Categoria de Movimentação Financeira. Se não haver retorna 0.</returns>
		public int Count(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
        {
            var ret = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return ret;
        }

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAllSubcategoria(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			// Subcategory queries force IndicaAnalitica to true, overwriting the value in the
			// caller's filter object.
			filtro.IndicaAnalitica = true;

			var ret = GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

			return ret;
		}

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAllSubcategoria(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm, string sortExpression, int skip, int take)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			filtro.IndicaAnalitica = true;

			var ret = GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

			return ret;
		}

		/// <summary>
		/// Retorna a quantidade da Categoria de Movimentação Financeira mapeada através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna a quantidade da Categoria de Movimentação Financeira. Se não haver retorna 0.</returns>
		public int CountSubcategoria(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			filtro.IndicaAnalitica = true;

			var ret = Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

			return ret;
		}

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAllSuperior(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			// Superior queries force IndicaAnalitica to false, overwriting the caller's filter.
			filtro.IndicaAnalitica = false;

			var ret = GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

			return ret;
		}

		/// <summary>
		/// Retorna as Categorias de Movimentação Financeira mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna as Categorias de Movimentação Financeira. Se não haver retorna a lista vazia.</returns>
		public List<Entities.CategoriaFinanceira> GetAllSuperior(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm, string sortExpression, int skip, int take)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			filtro.IndicaAnalitica = false;

			var ret = GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

			return ret;
		}

		/// <summary>
		/// Retorna a quantidade da Categoria de Movimentação Financeira mapeada através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="chaves">Sentença completa para filtragem no banco de dados.</param>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna a quantidade da Categoria de Movimentação Financeira. Se não haver retorna 0.</returns>
		public int CountSuperior(string chaves, Entities.CategoriaFinanceira filtro, Entities.CategoriaFinanceira filtroDe, Entities.CategoriaFinanceira filtroAte, List<Entities.CategoriaFinanceira> filtroEm)
		{
			filtro = filtro ?? new Entities.CategoriaFinanceira();
			filtro.IndicaAnalitica = false;

			var ret = Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

			return ret;
		}

		/// <summary>
		/// Prepara uma nova Categoria de Movimentação Financeira para gravação.
		/// </summary>
		/// <returns>Retorna o novo Categoria de Movimentação Financeira.</returns>
		public Entities.CategoriaFinanceira PrepareNew()
        {
            // A new category defaults to an active analytic expense with an empty subcategory
            // list.
            var ret = new Entities.CategoriaFinanceira()
            {
                ID = Guid.NewGuid(),
				Ativo = true,
				IndicaAnalitica = true,
				Tipo = Entities.CategoriaFinanceiraTipo.Despesa,
				Subcategorias = new List<Entities.CategoriaFinanceira>()
			};

            return ret;

        }

		/// <summary>
		/// Preprara a Categoria de Movimentação Financeira para gravação. Se a Categoria de Movimentação Financeira já existir no banco será carregado e alterado com os valores do objeto de entrada, caso contrário será criado um novo conteúdo.
		/// </summary>
		/// <param name="item">Categoria de Movimentação Financeira a ser preparada.</param>
		/// <returns>Retorna o objeto da Categoria de Movimentação Financeira.</returns>
		public Entities.CategoriaFinanceira Prepare(Entities.CategoriaFinanceira item)
        {
			if (item == null)
				return PrepareNew();

			// A top-level category without a code gets one generated from its type and the count
			// of existing superior categories of that type, e.g. type value 1 with 4 existing
			// gives "2.5". Tipo must have a value here or this throws.
			if (
				item.CategoriaSuperior == null &&
				!item.Codigo.ToHasValue()
			)
			{
				var count = Count(null, new Entities.CategoriaFinanceira { IndicaAnalitica = false, Tipo = item.Tipo }, null, null, null);

				item.Codigo = string.Format("{0}.{1}", Convert.ToInt32(item.Tipo.Value) + 1, count + 1);
				item.IndicaAnalitica = false;
			}

			item.Subcategorias = item.Subcategorias ?? new List<Entities.CategoriaFinanceira>();

			// Subcategories marked Deleted are exempt from the code requirement.
			if (item.Subcategorias.Any(a => !a.Deleted && !a.Codigo.ToHasValue()))
				throw new BusinessException("Não é possível gravar a categoria, porque existe uma subcategoria com o código em branco.");

			// A category with subcategories is never analytic, and every child is forced analytic,
			// so the tree is only two levels deep.
			if (item.Subcategorias.Count > 0)
			{
				item.IndicaAnalitica = false;

				foreach (Entities.CategoriaFinanceira sub in item.Subcategorias)
					sub.IndicaAnalitica = true;
			}

			return item;
        }

		/// <summary>
		/// Grava as informações da Categoria de Movimentação Financeira levando em consideração o Insert ou Update. Se a Categoria de Movimentação Financeira já existir no banco será carregado e alterado com os valores do objeto de entrada, caso contrário será criado um novo conteúdo.
		/// </summary>
		/// <param name="item">Categoria de Movimentação Financeira a ser salvo.</param>
		/// <returns>Retorna o objeto da Categoria de Movimentação Financeira.</returns>
		public Entities.CategoriaFinanceira Save(Entities.CategoriaFinanceira item)
        {
            item = Prepare(item);
            item = _data.Save(item);

			return item;

        }

		/// <summary>
		/// Deleta uma Categoria de Movimentação Financeira pela PK.
		/// </summary>
		/// <param name="id">Id da Categoria de Movimentação Financeira.</param>
		public void Delete(Guid id)
        {
            // No check for subcategories or use is made before deleting.
            _data.Delete(id);
        }
        #endregion

		#region Propriedades

		public SubcategoriaFinanceira SubcategoriaFinanceira { get; set; }

		#endregion
	}
}
