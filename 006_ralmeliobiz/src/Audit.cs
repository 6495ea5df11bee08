using System;
using System.Web;

namespace ralmelio.biz
{
    /// <summary>
    /// Registro de acesso (entrada e saída do sistema) no log.
    /// </summary>
    public static class Audit
    {
        public static void LogAcesso(string evento, ralmelio.entities.Usuario usuario, HttpRequest request, string sessionId)
        {
            Log.Save(new ralmelio.entities.Log
            {
                Evento = evento,
                Dado = string.Format("IP: {0}; Navegador: {1}; Sessão: {2}", request?.UserHostAddress, request?.UserAgent, sessionId),
                CriadoPor = usuario == null ? null : new ralmelio.entities.Usuario { ID = usuario.ID }
            });
        }
    }
}
