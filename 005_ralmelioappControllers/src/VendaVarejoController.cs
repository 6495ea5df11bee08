/*
 * An MVC controller for authenticated users that serves retail-sale pages, record operations and
 * dashboard queries. Apart from the four view actions, each action builds a JsonResponse and
 * creates a fresh biz or analytics object that carries the caller's credentials. It calls that
 * object inside try/catch: success sets Êxito and a message, failure sets Falha with the
 * exception's message and object. The result is always returned as application/json text.
 * Dashboard actions first pass the requested window through AdjustPeriodo, and the evolution
 * charts also query the same window one year earlier via GetPeriodoAnoAnterior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using static ralmelio.app.Helper.HighCharts;
using ralmelio.app.Model;
using ralmelio.entities;
using Newtonsoft.Json;

namespace ralmelio.app.Controllers
{

  /// <summary>
  /// Applies to every action in the class, so MVC rejects an unauthenticated request before any of
  /// the code below runs.
  /// </summary>
  [Authorize]
  public class VendaVarejoController : Controller
  {

    /// <summary>
    /// Turns a period choice plus the client's Emissao bounds into a concrete range. Fixed choices
    /// are computed from DateTime.Today and ignore the incoming bounds. Personalizar keeps them and
    /// fills in what is missing. The switch also writes into the caller's periodo object. The
    /// returned copy never spans two calendar years and always ends at 23:59:59 of its last day.
    /// </summary>
    private static FaixaDatas AdjustPeriodo(TipoPeriodo tipoPeriodo, FaixaDatas periodo)
    {
      switch (tipoPeriodo)
      {
        case TipoPeriodo.Hoje:
          // Both bounds start at today's midnight; the end-of-day step below widens Ate so the
          // whole of today is covered.
          periodo.De = DateTime.Today;
          periodo.Ate = periodo.De;
          break;
        case TipoPeriodo.Ontem:
          // Yesterday only: Ate equals De here and becomes yesterday 23:59:59 at the end.
          periodo.De = DateTime.Today.AddDays(-1);
          periodo.Ate = periodo.De;
          break;
        case TipoPeriodo.Últimos_7_dias:
          // Starts seven days before today and ends today, so the range covers eight calendar
          // days, today included.
          periodo.De = DateTime.Today.AddDays(-7);
          periodo.Ate = DateTime.Today;
          break;
        case TipoPeriodo.No_mês:
          // Subtracting Day - 1 lands on the first of the month, e.g. on the 15th AddDays(-14)
          // gives the 1st; Ate is today, not the month's last day.
          periodo.De = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
          periodo.Ate = DateTime.Today;
          break;
        case TipoPeriodo.No_ano:
          // The whole current calendar year, so Ate can lie in the future.
          periodo.De = new DateTime(DateTime.Today.Year, 1, 1);
          periodo.Ate = new DateTime(DateTime.Today.Year, 12, 31);
          break;
        case TipoPeriodo.Personalizar:
          // A missing start defaults to today, and a missing end defaults to the start, giving a
          // single-day range.
          periodo.De = periodo.De ?? DateTime.Today;
          periodo.Ate = periodo.Ate ?? periodo.De;
          break;
      }
      // Copies only the two bounds into a new object, which is what callers receive and later pass
      // to GetPeriodoAnoAnterior.
      var result = new FaixaDatas
      {
        De = periodo.De,
        Ate = periodo.Ate
      };
      // Value throws if a bound is still null, which can only happen for a TipoPeriodo not handled
      // above; callers catch that as Falha. When the years differ, Ate is cut to 31 December of
      // De's year, e.g. late December to early January becomes late December to 31 December.
      if (result.De.Value.Year != result.Ate.Value.Year)
        result.Ate = new DateTime(result.De.Value.Year, 12, 31);
      // Moves Ate to 23:59:59 of its day so an inclusive upper bound also matches sales emitted
      // during that last day.
      result.Ate = result.Ate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
      return result;
    }

    /// <summary>
    /// Shifts both bounds back one year, keeping their time of day, for the "ano anterior"
    /// comparison series. Both bounds must be non-null, which the output of AdjustPeriodo
    /// guarantees. AddYears maps 29 February to 28 February.
    /// </summary>
    private static FaixaDatas GetPeriodoAnoAnterior(FaixaDatas periodo)
    {
      var result = new FaixaDatas
      {
        De = periodo.De.Value.AddYears(-1),
        Ate = periodo.Ate.Value.AddYears(-1),
      };
      return result;
    }

    /// <summary>
    /// Returns the partial view named after the action, with no model; Detail, Add and Edit below
    /// do the same.
    /// </summary>
    public ActionResult Index()
    {
      return PartialView();
    }

    public ActionResult Detail()
    {
      return PartialView();
    }

    public ActionResult Add()
    {
      return PartialView();
    }

    public ActionResult Edit()
    {
      return PartialView();
    }

    /// <summary>
    /// Loads one sale by id through the biz layer and returns it in Data.
    /// </summary>
    [HttpPost]
    public ActionResult Get(Guid id)
    {
      // The response envelope is filled in either branch below, so the client always receives a
      // JSON body with a status rather than an HTTP error for exceptions thrown inside the try.
      var response = new JsonResponse();
      try
      {
        // Timestamp used to report elapsed seconds in the success message, formatted with two
        // decimals.
        var start = DateTime.Now;
        // A new biz instance per request, carrying the current user's credentials taken from User.
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        response.Data = biz.Get(id);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        // On any exception the message and the exception object travel back to the client in the
        // same envelope.
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      // Content is written as-is with an explicit JSON content type instead of using MVC's
      // JsonResult.
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Paged, filtered list of sales: filtro holds equality-style filters, while filtroDe and
    /// filtroAte hold lower and upper bounds for the same fields.
    /// </summary>
    [HttpPost]
    public ActionResult GetAll(string chaves, VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, string sortExpression, int? skip, int? take)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        // ToDefault supplies "Emissao desc, Codigo desc" as the fallback ordering. A missing skip
        // becomes 0 and a missing take becomes 20, so a request without paging gets the first 20
        // rows.
        var result = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc, Codigo desc"), skip ?? 0, take ?? 20);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        // Reports how many rows this page returned (N0, no decimals), not the total matching
        // count; Count below serves the total.
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", result.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Returns the number of sales matching the same filters as GetAll, for paging on the client.
    /// </summary>
    [HttpPost]
    public ActionResult Count(string chaves, VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        response.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Persists the posted sale and returns whatever the biz Save call yields as Data.
    /// </summary>
    [HttpPost]
    public ActionResult Save(VendaVarejo item)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        response.Data = biz.Save(item);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Cancels a sale and then reads it back, so the client receives the record as it stands after
    /// cancellation.
    /// </summary>
    [HttpPost]
    public ActionResult Cancel(Guid id)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        // If Cancel throws, the reload is skipped and the response is Falha.
        biz.Cancel(id);
        response.Data = biz.Get(id);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Issues a fiscal note for the sale through the biz layer, then returns the reloaded sale.
    /// </summary>
    [HttpPost]
    public ActionResult GerarNota(Guid id)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        var nf = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };
        // GerarNota must complete before Get so the returned sale reflects the new note; an
        // exception skips the reload.
        biz.GerarNota(id);
        var venda = biz.Get(id);
        response.Data = venda;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Deletes the sale; on success Data stays unset and only the status and timing are returned.
    /// </summary>
    [HttpPost]
    public ActionResult Delete(Guid id)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        biz.Delete(id);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Paged list of sale items reached through the biz object's ItemVendaVarejo member.
    /// </summary>
    [HttpPost]
    public ActionResult GetAllItem(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, string sortExpression, int? skip, int? take)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        // sortExpression goes through unchanged here, unlike GetAll which applies a default
        // ordering; skip and take default to 0 and 20.
        var result = biz.ItemVendaVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", result.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Paged list of payments; with no HttpPost attribute this action answers any HTTP verb.
    /// </summary>
    public ActionResult GetAllPagamento(PagamentoVendaVarejo filtro, PagamentoVendaVarejo filtroDe, PagamentoVendaVarejo filtroAte, string sortExpression, int? skip, int? take)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        var result = biz.PagamentoVendaVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", result.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Counts sale items matching the filters.
    /// </summary>
    [HttpPost]
    public ActionResult CountItem(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        var result = biz.ItemVendaVarejo.Count(filtro, filtroDe, filtroAte);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        // The count itself fills the record-count placeholder of the message.
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", result, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Asks the payment sub-object to prepare a new payment for the posted sale and returns the
    /// prepared sale; it has no verb attribute.
    /// </summary>
    public ActionResult PrepareNewPagamento(VendaVarejo venda)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        venda = biz.PagamentoVendaVarejo.PrepareNew(venda);
        response.Data = venda;
        response.Status = JsonResponseStatus.Êxito;
        // Unlike the other actions, success carries an empty message with no timing.
        response.Message = "";
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Returns the result of GetVendaPagamentoSemFinanceiro for one sale id; no verb attribute
    /// restricts it.
    /// </summary>
    public ActionResult GetVendaPagamentoSemFinanceiro(Guid id)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        response.Data = biz.GetVendaPagamentoSemFinanceiro(id);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Runs GenerateFinanceiro over the payments selected by the filters; Data is left unset.
    /// </summary>
    [HttpPost]
    public ActionResult GenerateFinanceiro(PagamentoVendaVarejo filtro, PagamentoVendaVarejo filtroDe, PagamentoVendaVarejo filtroAte)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
        biz.PagamentoVendaVarejo.GenerateFinanceiro(filtro, filtroDe, filtroAte);
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", null, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Dynamic analytic query over sales, built by the analytics layer rather than the biz layer.
    /// </summary>
    [HttpPost]
    public ActionResult GetConsultaAnaliticaVendaVarejo(string chaves, VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, ConsultaDinamica consultaDinamica)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.VendaVarejo { Credentials = User.GetCredentials() };
        var result =
          biz.GetConsultaDinamica(chaves, filtro, filtroDe, filtroAte, consultaDinamica);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Sales summary for the chosen period; the client's Emissao bounds are replaced by the
    /// adjusted range before querying.
    /// </summary>
    [HttpPost]
    public ActionResult GetSumario(VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.VendaVarejo { Credentials = User.GetCredentials() };
        // Either bound object may be absent from the post; an empty instance lets Emissao be read
        // and then assigned.
        filtroDe = filtroDe ?? new VendaVarejo();
        filtroAte = filtroAte ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.Emissao,
          Ate = filtroAte.Emissao,
        };
        // The adjusted bounds overwrite the filter Emissao values, so the analytics query sees the
        // full-day, single-year range.
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.Emissao = periodo.De;
        filtroAte.Emissao = periodo.Ate;
        // The first argument (chaves in the other analytics calls) is passed as null.
        var result = biz.GetSumario(null, filtro, filtroDe, filtroAte);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        // The "g" format prints the applied range as short date and time in the current culture,
        // so the client can show what period was used.
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", 1, (DateTime.Now - start).TotalSeconds, periodo.De, periodo.Ate);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Sales evolution chart comparing the selected period with the same period a year earlier. The
    /// granularity depends on the adjusted range: per minute for a single day, per day for up to 31
    /// days, per month otherwise. Each branch yields exactly two series, previous year first.
    /// </summary>
    [HttpPost]
    public ActionResult ChartEvolucaoVenda(VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.VendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new VendaVarejo();
        filtroAte = filtroAte ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.Emissao,
          Ate = filtroAte.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.Emissao = periodo.De;
        filtroAte.Emissao = periodo.Ate;
        // Previous-year bounds go into new filter objects carrying only Emissao, so the comparison
        // series ignores any bounds the client set on other fields.
        var ordAnterior = GetPeriodoAnoAnterior(periodo);
        var filtroAnteriorDe = new VendaVarejo
        {
          Emissao = ordAnterior.De,
        };
        var filtroAnteriorAte = new VendaVarejo
        {
          Emissao = ordAnterior.Ate
        };
        List<Serie> series = null;
        // Dates are compared without time because AdjustPeriodo always moves Ate to 23:59:59;
        // Hoje, Ontem and a one-day Personalizar all land here.
        if (filtroAte.Emissao.Value.Date == filtroDe.Emissao.Value.Date)
        {
          series = new List<Serie>
          {
            new Serie
            {
              // Hourly rows are regrouped by TerminoEm with its seconds removed, using
              // DateTime.Today as the ToDateTime fallback. For example, rows at 10:15:20 and
              // 10:15:45 both key to 10:15:00 and their ValorPago values are summed with
              // ToDecimal(0). The previous-year series keeps its own dates as keys.
              Name = "Mesmo dia do ano anterior",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorHora(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .GroupBy(a => a["TerminoEm"].ToDateTime(DateTime.Today).AddSeconds(-a["TerminoEm"].ToDateTime(DateTime.Today).Second))
                  .Select(a => new { key = a.Key, value = a.Sum(s => s["ValorPago"].ToDecimal(0)) })
                  .ToDictionary(k => (object)k.key, v => (object)v.value),
            },
            new Serie
            {
              Name = "No dia",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorHora(null, filtro, filtroDe, filtroAte)
                  .GroupBy(a => a["TerminoEm"].ToDateTime(DateTime.Today).AddSeconds(-a["TerminoEm"].ToDateTime(DateTime.Today).Second))
                  .Select(a => new { key = a.Key, value = a.Sum(s => s["ValorPago"].ToDecimal(0)) })
                  .ToDictionary(k => (object)k.key, v => (object)v.value),
            },
          };
        }
        else if (filtroAte.Emissao.Value.Subtract(filtroDe.Emissao.Value).Days <= 31)
        {
          // Reached when the range spans at most 31 whole days after the time of day is dropped.
          // For example, the 1st 00:00 to the 31st 23:59:59 is 30 days, so No_mês and
          // Últimos_7_dias plot daily, while a 33-day custom range falls to the monthly branch.
          // Data is keyed by TerminoEm; ToDictionary throws if two rows share a key or a key is
          // null.
          series = new List<Serie>
          {
            new Serie
            {
              Name = "Mesmo mês do ano anterior",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorDia(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .ToDictionary(k => k["TerminoEm"], v => v["ValorPago"]),
            },
            new Serie
            {
              Name = "No mês",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorDia(null, filtro, filtroDe, filtroAte)
                  .ToDictionary(k => k["TerminoEm"], v => v["ValorPago"]),
            },
          };
        }
        else
          series = new List<Serie>
          {
            new Serie
            {
              // Mes is 1-based, so month 1 maps to Months[0]; the (int) cast requires the value to
              // be a boxed int. Because AdjustPeriodo keeps the range within one year, each month
              // appears at most once.
              Name = "Ano anterior",
              Type = ChartType.Column,
              Data =
                biz
                  .GroupAllPorMes(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .ToDictionary(k => HighCharts.Months[(int)k["Mes"] - 1], v => v["ValorPago"])
                  .CompleteKeys(HighCharts.Months),
            },
            new Serie
            {
              Name = "No ano",
              Type = ChartType.Column,
              Data =
                biz
                  .GroupAllPorMes(null, filtro, filtroDe, filtroAte)
                  .ToDictionary(k => HighCharts.Months[(int)k["Mes"] - 1], v => v["ValorPago"])
                  .CompleteKeys(HighCharts.Months),
            },
          };
        // The chart payload is the series list itself.
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", series.Count, (DateTime.Now - start).TotalSeconds, periodo.De, periodo.Ate);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      // Chart actions serialize through SerializeJsonResponse, while the list and summary actions
      // use JsonSerialize.
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same three-way series building as ChartEvolucaoVenda, except the monthly branch uses area
    /// lines instead of columns. Afterward every point is replaced by the running total up to it,
    /// giving cumulative curves for the period and for the previous year.
    /// </summary>
    [HttpPost]
    public ActionResult ChartEvolucaoVendaAcumulada(VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.VendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new VendaVarejo();
        filtroAte = filtroAte ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.Emissao,
          Ate = filtroAte.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.Emissao = periodo.De;
        filtroAte.Emissao = periodo.Ate;
        // Previous-year range built from the adjusted bounds, so both cumulative curves cover
        // matching calendar spans.
        var ordAnterior = GetPeriodoAnoAnterior(periodo);
        var filtroAnteriorDe = new VendaVarejo
        {
          Emissao = ordAnterior.De,
        };
        var filtroAnteriorAte = new VendaVarejo
        {
          Emissao = ordAnterior.Ate
        };
        List<Serie> series = null;
        // Same day-level test as in ChartEvolucaoVenda, relying on Ate being 23:59:59 of the same
        // date for single-day periods.
        if (filtroAte.Emissao.Value.Date == filtroDe.Emissao.Value.Date)
        {
          series = new List<Serie>
          {
            new Serie
            {
              Name = "Mesmo dia do ano anterior",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorHora(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .GroupBy(a => a["TerminoEm"].ToDateTime(DateTime.Today).AddSeconds(-a["TerminoEm"].ToDateTime(DateTime.Today).Second))
                  .Select(a => new { key = a.Key, value = a.Sum(s => s["ValorPago"].ToDecimal(0)) })
                  .ToDictionary(k => (object)k.key, v => (object)v.value),
            },
            new Serie
            {
              Name = "No dia",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorHora(null, filtro, filtroDe, filtroAte)
                  .GroupBy(a => a["TerminoEm"].ToDateTime(DateTime.Today).AddSeconds(-a["TerminoEm"].ToDateTime(DateTime.Today).Second))
                  .Select(a => new { key = a.Key, value = a.Sum(s => s["ValorPago"].ToDecimal(0)) })
                  .ToDictionary(k => (object)k.key, v => (object)v.value),
            },
          };
        }
        else if (filtroAte.Emissao.Value.Subtract(filtroDe.Emissao.Value).Days <= 31)
        {
          // Daily granularity for ranges up to 31 whole days, keyed by TerminoEm as in the
          // non-cumulative chart.
          series = new List<Serie>
          {
            new Serie
            {
              Name = "Mesmo mês do ano anterior",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorDia(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .ToDictionary(k => k["TerminoEm"], v => v["ValorPago"]),
            },
            new Serie
            {
              Name = "No mês",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorDia(null, filtro, filtroDe, filtroAte)
                  .ToDictionary(k => k["TerminoEm"], v => v["ValorPago"]),
            },
          };
        }
        else
          series = new List<Serie>
          {
            new Serie
            {
              // Monthly totals indexed through Months with the same 1-based Mes mapping as above.
              Name = "Ano anterior",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorMes(null, filtro, filtroAnteriorDe, filtroAnteriorAte)
                  .ToDictionary(k => HighCharts.Months[(int)k["Mes"] - 1], v => v["ValorPago"])
                  .CompleteKeys(HighCharts.Months),
            },
            new Serie
            {
              Name = "No ano",
              Type = ChartType.AreaSpLine,
              Data =
                biz
                  .GroupAllPorMes(null, filtro, filtroDe, filtroAte)
                  .ToDictionary(k => HighCharts.Months[(int)k["Mes"] - 1], v => v["ValorPago"])
                  .CompleteKeys(HighCharts.Months),
            },
          };
        // Running sum per series: values 10, null, 5 become 10, 10, 15, so a null point takes the
        // total so far.
        foreach (var serie in series)
        {
          var total = 0m;
          // Keys are copied first because assigning through the indexer while enumerating the live
          // Keys collection would invalidate the enumerator and throw.
          foreach (var key in new List<object>(serie.Data.Keys))
          {
            // The (decimal) unboxing succeeds only when the stored value is a boxed decimal; any
            // other numeric type throws InvalidCastException and the whole response becomes Falha.
            if (serie.Data[key] != null)
              total += (decimal)serie.Data[key];
            serie.Data[key] = total;
          }
        }
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Store performance figures for the adjusted period, delegated whole to the analytics layer.
    /// </summary>
    [HttpPost]
    public ActionResult GetDesempenhoLoja(VendaVarejo filtro, VendaVarejo filtroDe, VendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.VendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new VendaVarejo();
        filtroAte = filtroAte ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.Emissao,
          Ate = filtroAte.Emissao,
        };
        // Period normalization identical to GetSumario; the applied range is echoed in the
        // message.
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.Emissao = periodo.De;
        filtroAte.Emissao = periodo.Ate;
        var result =
          biz.GetDesempenhoLoja(null, filtro, filtroDe, filtroAte);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", 1, (DateTime.Now - start).TotalSeconds, periodo.De, periodo.Ate);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Salesperson ranking over sale items. The Emissao filter lives on each item's nested
    /// VendaVarejo, so that nested object is also created when missing.
    /// </summary>
    [HttpPost]
    public ActionResult GetDesempenhoVendedor(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        // Without this, an item filter posted without its sale part would fail with a null
        // reference when Emissao is read.
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // Only the first ten rows, in the order GetDesempenhoVendedor returns them, are sent back.
        var result =
          biz.GetDesempenhoVendedor(filtro, filtroDe, filtroAte)
            .Take(10)
            .ToList();
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", 1, (DateTime.Now - start).TotalSeconds, periodo.De, periodo.Ate);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Product ranking, built the same way as GetDesempenhoVendedor and trimmed to the first ten
    /// rows.
    /// </summary>
    [HttpPost]
    public ActionResult GetDesempenhoProduto(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        // The adjusted range is written into the nested sale filters, which is where item queries
        // carry the emission date.
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        var result =
          biz.GetDesempenhoProduto(filtro, filtroDe, filtroAte)
            .Take(10)
            .ToList();
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos. Período {2:g} até {3:g}", 1, (DateTime.Now - start).TotalSeconds, periodo.De, periodo.Ate);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Column chart of item sales by group for the adjusted period. Both series come from the same
    /// GroupAllGrupo rows keyed by Nome: value first and visible, then pieces hidden.
    /// </summary>
    [HttpPost]
    public ActionResult ChartGrupo(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // The result is read twice below, once for ValorPago and once for Quantidade; a repeated
        // or null Nome makes ToDictionary throw.
        var result = biz.GroupAllGrupo(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            // Hidden marks the second series as initially hidden in the chart payload.
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same value and pieces chart as ChartGrupo, grouped by subgroup through GroupAllSubgrupo.
    /// </summary>
    [HttpPost]
    public ActionResult ChartSubgrupo(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // Rows need a unique non-null Nome, since each becomes a dictionary key in both series.
        var result = biz.GroupAllSubgrupo(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same value and pieces chart, grouped by type through GroupAllTipo.
    /// </summary>
    [HttpPost]
    public ActionResult ChartTipo(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // Filters carry the adjusted Emissao range on their nested sale objects before this query.
        var result = biz.GroupAllTipo(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same value and pieces chart, grouped by collection through GroupAllColecao.
    /// </summary>
    [HttpPost]
    public ActionResult ChartColecao(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // Duplicate Nome values in these rows would make both ToDictionary calls throw.
        var result = biz.GroupAllColecao(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same value and pieces chart, grouped by product line through GroupAllLinha.
    /// </summary>
    [HttpPost]
    public ActionResult ChartLinha(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // The period is already normalized on the nested sale filters at this point.
        var result = biz.GroupAllLinha(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Same value and pieces chart, grouped by brand through GroupAllMarca.
    /// </summary>
    [HttpPost]
    public ActionResult ChartMarca(ItemVendaVarejo filtro, ItemVendaVarejo filtroDe, ItemVendaVarejo filtroAte, TipoPeriodo tipoPeriodo)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.ItemVendaVarejo { Credentials = User.GetCredentials() };
        filtroDe = filtroDe ?? new ItemVendaVarejo();
        filtroAte = filtroAte ?? new ItemVendaVarejo();
        filtroDe.VendaVarejo = filtroDe.VendaVarejo ?? new VendaVarejo();
        filtroAte.VendaVarejo = filtroAte.VendaVarejo ?? new VendaVarejo();
        var periodo = new FaixaDatas
        {
          De = filtroDe.VendaVarejo.Emissao,
          Ate = filtroAte.VendaVarejo.Emissao,
        };
        periodo = AdjustPeriodo(tipoPeriodo, periodo);
        filtroDe.VendaVarejo.Emissao = periodo.De;
        filtroAte.VendaVarejo.Emissao = periodo.Ate;
        // Rows must each carry Nome, ValorPago and Quantidade, since the indexers below read all
        // three.
        var result = biz.GroupAllMarca(filtro, filtroDe, filtroAte);
        var series = new List<Serie>
        {
          new Serie
          {
            Name = "R$",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["ValorPago"]),
            Hidden = false,
          },
          new Serie
          {
            Name = "Peças",
            Type = ChartType.Column,
            Data = result.ToDictionary(k => k["Nome"], v => v["Quantidade"]),
            Hidden = true,
          }
        };
        response.Data = series;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.SerializeJsonResponse();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }

    /// <summary>
    /// Payment grouping from the analytics layer; unlike the dashboard actions, the filters pass
    /// through with no period adjustment, so the client's bounds are used as sent.
    /// </summary>
    [HttpPost]
    public ActionResult GroupAllConferenciaMovimento(PagamentoVendaVarejo filtro, PagamentoVendaVarejo filtroDe, PagamentoVendaVarejo filtroAte)
    {
      var response = new JsonResponse();
      try
      {
        var start = DateTime.Now;
        var biz = new ralmelio.analytics.PagamentoVendaVarejo { Credentials = User.GetCredentials() };
        // No null replacement is done on the filters here, so absent filter objects reach the
        // analytics call as null.
        var result =
          biz.GroupAllConferenciaMovimento(filtro, filtroDe, filtroAte);
        response.Data = result;
        response.Status = JsonResponseStatus.Êxito;
        response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - start).TotalSeconds);
      }
      catch (Exception e)
      {
        response.Status = JsonResponseStatus.Falha;
        response.Message = e.Message;
        response.Exception = e;
      }
      var content = response.JsonSerialize();
      return new ContentResult { Content = content, ContentType = "application/json" };
    }
  }

}
