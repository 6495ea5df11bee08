/*
 * Business operations for the expressions of a dynamic query, reached through the
 * ExpressaoConsultaDinamica accessor of a ralmelio.data.ConsultaDinamica. When the parent
 * ConsultaDinamica builds this object, it shares that parent's data object, and the parameterless
 * constructor creates its own. Lookups and counts go straight to the data layer. PrepareNew
 * appends a numbered Condicao expression to a parent, and Save validates before persisting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class ExpressaoConsultaDinamica : Base
	{
		ralmelio.data.ConsultaDinamica _data;

		/// <summary>
		/// Stores the given data object. Passing the parent's instance keeps credentials and data
		/// access shared with it.
		/// </summary>
		public ExpressaoConsultaDinamica(ralmelio.data.ConsultaDinamica data)
		{
			_data = data;
		}

		public ExpressaoConsultaDinamica()
			: this(new ralmelio.data.ConsultaDinamica())
		{

		}

		public ralmelio.entities.ExpressaoConsultaDinamica Get(Guid id)
		{
			var returnValue = _data.ExpressaoConsultaDinamica.Get(id);
			return returnValue;
		}

		public List<ralmelio.entities.ExpressaoConsultaDinamica> GetAll(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm)
		{
			var returnValue = _data.ExpressaoConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		public List<ralmelio.entities.ExpressaoConsultaDinamica> GetAll(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
		{
			var returnValue = _data.ExpressaoConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
			return returnValue;
		}

		public int Count(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm)
		{
			int returnValue = _data.ExpressaoConsultaDinamica.Count(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		/// <summary>
		/// Appends a new Condicao expression linked to the parent by ID, then returns the same,
		/// changed parent. A null parent throws when its Expressoes is read.
		/// </summary>
		public ralmelio.entities.ConsultaDinamica PrepareNew(ralmelio.entities.ConsultaDinamica parent)
		{
			parent.Expressoes = parent.Expressoes ?? new List<ralmelio.entities.ExpressaoConsultaDinamica>();

            // Sequencia is computed before the new item is added, so it is one more than the
            // largest existing value. Max skips nulls and returns null on an empty list, which
            // GetValueOrDefault turns into 0. An empty list gives 1, and existing values 1, 2 and
            // 5 give 6.
            parent.Expressoes.Add
			(
				new ralmelio.entities.ExpressaoConsultaDinamica
				{
					ID = Guid.NewGuid(),
					ConsultaDinamica = new ralmelio.entities.ConsultaDinamica
					{
						ID = parent.ID
					},
					Tipo = ralmelio.entities.ConsultaDinamicaTipoExpressao.Condicao,
                    Sequencia = parent.Expressoes.Max(a => a.Sequencia).GetValueOrDefault() + 1
				}
			);

			return parent;
		}

		/// <summary>
		/// Requires an Expressao and a Tipo. Entries from PrepareNew already have a Tipo, so for
		/// those only a blank expression fails.
		/// </summary>
		public void Validate(ralmelio.entities.ExpressaoConsultaDinamica item)
		{
			if (item == null)
				throw new BusinessException("Nenhum objeto informado para validação.");

			if (item.Expressao.ToHasValue() == false)
				throw new BusinessException("A expressão não pode ficar em branco, por favor verifique.");

			if (item.Tipo.HasValue == false)
				throw new BusinessException("Tipo da expressão deve ser informada.");
		}

		public ralmelio.entities.ExpressaoConsultaDinamica Prepare(ralmelio.entities.ExpressaoConsultaDinamica item)
		{
			return item;
		}

		/// <summary>
		/// Prepare is not called here. Validate runs, then the entity returned by the data layer
		/// replaces the argument.
		/// </summary>
		public ralmelio.entities.ExpressaoConsultaDinamica Save(ralmelio.entities.ExpressaoConsultaDinamica item)
		{
			Validate(item);
			item = _data.ExpressaoConsultaDinamica.Save(item);
			return item;
		}

		public void Delete(Guid id)
		{
			_data.ExpressaoConsultaDinamica.Delete(id);
		}
	}
}
