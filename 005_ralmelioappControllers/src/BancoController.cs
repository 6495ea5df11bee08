/*
 * Exposes bank records and their CarteiraCobranca child records to signed-in users. Four actions
 * render partial views with no model, and the POST actions wrap calls to the ralmelio.biz.Banco
 * business object in a JSON envelope. Each POST action follows the same path: build a
 * JsonResponse, start a wall-clock timer, and create a Banco bound to the current user's
 * credentials inside a using block. It then stores the business result in Data and sets Status and
 * a timing Message, or on any exception sets Falha with the exception's message and object.
 * Carteira actions go through the Banco object's CarteiraCobranca member, so both record kinds
 * share one business object per request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.biz;
using static ralmelio.biz.Security;
using Newtonsoft.Json;
using ralmelio.app.Helper;
using Banco = ralmelio.biz.Banco;
using CarteiraCobranca = ralmelio.entities.CarteiraCobranca;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorization at class level means every action, views included, needs a signed-in user, and
    /// no action in this class checks anything stricter. The file's aliases bind Banco to the
    /// business class and CarteiraCobranca to the entity, which is why the bank entity is written
    /// as entities.Banco in parameter lists.
    /// </summary>
    [Authorize]
	public class BancoController : Controller
	{
		/// <summary>
		/// The four view actions pass no model; the records they show are served by the POST
		/// actions below.
		/// </summary>
		public ActionResult Index()
		{
			return PartialView();
		}
		public ActionResult Detail()
		{
			return PartialView();
		}

		public ActionResult Add()
		{
			return PartialView();
		}

		public ActionResult Edit()
		{
			return PartialView();
		}

		[HttpPost]
		public ActionResult Get(Guid id)
		{
            // Status, Message, Data and Exception on this object are the whole reply; it is
            // serialized after the try/catch so success and failure leave through the same exit.
            JsonResponse jr = new JsonResponse();
			try
			{
				// Elapsed time comes from DateTime.Now; because Status and Message are set after
				// the using block closes, the figure here includes disposing the business object.
				DateTime now = DateTime.Now;
				// Credentials are handed to the business object before any call on it; the using
				// block disposes it even when Get throws, and the exception then reaches the catch
				// below.
				using (var biz = new Banco { Credentials = this.User.GetCredentials() })
				{
                    jr.Data = biz.Get(id);
				}
				jr.Status = JsonResponseStatus.Êxito;
				// N2 gives two decimals in the current culture, e.g. 0.4567 s becomes "0.46
				// segundos." or "0,46 segundos." under a comma-decimal culture.
				jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
			}
			catch (Exception ex)
			{
				// Any exception, including one thrown during disposal, becomes a Falha reply
				// instead of propagating, so the client still receives a JSON body.
				jr.Status = JsonResponseStatus.Falha;
				jr.Message = ex.Message;
				jr.Exception = ex;
			}

            string json = jr.JsonSerialize();
            // The reply is built as raw content, so the body is exactly the JsonSerialize output;
            // no HTTP status is set, so failure is signalled only through Status.
            return new ContentResult { Content = json, ContentType = "application/json" };
		}

        [HttpPost]
        public ActionResult GetAll(string chaves, entities.Banco filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // Missing paging values are passed as skip 0 and take 20, e.g. skip=40 with
                    // take omitted goes to GetAll as (40, 20); chaves and sortExpression are
                    // passed through unchanged, null included.
                    var list = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                    jr.Data = list;
                    jr.Status = JsonResponseStatus.Êxito;
                    // Message is set inside the using block here, so the time excludes disposal;
                    // N0 formats the count without decimals, e.g. 1234 records in 0.5 s read
                    // "1,234 registro(s) 0.50 segundos." in en-US.
                    jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - now).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, entities.Banco filtro)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // Count takes the same chaves and filtro as GetAll but no sort or paging
                    // values.
                    jr.Data = biz.Count(chaves, filtro);
                    jr.Status = JsonResponseStatus.Êxito;
                    jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetCarteiraCobranca(Guid id)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // Single CarteiraCobranca records are read through the Banco object's
                    // CarteiraCobranca member rather than a separate business class.
                    jr.Data = biz.CarteiraCobranca.Get(id);
                }
                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }

            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllCarteiraCobranca(string chaves, CarteiraCobranca filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // Same paging defaults as GetAll (skip 0, take 20), applied to the
                    // CarteiraCobranca query.
                    var list = biz.CarteiraCobranca.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                    jr.Data = list;
                    jr.Status = JsonResponseStatus.Êxito;
                    jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - now).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult CountCarteiraCobranca(string chaves, CarteiraCobranca filtro)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    jr.Data = biz.CarteiraCobranca.Count(chaves, filtro);
                    jr.Status = JsonResponseStatus.Êxito;
                    jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
		public ActionResult Prepare(entities.Banco item)
		{
            JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Banco { Credentials = this.User.GetCredentials() })
				{
                    // The posted bank entity is handed to Prepare and whatever Prepare returns
                    // becomes Data; the input itself is not echoed back by this action.
                    jr.Data = biz.Prepare(item);
				}
				jr.Status = JsonResponseStatus.Êxito;
				jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
			}
			catch (Exception ex)
			{
				jr.Status = JsonResponseStatus.Falha;
				jr.Message = ex.Message;
				jr.Exception = ex;
			}
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
		}
        
        [HttpPost]
        public ActionResult PrepareNew(){
            JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Banco { Credentials = this.User.GetCredentials() })
				{
                    // Nothing is read from the request; Data is whatever PrepareNew returns.
                    jr.Data = biz.PrepareNew();
				}
				jr.Status = JsonResponseStatus.Êxito;
				jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
			}
			catch (Exception ex)
			{
				jr.Status = JsonResponseStatus.Falha;
				jr.Message = ex.Message;
				jr.Exception = ex;
			}
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
		}

        [HttpPost]
        public ActionResult PrepareCarteiraCobranca(CarteiraCobranca item)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    jr.Data = biz.CarteiraCobranca.Prepare(item);
                }
                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewCarteiraCobranca(entities.Banco item)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // This action receives a Banco entity, not a CarteiraCobranca, and hands it to
                    // CarteiraCobranca.PrepareNew, so the posted bank is the input for the new
                    // child record.
                    jr.Data = biz.CarteiraCobranca.PrepareNew(item);
                }
                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }


		[HttpPost]
		public ActionResult Save(entities.Banco item)
		{
            JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Banco { Credentials = this.User.GetCredentials() })
				{
                    // Save's return value, not the posted item, becomes Data.
                    jr.Data = biz.Save(item);
				}
				jr.Status = JsonResponseStatus.Êxito;
				jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
			}
			catch (Exception ex)
			{
				jr.Status = JsonResponseStatus.Falha;
				jr.Message = ex.Message;
				jr.Exception = ex;
			}
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
		}

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Banco { Credentials = this.User.GetCredentials() })
                {
                    // Delete's result is not used and Data is never assigned, so a successful
                    // reply carries only Status and the timing Message.
                    biz.Delete(id);
                }
                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = ex.Message;
                jr.Exception = ex;
            }
            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

	}
}
