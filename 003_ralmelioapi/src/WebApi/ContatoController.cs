/*
 * Exposes authorized POST endpoints under the "Contato" route that a sync client uses to pull
 * pending contact changes, push saves and deletes, and record sync status. On a pull, CoreSync
 * lists the pending ItemChange records for the contact class, and each one is filled with the full
 * entity from the business layer using the caller's credentials. A save first folds the billing
 * and delivery addresses into the contact's address list, then hands the contact to the business
 * layer's integration save. Save, status and delete failures still return HTTP 200, with
 * StatusProcess, ErrorMessage and StackTrace set on the echoed item, so the client must read the
 * outcome from those fields.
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
using Contato = ralmelio.entities.Contato;
using Endereco = ralmelio.entities.Endereco;

namespace ralmelio.api.WebApi
{
	[RoutePrefix("Contato"), System.Web.Http.Authorize]
	public class ContatoController : ApiController
	{
		/// <summary>
		/// Created once per controller instance and shared by the pull and status endpoints.
		/// </summary>
		readonly CoreSync<Contato> _bizCoresSync;
		private ralmelio.biz.Endereco _bizEndereco;

		public ContatoController()
		{
			_bizCoresSync = new CoreSync<Contato>();
		}

		[Route("GetTakeAsync"), HttpPost]
		public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
		{
			try
			{
				// Each request builds its own business object bound to the caller's credentials,
				// so reads run as that user.
				ralmelio.biz.Contato biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
				// Task.Run moves the synchronous business calls off the request thread.
				List<ItemChange<Contato>> returnValor = await Task
							.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Default.Contato.ID));

				// Entities load one after another, so N pending changes mean N sequential Get
				// calls.
				foreach (var item in returnValor)
					item.Entity = await Task.Run(() => biz.Get(item.EntityID));

				return Request.CreateResponse(HttpStatusCode.OK, returnValor.ToSync());
			}
			catch (Exception ex)
			{
				// Only this endpoint reports failure through the HTTP status, returning 500 with
				// just the message text.
				return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
			}
		}

		private List<Guid> ListEndereco { get; set; } = new List<Guid>();
		[Route("SaveAsync"), HttpPost, ralmelio.api.Models.Security.LogRequestAndResponseHandler()]
		public async Task<HttpResponseMessage> SaveAsync(ItemChange<Contato> item)
		{
			try
			{
				ralmelio.biz.Contato biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
				// The ID has to be set before the address steps below, because each added address
				// points back to the contact through this ID.
				item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
				// An empty modifier ID defaults to the calling user.
				if (item.Entity.ModificadoPor.ID == Guid.Empty) item.Entity.ModificadoPor.ID = User.GetCredentials();
				// The ?. makes the ID null when there is no billing address, and ToHasValue
				// decides whether the address is merged.
				if ((item.Entity.EnderecoCobranca?.ID).ToHasValue())
				{
					if (item.Entity.Enderecos == null)
						item.Entity.Enderecos = new List<Endereco>();
					// An address is added only if no entry has the same ID. For example, with
					// Enderecos = [A], a billing address A adds nothing, and a billing address B
					// gives [A, B].
					if (item.Entity.Enderecos.All(a => a.ID != item.Entity.EnderecoCobranca.ID))
					{
						// The back-reference is a new Contato that carries only the ID, not the
						// whole incoming entity.
						item.Entity.EnderecoCobranca.Contato = new Contato { ID = item.Entity.ID };
						item.Entity.Enderecos.Add(item.Entity.EnderecoCobranca);
					}
				}

				if ((item.Entity.EnderecoEntrega?.ID).ToHasValue())
				{
					if (item.Entity.Enderecos == null)
						item.Entity.Enderecos = new List<Endereco>();
					// When the delivery and billing addresses share an ID, the billing step has
					// already added it, so the list holds it once.
					if (item.Entity.Enderecos.All(a => a.ID != item.Entity.EnderecoEntrega.ID))
					{
						item.Entity.EnderecoEntrega.Contato = new Contato() { ID = item.Entity.ID };
						item.Entity.Enderecos.Add(item.Entity.EnderecoEntrega);
					}
				}

				// The saved entity replaces the incoming one, and ClassID is stamped so the client
				// can tell which class the reply belongs to.
				var entity = await Task.Run(() => biz.SaveIntegracao(item.Entity));
				item.Entity = entity;
				item.ClassID = Classe.Default.Contato.ID;

				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException ex)
			{
				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;

				return ResponseTryResponse(item, ex);
			}
			catch (Exception ex)
			{
				// Other exceptions whose message contains "FOREIGN KEY" count as constraint
				// violations. Any other failure counts as critical.
				item.StatusProcess = ex.Message.Contains("FOREIGN KEY")
				? StatusProcess.ContraintValidacao
				: StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return ResponseTrtResponseCritical(item, ex);
			}
		}

		/// <summary>
		/// Keeps ContraintValidacao when the caller set it and otherwise forces Critico. If an
		/// AggregateException is raised inside the try, the reply carries both exceptions' messages
		/// and stack traces joined together.
		/// </summary>
		private HttpResponseMessage ResponseTrtResponseCritical(ItemChange<Contato> item, Exception ex)
		{
			try
			{
				foreach (var idEndereco in ListEndereco)
				{
					_bizEndereco.Delete(idEndereco);
				}
				if (item.StatusProcess != StatusProcess.ContraintValidacao) item.StatusProcess = StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (AggregateException fe)
			{
				if (item.StatusProcess != StatusProcess.ContraintValidacao) item.StatusProcess = StatusProcess.Critico;
				item.ErrorMessage = ex.Message + fe.Message;
				item.StackTrace = ex.StackTrace + fe.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

		/// <summary>
		/// Same as the critical helper, but the status is always ContraintValidacao.
		/// </summary>
		private HttpResponseMessage ResponseTryResponse(ItemChange<Contato> item, BusinessException ex)
		{
			try
			{
				foreach (var idEndereco in ListEndereco)
				{
					_bizEndereco.Delete(idEndereco);
				}

				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (AggregateException fe)
			{
				item.StatusProcess = StatusProcess.ContraintValidacao;
				item.ErrorMessage = ex.Message + fe.Message;
				item.StackTrace = ex.StackTrace + fe.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

		/// <summary>
		/// Any non-business exception is Critico here, with no check of the message text.
		/// </summary>
		[Route("SaveStatusAsync"), HttpPost]
		public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Contato> item)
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
				item.StatusProcess = StatusProcess.Critico;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

		[Route("DeleteAsync"), HttpPost]
		public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Contato> item)
		{
			try
			{
				ralmelio.biz.Contato biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
				// The delete uses only EntityID, so the rest of the item is just echoed back.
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
				// A message containing "REFERENCE" marks a delete blocked by dependent data as a
				// constraint violation and not a critical failure.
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
