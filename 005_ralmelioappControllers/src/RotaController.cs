/*
 * Manages route records for system-level users only. Index and each JSON action first test
 * DefaultCredentials.IsSistema on the caller's credentials and redirect to Home's AccessDenied
 * action when it fails. Once past that gate, each JSON action runs one call on a ralmelio.biz.Rota
 * object bound to the credentials inside a using block. The result or exception is packed into a
 * JsonResponse and returned as application/json. Because the gate sits before the try block, a
 * refused JSON request gets a redirect rather than a Falha envelope.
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
using Rota = ralmelio.biz.Rota;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize only requires sign-in; the IsSistema test inside each action is the stricter rule,
    /// so a new action added here must repeat it.
    /// </summary>
    [Authorize]
	public class RotaController : Controller
	{
		public ActionResult Index()
		{
            // Credentials are read once here and reused for the check; the JSON actions below call
            // GetCredentials twice, once for the gate and once for the business object.
            var us = this.User.GetCredentials();
            if (!DefaultCredentials.IsSistema(us))
                return RedirectToAction("AccessDenied", "Home");

			return PartialView();
		}

		[HttpPost]
		public ActionResult Get(Guid id)
		{
			// The check runs before the JsonResponse exists, so a non-system caller never reaches
			// the business layer and receives a redirect result, not JSON.
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					jr.Data = biz.Get(id);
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
		public ActionResult GetAll(string chaves, entities.Rota filtro, string sortExpression, int? skip, int? take)
		{
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					// Paging defaults to skip 0 and take 20, and "Codigo" is given to ToDefault as
					// the fallback for sortExpression; chaves and filtro pass through unchanged.
					var list = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 20);
					jr.Data = list;
					jr.Status = JsonResponseStatus.Êxito;
					// Set inside the using block, so the time excludes disposal, e.g. 42 routes in
					// 0.031 s read "42 registro(s) 0.03 segundos."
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
		public ActionResult Count(string chaves, entities.Rota filtro)
		{
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					// Count takes the same chaves and filtro as GetAll but no sort or paging.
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
		public ActionResult PrepareNew()
		{
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					// PrepareNew reads nothing from the request; its return value is sent as Data.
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
		public ActionResult Prepare(entities.Rota entity)
		{
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					// The posted route is passed to Prepare, and only Prepare's return value is
					// sent back.
					jr.Data = biz.Prepare(entity);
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
        public ActionResult Duplicate(entities.Rota entity)
        {
            if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            JsonResponse jr = new JsonResponse();
            try
            {
                DateTime now = DateTime.Now;
                using (var biz = new Rota { Credentials = this.User.GetCredentials() })
                {
                    // Duplicate receives the posted route, and whatever the business layer returns
                    // from it becomes Data; the posted object itself is not sent back.
                    jr.Data = biz.Duplicate(entity);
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
		public ActionResult Save(entities.Rota item)
		{
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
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
			if (!DefaultCredentials.IsSistema(this.User.GetCredentials()))
				return RedirectToAction("AccessDenied", "Home");
			JsonResponse jr = new JsonResponse();
			try
			{
				DateTime now = DateTime.Now;
				using (var biz = new Rota { Credentials = this.User.GetCredentials() })
				{
					// Data is left unassigned on delete; a Falha reply carries the exception
					// raised by the business layer or by disposal.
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
