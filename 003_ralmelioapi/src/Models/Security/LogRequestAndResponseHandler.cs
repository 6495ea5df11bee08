/*
 * Action filter that, after an action finishes, inspects the returned object by reflection and
 * writes a sync change log entry for it. It acts only when the response carries object content
 * exposing StatusProcess, ClassID, EntityID, ChangeKind and SyncIdentification, and only while
 * StatusProcess reads NotProcess. The entry is written through CoreSync, using the destination log
 * for purchase invoices of type NotaEntrada and the general log otherwise.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.api.Models.Security
{
    public class LogRequestAndResponseHandler : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            try
            {
                var content = actionExecutedContext?.Response?.Content as ObjectContent;

                // Whatever the status code, a response without object content ends the filter
                // here, since both checks return when content is null.
                if (content == null)
                    if (actionExecutedContext?.Response?.StatusCode == System.Net.HttpStatusCode.OK)
                        return;

                if (content == null)
                    return;

                var value = content.Value;
                var statusProcess = value.GetType().GetProperty("StatusProcess");
                var claasID = value.GetType().GetProperty("ClassID");
                var entityID = value.GetType().GetProperty("EntityID");
                var changeKind = value.GetType().GetProperty("ChangeKind");
                var sync = value.GetType().GetProperty("SyncIdentification");

                if (sync != null && statusProcess != null && claasID != null && entityID != null && changeKind != null)
                {
                    var status = statusProcess.GetValue(value).ToEnum(StatusProcess.NotProcess);

                    // Actions that record a failure in StatusProcess, as
                    // TabelaPrecoController.SaveAsync does in its catch blocks, hold another value
                    // and are not logged.
                    if (status != StatusProcess.NotProcess)
                        return;

                    var log = new CoreSync<ItemChange<Object>>();
                    var classID = claasID.GetValue(value).ToGuid();
                    var entityId = entityID.GetValue(value).ToGuid();
                    var item = (ServicoIntegracaoOrigemDestino) sync.GetValue(value);
                    var kind = changeKind.GetValue(value).ToEnum(ChangeKind.Update);

                    // The item's Tipo is read only when the class is PurchaseInvoice, because the
                    // && stops at a false first test.
                    if (classID == Classe.Get("PurchaseInvoice") && item.Tipo == ServicoIntegracaoTipoOrigemDestino.NotaEntrada)
                    {
                        log.GenerateLogCoreDestination(classID, entityId, kind, item);
                    }
                    else
                    {

                        log.GenerateLog(classID, entityId, kind, item);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the console and rethrown rather than swallowed.
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
