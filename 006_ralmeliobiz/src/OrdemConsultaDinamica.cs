/*
 * Business operations for the ordering entries of a dynamic query, reached through the
 * OrdemConsultaDinamica accessor of a ralmelio.data.ConsultaDinamica. When the parent
 * ConsultaDinamica builds this object, both share one data object and its credentials. Queries and
 * counts pass through, PrepareNew appends the next numbered entry to a parent, and Save validates
 * before the data save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class OrdemConsultaDinamica : Base
	{
		ralmelio.data.ConsultaDinamica _data;

		/// <summary>
		/// Stores the given data object, which is shared when the parent passes its own.
		/// </summary>
		public OrdemConsultaDinamica(ralmelio.data.ConsultaDinamica data)
		{
			_data = data;
		}

		public OrdemConsultaDinamica()
			: this(new ralmelio.data.ConsultaDinamica())
		{

		}

		public ralmelio.entities.OrdemConsultaDinamica Get(Guid id)
		{
			var returnValue = _data.OrdemConsultaDinamica.Get(id);
			return returnValue;
		}

		public List<ralmelio.entities.OrdemConsultaDinamica> GetAll(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm)
		{
			var returnValue = _data.OrdemConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		public List<ralmelio.entities.OrdemConsultaDinamica> GetAll(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
		{
			var returnValue = _data.OrdemConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
			return returnValue;
		}

		public int Count(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm)
		{
			int returnValue = _data.OrdemConsultaDinamica.Count(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		/// <summary>
		/// Appends a new ordering entry linked to the parent by ID, then returns the same, changed
		/// parent. A null parent throws when its Ordem is read.
		/// </summary>
		public ralmelio.entities.ConsultaDinamica PrepareNew(ralmelio.entities.ConsultaDinamica parent)
		{
			parent.Ordem = parent.Ordem ?? new List<ralmelio.entities.OrdemConsultaDinamica>();

			// Sequencia is computed before the add. Max ignores nulls and yields null on an empty
			// list, so the first entry gets 1, and entries holding 3 and null give 4.
			parent.Ordem.Add
			(
				new ralmelio.entities.OrdemConsultaDinamica
				{
					ID = Guid.NewGuid(),
					ConsultaDinamica = new ralmelio.entities.ConsultaDinamica
					{
						ID = parent.ID
					},
					Sequencia = parent.Ordem.Max(a => a.Sequencia).GetValueOrDefault() + 1,
				}
			);

			return parent;
		}

		/// <summary>
		/// Only the Expressao is required, and Sequencia is not checked.
		/// </summary>
		public void Validate(ralmelio.entities.OrdemConsultaDinamica item)
		{
			if (item == null)
				throw new BusinessException("Nenhum objeto informado para validação.");

			if (item.Expressao.ToHasValue() == false)
				throw new BusinessException("A expressão não pode ficar em branco, por favor verifique.");
		}

		public ralmelio.entities.OrdemConsultaDinamica Prepare(ralmelio.entities.OrdemConsultaDinamica item)
		{
			return item;
		}

		/// <summary>
		/// Prepare is not called here. Validate runs, then the data layer's saved entity is
		/// returned.
		/// </summary>
		public ralmelio.entities.OrdemConsultaDinamica Save(ralmelio.entities.OrdemConsultaDinamica item)
		{
			Validate(item);
			item = _data.OrdemConsultaDinamica.Save(item);
			return item;
		}

		public void Delete(Guid id)
		{
			_data.OrdemConsultaDinamica.Delete(id);
		}
	}
}
