/*
 * Serves the application's configuration, navigation entries and routes to the client as JSON,
 * caching each in the user's session. Two lazy properties load navigation and routes on first read
 * and store them under session keys, and GetFromSession does the same for the configuration object
 * under "config". The read endpoints filter or return these cached lists, while Save,
 * ReloadConfig, ReloadNavegacao and ResetApp clear or rebuild the cache so that the next read goes
 * back to the business layer. Every action catches any exception and reports it in a JsonResponse
 * with status Falha instead of letting it propagate, then serializes the response as
 * application/json.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using static ralmelio.biz.Security;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Navegacao = ralmelio.entities.Navegacao;
using Rota = ralmelio.entities.Rota;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ConfigController : Controller
    {
        /// <summary>
        /// Active navigation entries for this session, loaded once and then served from session
        /// until a reload action sets the key to null. When the Core.ModoMiniMercado parameter
        /// parses as a boolean and is false, two fixed entries are removed by ID.
        /// </summary>
        private List<Navegacao> _allNavegacao
        {
            get
            {
                if (HttpContext.Session["_allNavegacao"] == null)
                {
                    biz.Navegacao n = new biz.Navegacao();
                    List<Navegacao> lista = n.GetAll(null, new Navegacao
                    {
                        Ativo = true
                    });

                    bool modoMiniMercado = false;
                    // Example: a value of "false" removes the two entries, "true" keeps them, and
                    // a non-boolean such as "abc" fails TryParse, so the list is cached
                    // unfiltered.
                    if (bool.TryParse(new biz.Config().Parametro.GetValor("Core.ModoMiniMercado").ToString(), out modoMiniMercado))
                    {
                        List<Guid> listNavMercado = new List<Guid>();

                        if (!modoMiniMercado)
                        {
                            listNavMercado.Add("5404D502-0E92-4E2E-88BC-D93E03A2E864".ToGuid());
                            listNavMercado.Add("8E76A5E9-5EB0-4750-A61A-A89ED8746E77".ToGuid());

                            lista = lista.Where(a => !listNavMercado.Contains(a.ID)).ToList();
                        }
                    }

                    // Whatever list is stored here is what every later read in this session
                    // returns, so filtering changes only take effect after the key is cleared.
                    HttpContext.Session["_allNavegacao"] = lista;
                }
                return (List<Navegacao>)HttpContext.Session["_allNavegacao"];
            }
        }

        /// <summary>
        /// Routes are cached per session the same way, with no filtering.
        /// </summary>
        private List<Rota> _allRota
        {
            get
            {
                if (HttpContext.Session["_allRota"] == null)
                {
                    biz.Rota r = new biz.Rota();
                    List<Rota> lista = r.GetAll();
                    HttpContext.Session["_allRota"] = lista;
                }
                return (List<Rota>)HttpContext.Session["_allRota"];
            }
        }


        /// <summary>
        /// Returns the session's configuration, reloading it when nothing is cached or when rebuild
        /// is true. On each reload, Parametro.CheckAll runs before Get, and the result replaces the
        /// "config" entry.
        /// </summary>
        [AllowAnonymous]
        private entities.Config GetFromSession(bool rebuild)
        {
            entities.Config item = null;
            if (Session["config"] == null | rebuild)
            {
                biz.Config bllConfig = new biz.Config();
                bllConfig.Parametro.CheckAll();
                Session["config"] = bllConfig.Get();
            }
            item = (entities.Config)Session["config"];
            return item;
        }

        /// <summary>
        /// Renders the default partial view for this action with no model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// The rebuild flag comes from the client, so any caller of this action can force a reload
        /// from the business layer.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Get(bool rebuild)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                response.Data = GetFromSession(rebuild);
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialization sits outside the try, so a failure inside it still produces a JSON
            // body carrying the exception.
            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetAllNavegacaoModulo()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // The Tipo comparison is an exact, case-sensitive match that includes the accent.
                response.Data = _allNavegacao.Where(a => a.Tipo == "Módulo").ToList();
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetAllNavegacaoPrincipal(string modulo)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Entries must match both the requested module and the type; a null modulo matches
                // only entries whose Modulo is null.
                response.Data = _allNavegacao.Where(a => a.Modulo == modulo && a.Tipo == "Principal").ToList();
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetAllNavegacaoSecundario(string modulo)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Same filter as the principal list, with the type "Secundário".
                response.Data = _allNavegacao.Where(a => a.Modulo == modulo && a.Tipo == "Secundário").ToList();
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetAllNavegacaoReport(string modulo)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Same filter, with the type "Report".
                response.Data = _allNavegacao.Where(a => a.Modulo == modulo && a.Tipo == "Report").ToList();
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetNavegacao(string codigo)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Lowercases the code and strips the detail, add and edit suffixes wherever they
                // occur, so "Produto-Edit" becomes "produto". A null codigo throws here and is
                // returned as Falha.
                codigo = codigo.ToLower().Replace("-detail", "")
                    .Replace("-add", "")
                    .Replace("-edit", "");

                // OrderBy is stable, so entries whose Modulo equals ModuloPrincipal come first and
                // keep their relative order. FirstOrDefault then prefers a primary-module match;
                // with no match, Data is null and the status is still Êxito. The comparison with
                // Rota.Codigo is ordinal, so only lowercase stored codes can match.
                response.Data = _allNavegacao
                    .OrderBy(a => a.Modulo == a.ModuloPrincipal ? 0 : 1)
                    .FirstOrDefault(a => a.Rota.Codigo == codigo);
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [AllowAnonymous]
        public ActionResult GetAllRota()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Returns the cached session list itself rather than a filtered copy.
                response.Data = _allRota;
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Only the first uploaded file is read. Its stream is converted to Base64 and saved with
        /// the fixed name "capa" and the fixed extension "jpeg". With no file, a BusinessException
        /// produces a Falha response with its message.
        /// </summary>
        [HttpPost]
        public ActionResult Upload()
        {
            JsonResponse response = new JsonResponse();

            try
            {
                if (Request.Files.Count == 0)
                    throw new BusinessException("Nenhum arquivo foi enviado ao servidor.");

                string strBase64 = biz.infra.AmazonS3.StreamToBase64(Request.Files[0].InputStream);
                biz.infra.AmazonS3.SaveFile(strBase64, "capa", "jpeg");

                response.Data = null;
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(entities.Config item)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // The elapsed time covers both the save and the configuration rebuild below.
                DateTime start = DateTime.Now;
                biz.Config bllConfig = new biz.Config();
                bllConfig.Save(item);

                // Rebuilding after the save makes the session copy and the returned data reflect
                // the stored item.
                response.Data = GetFromSession(true);
                response.Status = JsonResponseStatus.Êxito;
                // Formatted to two decimals using the current culture, for example 1.234 seconds
                // gives "1.23 segundos." under an invariant culture.
                response.Message = (DateTime.Now - start).TotalSeconds.ToString("N2") + " segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult ReloadConfig()
        {
            JsonResponse response = new JsonResponse();

            try
            {
                // Only the system credentials may reload; any other user gets Falha with "Acesso
                // negado."
                if (User.GetCredentials() != DefaultCredentials.Sistema)
                    throw new UnauthorizedAccessException("Acesso negado.");

                response.Data = GetFromSession(true);
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult ReloadNavegacao()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                if (User.GetCredentials() != DefaultCredentials.Sistema)
                    throw new UnauthorizedAccessException("Acesso negado.");

                // Both keys must be cleared before the properties are read below, otherwise the
                // stale session lists would be returned.
                HttpContext.Session["_allNavegacao"] = null;
                HttpContext.Session["_allRota"] = null;

                response.Data = new
                {
                    listaNavegacao = _allNavegacao,
                    listaRota = _allRota
                };

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult CheckModulos()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                if (User.GetCredentials() != DefaultCredentials.Sistema)
                    throw new UnauthorizedAccessException("Acesso negado.");

                // Keeps one route per Codigo, the first one encountered in navigation order.
                List<Rota> nomes = _allNavegacao.Select(a => a.Rota).GroupBy(a => a.Codigo).Select(g => g.First()).ToList();
                // A route counts as having a primary module when at least one navigation entry
                // with its code has Modulo equal to ModuloPrincipal.
                List<Rota> comModuloPrincipal = nomes
                    .Where(r => _allNavegacao.Any(a => a.Rota.Codigo == r.Codigo && a.Modulo == a.ModuloPrincipal))
                    .ToList();
                // Contains finds the same Rota objects taken from nomes, so the routes that are
                // left are exactly those without a primary-module entry. The query is lazy and
                // runs during serialization.
                IEnumerable<Rota> semModuloPrincipal = nomes.Where(a => !comModuloPrincipal.Contains(a));

                // Routes whose code has more than one primary-module entry. Example: entries (x,
                // M, M), (x, M, M) and (y, N, M) give nomes {x, y}, comModuloPrincipal {x},
                // semModuloPrincipal {y} and comNavegacaoDuplicada {x}.
                List<Rota> comNavegacaoDuplicada = _allNavegacao
                    .Where(a => a.Modulo == a.ModuloPrincipal)
                    .GroupBy(a => a.Rota.Codigo)
                    .Select(g => new { Codigo = g.First().Rota, Linhas = g.Count() })
                    .Where(a => a.Linhas > 1)
                    .Select(a => a.Codigo)
                    .ToList();

                response.Data = new
                {
                    semModuloPrincipal = semModuloPrincipal,
                    comNavegacaoDuplicada = comNavegacaoDuplicada,
                    comModuloPrincipal = comModuloPrincipal
                };

                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult ResetApp()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                // Same system-only check as the other maintenance actions.
                if (User.GetCredentials() != DefaultCredentials.Sistema)
                    throw new UnauthorizedAccessException("Acesso negado.");

                // Clears both session caches so the anonymous object below reloads routes,
                // navigation and the rebuilt configuration, evaluated in that order.
                HttpContext.Session["_allRota"] = null;
                HttpContext.Session["_allNavegacao"] = null;

                response.Data = new
                {
                    allRota = _allRota,
                    allNavegacao = _allNavegacao,
                    config = GetFromSession(true)
                };
                response.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string json = response.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
    }
}
