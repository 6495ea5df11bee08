/*
 * Exposes POST JSON endpoints for base records and for the collections reached through BaseObject
 * properties: Acompanhamento, Comentario, Compartilhamento, Anexo and Tag. Each action creates a
 * new BaseObject without credentials and calls either its own GetAll or GetFlags or the GetAll of
 * one of those properties. The result goes out as Data in a serialized JsonResponse. Exceptions
 * inside the try are caught and returned in the body as Falha with message and exception. On
 * success only Status is set, with no timing message.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class _BaseController : Controller
    {
        /// <summary>
        /// Paging defaults here are skip 0 and take 10, half the 20 used by the other list
        /// endpoints, so a request without paging values asks for the first ten records; chaves and
        /// the four filter arguments are forwarded unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBase(string chaves,
                                   entities.Base filtro,
                                   entities.Base filtroDe,
                                   entities.Base filtroAte,
                                   List<entities.Base> filtroEm,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                // A new BaseObject is created per request, so nothing is kept between calls.
                BaseObject biz = new BaseObject();
                List<entities.Base> lista = biz.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte,
                                                                    filtroEm,
                                                                    sortExpression.ToDefault("Nome"),
                                                                    skip ?? 0,
                                                                    take ?? 10);


                // Whatever GetAll returns, including an empty list, is sent as Data with Êxito.
                response.Data = lista;

                // No Message is written on success, so clients that show the timing text from
                // other controllers get nothing here.
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // The ContentResult keeps the default HTTP status, so a failure is visible only
            // through Status in the JSON.
            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// The posted item is replaced by the object GetFlags returns, and that returned object is
        /// what goes back as Data; if GetFlags throws, the client gets only the failure details.
        /// </summary>
        [HttpPost]
        public ActionResult GetBaseFlags(entities.Base item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                item = biz.GetFlags(item);


                response.Data = item;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Reads through the Acompanhamento property of a fresh BaseObject, passing chaves and the
        /// three filter objects; the resulting list becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseAcompanhamento(string chaves,
                                   entities.Acompanhamento filtro,
                                   entities.Acompanhamento filtroDe,
                                   entities.Acompanhamento filtroAte,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                List<entities.Acompanhamento> lista = biz.Acompanhamento.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte);


                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialization sits outside the try block, so an error while serializing the list
            // escapes as an ordinary exception instead of a Falha response.
            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Same pattern as the Acompanhamento action, reading through the Comentario property with
        /// chaves and the three Comentario filter objects.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseComentario(string chaves,
                                   entities.Comentario filtro,
                                   entities.Comentario filtroDe,
                                   entities.Comentario filtroAte,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                List<entities.Comentario> lista = biz.Comentario.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte);


                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists Compartilhamento entries through the BaseObject property of that name, forwarding
        /// chaves and the three filter objects as bound.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseCompartilhamento(string chaves,
                                   entities.Compartilhamento filtro,
                                   entities.Compartilhamento filtroDe,
                                   entities.Compartilhamento filtroAte,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                List<entities.Compartilhamento> lista = biz.Compartilhamento.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte);


                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists Anexo entries through the Anexo property of a fresh BaseObject; chaves and the
        /// three bound filter objects are passed unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseAnexo(string chaves,
                                   entities.Anexo filtro,
                                   entities.Anexo filtroDe,
                                   entities.Anexo filtroAte,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                List<entities.Anexo> lista = biz.Anexo.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte);


                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists Tag entries through the Tag property of a fresh BaseObject, forwarding chaves and
        /// the three bound filter objects; the list becomes Data with Êxito.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseTag(string chaves,
                                   entities.Tag filtro,
                                   entities.Tag filtroDe,
                                   entities.Tag filtroAte,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                BaseObject biz = new BaseObject();
                List<entities.Tag> lista = biz.Tag.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte);


                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                // As in every action here, a failure keeps Data unset and carries the exception
                // message and object so the client can show the cause.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
    }
}
