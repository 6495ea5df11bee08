/*
 * Exposes three parallel Web API controllers that let an integration service pull pending sync
 * items for customer types, product types and units, push saves and deletes back, and record sync
 * status. Each controller holds a generic CoreSync for its entity type, which GetTakeAsync uses to
 * list pending items and SaveStatusAsync uses to mark them. Get, Save and Delete go through a
 * business object built per call with the caller's credentials. Every blocking call is wrapped in
 * Task.Run and awaited. GetTakeAsync answers 500 on failure, while the other actions answer 200
 * and report failure inside the returned ItemChange.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.api.WebApi
{
    /// <summary>
    /// Customer type endpoints under the TipoCliente prefix, all requiring an authenticated caller.
    /// The class key passed to CoreSync and written to ClassID is looked up with "CustomerType".
    /// </summary>
    [RoutePrefix("TipoCliente")]
    [Authorize]
    public class TipoClienteController : ApiController
    {

        /// <summary>
        /// Sync tracker built in the constructor and shared by GetTakeAsync and SaveStatusAsync. It
        /// is readonly, so no action can replace it.
        /// </summary>
        private readonly ralmelio.biz.CoreSync<ralmelio.entities.TipoCliente> _bizCoresSync;

        public TipoClienteController()
        {
            _bizCoresSync = new ralmelio.biz.CoreSync<ralmelio.entities.TipoCliente>();
        }

        /// <summary>
        /// Traz os itens pendentes de sincronização com suas entidades.
        /// </summary>
        /// <param name="sync">Origem e destino da integração</param>
        /// <returns>Lista de ItemChange com a entidade preenchida</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/TipoCliente/GetTakeAsync
        /// </remarks>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // The business object is created inside each action so that it carries the
                // credentials of the user making this request.
                var biz = new ralmelio.biz.TipoCliente { Credentials = User.GetCredentials() };

                // Pending ItemChange records are fetched for the given origin and destination
                // pair, limited to the customer type class key.
                var Itens = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("CustomerType")));

                // Entities are loaded one at a time, each awaited before the next, so 20 pending
                // items cost 20 sequential Get calls. If any single Get throws, the whole request
                // ends in the catch below and no items are returned.
                foreach (var item in Itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                // The response body is whatever ToSync builds from the list after every Entity has
                // been filled.
                return Request.CreateResponse(HttpStatusCode.OK, Itens.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, this failure is reported as HTTP 500 with only the
                // exception message as the body, not an ItemChange.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #region SaveAsync

        /// <summary>
        /// Salva a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto TipoCliente que será salvo</param>
        /// <returns>ItemChange com a entidade salva ou com o erro ocorrido</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/TipoCliente/SaveAsync
        /// </remarks>
        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoCliente> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoCliente { Credentials = User.GetCredentials() };
                // Entity is replaced by the value Save returns. If Save throws, this assignment
                // never runs and the caller's original entity is echoed back with the error.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // ClassID is set only after a successful save, so error responses keep whatever
                // ClassID the caller sent.
                item.ClassID = ralmelio.data.Classe.Get("CustomerType");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business rule rejections are marked Restrict but still sent with HTTP 200, so
                // callers must read StatusProcess rather than the status code to detect failure.
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Other failures are classified by message text. Contains is ordinal and
                // case-sensitive, so a message containing "FOREIGN KEY" becomes Restrict, while
                // "foreign key" in lower case, or any other text, becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoCliente> item)
        {
            try
            {
                // Marks the item as synchronized through CoreSync. On success the item is echoed
                // back exactly as received.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // No message inspection happens here: every exception that is not a
                // BusinessException becomes Error.
                item.StatusProcess = ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Exclui a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto TipoCliente que será excluido</param>
        /// <returns>ItemChange informado, com o erro ocorrido se houver.</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:64287/api/TipoCliente/DeleteAsync
        /// </remarks>
        #region DeleteAsync
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoCliente> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoCliente { Credentials = User.GetCredentials() };
                // Deletion uses only EntityID, and any Entity payload the caller sent is not used.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK,item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Delete looks for "REFERENCE" instead of "FOREIGN KEY". For example, a message
                // containing "REFERENCE" yields Restrict, and a message without it yields Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

    }

    /// <summary>
    /// Product type endpoints under the TipoProduto prefix, all requiring an authenticated caller.
    /// The class key is looked up with "TypeOfProduct" both when listing and when stamping saved
    /// items.
    /// </summary>
    [RoutePrefix("TipoProduto")]
    [Authorize]
    public class TipoProdutoController : ApiController
    {

        /// <summary>
        /// Typed for TipoProduto, so GetItensToSync and SetSincronize work on product type change
        /// records.
        /// </summary>
        private readonly ralmelio.biz.CoreSync<ralmelio.entities.TipoProduto> _bizCoresSync;

        public TipoProdutoController()
        {
            _bizCoresSync = new ralmelio.biz.CoreSync<ralmelio.entities.TipoProduto>();
        }

        /// <summary>
        /// Traz os itens pendentes de sincronização com suas entidades.
        /// </summary>
        /// <param name="sync">Origem e destino da integração</param>
        /// <returns>Lista de ItemChange com a entidade preenchida</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/TipoProduto/GetTakeAsync
        /// </remarks>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };

                // The class key must match the one written to ClassID in SaveAsync, or saved items
                // and listed items would belong to different classes.
                var Itens = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("TypeOfProduct")));

                // Sequential awaits, one Get per pending item. A throwing Get for one item fails
                // the whole list.
                foreach (var item in Itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, Itens.ToSync());
            }
            catch (Exception ex)
            {
                // Same 500 response as the other listing actions: the caller receives the message
                // text and no partial list.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #region SaveAsync

        /// <summary>
        /// Salva a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto TipoProduto que será salvo</param>
        /// <returns>ItemChange com a entidade salva ou com o erro ocorrido</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/TipoProduto/SaveAsync
        /// </remarks>
        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoProduto> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };

                // Whatever Save returns becomes the Entity sent back, so values the save fills in
                // reach the caller only on success.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // Stamped after the save succeeds. Error paths below return the item without this
                // ClassID update.
                item.ClassID = ralmelio.data.Classe.Get("TypeOfProduct");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // "FOREIGN KEY" must appear in exactly that case for a Restrict result. Any other
                // exception text becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoProduto> item)
        {
            try
            {
                // The whole ItemChange is handed to CoreSync, so its status fields as sent by the
                // caller are what gets recorded.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business failure is Error here, even when the message mentions a key
                // constraint.
                item.StatusProcess = ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #region DeleteAsync

        /// <summary>
        /// Exclui a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto TipoProduto que será excluido</param>
        /// <returns>ItemChange informado, com o erro ocorrido se houver.</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:64287/api/TipoProduto/DeleteAsync
        /// </remarks>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<ralmelio.entities.TipoProduto> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };
                // Only EntityID identifies the row to remove. The returned item is unchanged when
                // the delete succeeds.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK,item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The "REFERENCE" text check decides between Restrict and Error, with the same
                // case-sensitive matching as the save path.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

    }


    /// <summary>
    /// Unit endpoints under the Unidade prefix, all requiring an authenticated caller. The class
    /// key is looked up with "Unit".
    /// </summary>
    [RoutePrefix("Unidade")]
    [Authorize]
    public class UnidadeController : ApiController
    {

        /// <summary>
        /// Typed for Unidade and used only by GetTakeAsync and SaveStatusAsync. Get, Save and
        /// Delete go through ralmelio.biz.Unidade instead.
        /// </summary>
        private readonly ralmelio.biz.CoreSync<ralmelio.entities.Unidade> _bizCoresSync;

        public UnidadeController()
        {
            _bizCoresSync = new ralmelio.biz.CoreSync<ralmelio.entities.Unidade>();
        }

        /// <summary>
        /// Traz os itens pendentes de sincronização com suas entidades.
        /// </summary>
        /// <param name="sync">Origem e destino da integração</param>
        /// <returns>Lista de ItemChange com a entidade preenchida</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/Unidade/GetTakeAsync
        /// </remarks>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };

                // Pending unit change records for this origin and destination pair are listed
                // before any entity is loaded.
                var Itens = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("Unit")));

                // Each EntityID is resolved in turn with the caller's credentials. An empty list
                // skips the loop and returns an empty result with 200.
                foreach (var item in Itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, Itens.ToSync());
            }
            catch (Exception ex)
            {
                // Errors here become HTTP 500 with the message only, unlike the 200-with-status
                // pattern of the write actions.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #region SaveAsync

        /// <summary>
        /// Salva a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto Unidade que será salvo</param>
        /// <returns>ItemChange com a entidade salva ou com o erro ocorrido</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:65227/api/Unidade/SaveAsync
        /// </remarks>
        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SalveAsync(ralmelio.entities.ItemChange<ralmelio.entities.Unidade> item)
        {
            // Clients reach this action through the SaveAsync route. The method name SalveAsync
            // matters only to code that calls the method directly.
            try
            {
                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };

                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // The unit class key is attached only after Save returns, marking the item as a
                // unit change for the caller.
                item.ClassID = ralmelio.data.Classe.Get("Unit");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The message decides the status: text containing "FOREIGN KEY" yields Restrict,
                // and anything else yields Error. The caller's original Entity is kept because the
                // assignment above did not run.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<ralmelio.entities.Unidade> item)
        {
            try
            {
                // SetSincronize receives the item as posted. On success the same object is
                // returned, so the caller sees no server-side change in the body.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Every non-business exception maps to Error regardless of its message.
                item.StatusProcess = ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Exclui a entidade com a referencia informada.
        /// </summary>
        /// <param name="item">ItemChange do objeto Unidade que será excluido</param>
        /// <returns>ItemChange informado, com o erro ocorrido se houver.</returns>
        /// <remarks>
        /// Exemplo de uso da chamada:
        /// http://localhost:64287/api/Unidade/DeleteAsync
        /// </remarks>
        #region DeleteAsync
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<ralmelio.entities.Unidade> item)
        {
            try
            {

                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };
                // Only EntityID is used for the delete, and the Entity payload is left as
                // received.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK,item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Restrict;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The Restrict versus Error choice rests on the "REFERENCE" substring, matched
                // case-sensitively. ErrorMessage and StackTrace are filled in both cases so the
                // caller can log the cause.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? ralmelio.entities.StatusProcess.Restrict : ralmelio.entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion
    }
}
