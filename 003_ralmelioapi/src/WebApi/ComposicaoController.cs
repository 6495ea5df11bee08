using System;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using BusinessException = System.BusinessException;
using Composicao = ralmelio.entities.Composicao;
// ReSharper disable PossibleNullReferenceException
// ReSharper disable UnusedMember.Local
// ReSharper disable UnusedParameter.Local
// ReSharper disable ArrangeThisQualifier
// ReSharper disable FieldCanBeMadeReadOnly.Local

namespace ralmelio.api.WebApi
{
    /// <summary>
    /// All actions are POST and need an authenticated user; the user's credentials are passed to
    /// each business object.
    /// </summary>
    [RoutePrefix("Composicao")]
    [Authorize]
    public class ComposicaoController : ApiController
    {
        /// <summary>
        /// Sync bookkeeping for composition items, created once per controller instance; Web API
        /// creates a controller per request.
        /// </summary>
        private readonly CoreSync<Composicao> _bizCoresSync;

        public ComposicaoController()
        {
            _bizCoresSync = new CoreSync<Composicao>();
        }

        /// <summary>
        /// Possibilita a recuperação de itens da composição  para um determinado serviço.
        /// </summary>
        /// <param name="sync">Parâmetros de configuração da origem e do destino para consulta dos novos itens.</param> 
        /// <returns name="IHttpActionResult">Retorna um array de composição.</returns>
        /// <response code="200">Retorno dos dados da composição.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [HttpPost]
        [Route("GetTakeAsync")]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.Composicao { Credentials = User.GetCredentials() };

                // Fetches the pending sync entries for this origin/destination and the composition
                // class; the entity itself is loaded in the loop below.
                var items = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, Classe.Get("CompositionOfProduct")));

                // Entities are loaded one at a time, each awaited before the next, so a large
                // batch costs one load call per item.
                foreach (var item in items)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // Only this action answers with a non-200 status; the message is returned without
                // the stack trace.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Possibilita a atualização de um item do tipo composição.
        /// </summary>
        /// <param name="item">Entidade composição.</param> 
        /// <returns name="IHttpActionResult">Retorna composição alterada.</returns>
        /// <response code="200">Retorno dos dados gravados em composição.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [ralmelio.api.Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Composicao> item)
        {
            try
            {
                // Description is cut to 255 characters and the name to 128 before saving. A null
                // description or name throws here and ends up as an Error on the item.
                item.Entity.Descricao = item.Entity.Descricao.Length > 255 ? item.Entity.Descricao.Substring(0, 255) : item.Entity.Descricao;
                item.Entity.Nome = item.Entity.Nome.Length > 128 ? item.Entity.Nome.Substring(0, 128) : item.Entity.Nome;
                var biz = new ralmelio.biz.Composicao { Credentials = User.GetCredentials() };
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // The class is stamped on the returned item so the caller can match it to the
                // composition class when it reports status.
                item.ClassID = Classe.Get("CompositionOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                // Business rule violations are reported as Failure with status 200, so callers
                // must inspect StatusProcess instead of the HTTP code.
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Text containing "FOREIGN KEY" is classed as Failure, the same as a business
                // rule; any other exception is an Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Possibilita a atualização de item do tipo composição
        /// </summary>
        /// <response code="200">Retorno dos dados gravados em composição.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Composicao> item)
        {
            try
            {
                // Marks the item as synchronised; the item is echoed back unchanged on success.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike save and delete, every non-business exception here counts as Error, with
                // no message matching.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Remove um registro por ID.
        /// </summary>
        /// <param name="item">Entidade Composicao.</param>
        /// <response code="200">Retorno dos dados gravados em composição.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Composicao> item)
        {
            try
            {
                var biz = new ralmelio.biz.Composicao {Credentials = User.GetCredentials() };
                // Only EntityID is used; the rest of the posted entity is ignored.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Text containing "REFERENCE" is classed as Failure, so delete attempts on records
                // still referenced are not retried as errors.
                item.StatusProcess = (ex.Message.Contains("REFERENCE")) ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
