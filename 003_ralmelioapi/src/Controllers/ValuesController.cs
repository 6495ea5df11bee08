/*
 * Web API controller under the Values prefix whose actions return fixed or freshly built data
 * rather than stored records.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ralmelio.entities;

namespace ralmelio.api.Controllers
{
    [RoutePrefix("Values")]
    public class ValuesController : ApiController
    {
        [Route("Get")]
        [HttpGet]
        public IEnumerable<PedidoVarejo> Get()
        {
            // Web API creates a controller per request by default, so the instance list starts
            // empty and the result holds one order with a new random ID.
            list.Add(new PedidoVarejo() { ID = Guid.NewGuid() });
            return list;
        }

        public string Get(int id)
        {
            return "value";
        }

        [Route("Set")]
        [HttpPost]
        public HttpResponseMessage Set(List<PedidoVarejo> produto)
        {
            try
            {
                // Responds with the instance list and status 200; any exception becomes a 500
                // carrying only its message.
                return Request.CreateResponse(HttpStatusCode.OK, list);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public void Put(int id, [FromBody]string value)
        {
        }

        public void Delete(int id)
        {
        }

        List<PedidoVarejo> list = new List<PedidoVarejo>();
    }
}
