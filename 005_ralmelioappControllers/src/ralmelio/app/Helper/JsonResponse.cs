using System;

namespace ralmelio.app.Helper
{
    /// <summary>
    /// Resposta padrão das ações JSON: a situação (Êxito quando não informada), a mensagem, os
    /// dados e a exceção, quando houver.
    /// </summary>
    public class JsonResponse
    {
        public JsonResponseStatus Status { get; set; } = JsonResponseStatus.Êxito;

        public string Message { get; set; }

        public object Data { get; set; }

        public Exception Exception { get; set; }
    }
}
