/*
 * Gives product lines (Linha) the same sync endpoints under the "Linha" route: pull, save, status
 * and delete. The class ID comes from Classe.Get("LineOfProduct") on each call instead of a static
 * default. A save passes the entity straight to the business layer's Save, with no preparation
 * step. Failures other than a pull error return HTTP 200, with the status and error fields set on
 * the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using AuthorizeAttribute = System.Web.Http.AuthorizeAttribute;
using Linha = ralmelio.entities.Linha;

namespace ralmelio.api.WebApi
{
	[RoutePrefix("Linha"), System.Web.Http.Authorize]
	public class LinhaController : ApiController
	{
		/// <summary>
		/// The sync service is created per controller instance and used by GetTakeAsync and
		/// SaveStatusAsync.
		/// </summary>
		readonly CoreSync<Linha> _bizCoresSync;

		public LinhaController()
		{
			_bizCoresSync = new CoreSync<Linha>();
		}

		[Route("GetTakeAsync"), HttpPost]
		public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
		{
			try
			{
				ralmelio.biz.Linha biz = new ralmelio.biz.Linha { Credentials = User.GetCredentials() };
				// The same lookup key is used when stamping ClassID on saves, so pulled and saved
				// items report the same class.
				List<ItemChange<Linha>> returnValor = await Task
							.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("LineOfProduct")));

				// Loads each entity one at a time with the caller's credentials.
				foreach (var item in returnValor)
					item.Entity = await Task.Run(() => biz.Get(item.EntityID));

				return Request.CreateResponse(HttpStatusCode.OK, returnValor.ToSync());
			}
			catch (Exception ex)
			{
				// Pull errors return 500 with only the exception message.
				return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
			}
		}

		[Route("SaveAsync"), HttpPost, ralmelio.api.Models.Security.LogRequestAndResponseHandler()]
		public async Task<HttpResponseMessage> SaveAsync(ItemChange<Linha> item)
		{
			try
			{
				ralmelio.biz.Linha biz = new ralmelio.biz.Linha { Credentials = User.GetCredentials() };
				// The entity returned by Save replaces the one the client sent.
				var entity = await Task.Run(() => biz.Save(item.Entity));
				item.Entity = entity;
				item.ClassID = Classe.Get("LineOfProduct");
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException ex)
			{
				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (Exception ex)
			{
				// Every non-business exception on save is Critico, without the "FOREIGN KEY"
				// check.
				item.StatusProcess = StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

		[Route("SaveStatusAsync"), HttpPost]
		public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Linha> item)
		{
			try
			{
				await Task.Run(() => _bizCoresSync.SetSincronize(item));
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException ex)
			{
				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (Exception ex)
			{
				// Here a "FOREIGN KEY" message during the status update is downgraded to a
				// constraint violation.
				item.StatusProcess = ex.Message.Contains("FOREIGN KEY")
				? StatusProcess.ContraintValidacao
				: StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

		[Route("DeleteAsync"), HttpPost]
		public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Linha> item)
		{
			try
			{
				ralmelio.biz.Linha biz = new ralmelio.biz.Linha { Credentials = User.GetCredentials() };
				// The delete goes by EntityID alone.
				await Task.Run(() => biz.Delete(item.EntityID));
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException ex)
			{
				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;

				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (Exception ex)
			{
				// A "REFERENCE" message means dependent rows blocked the delete, and it is
				// reported as ContraintValidacao.
				item.StatusProcess = ex.Message.Contains("REFERENCE")
				? StatusProcess.ContraintValidacao
				: StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}
	}
}
