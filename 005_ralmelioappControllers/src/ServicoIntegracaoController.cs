/*
 * Exposes POST-only JSON actions for ServicoIntegracao records, their EventoServicoIntegracao
 * events, a Loja list and a per-day event chart. Each request creates a fresh biz or analytics
 * object. Every action times its work from a start instant and stores the result in a JsonResponse
 * with Status Êxito. If any exception is thrown, it sets Status to Falha with the message and the
 * exception instead, then returns the serialized text as application/json. Only the chart action
 * builds HighCharts series, from two grouped queries that run over the same mutated filter, and
 * serializes through the HighCharts helper.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize guards every action. Unlike BandeiraCartaoController, this controller returns no
    /// views, only POST JSON responses.
    /// </summary>
    [Authorize]
    public class ServicoIntegracaoController : Controller
    {
        /// <summary>
        /// Retorna um registro
        /// </summary>
        /// <param name="id">ID do registro</param>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Data, Status and Message are filled on success; on failure only Status, Message and
            // Exception are set.
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                // The business class is named with the biz prefix because the entities namespace
                // is imported and also has a ServicoIntegracao type. The unprefixed
                // ServicoIntegracao parameters below are the entity.
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                entities.ServicoIntegracao item = bizServicoIntegracao.Get(id);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                // The count in this message is the constant 1, not a value taken from the result.
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - timeSpan).TotalSeconds);
            }
            catch (Exception exception)
            {
                // The exception is not rethrown, so the client receives a normal JSON response
                // whose Status is Falha.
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
        /// Retorna todos os registro
        /// </summary>
        /// <param name="chaves">Texto de busca para filtro</param>
        /// <param name="filtro">Conteúdo de filtro</param>
        /// <param name="direcoes">Filtro Condições de Lógica</param>
        /// <param name="sortExpression">Objeto(s) para ordenação SQL (p.Exemplo: nome ASC)</param>       
        /// <param name="skip">Página</param>
        /// <param name="take">Quantidade de registros por página</param>
        [HttpPost]
        public ActionResult GetAll(String chaves, ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes, String sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // When skip and take are omitted they default to 0 and 20. direcoes is passed
                // straight through as the list of ServicoIntegracaoDirecao conditions, next to
                // chaves and filtro.
                List<entities.ServicoIntegracao> list = bizServicoIntegracao.GetAll(chaves, filtro, direcoes, sortExpression, skip ?? 0, take ?? 20);
                jr.Data = list;

                jr.Status = JsonResponseStatus.Êxito;
                // N0 groups thousands in the current culture and N2 rounds the elapsed seconds,
                // for example 1234 rows in 0.1234 seconds reads 1,234 registro(s) 0.12 segundos.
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
        /// <param name="direcoes">Filtro Condições de Lógica</param>
        [HttpPost]
        public ActionResult Count(String chaves, ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // Uses the same chaves, filtro and direcoes as GetAll, without sort or paging. The
                // business layer's count goes into Data unchanged.
                jr.Data = bizServicoIntegracao.Count(chaves, filtro, direcoes);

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
        public ActionResult Save(ServicoIntegracao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // The object returned by the business Save replaces the posted item, so Data
                // carries what the business layer produced rather than what the client sent.
                item = bizServicoIntegracao.Save( item);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - timeSpan).TotalSeconds);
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
        /// Retorna um registro
        /// </summary>
        /// <param name="id">ID do registro</param>
        [HttpPost]
        public ActionResult GetEventoIntegracao(Guid id)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // Looks up a single EventoServicoIntegracao by its id through the same business
                // object that handles the ServicoIntegracao records.
                entities.EventoServicoIntegracao item = bizServicoIntegracao.GetEventoIntegracao(id);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - timeSpan).TotalSeconds);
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
        /// Retorna todos os registro
        /// </summary>
        /// <param name="servicoIntegracaoID">ID do serviço de integração</param>
        /// <param name="sortExpression">Objeto(s) para ordenação SQL (p.Exemplo: nome ASC)</param>       
        /// <param name="skip">Página</param>
        /// <param name="take">Quantidade de registros por página</param>
        [HttpPost]
        public ActionResult GetAllEventoIntegracao(Guid servicoIntegracaoID, String sortExpression, int? skip, int? take)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // Lists the events of one servicoIntegracaoID, with the same paging defaults as
                // GetAll: skip 0 and take 20.
                List<EventoServicoIntegracao> list = bizServicoIntegracao.GetAllEventoIntegracao(servicoIntegracaoID, sortExpression, skip ?? 0, (int)(take ?? 20));
                jr.Data = list;

                jr.Status = JsonResponseStatus.Êxito;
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
        /// Salva
        /// </summary>
        /// <param name="item">Objeto a ser atualizado</param>
        [HttpPost]
        public ActionResult SaveEventoIntegracao(EventoServicoIntegracao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // This action calls SaveNewEventoIntegracao, the same business method as the
                // action below, so both give the same result for the same posted event.
                item = bizServicoIntegracao.SaveNewEventoIntegracao(item);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - timeSpan).TotalSeconds);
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
        public ActionResult SaveNewEventoIntegracao(EventoServicoIntegracao item)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // The saved event returned by the business layer replaces the posted one before it
                // is placed in Data.
                item = bizServicoIntegracao.SaveNewEventoIntegracao(item);
                jr.Data = item;

                jr.Status = JsonResponseStatus.Êxito;
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - timeSpan).TotalSeconds);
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
        /// Retorna todos os registro
        /// </summary>
        /// <param name="chaves">Texto de busca para filtro</param>
        [HttpPost]
        public ActionResult GetAllLoja(String chaves)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                biz.ServicoIntegracao bizServicoIntegracao = new biz.ServicoIntegracao();
                // Each Loja row comes back as a dictionary of string keys to values rather than a
                // typed entity, and is serialized as it is. The message counts those rows.
                List<Dictionary<string, object>> list = bizServicoIntegracao.GetAllLoja(chaves);
                jr.Data = list;

                jr.Status = JsonResponseStatus.Êxito;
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
        /// Retorna todos os registro
        /// </summary>
        /// <param name="filtro">Conteúdo de filtro</param>
        /// <param name="periodoExecucao">Filtro período do última execução</param>
        [HttpPost]
        public ActionResult ChartEventoIntegracaoPorDia(EventoServicoIntegracao filtro, FaixaDatas periodoExecucao)
        {
            JsonResponse jr = new JsonResponse();
            string jsonResponse;

            try
            {
                DateTime timeSpan = DateTime.Now;
                // Only the analytics EventoServicoIntegracao class is used here, for its per-day
                // grouping. No biz object is created.
                analytics.EventoServicoIntegracao bizAnalytics = new analytics.EventoServicoIntegracao();

                // A missing start defaults to midnight thirty days before today, and a missing end
                // defaults to today. With neither given, the chart covers 31 calendar days
                // including today. If periodoExecucao itself is null, reading De throws and the
                // client gets Falha.
                if (periodoExecucao.De == null)
                    periodoExecucao.De = DateTime.Today.AddDays(-30);

                if (periodoExecucao.Ate == null)
                    periodoExecucao.Ate = DateTime.Today;

                // The end is moved to 23:59:59 of its day so that events created during that last
                // day fall inside the range. An end posted as some day at 00:00 becomes that same
                // day at 23:59:59.
                periodoExecucao.Ate = ((DateTime)periodoExecucao.Ate).Date.AddHours(23).AddMinutes(59).AddSeconds(59);

                //obtem a quantidade de eventos processados com êxito
                filtro.Status = null;
                // Both groupings share one filtro instance, so the order of the assignments
                // matters. This first call runs with Status cleared to null. A null filtro throws
                // on that assignment and ends as Falha.
                List<Dictionary<string, object>> seriePrevisto = bizAnalytics.GroupAllPorDia(null, filtro, periodoExecucao);

                //obtem a quantidade de eventos processados com NÃO processados
                filtro.Status = EventoServicoIntegracaoStatus.Cancelado;
                // Status is overwritten with Cancelado before this second call, and filtro keeps
                // that value afterwards. The rows from this call feed the RegistrosNaoProcessados
                // series.
                List<Dictionary<string, object>> serieRealizado = bizAnalytics.GroupAllPorDia(null, filtro, periodoExecucao);

                // Exactly two series are built, so series.Count in the success message is always
                // 2.
                List<global::ralmelio.app.Helper.HighCharts.Serie> series = new List<global::ralmelio.app.Helper.HighCharts.Serie>()
                {
                    new global::ralmelio.app.Helper.HighCharts.Serie()
                    {
                        // Each row's CriadoEm value becomes a key and its RegistrosProcessados
                        // value the paired amount. ToDictionary throws if two rows share a
                        // CriadoEm or if a row lacks either key, and the catch turns that into
                        // Falha.
                        Name = "Processados com êxito",
                        Type = global::ralmelio.app.Helper.HighCharts.ChartType.AreaSpLine,
                        Data = seriePrevisto.ToDictionary(k => k["CriadoEm"], v => v["RegistrosProcessados"]),
                        Color = System.Drawing.ColorTranslator.FromHtml("#4caf50")
                    },
                    new global::ralmelio.app.Helper.HighCharts.Serie()
                    {
                        // The second series reads RegistrosNaoProcessados from the rows of the
                        // Cancelado query, under the same duplicate-key rule as the first.
                        Name = "Necessitaram de intervenção",
                        Type = global::ralmelio.app.Helper.HighCharts.ChartType.AreaSpLine,
                        Data = serieRealizado.ToDictionary(k => k["CriadoEm"], v => v["RegistrosNaoProcessados"]),
                        Color = System.Drawing.ColorTranslator.FromHtml("#e51c23")
                    }
                };

                jr.Data = series;

                jr.Status = JsonResponseStatus.Êxito;
                // The g format prints the period in the current culture's short date and time. It
                // shows the bounds after defaulting and the end-of-day adjustment, not the values
                // that were posted.
                jr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", series.Count, (DateTime.Now - timeSpan).TotalSeconds, periodoExecucao.De, periodoExecucao.Ate);
            }
            catch (Exception exception)
            {
                jr.Status = JsonResponseStatus.Falha;
                jr.Message = exception.Message;
                jr.Exception = exception;
            }

            // Serialization goes through HighCharts.SerializeJsonResponse instead of
            // jr.JsonSerialize, and both the success and the failure responses pass through it.
            // This is the only action in these controllers that does so.
            string response = HighCharts.SerializeJsonResponse(jr);

            ActionResult retorno = new ContentResult
            {
                Content = response,
                ContentType = "application/json"
            };

            return retorno;
        }
    }
}
