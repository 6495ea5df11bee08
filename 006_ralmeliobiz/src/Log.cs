/*
 * Static entry point for log records that fills in default creation data before saving. Every use
 * of _data builds a new ralmelio.data.Log, so no data instance or state is kept between calls.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	public static class Log
	{
		/// <summary>
		/// A new instance on each access, so Prepare reads Credentials from an object separate from
		/// the one Save then uses.
		/// </summary>
		private static ralmelio.data.Log _data
		{
			get
			{
				return new ralmelio.data.Log();
			}
		}

		public static ralmelio.entities.Log Get(Guid id)
		{
			var data = _data.Get(id);
			return data;
		}

		public static List<ralmelio.entities.Log> GetAll(string chave, ralmelio.entities.Log filtro)
		{
			var returnValue = _data.GetAll(chave, filtro);
			return returnValue;
		}

		public static List<ralmelio.entities.Log> GetAll(string chave, ralmelio.entities.Log filtro, string sortExpression, int skip, int take)
		{
			var returnValue = _data.GetAll(chave, filtro, sortExpression, skip, take);
			return returnValue;
		}

		public static int Count(string chave, ralmelio.entities.Log filtro)
		{
			int returnValue = _data.Count(chave, filtro);
			return returnValue;
		}

		/// <summary>
		/// ID is Guid.Empty rather than a new Guid, and CriadoEm is the local time at preparation.
		/// </summary>
		public static ralmelio.entities.Log PrepareNew()
		{
			var entity = new ralmelio.entities.Log
			{
				ID = Guid.Empty,
				CriadoEm = DateTime.Now
			};

			return entity;
		}

		/// <summary>
		/// Fills only missing values and keeps an existing CriadoEm or CriadoPor. CriadoPor gets a
		/// user reference that holds just the credential ID.
		/// </summary>
		public static ralmelio.entities.Log Prepare(ralmelio.entities.Log entity)
		{
			if(entity.CriadoEm.HasValue == false)
				entity.CriadoEm = DateTime.Now;

			if(entity.CriadoPor == null)
			{
				entity.CriadoPor = new ralmelio.entities.Usuario {  ID = _data.Credentials };
			}

			return entity;
		}

		/// <summary>
		/// Prepare always runs first, so a saved log has a creation time and an author. No
		/// validation is done.
		/// </summary>
		public static ralmelio.entities.Log Save(ralmelio.entities.Log entity)
		{
			entity = Prepare(entity);
			var returnValue = _data.Save(entity);
			return returnValue;
		}

		public static void Delete(Guid id)
		{
			_data.Delete(id);
		}
	}
}
