/*
 * Business layer for a dynamic query and its three child lists: expressions, ordering and contains
 * entries. The constructor hands one ralmelio.data.ConsultaDinamica to all three child business
 * objects, so they share it. Setting Credentials writes the value to that data object and to its
 * three child data accessors. Reads and counts pass straight to the data layer, except Get, which
 * also loads the child lists. Save runs Validate, then Prepare, then the data save.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	public class ConsultaDinamica : Base
	{
		/// <summary>
		/// Shared with the three child business objects created in the constructor, so they all
		/// read and write through the same data instance.
		/// </summary>
		ralmelio.data.ConsultaDinamica _data;
		public ExpressaoConsultaDinamica ExpressaoConsultaDinamica { get; set; }
		public OrdemConsultaDinamica OrdemConsultaDinamica { get; set; }
		public ContendoConsultaDinamica ContendoConsultaDinamica { get; set; }

		public override Guid Credentials
		{
			get
			{
				return _data.Credentials;
			}
			// Credentials live on the data object, not on this class, so the getter returns
			// whatever the data object holds. The three child data accessors receive the same
			// value here.
			set
			{
				_data.Credentials = value;
				_data.ExpressaoConsultaDinamica.Credentials = value;
				_data.OrdemConsultaDinamica.Credentials = value;
				_data.ContendoConsultaDinamica.Credentials = value;
			}
		}

		public ConsultaDinamica(ralmelio.data.ConsultaDinamica data)
		{
			_data = data;

			this.ExpressaoConsultaDinamica = new ExpressaoConsultaDinamica(_data);
			this.OrdemConsultaDinamica = new OrdemConsultaDinamica(_data);
			this.ContendoConsultaDinamica = new ContendoConsultaDinamica(_data);
		}

		/// <summary>
		/// Builds its own data object, which the child business objects then share.
		/// </summary>
		public ConsultaDinamica()
			: this(new ralmelio.data.ConsultaDinamica())
		{

		}

		public ralmelio.entities.ConsultaDinamica Get(Guid id)
		{
			var data = _data.Get(id);

			// A missing header returns null without querying children. Otherwise each child list
			// is fetched with a filter entity that carries only the parent ID, with no range, list
			// or paging filters.
			if (data != null)
			{
				data.Expressoes = this.ExpressaoConsultaDinamica.GetAll(new ralmelio.entities.ExpressaoConsultaDinamica { ConsultaDinamica = new ralmelio.entities.ConsultaDinamica { ID = data.ID } }, null, null, null);
				data.Ordem = this.OrdemConsultaDinamica.GetAll(new ralmelio.entities.OrdemConsultaDinamica { ConsultaDinamica = new ralmelio.entities.ConsultaDinamica { ID = data.ID } }, null, null, null);
				data.Contendo = this.ContendoConsultaDinamica.GetAll(new ralmelio.entities.ContendoConsultaDinamica { ConsultaDinamica = new ralmelio.entities.ConsultaDinamica { ID = data.ID } }, null, null, null);
			}

			return data;
		}

		public List<ralmelio.entities.ConsultaDinamica> GetAll(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm)
		{
			var returnValue = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		public List<ralmelio.entities.ConsultaDinamica> GetAll(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
		{
			var returnValue = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
			return returnValue;
		}

		public int Count(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm)
		{
			int returnValue = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		/// <summary>
		/// Only assigns a fresh ID, and Titulo and View stay empty, so Validate rejects the entity
		/// until they are filled in. Child entries are added through each child's PrepareNew.
		/// </summary>
		public ralmelio.entities.ConsultaDinamica PrepareNew()
		{
			var entity = new ralmelio.entities.ConsultaDinamica
			{
				ID = Guid.NewGuid(),
			};

			return entity;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: a null item, then a missing Titulo,
		/// then a missing View.
		/// </summary>
		public void Validate(ralmelio.entities.ConsultaDinamica item)
		{
			if (item == null)
				throw new BusinessException("Nenhum objeto informado para validação.");

			if (item.Titulo.ToHasValue() == false)
				throw new BusinessException("O título da consulta dinâmica deve ser informado.");

			if (item.View.ToHasValue() == false)
				throw new BusinessException("A view da consulta dinâmica deve ser informada. Ex: CProduto.");
		}

		/// <summary>
		/// Returns the item unchanged, but Save still calls it between validation and persistence.
		/// </summary>
		public ralmelio.entities.ConsultaDinamica Prepare(ralmelio.entities.ConsultaDinamica item)
		{
			return item;
		}

		public ralmelio.entities.ConsultaDinamica Save(ralmelio.entities.ConsultaDinamica item)
		{
			Validate(item);
			item = Prepare(item);
			// The entity returned by the data layer replaces the argument, so callers should use
			// the return value.
			item = _data.Save(item);
			return item;
		}

		public void Delete(Guid id)
		{
			_data.Delete(id);
		}
	}
}
