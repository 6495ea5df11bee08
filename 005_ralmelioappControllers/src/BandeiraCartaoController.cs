/*
 * Serves the BandeiraCartao screens to signed-in users. Four actions return partial views, and
 * each POST action creates a new BandeiraCartao business object, calls one of its methods and
 * wraps the outcome in a JsonResponse. Every JSON action follows the same steps: record a start
 * instant, do the work, then set Status to Êxito with a timing message. If any exception is
 * thrown, it sets Status to Falha with the exception's message and object instead, then serializes
 * the response and returns it as application/json content. The controller keeps no state between
 * requests, and Save relies on Prepare running first on the same business object.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize covers every action in the class, so a request without an authenticated user is
    /// turned away before any view or JSON action runs.
    /// </summary>
    [Authorize]
    public class BandeiraCartaoController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit pass no model. By MVC convention each returns the partial
        /// view named after its action, and those views get their records from the JSON actions
        /// below.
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

        /// <summary>
        /// Retorna um registro
        /// </summary>
        /// <param name="id">ID do registro</param>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The response collects Data, Status and Message. The catch block fills only Status,
            // Message and Exception, so on failure Data keeps whatever JsonResponse starts with.
            JsonResponse jr = new JsonResponse();
            // The text is produced after the try/catch, so the success path and the failure path
            // are serialized by the same call.
            string jsonResponse;

            try
            {
                // timeSpan holds the start instant, not a duration. The message subtracts it from
                // DateTime.Now to report elapsed wall-clock seconds.
                DateTime timeSpan = DateTime.Now;
                // The signed-in user's credentials, read through the GetCredentials extension, are
                // attached to the business object before the lookup. No other action in this
                // controller sets Credentials.
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao() { Credentials = User.GetCredentials() };
                entities.BandeiraCartao item = bizBandeiraCartao.Get(id);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                // N2 gives two decimals in the current culture, so an elapsed 0.1234 seconds reads
                // as 0.12, or 0,12 under a comma-decimal culture.
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                // The exception is not rethrown. The failure reaches the client inside the JSON
                // body, carrying both the message and the exception object.
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            // The serialized text goes out through ContentResult with an explicit JSON content
            // type, not through JsonResult, so JsonSerialize alone decides the output format.
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Retorna todos os registro
        /// </summary>
        /// <param name="chaves">Texto de busca para filtro</param>
        /// <param name="filtro">Conteúdo de filtro</param>
        /// <param name="filtroDe">Filtro >= valor</param>
        /// <param name="filtroAte">Filtro <= valor</param>
        /// <param name="filtroEm">Filtro IN (valores)</param>
        /// <param name="sortExpression">Objeto(s) para ordenação SQL (p.Exemplo: nome ASC)</param>       
        /// <param name="skip">Página</param>
        /// <param name="take">Quantidade de registros por página</param>
        [HttpPost]
        public ActionResult GetAll(String chaves, entities.BandeiraCartao filtro, entities.BandeiraCartao filtroDe, entities.BandeiraCartao filtroAte, List<entities.BandeiraCartao> filtroEm, String sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // When the client omits paging, skip falls back to 0 and take to 20, so a request
                // with neither value asks the business layer for skip 0, take 20. The chaves text
                // and the four filter objects are passed on unchanged.
                List<entities.BandeiraCartao> list = bizBandeiraCartao.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, (int)(take ?? 20));
                jr.Data = list;

                jr.Status = JsonResponseStatus.Êxito;
                // The row count uses N0 grouping and the time uses N2. For example, 1234 rows in
                // 0.1234 seconds reads 1,234 registro(s) 0.12 segundos under an English culture.
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Retorna a quantidade de linhas consistentes com o filtro
        /// </summary>
        /// <param name="chaves">Texto de busca para filtro</param>
        /// <param name="filtro">Conteúdo de filtro</param>
        /// <param name="filtroDe">Filtro >= valor</param>
        /// <param name="filtroAte">Filtro <= valor</param>
        /// <param name="filtroEm">Filtro IN (valores)</param>
        [HttpPost]
        public ActionResult Count(String chaves, entities.BandeiraCartao filtro, entities.BandeiraCartao filtroDe, entities.BandeiraCartao filtroAte, List<entities.BandeiraCartao> filtroEm)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // Count takes the same chaves and filters as GetAll but has no sort or paging. The
                // value the business layer returns is placed in Data as it is.
                jr.Data = bizBandeiraCartao.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Executa procedimentos sem acesso ao Banco de dados
        /// </summary>
        /// <param name="item">Objeto a ser atualizado</param>
        [HttpPost]
        public ActionResult Prepare(entities.BandeiraCartao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // Runs the business object's Prepare on the posted item and returns the prepared
                // object without saving it. This is the same step Save applies before persisting.
                jr.Data = bizBandeiraCartao.Prepare(item);

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Retorna um objeto Parcelamento com ID e Código preenchidos, usado para popular a Lista de Parcelamentos
        /// </summary>
        /// <param name="item"></param>
        [HttpPost]
        public ActionResult PrepareNewItem(entities.BandeiraCartao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // The new item comes from the ParcelamentoBandeiraCartao member of the business
                // object, which is given the posted BandeiraCartao as input. The card brand itself
                // is not saved here.
                jr.Data = bizBandeiraCartao.ParcelamentoBandeiraCartao.PrepareNew(item);

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Salva
        /// </summary>
        /// <param name="item">Objeto a ser atualizado</param>
        [HttpPost]
        public ActionResult Save(entities.BandeiraCartao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // Prepare must run before Save. The prepared object replaces the posted one, and
                // that prepared object is what gets saved; whatever Save returns becomes Data.
                item = bizBandeiraCartao.Prepare(item);
                jr.Data = bizBandeiraCartao.Save(item);

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Exclui
        /// </summary>
        /// <param name="id">ID do registro</param>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                BandeiraCartao bizBandeiraCartao = new BandeiraCartao();
                // Delete returns nothing here, so Data is left unset. Success is signalled only by
                // Status and the timing message.
                bizBandeiraCartao.Delete(id);

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                // A failed delete is still answered with JSON, with Status Falha and the
                // exception's message, and no record is reported as removed.
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            jsonResponse = jr.JsonSerialize();
            return new ContentResult
            {
                Content = jsonResponse,
                ContentType = "application/json"
            };
        }
    }
}
