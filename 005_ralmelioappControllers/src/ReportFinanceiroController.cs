/*
 * Serves the financial report screens with three kinds of actions: some only return partial views,
 * some shape analytics results into summary or chart JSON, and some merge titles, card
 * installments and cheques into one record list. Each JSON action starts a timer and builds its
 * business or analytics objects with the caller's credentials. It then queries, reshapes the rows
 * with LINQ, and fills a JsonResponse with data, a success status and a message giving the count
 * and elapsed time. Exceptions raised during that work are caught and returned as a failure status
 * in the same JSON shape. No state is shared between actions; each request builds its own objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;
using biz = ralmelio.biz;
using analytics = ralmelio.analytics;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The Authorize attribute covers every action below, so the partial views and the JSON
    /// endpoints all require an authenticated user. Each endpoint builds its credentials from that
    /// user through User.GetCredentials().
    /// </summary>
    [Authorize]
    public class ReportFinanceiroController : Controller
    {
        #region Index - Partial View

        /// <summary>
        /// Each of these actions returns the partial view whose name matches the action, found by
        /// the MVC default view lookup, and passes no model. Adding another report here therefore
        /// also means adding a view with the same name.
        /// </summary>
        public ActionResult Index() { return PartialView(); }
        public ActionResult CR000001() { return PartialView(); }
        public ActionResult CR000002() { return PartialView(); }
        public ActionResult CR000003() { return PartialView(); }
        public ActionResult CR000004() { return PartialView(); }
        public ActionResult CR000005() { return PartialView(); }
        public ActionResult CR000006() { return PartialView(); }
        public ActionResult CR000007() { return PartialView(); }
        public ActionResult CR000008() { return PartialView(); }
        public ActionResult CR000009() { return PartialView(); }
        public ActionResult CR000010() { return PartialView(); }
        public ActionResult CR000011() { return PartialView(); }
        public ActionResult CR000012() { return PartialView(); }

        /// <summary>
        /// The second group of report views works the same way: nothing is loaded on the server and
        /// the view's model is null.
        /// </summary>
        public ActionResult CP000001() { return PartialView(); }
        public ActionResult CP000002() { return PartialView(); }
        public ActionResult CP000003() { return PartialView(); }
        public ActionResult CP000004() { return PartialView(); }
        public ActionResult CP000005() { return PartialView(); }
        public ActionResult CP000006() { return PartialView(); }
        public ActionResult CP000007() { return PartialView(); }
        public ActionResult CP000008() { return PartialView(); }
        public ActionResult CP000009() { return PartialView(); }
        public ActionResult CP000010() { return PartialView(); }
        public ActionResult CP000011() { return PartialView(); }
        public ActionResult CP000012() { return PartialView(); }

        /// <summary>
        /// These last two also return their view with no model.
        /// </summary>
        public ActionResult PL000001() { return PartialView(); }
        public ActionResult PL000002() { return PartialView(); }

        #endregion

        #region Recebimentos / Pagamentos
        #region Pagar/Receber
        /// <summary>
        /// POST-only endpoint that returns the receivable summary from analytics.Financeiro wrapped
        /// in a JsonResponse. It takes no parameters, so anything that narrows the result is left
        /// to the analytics object and the credentials it is given.
        /// </summary>
        [HttpPost]
        public ActionResult GetResumoReceber()
        {
            // Created before the try so that the success path and the catch block both fill the
            // same object, which is serialized at the end.
            var jsonResponse = new JsonResponse();

            try
            {
                // Start instant for the elapsed-seconds figure; it is taken before the analytics
                // object is built, so construction time is counted too.
                var time = DateTime.Now;
                // Credentials are assigned in the object initializer, so they are in place before
                // GetResumoContasReceber is called on the next statement.
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var resumo = financeiro.GetResumoContasReceber();

                jsonResponse.Data = resumo;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The message uses the N format of the current culture. For example, 1234 records
                // fetched in 0.4567 seconds read as 1,234 and 0.46 under an English culture, or as
                // 1.234 and 0,46 under Brazilian Portuguese.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", resumo.Count, (DateTime.Now - time).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception from the analytics layer lands here. The response still carries
                // JSON, with Falha, the exception text and the exception object itself, rather
                // than the action raising an HTTP error.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            // Serialization and the return sit outside the try, so an exception thrown while
            // serializing is not converted into a Falha response.
            var json = jsonResponse.JsonSerialize();
            // The body is exactly the string produced by JsonSerialize, sent with an explicit JSON
            // content type.
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
        }

        /// <summary>
        /// Payable counterpart of GetResumoReceber. The flow, timing and error handling are
        /// identical, and GetResumoContasPagar is the only difference, so a change to one endpoint
        /// usually has to be mirrored in the other.
        /// </summary>
        [HttpPost]
        public ActionResult GetResumoPagar()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var resumo = financeiro.GetResumoContasPagar();

                jsonResponse.Data = resumo;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count comes from the payable summary; the elapsed time again spans object
                // creation plus the query.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", resumo.Count, (DateTime.Now - time).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            // Same plain JsonSerialize path as the receivable summary; the chart endpoints below
            // use a different serializer.
            var json = jsonResponse.JsonSerialize();
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
        }
        #endregion

        #region Charts
        /// <summary>
        /// Builds a two-series area chart of receivables for the current year. One series comes
        /// from GetContasReceberPorMes with the flag true (labelled Vencidos) and the other with
        /// false (labelled Vencer). Each series sums ValorReceber per calendar month and is keyed
        /// by the month labels in HighCharts.Months.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartVencidosVencerPorMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasReceber
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                // Month labels used as dictionary keys. Month number n maps to keys[n - 1], so
                // this list must start with January and hold an entry for every month that can
                // appear in the data.
                var keys = HighCharts.Months;

                // The current year is passed as its decimal string; the boolean argument is the
                // only thing separating this query from the Vencer query below.
                var reciberVencidas = financeiro.GetContasReceberPorMes(DateTime.Now.Year.ToString(), true);
                // Rows are grouped by the month part of Mes only, and ValorReceber is summed per
                // group. Example: March rows of 100.00 and 50.00 plus a May row of 20.00 give
                // keys[2] = 150.00 and keys[4] = 20.00. Grouping leaves one entry per month, so
                // ToDictionary cannot meet a duplicate key; each decimal total is boxed to object,
                // the dictionary's value type.
                var reciberVencidasDict = reciberVencidas
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                // Months with no rows are absent from the grouped dictionary. The series uses the
                // result of CompleteKeys, called with 0 and the full month key list, not the
                // sparse dictionary.
                var reciberVencidasDictCompleta = HighCharts.CompleteKeys(reciberVencidasDict, 0, keys);

                // Same aggregation with the flag false, built independently so each series has its
                // own totals.
                var reciberVencer = financeiro.GetContasReceberPorMes(DateTime.Now.Year.ToString(), false);
                var reciberVencerDict = reciberVencer
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var reciberVencerDictCompleta = HighCharts.CompleteKeys(reciberVencerDict, 0, keys);

                // Vencidos is placed first with the first color and Vencer second; both use the
                // AreaSpLine type over the same month keys.
                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        // ColorTranslator.FromHtml parses the hex strings into
                        // System.Drawing.Color values. Every two-series chart in this controller
                        // reuses the same pair, with the same color always going to the first
                        // series.
                        Name = "Vencidos",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = reciberVencidasDictCompleta,
                        Color = ColorTranslator.FromHtml("#009688")
                    },
                    new HighCharts.Serie()
                    {
                        Name = "Vencer",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = reciberVencerDictCompleta,
                        Color = ColorTranslator.FromHtml("#607d8b")
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count in this message is the number of series, here 2, not the number of
                // rows that were summed.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                // Data is assigned only after both series are built, so an exception from either
                // query, the grouping or CompleteKeys leaves Data unset and returns no partial
                // chart.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            // Chart endpoints serialize through HighCharts.SerializeJsonResponse instead of
            // JsonSerialize. Their Data holds HighCharts.Serie objects with Color values, so chart
            // payloads should keep going through this serializer.
            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Compares receivables month by month between the current year and the previous one, each
        /// as an AreaSpLine series over the same month keys. Both series come from
        /// GetEvolucaoReceberPorMes and differ only in the year string passed.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartEvolucaoPorMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasReceber
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                // The year is read from the captured start instant, so both years are fixed at one
                // moment: for a current year Y, ano_passado is Y - 1, and both are sent as
                // strings.
                var ano = time.Year;
                var ano_passado = ano - 1;
                var keys = HighCharts.Months;

                // Current-year rows are summed per month of Mes exactly like the Vencidos/Vencer
                // chart, with ValorReceber as the measure.
                var receberAnoAtual = financeiro.GetEvolucaoReceberPorMes(ano.ToString());
                var receberAnoAtualDict = receberAnoAtual
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var receberAnoAtualDictCompleta = HighCharts.CompleteKeys(receberAnoAtualDict, 0, keys);

                // Previous-year rows are keyed with the same month labels, so March of both years
                // lands under keys[2] and the two series share their keys.
                var receberAnoAnterior = financeiro.GetEvolucaoReceberPorMes(ano_passado.ToString());
                var receberAnoAnteriorDict = receberAnoAnterior
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var receberAnoAnteriorDictCompleta = HighCharts.CompleteKeys(receberAnoAnteriorDict, 0, keys);

                // Ano Atual takes the first color and Ano Passado the second, the same ordering as
                // the other two-series charts.
                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Ano Atual",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = receberAnoAtualDictCompleta,
                        Color = ColorTranslator.FromHtml("#009688")
                    },
                    new HighCharts.Serie()
                    {
                        Name = "Ano Passado",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = receberAnoAnteriorDictCompleta,
                        Color = ColorTranslator.FromHtml("#607d8b")
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Single pie series of receivables by category: rows from GetContasReceberPorCategoriaMes
        /// are grouped by the string form of Categoria, and ValorReceber is summed per category.
        /// There is no month key list or CompleteKeys step, so only categories present in the data
        /// appear.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartReceberPorCategoriaMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasReceber
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var receberPorCategoriaMes = financeiro.GetContasReceberPorCategoriaMes();
                // Example: rows (A, 10.00), (A, 5.00) and (B, 7.50) become A = 15.00 and B = 7.50.
                // Both key and value are cast to object, giving a Dictionary<object, object>.
                // GroupBy compares strings with the default case-sensitive comparer, so category
                // texts that differ only in case form separate slices.
                var receberPorCategoriaMesDict = receberPorCategoriaMes
                    .GroupBy(g => g["Categoria"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                // Pie series set only Name, Type and Data; no Color is given.
                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Categorias",
                        Type = HighCharts.ChartType.Pie,
                        Data = receberPorCategoriaMesDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count is a literal 1, the single pie series, however many categories were
                // found.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Pie of receivables per centroCusto value from GetContasReceberPorCentroCusto. This
        /// source is read through the keys centroCusto and valorTotal rather than the
        /// Categoria/ValorReceber names used by the other receivable charts, so these lookups must
        /// match what this analytics method returns.
        /// </summary>
        [HttpPost]
        public ActionResult GetContasReceberPorCentroCusto()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasReceber
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var receberPorCentroCusto = financeiro.GetContasReceberPorCentroCusto();
                // Grouping makes each key unique; for example, two rows with the same centroCusto
                // and amounts of 200.00 and 300.00 collapse into one slice of 500.00.
                var receberPorCentroCustoDict = receberPorCentroCusto
                    .GroupBy(g => g["centroCusto"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["valorTotal"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Centro Custo",
                        Type = HighCharts.ChartType.Pie,
                        Data = receberPorCentroCustoDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Pie of receivables grouped by TipoPagamento text, summing ValorReceber. Its structure
        /// matches the category pie; only the source query, the grouping column and the series name
        /// change.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartReceberPorTipoPagamentoMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasReceber
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var receberPorTipoPagamentoMes = financeiro.GetContasReceberPorTipoPagamentoMes();
                // ToString() is applied to each TipoPagamento value, so each slice is labelled
                // with the text that value produces, and values with the same text merge into one
                // slice.
                var receberPorTipoPagamentoMesDict = receberPorTipoPagamentoMes
                    .GroupBy(g => g["TipoPagamento"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorReceber"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Tipos de Pagamento",
                        Type = HighCharts.ChartType.Pie,
                        Data = receberPorTipoPagamentoMesDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Payable version of the Vencidos/Vencer chart: GetContasPagarPorMes is called for the
        /// current year with true and then with false, and ValorPagar is summed per month of Mes.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartPagarVencidosVencerPorMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasPagar
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var keys = HighCharts.Months;

                // Rows from the true call feed the Vencidos series. The year comes from
                // DateTime.Now read at this point, not from the captured start instant.
                var pagarVencidas = financeiro.GetContasPagarPorMes(DateTime.Now.Year.ToString(), true);
                // Per-month totals: for example, two January rows of 40.00 and 60.00 give keys[0]
                // = 100.00. If HighCharts.Months held fewer entries than the largest month in the
                // data, keys[k.Key - 1] would throw and the request would end as Falha.
                var pagarVencidasDict = pagarVencidas
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                // The grouped totals go through the same CompleteKeys call, with 0 and the month
                // keys, as the receivable chart.
                var pagarVencidasDictCompleta = HighCharts.CompleteKeys(pagarVencidasDict, 0, keys);

                var pagarVencer = financeiro.GetContasPagarPorMes(DateTime.Now.Year.ToString(), false);
                var pagarVencerDict = pagarVencer
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var pagarVencerDictCompleta = HighCharts.CompleteKeys(pagarVencerDict, 0, keys);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Vencidos",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = pagarVencidasDictCompleta,
                        Color = ColorTranslator.FromHtml("#009688")
                    },
                    new HighCharts.Serie()
                    {
                        Name = "Vencer",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = pagarVencerDictCompleta,
                        Color = ColorTranslator.FromHtml("#607d8b")
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Payable year-over-year chart: GetEvolucaoPagarPorMes is queried for the current and the
        /// previous year, and each is summed per month of Mes over ValorPagar and keyed by the
        /// month labels.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartPagarEvolucaoPorMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasPagar
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                // Same year arithmetic as the receivable evolution chart: ano - 1 is the previous
                // calendar year, passed as a string.
                var ano = time.Year;
                var ano_passado = ano - 1;
                var keys = HighCharts.Months;

                var pagarAnoAtual = financeiro.GetEvolucaoPagarPorMes(ano.ToString());
                var pagarAnoAtualDict = pagarAnoAtual
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var pagarAnoAtualDictCompleta = HighCharts.CompleteKeys(pagarAnoAtualDict, 0, keys);

                // GroupBy looks at the month only, so any rows of another year returned by this
                // query would be added into the same month slot.
                var pagarAnoAnterior = financeiro.GetEvolucaoPagarPorMes(ano_passado.ToString());
                var pagarAnoAnteriorDict = pagarAnoAnterior
                    .GroupBy(g => g["Mes"].ToDateTime().Month)
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => keys[k.Key - 1], v => (object)v.Value);
                var pagarAnoAnteriorDictCompleta = HighCharts.CompleteKeys(pagarAnoAnteriorDict, 0, keys);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Ano Atual",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = pagarAnoAtualDictCompleta,
                        Color = ColorTranslator.FromHtml("#009688")
                    },
                    new HighCharts.Serie()
                    {
                        Name = "Ano Passado",
                        Type = HighCharts.ChartType.AreaSpLine,
                        Data = pagarAnoAnteriorDictCompleta,
                        Color = ColorTranslator.FromHtml("#607d8b")
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", series.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Category pie for payables; sums ValorPagar per Categoria text from
        /// GetContasPagarPorCategoriaMes.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartPagarPorCategoriaMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasPagar
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var pagarPorCategoriaMes = financeiro.GetContasPagarPorCategoriaMes();
                // If the query returns no rows, the dictionary is empty and the series has no
                // slices, yet the response is still Êxito.
                var pagarPorCategoriaMesDict = pagarPorCategoriaMes
                    .GroupBy(g => g["Categoria"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Categorias",
                        Type = HighCharts.ChartType.Pie,
                        Data = pagarPorCategoriaMesDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Payable pie per centroCusto, summing valorTotal. It mirrors the receivable endpoint for
        /// the same grouping, with GetContasPagarPorCentroCusto as the source.
        /// </summary>
        [HttpPost]
        public ActionResult GetContasPagarPorCentroCusto()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasPagar
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var pagarPorCentroCusto = financeiro.GetContasPagarPorCentroCusto();
                var pagarPorCentroCustoDict = pagarPorCentroCusto
                    .GroupBy(g => g["centroCusto"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["valorTotal"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Centro Custo",
                        Type = HighCharts.ChartType.Pie,
                        Data = pagarPorCentroCustoDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Payment-type pie for payables, summing ValorPagar per TipoPagamento text.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartPagarPorTipoPagamentoMes()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                #region ContasPagar
                var time = DateTime.Now;
                var financeiro = new analytics.Financeiro() { Credentials = User.GetCredentials() };

                var pagarPorTipoPagamentoMes = financeiro.GetContasPagarPorTipoPagamentoMes();
                var pagarPorTipoPagamentoMesDict = pagarPorTipoPagamentoMes
                    .GroupBy(g => g["TipoPagamento"].ToString())
                    .Select(g => new { Key = g.Key, Value = g.Sum(s => s["ValorPagar"].ToDecimal()) })
                    .ToDictionary(k => (object)k.Key, v => (object)v.Value);

                var series = new List<HighCharts.Serie>()
                {
                    new HighCharts.Serie()
                    {
                        Name = "Tipos de Pagamento",
                        Type = HighCharts.ChartType.Pie,
                        Data = pagarPorTipoPagamentoMesDict
                    }
                };

                jsonResponse.Data = series;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // As in every pie endpoint, the count is fixed at 1 and the elapsed time covers
                // the query plus the grouping.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = HighCharts.SerializeJsonResponse(jsonResponse);
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
        #endregion
        #endregion

        #region Títulos / Liquidações
        #region Pagar
        /// <summary>
        /// Lists payables from three sources in one array: titles from FaturaPagar, card
        /// installments from CartaoPagar and cheques from ChequePagar. The posted TituloPagar
        /// filters go to the title query as they are. They are translated field by field into card
        /// and cheque filter objects, because those entities keep Fornecedor, Filial and Emissao in
        /// different places. The result is a flat list of one anonymous record type, with TS naming
        /// the source of each record.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaPagar(TituloPagar filtro, TituloPagar filtroDe, TituloPagar filtroAte)
        {
            #region JsonResponse
            var jsonResponse = new JsonResponse();

            try
            {
                var time = DateTime.Now;

                #region Filters
                // Each card filter is created with a non-null Cartao, so the Fornecedor, Filial
                // and Emissao assignments below can write into it without null checks. When a
                // posted title filter is null, the card query still receives these empty objects
                // rather than null.
                var filtroCartao = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() };
                var filtroCartaoDe = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() };
                var filtroCartaoAte = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() };

                // Cheque filters are flat, because a cheque holds Fornecedor, Filial and Emissao
                // itself.
                var filtroCheque = new ChequePagar();
                var filtroChequeDe = new ChequePagar();
                var filtroChequeAte = new ChequePagar();

                // Only Fornecedor and Filial from Fatura, plus Codigo, ContaAnalitica, Categoria
                // and Subcategoria, are carried over from filtro. Any other field set on it
                // affects only the title query.
                if (filtro != null)
                {
                    // Fatura is optional on the posted filter; when it is absent, the Fornecedor
                    // and Filial criteria stay unset on the card and cheque filters.
                    if (filtro.Fatura != null)
                    {
                        filtroCartao.Cartao.Fornecedor = filtro.Fatura.Fornecedor;
                        filtroCartao.Cartao.Filial = filtro.Fatura.Filial;

                        filtroCheque.Fornecedor = filtro.Fatura.Fornecedor;
                        filtroCheque.Filial = filtro.Fatura.Filial;
                    }

                    // These four fields are copied whether or not Fatura was posted.
                    filtroCartao.Codigo = filtro.Codigo;
                    filtroCartao.ContaAnalitica = filtro.ContaAnalitica;
                    filtroCartao.Categoria = filtro.Categoria;
                    filtroCartao.Subcategoria = filtro.Subcategoria;


                    filtroCheque.Codigo = filtro.Codigo;
                    filtroCheque.ContaAnalitica = filtro.ContaAnalitica;
                    filtroCheque.Categoria = filtro.Categoria;
                    filtroCheque.Subcategoria = filtro.Subcategoria;
                }

                // filtroDe supplies the date and amount fields. Emissao (taken from Fatura when
                // present), Vencimento and the four amount fields are copied to both the card and
                // the cheque De filters.
                if (filtroDe != null)
                {
                    if (filtroDe.Fatura != null)
                    {
                        // Card emission lives on Cartao, while cheque emission lives on the cheque
                        // itself.
                        filtroCartaoDe.Cartao.Emissao = filtroDe.Fatura.Emissao;
                        filtroChequeDe.Emissao = filtroDe.Fatura.Emissao;
                    }
                    filtroCartaoDe.Vencimento = filtroDe.Vencimento;
                    filtroCartaoDe.ValorOriginal = filtroDe.ValorOriginal;
                    filtroCartaoDe.ValorEmAberto = filtroDe.ValorEmAberto;
                    filtroCartaoDe.ValorLiquidado = filtroDe.ValorLiquidado;
                    filtroCartaoDe.ValorAbatido = filtroDe.ValorAbatido;


                    filtroChequeDe.Vencimento = filtroDe.Vencimento;
                    filtroChequeDe.ValorOriginal = filtroDe.ValorOriginal;
                    filtroChequeDe.ValorEmAberto = filtroDe.ValorEmAberto;
                    filtroChequeDe.ValorLiquidado = filtroDe.ValorLiquidado;
                    filtroChequeDe.ValorAbatido = filtroDe.ValorAbatido;
                }

                // filtroAte is mapped exactly like filtroDe, into the Ate objects, so the two
                // blocks must stay in step when a field is added.
                if (filtroAte != null)
                {
                    if (filtroAte.Fatura != null)
                    {
                        filtroCartaoAte.Cartao.Emissao = filtroAte.Fatura.Emissao;
                        filtroChequeAte.Emissao = filtroAte.Fatura.Emissao;
                    }
                    filtroCartaoAte.Vencimento = filtroAte.Vencimento;
                    filtroCartaoAte.ValorOriginal = filtroAte.ValorOriginal;
                    filtroCartaoAte.ValorEmAberto = filtroAte.ValorEmAberto;
                    filtroCartaoAte.ValorLiquidado = filtroAte.ValorLiquidado;
                    filtroCartaoAte.ValorAbatido = filtroAte.ValorAbatido;


                    filtroChequeAte.Vencimento = filtroAte.Vencimento;
                    filtroChequeAte.ValorOriginal = filtroAte.ValorOriginal;
                    filtroChequeAte.ValorEmAberto = filtroAte.ValorEmAberto;
                    filtroChequeAte.ValorLiquidado = filtroAte.ValorLiquidado;
                    filtroChequeAte.ValorAbatido = filtroAte.ValorAbatido;
                }
                #endregion

                #region GetAll
                // Each business object receives the caller's credentials separately, one instance
                // per source.
                var tituloPagarBiz = new biz.FaturaPagar() { Credentials = User.GetCredentials() };
                var cartaoPagarBiz = new biz.CartaoPagar() { Credentials = User.GetCredentials() };
                var chequePagarBiz = new biz.ChequePagar() { Credentials = User.GetCredentials() };

                // The first argument of each GetAll is null here. Titles come first in the list,
                // followed by card installments and then cheques, and no sort is applied. Reading
                // a.Fatura and a.Competencia on every returned title means that a null one throws,
                // and the whole request becomes Falha.
                var registroLista = tituloPagarBiz.TituloPagar.GetAll(null, filtro, filtroDe, filtroAte)
                    .Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Título a Pagar",
                        Fornecedor = a.Fatura.Fornecedor,
                        Filial = a.Fatura.Filial,
                        EM = a.Fatura.Emissao,
                        CPT = a.Competencia.Inicio,
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    }).ToList();
                // The three projections declare the same property names, types and order, so C#
                // treats them as one anonymous type; otherwise AddRange on this list would not
                // compile. CPT is Competencia.Inicio for titles but the emission date for the
                // others, so those values must share one type.
                registroLista.AddRange(
                    cartaoPagarBiz.ParcelaCartaoPagar.GetAll(null, filtroCartao, filtroCartaoDe, filtroCartaoAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Parcela de Cartão a Pagar",
                        Fornecedor = a.Cartao.Fornecedor,
                        Filial = a.Cartao.Filial,
                        EM = a.Cartao.Emissao,
                        CPT = a.Cartao.Emissao,
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    })
                );
                // Cheques are queried directly on the ChequePagar business object, with no
                // intermediate property as the other two sources use; EM and CPT both take the
                // cheque's Emissao.
                registroLista.AddRange(
                    chequePagarBiz.GetAll(null, filtroCheque, filtroChequeDe, filtroChequeAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Cheque a Pagar",
                        Fornecedor = a.Fornecedor,
                        Filial = a.Filial,
                        EM = a.Emissao,
                        CPT = a.Emissao,
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    })
                );

                // Each property name (CT, TS, EM, CPT, VC, RACC, CF1, CF2 and the amount fields)
                // is serialized as a field name of the record, so renaming one changes the JSON
                // field names.
                jsonResponse.Data = registroLista;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count covers all three sources combined; for example, 10 titles, 3
                // installments and 2 cheques report 15.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", registroLista.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            var json = jsonResponse.JsonSerialize();
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
            #endregion
        }

        /// <summary>
        /// Lists LiquidacaoTituloPagar, LiquidacaoCartaoPagar and LiquidacaoChequePagar records in
        /// one array. The posted filters are shaped around a title settlement. Their Titulo part is
        /// copied into the card's Parcela or into the Cheque, while ContaLiquidacao, Observacoes,
        /// IndicaAbatimento, Valor and Data are copied at the settlement level.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoPagar(LiquidacaoTituloPagar filtro, LiquidacaoTituloPagar filtroDe, LiquidacaoTituloPagar filtroAte)
        {
            #region JsonResponse
            var jsonResponse = new JsonResponse();

            try
            {
                var time = DateTime.Now;

                #region Filters
                // Card settlement filters need three levels (settlement, Parcela, Cartao) so that
                // Fornecedor, Filial and Emissao can be set on Cartao. All three levels are
                // allocated up front, so no assignment below meets a null.
                var filtroCartao = new LiquidacaoCartaoPagar() { Parcela = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() } };
                var filtroCartaoDe = new LiquidacaoCartaoPagar() { Parcela = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() } };
                var filtroCartaoAte = new LiquidacaoCartaoPagar() { Parcela = new ParcelaCartaoPagar() { Cartao = new CartaoPagar() } };

                // Cheque settlement filters need only two levels, because the cheque itself holds
                // Fornecedor, Filial and Emissao.
                var filtroCheque = new LiquidacaoChequePagar() { Cheque = new ChequePagar() };
                var filtroChequeDe = new LiquidacaoChequePagar() { Cheque = new ChequePagar() };
                var filtroChequeAte = new LiquidacaoChequePagar() { Cheque = new ChequePagar() };

                // filtro is read in two stages: its Titulo, and that title's Fatura, feed the
                // inner Parcela or Cheque, while its own settlement fields are copied afterwards.
                if (filtro != null)
                {
                    if (filtro.Titulo != null)
                    {
                        if (filtro.Titulo.Fatura != null)
                        {
                            filtroCartao.Parcela.Cartao.Fornecedor = filtro.Titulo.Fatura.Fornecedor;
                            filtroCartao.Parcela.Cartao.Filial = filtro.Titulo.Fatura.Filial;

                            filtroCheque.Cheque.Fornecedor = filtro.Titulo.Fatura.Fornecedor;
                            filtroCheque.Cheque.Filial = filtro.Titulo.Fatura.Filial;
                        }

                        filtroCartao.Parcela.Codigo = filtro.Titulo.Codigo;
                        filtroCartao.Parcela.ContaAnalitica = filtro.Titulo.ContaAnalitica;
                        filtroCartao.Parcela.Categoria = filtro.Titulo.Categoria;
                        filtroCartao.Parcela.Subcategoria = filtro.Titulo.Subcategoria;


                        filtroCheque.Cheque.Codigo = filtro.Titulo.Codigo;
                        filtroCheque.Cheque.ContaAnalitica = filtro.Titulo.ContaAnalitica;
                        filtroCheque.Cheque.Categoria = filtro.Titulo.Categoria;
                        filtroCheque.Cheque.Subcategoria = filtro.Titulo.Subcategoria;
                    }

                    // The settlement-level fields are copied for both card and cheque even when
                    // filtro.Titulo is null.
                    filtroCartao.ContaLiquidacao = filtro.ContaLiquidacao;
                    filtroCartao.Observacoes = filtro.Observacoes;
                    filtroCartao.IndicaAbatimento = filtro.IndicaAbatimento;


                    filtroCheque.ContaLiquidacao = filtro.ContaLiquidacao;
                    filtroCheque.Observacoes = filtro.Observacoes;
                    filtroCheque.IndicaAbatimento = filtro.IndicaAbatimento;
                }

                // Title-level dates and amounts from filtroDe reach the inner objects only when
                // Titulo is present, while Valor and Data are always copied.
                if (filtroDe != null)
                {
                    if (filtroDe.Titulo != null)
                    {
                        if (filtroDe.Titulo.Fatura != null)
                        {
                            filtroCartaoDe.Parcela.Cartao.Emissao = filtroDe.Titulo.Fatura.Emissao;
                            filtroChequeDe.Cheque.Emissao = filtroDe.Titulo.Fatura.Emissao;
                        }
                        filtroCartaoDe.Parcela.Vencimento = filtroDe.Titulo.Vencimento;
                        filtroCartaoDe.Parcela.ValorOriginal = filtroDe.Titulo.ValorOriginal;
                        filtroCartaoDe.Parcela.ValorEmAberto = filtroDe.Titulo.ValorEmAberto;
                        filtroCartaoDe.Parcela.ValorLiquidado = filtroDe.Titulo.ValorLiquidado;
                        filtroCartaoDe.Parcela.ValorAbatido = filtroDe.Titulo.ValorAbatido;


                        filtroChequeDe.Cheque.Vencimento = filtroDe.Titulo.Vencimento;
                        filtroChequeDe.Cheque.ValorOriginal = filtroDe.Titulo.ValorOriginal;
                        filtroChequeDe.Cheque.ValorEmAberto = filtroDe.Titulo.ValorEmAberto;
                        filtroChequeDe.Cheque.ValorLiquidado = filtroDe.Titulo.ValorLiquidado;
                        filtroChequeDe.Cheque.ValorAbatido = filtroDe.Titulo.ValorAbatido;
                    }
                    filtroCartaoDe.Valor = filtroDe.Valor;
                    filtroCartaoDe.Data = filtroDe.Data;


                    filtroChequeDe.Valor = filtroDe.Valor;
                    filtroChequeDe.Data = filtroDe.Data;
                }

                // filtroAte mirrors the filtroDe block into the Ate objects.
                if (filtroAte != null)
                {
                    if (filtroAte.Titulo != null)
                    {
                        if (filtroAte.Titulo.Fatura != null)
                        {
                            filtroCartaoAte.Parcela.Cartao.Emissao = filtroAte.Titulo.Fatura.Emissao;
                            filtroChequeAte.Cheque.Emissao = filtroAte.Titulo.Fatura.Emissao;
                        }
                        filtroCartaoAte.Parcela.Vencimento = filtroAte.Titulo.Vencimento;
                        filtroCartaoAte.Parcela.ValorOriginal = filtroAte.Titulo.ValorOriginal;
                        filtroCartaoAte.Parcela.ValorEmAberto = filtroAte.Titulo.ValorEmAberto;
                        filtroCartaoAte.Parcela.ValorLiquidado = filtroAte.Titulo.ValorLiquidado;
                        filtroCartaoAte.Parcela.ValorAbatido = filtroAte.Titulo.ValorAbatido;


                        filtroChequeAte.Cheque.Vencimento = filtroAte.Titulo.Vencimento;
                        filtroChequeAte.Cheque.ValorOriginal = filtroAte.Titulo.ValorOriginal;
                        filtroChequeAte.Cheque.ValorEmAberto = filtroAte.Titulo.ValorEmAberto;
                        filtroChequeAte.Cheque.ValorLiquidado = filtroAte.Titulo.ValorLiquidado;
                        filtroChequeAte.Cheque.ValorAbatido = filtroAte.Titulo.ValorAbatido;
                    }
                    filtroCartaoAte.Valor = filtroAte.Valor;
                    filtroCartaoAte.Data = filtroAte.Data;


                    filtroChequeAte.Valor = filtroAte.Valor;
                    filtroChequeAte.Data = filtroAte.Data;
                }
                #endregion

                #region GetAll
                // Settlements are reached through nested properties of these business objects:
                // TituloPagar.LiquidacaoTituloPagar, ParcelaCartaoPagar.LiquidacaoCartaoPagar and
                // LiquidacaoChequePagar.
                var tituloPagarBiz = new biz.FaturaPagar() { Credentials = User.GetCredentials() };
                var cartaoPagarBiz = new biz.CartaoPagar() { Credentials = User.GetCredentials() };
                var chequePagarBiz = new biz.ChequePagar() { Credentials = User.GetCredentials() };

                // Title settlements are queried with the filters as posted, and the card and
                // cheque queries use the translated ones. Each record pairs fields of the parent
                // document, read through a.Titulo and a.Titulo.Fatura, with the settlement's own
                // Tipo, Data and Valor in TP, LQ and VL. Tipo passes through ReplaceFromEnum.
                var registroLista = tituloPagarBiz.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro, filtroDe, filtroAte)
                    .Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Titulo.Codigo,
                        Name = a.Titulo.Nome,
                        TS = "Título a Pagar",
                        Fornecedor = a.Titulo.Fatura.Fornecedor,
                        Filial = a.Titulo.Fatura.Filial,
                        EM = a.Titulo.Fatura.Emissao,
                        CPT = a.Titulo.Competencia.Inicio,
                        VC = a.Titulo.Vencimento,
                        RACC = a.Titulo.RateioCentroCusto,
                        CF1 = a.Titulo.Categoria,
                        CF2 = a.Titulo.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    }).ToList();
                // Card settlements read their parent fields through a.Parcela and
                // a.Parcela.Cartao, and CPT takes the card's Emissao.
                registroLista.AddRange(
                    cartaoPagarBiz.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtroCartao, filtroCartaoDe, filtroCartaoAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Parcela.Codigo,
                        Name = a.Parcela.Nome,
                        TS = "Parcela de Cartão a Pagar",
                        Fornecedor = a.Parcela.Cartao.Fornecedor,
                        Filial = a.Parcela.Cartao.Filial,
                        EM = a.Parcela.Cartao.Emissao,
                        CPT = a.Parcela.Cartao.Emissao,
                        VC = a.Parcela.Vencimento,
                        RACC = a.Parcela.RateioCentroCusto,
                        CF1 = a.Parcela.Categoria,
                        CF2 = a.Parcela.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    })
                );
                // Cheque settlements take their parent fields from a.Cheque. The property list and
                // order match the two projections above, so AddRange accepts them.
                registroLista.AddRange(
                    chequePagarBiz.LiquidacaoChequePagar.GetAll(filtroCheque, filtroChequeDe, filtroChequeAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Cheque.Codigo,
                        Name = a.Cheque.Nome,
                        TS = "Cheque a Pagar",
                        Fornecedor = a.Cheque.Fornecedor,
                        Filial = a.Cheque.Filial,
                        EM = a.Cheque.Emissao,
                        CPT = a.Cheque.Emissao,
                        VC = a.Cheque.Vencimento,
                        RACC = a.Cheque.RateioCentroCusto,
                        CF1 = a.Cheque.Categoria,
                        CF2 = a.Cheque.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    })
                );


                jsonResponse.Data = registroLista;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count is the total number of settlements across the three sources.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", registroLista.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            var json = jsonResponse.JsonSerialize();
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
            #endregion
        }
        #endregion

        #region Receber
        /// <summary>
        /// Receivable counterpart of GetAllContaPagar. It uses the same three kinds of source
        /// (FaturaReceber titles, CartaoReceber installments and ChequeReceber cheques) and the
        /// same filter translation, with Cliente in place of Fornecedor. Here CPT is unwrapped with
        /// .Value for every source, so all three projections carry a non-nullable date.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaReceber(TituloReceber filtro, TituloReceber filtroDe, TituloReceber filtroAte)
        {
            #region JsonResponse
            var jsonResponse = new JsonResponse();

            try
            {
                var time = DateTime.Now;

                #region Filters
                // Card filters again get a non-null Cartao, so Cliente, Filial and Emissao can be
                // assigned to it directly.
                var filtroCartao = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() };
                var filtroCartaoDe = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() };
                var filtroCartaoAte = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() };

                var filtroCheque = new ChequeReceber();
                var filtroChequeDe = new ChequeReceber();
                var filtroChequeAte = new ChequeReceber();

                if (filtro != null)
                {
                    // Cliente and Filial come only from Fatura; without Fatura they stay unset for
                    // cards and cheques.
                    if (filtro.Fatura != null)
                    {
                        filtroCartao.Cartao.Cliente = filtro.Fatura.Cliente;
                        filtroCartao.Cartao.Filial = filtro.Fatura.Filial;

                        filtroCheque.Cliente = filtro.Fatura.Cliente;
                        filtroCheque.Filial = filtro.Fatura.Filial;
                    }

                    filtroCartao.Codigo = filtro.Codigo;
                    filtroCartao.ContaAnalitica = filtro.ContaAnalitica;
                    filtroCartao.Categoria = filtro.Categoria;
                    filtroCartao.Subcategoria = filtro.Subcategoria;


                    filtroCheque.Codigo = filtro.Codigo;
                    filtroCheque.ContaAnalitica = filtro.ContaAnalitica;
                    filtroCheque.Categoria = filtro.Categoria;
                    filtroCheque.Subcategoria = filtro.Subcategoria;
                }

                // The date and amount fields of filtroDe are copied to both De objects, with card
                // emission going onto Cartao and cheque emission onto the cheque.
                if (filtroDe != null)
                {
                    if (filtroDe.Fatura != null)
                    {
                        filtroCartaoDe.Cartao.Emissao = filtroDe.Fatura.Emissao;
                        filtroChequeDe.Emissao = filtroDe.Fatura.Emissao;
                    }
                    filtroCartaoDe.Vencimento = filtroDe.Vencimento;
                    filtroCartaoDe.ValorOriginal = filtroDe.ValorOriginal;
                    filtroCartaoDe.ValorEmAberto = filtroDe.ValorEmAberto;
                    filtroCartaoDe.ValorLiquidado = filtroDe.ValorLiquidado;
                    filtroCartaoDe.ValorAbatido = filtroDe.ValorAbatido;


                    filtroChequeDe.Vencimento = filtroDe.Vencimento;
                    filtroChequeDe.ValorOriginal = filtroDe.ValorOriginal;
                    filtroChequeDe.ValorEmAberto = filtroDe.ValorEmAberto;
                    filtroChequeDe.ValorLiquidado = filtroDe.ValorLiquidado;
                    filtroChequeDe.ValorAbatido = filtroDe.ValorAbatido;
                }

                // The same copy for filtroAte into the Ate objects.
                if (filtroAte != null)
                {
                    if (filtroAte.Fatura != null)
                    {
                        filtroCartaoAte.Cartao.Emissao = filtroAte.Fatura.Emissao;
                        filtroChequeAte.Emissao = filtroAte.Fatura.Emissao;
                    }
                    filtroCartaoAte.Vencimento = filtroAte.Vencimento;
                    filtroCartaoAte.ValorOriginal = filtroAte.ValorOriginal;
                    filtroCartaoAte.ValorEmAberto = filtroAte.ValorEmAberto;
                    filtroCartaoAte.ValorLiquidado = filtroAte.ValorLiquidado;
                    filtroCartaoAte.ValorAbatido = filtroAte.ValorAbatido;


                    filtroChequeAte.Vencimento = filtroAte.Vencimento;
                    filtroChequeAte.ValorOriginal = filtroAte.ValorOriginal;
                    filtroChequeAte.ValorEmAberto = filtroAte.ValorEmAberto;
                    filtroChequeAte.ValorLiquidado = filtroAte.ValorLiquidado;
                    filtroChequeAte.ValorAbatido = filtroAte.ValorAbatido;
                }
                #endregion

                #region GetAll
                var tituloReceberBiz = new biz.FaturaReceber() { Credentials = User.GetCredentials() };
                var cartaoReceberBiz = new biz.CartaoReceber() { Credentials = User.GetCredentials() };
                var chequeReceberBiz = new biz.ChequeReceber() { Credentials = User.GetCredentials() };

                // For titles, CPT is Competencia.Inicio.Value. A title with no Inicio throws
                // InvalidOperationException, which the catch turns into a Falha response for the
                // whole list.
                var registroLista = tituloReceberBiz.TituloReceber.GetAll(null, filtro, filtroDe, filtroAte)
                    .Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Título a Receber",
                        Cliente = a.Fatura.Cliente,
                        Filial = a.Fatura.Filial,
                        EM = a.Fatura.Emissao,
                        CPT = a.Competencia.Inicio.Value,
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    }).ToList();
                // For card installments, CPT is derived as the first day of the card's emission
                // month. An emission on day 17 has 16 days subtracted and lands on day 1 of that
                // month, keeping its time of day. Emissao.Value throws when the emission is null,
                // which fails the whole request.
                registroLista.AddRange(
                    cartaoReceberBiz.ParcelaCartaoReceber.GetAll(null, filtroCartao, filtroCartaoDe, filtroCartaoAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Parcela de Cartão a Receber",
                        Cliente = a.Cartao.Cliente,
                        Filial = a.Cartao.Filial,
                        EM = a.Cartao.Emissao,
                        CPT = a.Cartao.Emissao.Value.AddDays(-(a.Cartao.Emissao.Value.Day - 1)),
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    })
                );
                // Cheques use the same first-of-month derivation on their own Emissao; an emission
                // already on day 1 has 0 days subtracted and is unchanged.
                registroLista.AddRange(
                    chequeReceberBiz.GetAll(null, filtroCheque, filtroChequeDe, filtroChequeAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Codigo,
                        Name = a.Nome,
                        TS = "Cheque a Receber",
                        Cliente = a.Cliente,
                        Filial = a.Filial,
                        EM = a.Emissao,
                        CPT = a.Emissao.Value.AddDays(-(a.Emissao.Value.Day - 1)),
                        VC = a.Vencimento,
                        RACC = a.RateioCentroCusto,
                        CF1 = a.Categoria,
                        CF2 = a.Subcategoria,
                        ValorOriginal = a.ValorOriginal,
                        ValorEmAberto = a.ValorEmAberto,
                        ValorLiquidado = a.ValorLiquidado,
                        ValorAbatido = a.ValorAbatido
                    })
                );

                jsonResponse.Data = registroLista;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Count() here is the LINQ extension over the list and gives the same total as the
                // Count property.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", registroLista.Count(), (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            var json = jsonResponse.JsonSerialize();
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
            #endregion
        }

        /// <summary>
        /// Receivable settlements from titles, card installments and cheques, merged into one list.
        /// The filters are translated as in the payable settlement list, with Cliente in place of
        /// Fornecedor.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoReceber(LiquidacaoTituloReceber filtro, LiquidacaoTituloReceber filtroDe, LiquidacaoTituloReceber filtroAte)
        {
            #region JsonResponse
            var jsonResponse = new JsonResponse();

            try
            {
                var time = DateTime.Now;

                #region Filters
                // Three-level card filters and two-level cheque filters are allocated before any
                // field is copied into them.
                var filtroCartao = new LiquidacaoCartaoReceber() { Parcela = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() } };
                var filtroCartaoDe = new LiquidacaoCartaoReceber() { Parcela = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() } };
                var filtroCartaoAte = new LiquidacaoCartaoReceber() { Parcela = new ParcelaCartaoReceber() { Cartao = new CartaoReceber() } };

                var filtroCheque = new LiquidacaoChequeReceber() { Cheque = new ChequeReceber() };
                var filtroChequeDe = new LiquidacaoChequeReceber() { Cheque = new ChequeReceber() };
                var filtroChequeAte = new LiquidacaoChequeReceber() { Cheque = new ChequeReceber() };

                // Title-derived fields reach the inner Parcela or Cheque only when filtro.Titulo
                // is posted, and Cliente and Filial only when that title also has a Fatura.
                if (filtro != null)
                {
                    if (filtro.Titulo != null)
                    {
                        if (filtro.Titulo.Fatura != null)
                        {
                            filtroCartao.Parcela.Cartao.Cliente = filtro.Titulo.Fatura.Cliente;
                            filtroCartao.Parcela.Cartao.Filial = filtro.Titulo.Fatura.Filial;

                            filtroCheque.Cheque.Cliente = filtro.Titulo.Fatura.Cliente;
                            filtroCheque.Cheque.Filial = filtro.Titulo.Fatura.Filial;
                        }

                        filtroCartao.Parcela.Codigo = filtro.Titulo.Codigo;
                        filtroCartao.Parcela.ContaAnalitica = filtro.Titulo.ContaAnalitica;
                        filtroCartao.Parcela.Categoria = filtro.Titulo.Categoria;
                        filtroCartao.Parcela.Subcategoria = filtro.Titulo.Subcategoria;


                        filtroCheque.Cheque.Codigo = filtro.Titulo.Codigo;
                        filtroCheque.Cheque.ContaAnalitica = filtro.Titulo.ContaAnalitica;
                        filtroCheque.Cheque.Categoria = filtro.Titulo.Categoria;
                        filtroCheque.Cheque.Subcategoria = filtro.Titulo.Subcategoria;
                    }

                    // These settlement-level fields are copied whenever filtro itself is present.
                    filtroCartao.ContaLiquidacao = filtro.ContaLiquidacao;
                    filtroCartao.Observacoes = filtro.Observacoes;
                    filtroCartao.IndicaAbatimento = filtro.IndicaAbatimento;


                    filtroCheque.ContaLiquidacao = filtro.ContaLiquidacao;
                    filtroCheque.Observacoes = filtro.Observacoes;
                    filtroCheque.IndicaAbatimento = filtro.IndicaAbatimento;
                }

                // Valor and Data are settlement fields, so they are copied from filtroDe even
                // without Titulo.
                if (filtroDe != null)
                {
                    if (filtroDe.Titulo != null)
                    {
                        if (filtroDe.Titulo.Fatura != null)
                        {
                            filtroCartaoDe.Parcela.Cartao.Emissao = filtroDe.Titulo.Fatura.Emissao;
                            filtroChequeDe.Cheque.Emissao = filtroDe.Titulo.Fatura.Emissao;
                        }
                        filtroCartaoDe.Parcela.Vencimento = filtroDe.Titulo.Vencimento;
                        filtroCartaoDe.Parcela.ValorOriginal = filtroDe.Titulo.ValorOriginal;
                        filtroCartaoDe.Parcela.ValorEmAberto = filtroDe.Titulo.ValorEmAberto;
                        filtroCartaoDe.Parcela.ValorLiquidado = filtroDe.Titulo.ValorLiquidado;
                        filtroCartaoDe.Parcela.ValorAbatido = filtroDe.Titulo.ValorAbatido;


                        filtroChequeDe.Cheque.Vencimento = filtroDe.Titulo.Vencimento;
                        filtroChequeDe.Cheque.ValorOriginal = filtroDe.Titulo.ValorOriginal;
                        filtroChequeDe.Cheque.ValorEmAberto = filtroDe.Titulo.ValorEmAberto;
                        filtroChequeDe.Cheque.ValorLiquidado = filtroDe.Titulo.ValorLiquidado;
                        filtroChequeDe.Cheque.ValorAbatido = filtroDe.Titulo.ValorAbatido;
                    }
                    filtroCartaoDe.Valor = filtroDe.Valor;
                    filtroCartaoDe.Data = filtroDe.Data;


                    filtroChequeDe.Valor = filtroDe.Valor;
                    filtroChequeDe.Data = filtroDe.Data;
                }

                // filtroAte follows the same rules as filtroDe.
                if (filtroAte != null)
                {
                    if (filtroAte.Titulo != null)
                    {
                        if (filtroAte.Titulo.Fatura != null)
                        {
                            filtroCartaoAte.Parcela.Cartao.Emissao = filtroAte.Titulo.Fatura.Emissao;
                            filtroChequeAte.Cheque.Emissao = filtroAte.Titulo.Fatura.Emissao;
                        }
                        filtroCartaoAte.Parcela.Vencimento = filtroAte.Titulo.Vencimento;
                        filtroCartaoAte.Parcela.ValorOriginal = filtroAte.Titulo.ValorOriginal;
                        filtroCartaoAte.Parcela.ValorEmAberto = filtroAte.Titulo.ValorEmAberto;
                        filtroCartaoAte.Parcela.ValorLiquidado = filtroAte.Titulo.ValorLiquidado;
                        filtroCartaoAte.Parcela.ValorAbatido = filtroAte.Titulo.ValorAbatido;


                        filtroChequeAte.Cheque.Vencimento = filtroAte.Titulo.Vencimento;
                        filtroChequeAte.Cheque.ValorOriginal = filtroAte.Titulo.ValorOriginal;
                        filtroChequeAte.Cheque.ValorEmAberto = filtroAte.Titulo.ValorEmAberto;
                        filtroChequeAte.Cheque.ValorLiquidado = filtroAte.Titulo.ValorLiquidado;
                        filtroChequeAte.Cheque.ValorAbatido = filtroAte.Titulo.ValorAbatido;
                    }
                    filtroCartaoAte.Valor = filtroAte.Valor;
                    filtroCartaoAte.Data = filtroAte.Data;


                    filtroChequeAte.Valor = filtroAte.Valor;
                    filtroChequeAte.Data = filtroAte.Data;
                }
                #endregion

                #region GetAll
                // Each source's business object carries its own assignment of the credentials.
                var tituloReceberBiz = new biz.FaturaReceber() { Credentials = User.GetCredentials() };
                var cartaoReceberBiz = new biz.CartaoReceber() { Credentials = User.GetCredentials() };
                var chequeReceberBiz = new biz.ChequeReceber() { Credentials = User.GetCredentials() };
                var movimentacaoContaBiz = new biz.MovimentacaoConta() { Credentials = User.GetCredentials() };

                // CPT is Competencia.Inicio for titles and the raw Emissao for cards and cheques,
                // with no first-of-month shift. The three values must be of one type for the
                // projections to merge into one list.
                var registroLista = tituloReceberBiz.TituloReceber.LiquidacaoTituloReceber.GetAll(filtro, filtroDe, filtroAte)
                    .Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Titulo.Codigo,
                        Name = a.Titulo.Nome,
                        TS = "Título a Receber",
                        Cliente = a.Titulo.Fatura.Cliente,
                        Filial = a.Titulo.Fatura.Filial,
                        EM = a.Titulo.Fatura.Emissao,
                        CPT = a.Titulo.Competencia.Inicio,
                        VC = a.Titulo.Vencimento,
                        RACC = a.Titulo.RateioCentroCusto,
                        CF1 = a.Titulo.Categoria,
                        CF2 = a.Titulo.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    }).ToList();
                // Card settlements draw Cliente, Filial and the dates from a.Parcela.Cartao and
                // a.Parcela, while TP, LQ and VL describe the settlement itself.
                registroLista.AddRange(
                    cartaoReceberBiz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtroCartao, filtroCartaoDe, filtroCartaoAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Parcela.Codigo,
                        Name = a.Parcela.Nome,
                        TS = "Parcela de Cartão a Receber",
                        Cliente = a.Parcela.Cartao.Cliente,
                        Filial = a.Parcela.Cartao.Filial,
                        EM = a.Parcela.Cartao.Emissao,
                        CPT = a.Parcela.Cartao.Emissao,
                        VC = a.Parcela.Vencimento,
                        RACC = a.Parcela.RateioCentroCusto,
                        CF1 = a.Parcela.Categoria,
                        CF2 = a.Parcela.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    })
                );
                // Cheque settlements complete the list, so the order is titles, then cards, then
                // cheques.
                registroLista.AddRange(
                    chequeReceberBiz.LiquidacaoChequeReceber.GetAll(filtroCheque, filtroChequeDe, filtroChequeAte).Select(a => new
                    {
                        ID = a.ID,
                        CT = a.Cheque.Codigo,
                        Name = a.Cheque.Nome,
                        TS = "Cheque a Receber",
                        Cliente = a.Cheque.Cliente,
                        Filial = a.Cheque.Filial,
                        EM = a.Cheque.Emissao,
                        CPT = a.Cheque.Emissao,
                        VC = a.Cheque.Vencimento,
                        RACC = a.Cheque.RateioCentroCusto,
                        CF1 = a.Cheque.Categoria,
                        CF2 = a.Cheque.Subcategoria,
                        TP = a.Tipo.ReplaceFromEnum(),
                        LQ = a.Data,
                        VL = a.Valor
                    })
                );

                jsonResponse.Data = registroLista;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Total across the three sources; the elapsed time includes building the filters
                // and running all three queries.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", registroLista.Count, (DateTime.Now - time).TotalSeconds);
                #endregion
            }
            catch (Exception ex)
            {
                // As in the other endpoints, any failure in the queries or the projections yields
                // Falha with the exception text.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            #region JsonResponseHit
            // Serialized with JsonSerialize, like the other list endpoints.
            var json = jsonResponse.JsonSerialize();
            return new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            #endregion
            #endregion
        }
        #endregion
        #endregion
    }
}
