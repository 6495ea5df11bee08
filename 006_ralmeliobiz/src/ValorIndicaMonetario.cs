using System;
using System.Collections.Generic;

using Entities = ralmelio.entities;

namespace ralmelio.biz
{
	/// <summary>
	/// Serviço para gestão de valores de índices monetários.
	/// </summary>
	public class ValorIndicaMonetario : Base
	{

		#region Objecto de acesso aos dados

		/// <summary>
		/// The data object is the only dependency; every method here delegates to its
		/// ValorIndiceMonetario member, so swapping it swaps persistence entirely.
		/// </summary>
		private data.IndiceMonetario _data;

		/// <summary>
		/// Constroi o objeto com acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
		/// </summary>
		/// <param name="data">Objeto de acesso ao tipo de dados usado para a persistência dos dados do dominio em questão.</param>
		public ValorIndicaMonetario(data.IndiceMonetario data)
		{
			_data = data;

		}

		/// <summary>
		/// Constroi o objeto já criando o acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
		/// </summary>
		public ValorIndicaMonetario() : this(new data.IndiceMonetario()) { }

		#endregion

		#region ValorIndiceMonetario

		/// <summary>
		/// Pesquisa o Valor Índice Monetário procurando pela chave primária: Id.
		/// </summary>
		/// <param name="id">Id do Valor Índice Monetário.</param>
		/// <returns>Retorna o Valor Índice Monetário. Se não haver retorna nulo.</returns>
		public Entities.ValorIndiceMonetario Get(Guid id)
		{
			// Returns null when no row has this id; no check is made here, so callers must handle
			// it.
			Entities.ValorIndiceMonetario ValorIndicaMonetario = _data.ValorIndiceMonetario.Get(id);

			return ValorIndicaMonetario;

		}

		/// <summary>
		/// Retorna os Indices mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna os Valor Índice Monetário. Se não haver retorna a lista vazia.</returns>
		public List<Entities.ValorIndiceMonetario> GetAll(Entities.ValorIndiceMonetario filtro)
		{
			// The filter is passed through untouched; this layer adds no defaults or validation to
			// it.
			var ret = _data.ValorIndiceMonetario.GetAll(filtro);

			return ret;

		}

		/// <summary>
		/// Retorna os Valor Índice Monetário mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna os Valor Índice Monetário. Se não haver retorna a lista vazia.</returns>
		public List<Entities.ValorIndiceMonetario> GetAll(Entities.ValorIndiceMonetario filtro, string sortExpression, int skip, int take)
		{
			// Unlike the other services, no default sort is applied here, so an empty
			// sortExpression reaches the data layer as is.
			var ret = _data.ValorIndiceMonetario.GetAll(filtro, sortExpression, skip, take);

			return ret;

		}

		/// <summary>
		/// Retorna a quantidade de Valor Índice Monetário mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna a quantidade de Valor Índice Monetário mapeados. Se não haver retorna 0.</returns>
		public int Count(Entities.ValorIndiceMonetario filtro)
		{
			var ret = _data.ValorIndiceMonetario.Count(filtro);

			return ret;

		}

		/// <summary>
		/// Retorna os Valor Índice Monetário mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna os Valor Índice Monetário. Se não haver retorna a lista vazia.</returns>
		public List<Entities.ValorIndiceMonetario> GetAll(Entities.ValorIndiceMonetario filtro, Entities.ValorIndiceMonetario filtroDe, Entities.ValorIndiceMonetario filtroAte)
		{
			// filtroDe and filtroAte carry the lower and upper bounds of a range query, with the
			// same fields as the entity.
			var ret = _data.ValorIndiceMonetario.GetAll(filtro, filtroDe, filtroAte);

			return ret;

		}

		/// <summary>
		/// Retorna os Valor Índice Monetário mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna os Valor Índice Monetário. Se não haver retorna a lista vazia.</returns>
		public List<Entities.ValorIndiceMonetario> GetAll(Entities.ValorIndiceMonetario filtro, Entities.ValorIndiceMonetario filtroDe, Entities.ValorIndiceMonetario filtroAte, string sortExpression, int skip, int take)
		{
			var ret = _data.ValorIndiceMonetario.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);

			return ret;

		}

		/// <summary>
		/// Retorna a quantidade de Valor Índice Monetário mapeados através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
		/// </summary>
		/// <param name="filtro">Objeto tipado com os filtros.</param>
		/// <returns>Retorna a quantidade de Valor Índice Monetário mapeados. Se não haver retorna 0.</returns>
		public int Count(Entities.ValorIndiceMonetario filtro, Entities.ValorIndiceMonetario filtroDe, Entities.ValorIndiceMonetario filtroAte)
		{
			// Should use the same three filters as the matching GetAll so page counts agree with
			// the listed rows.
			var ret = _data.ValorIndiceMonetario.Count(filtro, filtroDe, filtroAte);

			return ret;

		}

		/// <summary>
		/// Prepara um novo Valor Índice Monetário para gravação.
		/// </summary>
		/// <returns>Retorna o novo Valor Índice Monetário.</returns>
		public Entities.ValorIndiceMonetario PrepareNew(Entities.IndiceMonetario indiceMonetario)
		{
			// The index is copied into a new object holding only ID, Codigo and Nome, so later
			// edits to the argument do not reach this value. A null indiceMonetario throws
			// NullReferenceException here.
			var ret = new Entities.ValorIndiceMonetario()
			{
				ID = Guid.NewGuid(),
                IndiceMonetario = new Entities.IndiceMonetario { ID = indiceMonetario.ID, Codigo = indiceMonetario.Codigo, Nome = indiceMonetario.Nome },
				Data = DateTime.Today,
				Valor = 0f,
			};

			return ret;

		}

		/// <summary>
		/// Preprara o Valor Índice Monetário para gravação. Se o Valor Índice Monetário já existir no banco será carregado e alterado com os valores do Valor Índice Monetário de entrada, caso contrário será criado um novo Valor Índice Monetário.
		/// </summary>
		/// <param name="item">Valor Índice Monetário a ser preparado.</param>
		/// <returns>Retorna o objeto do Valor Índice Monetário.</returns>
		public Entities.ValorIndiceMonetario Prepare(Entities.ValorIndiceMonetario item)
		{
			// No validation or lookup happens yet; Save relies on this method, so any rule added
			// here applies to every save.
			return item;
		}

		/// <summary>
		/// Grava as informações do Valor Índice Monetário levando em consideração o Insert ou Update. Se o Valor Índice Monetário já existir no banco será carregado e alterado com os valores do Valor Índice Monetário de entrada, caso contrário será criado um novo Valor Índice Monetário.
		/// </summary>
		/// <param name="item">Valor Índice Monetário a ser salvo.</param>
		/// <returns>Retorna o objeto do Valor Índice Monetário salvo.</returns>
		public Entities.ValorIndiceMonetario Save(Entities.ValorIndiceMonetario item)
		{
			// Prepare must run before the data save so any rule it enforces is applied first.
			item = Prepare(item);
			// The saved instance returned by the data layer replaces the input, so callers should
			// use the return value.
			item = _data.ValorIndiceMonetario.Save(item);

			return item;

		}

		/// <summary>
		/// Deleta um Valor Índice Monetário pela PK.
		/// </summary>
		/// <param name="id">Id do índice.</param>
		public void Delete(Guid id)
		{
			// No existence check; deleting an unknown id is left to the data layer.
			_data.ValorIndiceMonetario.Delete(id);
		}

		#endregion
	}
}
