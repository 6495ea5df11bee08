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

        private Exception exception;

        /// <summary>
        /// Only the exception's message goes to the browser, without its type, stack trace or inner
        /// exceptions.
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
            set { exception = value == null ? null : new Exception(value.Message); }
        }
    }
}
