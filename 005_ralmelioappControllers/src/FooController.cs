/*
 * Holds one POST test action that loads an integration event by a fixed id and marks it as failed,
 * with a test message and an empty exception text. It saves the event through ServicoIntegracao
 * and returns the save result in the same JSON envelope the other controllers use.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;
using ServicoIntegracao = ralmelio.biz.ServicoIntegracao;

namespace ralmelio.app.Controllers
{
    [System.Web.Mvc.Authorize]
    public class FooController : Controller
    {
        #region Ajax

        /// <summary>
        /// This action answers POST requests only. Each call
        /// overwrites the stored event with the fixed id shown below.
        /// </summary>
        [HttpPost]
        public ActionResult Test1()
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                var sw = DateTime.Now;

                var biz = new ServicoIntegracao();
                // If GetEventoIntegracao returns null, the next line throws, and the reply carries
                // Falha with that exception's message.
                var ret = biz.GetEventoIntegracao(new Guid("E4427901-C99E-4385-BD2B-2452921A59DF"));
                ret.Status = EventoServicoIntegracaoStatus.Falha;
                ret.Mensagem = "Teste de gravação de exceção...";
                ret.Excecao = "";
                jsonResponse.Data = biz.SaveEventoIntegracao(ret);

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                responseContent = jsonResponse.JsonSerialize();
            }

            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        #endregion
    }
}
