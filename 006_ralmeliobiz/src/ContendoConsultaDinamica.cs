/*
 * Business operations for the Contendo entries of a dynamic query, reached through the
 * ContendoConsultaDinamica accessor of a ralmelio.data.ConsultaDinamica. When the parent
 * ConsultaDinamica builds this object, both share one data object and so the same credentials. The
 * parameterless constructor creates its own data object. Lookups and counts pass straight through,
 * PrepareNew appends a default entry to a parent, and Save validates before persisting.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	public class ContendoConsultaDinamica : Base
	{
		ralmelio.data.ConsultaDinamica _data;

		/// <summary>
		/// Keeps the given data object. The parent ConsultaDinamica passes its own here, so both
		/// share one data instance.
		/// </summary>
		public ContendoConsultaDinamica(ralmelio.data.ConsultaDinamica data)
		{
			_data = data;
		}

		public ContendoConsultaDinamica()
			: this(new ralmelio.data.ConsultaDinamica())
		{

		}

		public ralmelio.entities.ContendoConsultaDinamica Get(Guid id)
		{
			var returnValue = _data.ContendoConsultaDinamica.Get(id);
			return returnValue;
		}

		public List<ralmelio.entities.ContendoConsultaDinamica> GetAll(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm)
		{
			var returnValue = _data.ContendoConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		public List<ralmelio.entities.ContendoConsultaDinamica> GetAll(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
		{
			var returnValue = _data.ContendoConsultaDinamica.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
			return returnValue;
		}

		public int Count(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm)
		{
			int returnValue = _data.ContendoConsultaDinamica.Count(filtro, filtroDe, filtroAte, filtroEm);
			return returnValue;
		}

		public ralmelio.entities.ConsultaDinamica PrepareNew(ralmelio.entities.ConsultaDinamica parent)
		{
			// Creates the list when it is null so the first entry can be added. A null parent
			// throws NullReferenceException here.
			parent.Contendo = parent.Contendo ?? new List<ralmelio.entities.ContendoConsultaDinamica>();

			// The new entry points to the parent by ID only and defaults to the Igual operator.
			// The parent instance itself is changed and returned.
			parent.Contendo.Add
			(
				new ralmelio.entities.ContendoConsultaDinamica
				{
					ID = Guid.NewGuid(),
					ConsultaDinamica = new ralmelio.entities.ConsultaDinamica
					{
						ID = parent.ID
					},
					OperadorComparativo = ralmelio.entities.ConsultaDinamicaOperadorComparativo.Igual,
				}
			);

			return parent;
		}

		/// <summary>
		/// Requires a non-null item with an Expressao. The operator and the parent reference are
		/// not checked.
		/// </summary>
		public void Validate(ralmelio.entities.ContendoConsultaDinamica item)
		{
			if (item == null)
				throw new BusinessException("Nenhum objeto informado para validação.");

			if (item.Expressao.ToHasValue() == false)
				throw new BusinessException("A expressão não pode ficar em branco, por favor verifique.");
		}

		public ralmelio.entities.ContendoConsultaDinamica Prepare(ralmelio.entities.ContendoConsultaDinamica item)
		{
			return item;
		}

		/// <summary>
		/// Unlike the parent's Save, this does not call Prepare: only Validate runs before the data
		/// save, and the returned entity replaces the argument.
		/// </summary>
		public ralmelio.entities.ContendoConsultaDinamica Save(ralmelio.entities.ContendoConsultaDinamica item)
		{
			Validate(item);
			item = _data.ContendoConsultaDinamica.Save(item);
			return item;
		}

		public void Delete(Guid id)
		{
			_data.ContendoConsultaDinamica.Delete(id);
		}
	}
}
