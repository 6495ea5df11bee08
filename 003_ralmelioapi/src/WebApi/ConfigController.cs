/*
 * Exposes one authorized GET endpoint that returns parameter records from the business layer,
 * filtered by the name value "Core.%". Any exception becomes HTTP 400 carrying only the exception
 * message.
 */
using ralmelio.biz;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Config")]
    [Authorize]
    public class ConfigController : ApiController
    {
        [Route("GetParametrizacao")]
        [HttpGet]
        public async Task<System.Net.Http.HttpResponseMessage> GetParametrizacao()
        {
            try
            {
                biz.Config biz = new biz.Config();
                // The first argument is null and the filter is a new Parametro with only Nome set.
                // The blocking GetAll runs on a pool thread through Task.Run.
                var entity = await Task.Run<List<ralmelio.entities.Parametro>>(() => biz.Parametro.GetAll(null, new entities.Parametro() { Nome = "Core.%" }));
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, entity);
            }
            catch (Exception ex)
            {
                // Only the message reaches the client; the stack trace is dropped.
                return Request.CreateResponse(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }
    }
}
