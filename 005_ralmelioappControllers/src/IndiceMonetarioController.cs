/*
 * Serves monetary index records to signed-in users. Four actions render model-less partial views,
 * and Get, GetAll, Count, Save and Delete each wrap one call on a ralmelio.biz.IndiceMonetario
 * object in a JSON envelope. Every JSON action binds the business object to the current user's
 * credentials and disposes it when done. It answers with Status Êxito plus an elapsed-time
 * Message, or with Falha plus the exception's message and object. Replies are always
 * application/json content, so failure shows only in Status.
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
using IndiceMonetario = ralmelio.biz.IndiceMonetario;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user, and unlike the route controller none of these
    /// actions checks IsSistema. The alias binds IndiceMonetario to the business class, so the
    /// entity is written entities.IndiceMonetario.
    /// </summary>
    [Authorize]
	public class IndiceMonetarioController : Controller
	{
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
            JsonResponse jr = new JsonResponse();
			try
			{
				// Timing stops after the using block closes, so the reported seconds include
				// disposing the business object.
				DateTime now = DateTime.Now;
				using (var biz = new IndiceMonetario { Credentials = this.User.GetCredentials() })
				{
                    jr.Data = biz.Get(id);
				}
				jr.Status = JsonResponseStatus.Êxito;
				jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
			}
			catch (Exception ex)
			{
				// A failed lookup or disposal is caught here and reported as Falha with
				// ex.Message; the request itself does not fail.
				jr.Status = JsonResponseStatus.Falha;
				jr.Message = ex.Message;
				jr.Exception = ex;
			}

            string json = jr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
		}

        [HttpPost]
        public ActionResult GetAll(string chaves, entities.IndiceMonetario filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new IndiceMonetario { Credentials = this.User.GetCredentials() })
                {
                    // Null paging values become skip 0 and take 20, e.g. skip=20 with take omitted
                    // is passed as (20, 20).
                    var list = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                    jr.Data = list;
                    jr.Status = JsonResponseStatus.Êxito;
                    // Count and time are formatted by the current culture, e.g. 3 records in 0.127
                    // s read "3 registro(s) 0.13 segundos." in en-US.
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
        public ActionResult Count(string chaves, entities.IndiceMonetario filtro)
        {
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new IndiceMonetario { Credentials = this.User.GetCredentials() })
                {
                    // Count uses the same chaves and filtro as GetAll without sort or paging.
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
		public ActionResult Save(entities.IndiceMonetario item)
		{
            JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new IndiceMonetario { Credentials = this.User.GetCredentials() })
				{
                    // The value returned by Save, not the posted item, becomes Data.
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
                using (var biz = new IndiceMonetario { Credentials = this.User.GetCredentials() })
                {
                    // Nothing is assigned to Data on delete; success is signalled only by Status
                    // and Message.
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
