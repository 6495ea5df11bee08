 /*
  * Serves JSON lookup lists. Each action takes a chaves string, an optional filter entity, a sort
  * expression and nullable skip/take values, passes them to a matching ralmelio.biz object, and
  * wraps the result or the caught exception in a JsonResponse. Missing skip becomes 0. Missing
  * take becomes 10, or 20 for the tax-situation and tax-classification lookups. Several actions
  * write fixed values into the filter before querying, so one biz query can serve many lists.
  * Examples are Empresa rows flagged as supplier, carrier, customer, representative, branch or
  * store, and CategoriaFinanceira rows of a given Tipo. The controller keeps no state between
  * requests; actions that query build their biz object inside the call.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// AuthorizeAttribute at class level covers every action below, so MVC rejects a request
    /// without an authenticated user before any action body runs. The actions that read this.User
    /// to fetch credentials can therefore count on an authenticated principal being present.
    /// </summary>
    [Authorize]
    public class _LookupController : Controller
    {
        #region Cadastros

        /// <summary>
        /// Returns a page of Marca records as JSON. Nearly every action in this class follows the
        /// same shape. It creates a JsonResponse, runs one biz query inside try, and on success
        /// stores the result in Data with status Êxito. On any exception it records Falha, the
        /// message and the exception object. It then serializes the response outside the try and
        /// returns it as raw application/json content.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllMarca(string chaves, ralmelio.entities.Marca filtro, String sortExpression, Int32? skip, Int32? take)
        {
            // The response object is created before the try so that the success path and the catch
            // path both fill the same instance, and the serialization step after the block always
            // has an object to write.
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                // A new biz.Marca is built for each request and nothing is reused across calls. No
                // Credentials are assigned here, unlike the TipoPedidoAtacado and
                // CategoriaFinanceira lookups further down, which give the biz object
                // this.User.GetCredentials().
                var biz = new ralmelio.biz.Marca();
                // skip and take are nullable so a post may omit them. For example, {skip:null,
                // take:null} calls GetAll(chaves, null, sort, 0, 10), and {skip:20, take:null}
                // calls it with 20 and 10. ToDefault is an extension method from the Helper
                // namespace, so invoking it on a null sortExpression is a static call and does not
                // throw at this call site by itself.
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                // Data and Status are set only after GetAll returns. An exception inside GetAll
                // skips both lines, so in the failure response Data keeps whatever value a fresh
                // JsonResponse starts with.
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                // On failure the caller receives Falha together with ex.Message. The exception
                // object itself is also stored on the response, so how JsonSerialize treats the
                // Exception property decides how much of the failure detail is written into the
                // JSON body.
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            // Serialization sits after the try/catch. An exception thrown while serializing Data,
            // for example by a property getter on a returned entity, is not turned into a Falha
            // response; it propagates to the MVC pipeline instead.
            jsonOutput = result.JsonSerialize();
            // The ContentResult sets no status code, so success and Falha responses both go out as
            // HTTP 200. Clients must read the Status field in the body to tell them apart. The
            // body is the already serialized string, so Controller.Json settings play no part.
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages TipoProduto records. It uses the same defaults as the Marca lookup, "Nome" handed
        /// to ToDefault and a page of ten, and the same envelope, so a change to the shared
        /// response shape must be repeated here.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTipoProduto(string chaves, ralmelio.entities.TipoProduto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.TipoProduto();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Colecao lookup built exactly like the TipoProduto action; only the biz type,
        /// biz.Colecao, and so the returned entity, change.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllColecao(string chaves, ralmelio.entities.Colecao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Colecao();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages PlanoAbastecimento records. The model-bound filtro is passed to GetAll as its
        /// second argument, so filter fields posted in the request body take part in the query
        /// alongside chaves.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllPlanoAbastecimento(string chaves, ralmelio.entities.PlanoAbastecimento filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.PlanoAbastecimento();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns Grade records with their Posicao lists filled in. After the paged Grade query,
        /// one further Posicao query runs per returned Grade. With the default take of 10, a single
        /// request can make up to 11 biz calls: one for the Grades and up to ten for their
        /// positions.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrade(string chaves, ralmelio.entities.Grade filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Grade();
                // The Grade query receives the posted filtro as well as chaves, so filter fields
                // from the request narrow which Grades get their positions loaded.
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                // Guards the enrichment loop. A null result skips it and Data becomes null, and an
                // empty result skips it and is returned as is. Count() is the LINQ extension, so
                // on a sequence that has no stored count it walks the items once before the
                // foreach walks them again.
                if (query != null && query.Count() > 0)
                {
                    foreach (var item in query)
                    {
                        // The inner filter is a Posicao whose Grade carries only the current
                        // item's ID; for a Grade with ID g, biz.Posicao.GetAll is asked for
                        // positions tied to g. No chaves, sort, skip or take are passed to this
                        // inner call.
                        var filtroInterno = new ralmelio.entities.Posicao()
                        {
                            Grade = new entities.Grade()
                            {
                                ID = item.ID
                            }
                        };
                        // Assigning Posicoes changes the same item objects that are later
                        // serialized as Data. The position query goes through the Grade biz
                        // object's own Posicao member rather than a separately created biz
                        // instance.
                        item.Posicoes = biz.Posicao.GetAll(filtroInterno);
                    }
                }
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages TipoGrade records. The literal true sits in the second argument position of
        /// GetAll, the same slot GetAllSerie fills with its ativo variable. Sort and paging follow
        /// the common "Nome", 0 and 10 defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTipoGrade(string chaves, ralmelio.entities.TipoGrade filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;

            try
            {
                var biz = new ralmelio.biz.TipoGrade();
                var query = biz.GetAll(chaves, true, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// The action name, and therefore the name a client posts to, is GrupoFiscalOperacao
        /// without the GetAll prefix the other lookups use, because no ActionName attribute changes
        /// it. The posted filtro is forwarded to GetAll with the usual paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GrupoFiscalOperacao(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.GrupoFiscalOperacao();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Composicao lookup on the common pattern: chaves and the ToDefault("Nome") sort go to
        /// GetAll with offset 0 and a page of ten unless the request supplies skip and take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllComposicao(string chaves, ralmelio.entities.Composicao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Composicao();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages records through biz.ComposicaoImposto.GetAll, using the five-argument form shared
        /// with most Nome-sorted lookups in this region.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllComposicaoImposto(string chaves, ralmelio.entities.ComposticaoImposto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ComposicaoImposto();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages biz.Competencia records. Like the Composicao action, it sends chaves, null, the
        /// ToDefault("Nome") sort and the paging values to GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCompetencia(string chaves, ralmelio.entities.Composicao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Competencia();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Linha lookup. A request without skip or take gets the first block from offset 0 with
        /// take 10, sorted by the ToDefault result for "Nome".
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLinha(string chaves, ralmelio.entities.Linha filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Linha();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Grupo lookup using the common five-argument GetAll call and the shared success and Falha
        /// handling.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrupo(string chaves, ralmelio.entities.Grupo filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Grupo();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Queries biz.TipoVariante. The literal true goes in the second argument position, as in
        /// the TipoGrade lookup, followed by the ToDefault("Nome") sort and the paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTipoVarianteBasica(string chaves, ralmelio.entities.TipoVariante filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.TipoVariante();
                var query = biz.GetAll(chaves, true, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Empresa lookup that forwards the posted filtro untouched. The Fornecedor,
        /// Transportadora, Cliente, Representante, Filial and Loja actions below make the same biz
        /// call but first force a role flag on the filter.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllEmpresa(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// SerieNF lookup with a different GetAll argument order: chaves, an ativo value, null in
        /// the third position, then skip, take, and the filter last.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSerie(string chaves, ralmelio.entities.SerieNF filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.SerieNF();
                // A missing filtro is replaced by an empty SerieNF, so GetAll always receives an
                // object in its last argument rather than null.
                if (filtro == null)
                {
                    filtro = new entities.SerieNF();
                }
                // ativo is fixed to true on every call of this action, and no request value can
                // change it.
                var ativo = true;
                var query = biz.GetAll(chaves, ativo, null, skip ?? 0, take ?? 10, filtro);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// EspecieSerie lookup calling GetAll with chaves, a fixed true, null in the third
        /// position, and the defaulted skip and take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllEspecieSerie(string chaves, ralmelio.entities.EspecieSerie filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.EspecieSerie();
                if (filtro == null)
                {
                    filtro = new entities.EspecieSerie();
                }
                var ativo = true;
                var query = biz.GetAll(chaves, ativo, null, skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Empresa lookup limited by IndicaFornecedor = true. The flag is written after the null
        /// check, so it overrides any IndicaFornecedor value the client posted. The client's other
        /// filter fields still reach GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFornecedor(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                // Model binding may leave filtro null when the request carries none of its fields.
                // The empty Empresa created here gives the flag assignment an object to write to.
                // Without it, the next line would throw and the action would answer Falha.
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaFornecedor = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Same Empresa query as GetAllFornecedor, but the forced flag is IndicaTransportadora; any
        /// posted value for that flag is replaced by true before GetAll runs.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTransportadora(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaTransportadora = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Empresa rows with IndicaCliente forced to true. The null check and the overwrite follow
        /// the same order as the supplier lookup, so the flag always reaches GetAll as true.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCliente(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaCliente = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Representative variant of the Empresa lookup: IndicaRepresentante is set to true on the
        /// posted or newly created filter before querying.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllRepresentante(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaRepresentante = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Empresa lookup with IndicaFilial forced to true. It differs from GetAllLoja below only
        /// in that it sets no nested Filial flag.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFilial(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaFilial = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Narrows on two levels. IndicaFilial is set on the Empresa and IndicaLoja on its nested
        /// Filial, so GetAll receives a filter that carries both flags as true, whatever the
        /// request sent for them.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLoja(string chaves, ralmelio.entities.Empresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Empresa();
                if (filtro == null)
                {
                    filtro = new entities.Empresa();
                }
                filtro.IndicaFilial = true;
                // filtro.Filial can be null even when filtro itself was bound, so it is created
                // here before IndicaLoja is written. Without this line the next assignment would
                // throw a NullReferenceException and the response would be Falha.
                if (filtro.Filial == null) { filtro.Filial = new ralmelio.entities.Filial(); }
                filtro.Filial.IndicaLoja = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Unidade lookup with the shared five-argument GetAll call, offset 0 and page size 10 as
        /// defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllUnidade(string chaves, ralmelio.entities.Unidade filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Unidade();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages GrupoFiscalProduto records through the same GetAll shape and error envelope as the
        /// other Nome-sorted lists.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrupoFiscalProduto(string chaves, ralmelio.entities.GrupoFiscalProduto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.GrupoFiscalProduto();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Imposto's GetAll takes one more argument than most lookups here: after chaves come two
        /// null arguments, then the ToDefault("Nome") sort, skip and take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllImposto(string chaves, ralmelio.entities.Imposto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Imposto();
                var query = biz.GetAll(chaves, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// GrupoComposicaoImposto lookup that passes the posted filtro into GetAll, so bound filter
        /// fields narrow the list together with chaves.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrupoComposicaoImposto(string chaves, ralmelio.entities.GrupoComposicaoImposto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// NCM lookup built on the common pattern; an omitted take gives a page of ten starting at
        /// skip, or at 0 when skip is omitted too.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllNCM(string chaves, ralmelio.entities.NCM filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.NCM();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// OrigemTributo lookup with the shared defaults and the same Falha handling as the rest of
        /// the region.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllOrigemTributo(string chaves, ralmelio.entities.OrigemTributo filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.OrigemTributo();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Reads from biz.ClassificacaoTributariaIBSCBS through GetDistinct. It passes the full set
        /// of filters: filtro, the filtroDe and filtroAte pair, and the filtroEm list. The sort
        /// passed to ToDefault is "Codigo", and the default page size is 20 instead of 10.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSituacaoTributariaIBSCBS(
            string chaves,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtro,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte,
            List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm,
            String sortExpression,
            Int32? skip,
            Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();
                // With take omitted, take ?? 20 yields 20. A request with skip=40 and no take asks
                // GetDistinct for offset 40 and 20 items, and a request with neither asks for
                // offset 0 and 20.
                var query = biz.GetDistinct(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 20);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same inputs as the previous action and uses the same biz type, but calls
        /// GetAll instead of GetDistinct. The client picks between the two results by the action it
        /// posts to.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllClassificacaoTributariaIBSCBS(
            string chaves,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtro,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe,
            ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte,
            List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm,
            String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 20);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// SituacaoTributaria lookup exposing all four filter inputs. Whatever the model binder
        /// produces for filtroEm, including null, is passed to GetAll unchanged, along with the
        /// "Codigo" sort and the page size of 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSituacaoTributaria(
            string chaves,
            ralmelio.entities.SituacaoTributaria filtro,
            ralmelio.entities.SituacaoTributaria filtroDe,
            ralmelio.entities.SituacaoTributaria filtroAte,
            List<ralmelio.entities.SituacaoTributaria> filtroEm,
            String sortExpression,
            Int32? skip,
            Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.SituacaoTributaria();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 20);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Same biz call as GetAllSituacaoTributaria, but the request cannot supply filtroDe,
        /// filtroAte or filtroEm: the range slots are null and the list is fixed in code.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSituacaoTributariaICMS(string chaves, ralmelio.entities.SituacaoTributaria filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.SituacaoTributaria();
                // Builds a two-item filtroEm list. Each item is a SituacaoTributaria carrying only
                // an Imposto ID taken from a fixed GUID literal, and these two entries are the
                // only list values GetAll receives. Changing which Imposto records this lookup is
                // tied to means editing these literals.
                var paraFiltro = new List<ralmelio.entities.SituacaoTributaria>() { new ralmelio.entities.SituacaoTributaria() { Imposto = new entities.Imposto { ID = new Guid("704C794D-CE1E-45BD-8990-F18E274DBD34") } }, new ralmelio.entities.SituacaoTributaria() { Imposto = new entities.Imposto { ID = new Guid("D087CF57-A9E1-4B6D-90ED-192CFF0F8A5D") } } };
                // The nulls fill the filtroDe and filtroAte positions. The posted filtro still
                // goes to GetAll alongside the fixed list, and the defaults are "Codigo" and a
                // page of 20.
                var query = biz.GetAll(chaves, filtro, null, null, paraFiltro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 20);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// SubstituicaoTributaria lookup that forwards the posted filtro, sorted by the
        /// ToDefault("Nome") result, with the usual paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSubstituicaoTributaria(string chaves, ralmelio.entities.SubstituicaoTributaria filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.SubstituicaoTributaria();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// TabelaPreco lookup using the five-argument GetAll form and the common 0 and 10 paging
        /// defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTabelaPreco(string chaves, ralmelio.entities.TabelaPreco filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.TabelaPreco();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Hands "Nome, Codigo" to ToDefault: a two-column sort written as one comma-separated
        /// string. If the biz layer applies it as an ordering clause, rows with equal Nome are
        /// ordered by Codigo.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllVarianteBasica(string chaves, ralmelio.entities.VarianteBasica filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.VarianteBasica();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome, Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Lookbook lookup that passes the posted filtro to GetAll, so filter fields bound from the
        /// request narrow the results.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLookbook(string chaves, ralmelio.entities.Lookbook filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Lookbook();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Look lookup on the common pattern, with the same envelope and paging defaults as the
        /// Lookbook action above.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLook(string chaves, ralmelio.entities.Look filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Look();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Produto.GetAll uses the eight-argument shape: chaves, filtro, then three nulls in the
        /// positions where the range-style lookups pass filtroDe, filtroAte and filtroEm, followed
        /// by sort, skip and take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllProduto(string chaves, ralmelio.entities.Produto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Produto();
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Contato lookup that forwards the posted filtro unchanged. The Consumidor, Vendedor and
        /// FornecedorAutonomo actions reuse this biz call with a forced flag.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContato(string chaves, ralmelio.entities.Contato filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Contato();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Contato lookup restricted to IndicaCliente = true. A null filtro is replaced by a new
        /// Contato, and the flag is then set on whichever object is in hand, so a posted
        /// IndicaCliente of false cannot widen the list.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllConsumidor(string chaves, ralmelio.entities.Contato filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Contato();
                if (filtro == null)
                {
                    filtro = new ralmelio.entities.Contato() { IndicaCliente = true };
                }
                filtro.IndicaCliente = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Contato rows with IndicaVendedor forced to true on the posted or newly created filter.
        /// The flag is written after the null check, so the request cannot switch it off.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllVendedor(string chaves, ralmelio.entities.Contato filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Contato();
                if (filtro == null)
                {
                    filtro = new entities.Contato();
                }
                filtro.IndicaVendedor = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Queries Contato, not Empresa, with IndicaFornecedor forced to true. The Empresa-based
        /// supplier list is GetAllFornecedor above.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFornecedorAutonomo(string chaves, ralmelio.entities.Contato filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Contato();
                if (filtro == null)
                {
                    filtro = new entities.Contato();
                }
                filtro.IndicaFornecedor = true;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// GrupoFiscalEmpresa lookup with the common GetAll shape and the defaults of "Nome",
        /// offset 0 and ten items.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrupoFiscalEmpresa(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.GrupoFiscalEmpresa();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// TipoCliente lookup on the shared pattern, returning the GetAll result as Data when no
        /// exception occurs.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTipoCliente(string chaves, ralmelio.entities.TipoCliente filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.TipoCliente();
                var query = biz.GetAll(chaves, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CondicaoPagamento lookup using the eight-argument GetAll. The posted filtro goes in
        /// second position and nulls fill the next three slots, with no forced Mercado.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCondicaoPagamento(string chaves, ralmelio.entities.CondicaoPagamento filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento();
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// filtro ?? new keeps the client's filter or starts an empty one. Mercado is then
        /// overwritten with Mercado.Atacado, so GetAll always receives that value whatever the
        /// request sent.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCondicaoPagamentoAtacado(string chaves, ralmelio.entities.CondicaoPagamento filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento();
                filtro = filtro ?? new entities.CondicaoPagamento();
                filtro.Mercado = entities.Mercado.Atacado;
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Twin of the Atacado action, with Mercado forced to Mercado.Varejo before the same
        /// eight-argument GetAll call.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCondicaoPagamentoVarejo(string chaves, ralmelio.entities.CondicaoPagamento filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento();
                filtro = filtro ?? new entities.CondicaoPagamento();
                filtro.Mercado = entities.Mercado.Varejo;
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Estado.GetAll is called with only chaves and filtro. The ordering and number of rows
        /// returned come entirely from that two-argument form in biz.Estado.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllEstado(string chaves, ralmelio.entities.Estado filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Estado();
                var query = biz.GetAll(chaves, filtro);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Gives the biz object Credentials from this.User.GetCredentials() through an object
        /// initializer before querying. [Authorize] on the class ensures an authenticated User when
        /// this runs. The query itself uses the eight-argument GetAll shape.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTipoPedidoAtacado(string chaves, ralmelio.entities.TipoPedidoAtacado filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.TipoPedidoAtacado() { Credentials = this.User.GetCredentials() };
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Banco lookup that forwards the posted filtro, with "Nome" handed to ToDefault and the
        /// usual paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBanco(string chaves, ralmelio.entities.Banco filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Banco();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CarteiraCobranca lookup sorted through ToDefault("Codigo") rather than "Nome"; otherwise
        /// it follows the common five-argument call.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCarteiraCobranca(string chaves, ralmelio.entities.CarteiraCobranca filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CarteiraCobranca();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Uses named arguments for sortExpression, skip and take. They bind by parameter name, so
        /// any optional GetAll parameters declared between filtro and sortExpression keep their
        /// declared defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllNaturezaOperacao(string chaves, ralmelio.entities.NaturezaOperacao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao();
                var query = biz.GetAll(chaves, filtro, sortExpression: sortExpression.ToDefault("Nome"), skip: skip ?? 0, take: take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// NaturezaOperacao lookup forcing GrupoFiscalOperacao.TipoMovimentacao to Saída on the
        /// nested filter object before the named-argument GetAll call.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllNaturezaOperacaoSaida(string chaves, ralmelio.entities.NaturezaOperacao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao();
                filtro = filtro ?? new entities.NaturezaOperacao();
                // The nested GrupoFiscalOperacao is created only when missing. A client-sent
                // GrupoFiscalOperacao keeps its other fields, and only TipoMovimentacao is
                // overwritten on the next line.
                filtro.GrupoFiscalOperacao = filtro.GrupoFiscalOperacao ?? new entities.GrupoFiscalOperacao();
                filtro.GrupoFiscalOperacao.TipoMovimentacao = entities.IndicadorTipoMovimentacao.Saída;
                var query = biz.GetAll(chaves, filtro, sortExpression: sortExpression.ToDefault("Nome"), skip: skip ?? 0, take: take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Mirror of the Saída action with TipoMovimentacao set to Entrada. It follows the same
        /// two-step null handling, first for filtro and then for its GrupoFiscalOperacao.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllNaturezaOperacaoEntrada(string chaves, ralmelio.entities.NaturezaOperacao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao();
                filtro = filtro ?? new entities.NaturezaOperacao();
                filtro.GrupoFiscalOperacao = filtro.GrupoFiscalOperacao ?? new entities.GrupoFiscalOperacao();
                filtro.GrupoFiscalOperacao.TipoMovimentacao = entities.IndicadorTipoMovimentacao.Entrada;
                var query = biz.GetAll(chaves, filtro, sortExpression: sortExpression.ToDefault("Nome"), skip: skip ?? 0, take: take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Action name lacks the All, so clients post to GetCodigoFiscalOperacao.
        /// CodigoFiscalOperacao.GetAll receives chaves, a literal true, null, the
        /// ToDefault("Codigo") sort and the paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetCodigoFiscalOperacao(string chaves, ralmelio.entities.NaturezaOperacao filtro, string sortExpression, int? skip, int? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CodigoFiscalOperacao();
                var query = biz.GetAll(chaves, true, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// ContaContabil lookup sorted through ToDefault("Codigo"). The posted filtro is forwarded
        /// without forcing a Tipo, unlike the three actions that follow.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaContabil(string chaves, ralmelio.entities.ContaContabil filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ContaContabil();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Forces filtro.Tipo to ContaContabilTipo.Sintetica after replacing a null filter, so
        /// GetAll always receives that Tipo and a posted Tipo is discarded.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaSintetica(string chaves, ralmelio.entities.ContaContabil filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ContaContabil();
                filtro = filtro ?? new entities.ContaContabil();
                filtro.Tipo = ralmelio.entities.ContaContabilTipo.Sintetica;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Same as the Sintetica action, but Tipo is set to ContaContabilTipo.Analítica before the
        /// ContaContabil query.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaAnalitica(string chaves, ralmelio.entities.ContaContabil filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ContaContabil();
                filtro = filtro ?? new entities.ContaContabil();
                filtro.Tipo = ralmelio.entities.ContaContabilTipo.Analítica;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// ContaContabil lookup with Tipo forced to ContaCorrenteContabil; the rest matches the
        /// other three ContaContabil actions.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllContaCorrente(string chaves, ralmelio.entities.ContaContabil filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ContaContabil();
                filtro = filtro ?? new entities.ContaContabil();
                filtro.Tipo = ralmelio.entities.ContaContabilTipo.ContaCorrenteContabil;
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CategoriaFinanceira lookup whose biz object receives the caller's credentials. It uses
        /// the eight-argument GetAll with three null slots, sorted through ToDefault("Codigo").
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaFinanceira(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Same inputs as GetAllCategoriaFinanceira but calls GetAllSuperior on the credentialed
        /// biz object; the posted filtro is passed unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaSuperiorFinanceira(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                var query = biz.GetAllSuperior(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Calls GetAllSubcategoria with the same argument layout as the Superior variant, so only
        /// the biz method chosen differs between the three base CategoriaFinanceira lookups.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSubcategoriaFinanceira(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                var query = biz.GetAllSubcategoria(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }
            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CategoriaFinanceira list with Tipo forced to Receber. The override comes after the null
        /// check, so the posted filter keeps its other fields but not its Tipo.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaReceber(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                filtro = filtro ?? new entities.CategoriaFinanceira();
                filtro.Tipo = entities.CategoriaFinanceiraTipo.Receber;
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// GetAllSuperior with Tipo forced to Receber. It pairs with GetAllCategoriaReceber the
        /// same way GetAllCategoriaSuperiorFinanceira pairs with GetAllCategoriaFinanceira.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaSuperiorReceber(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                filtro = filtro ?? new entities.CategoriaFinanceira();
                filtro.Tipo = entities.CategoriaFinanceiraTipo.Receber;
                var query = biz.GetAllSuperior(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// GetAllSubcategoria restricted to Tipo Receber, completing the Receber set alongside the
        /// category and superior variants.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSubcategoriaReceber(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                filtro = filtro ?? new entities.CategoriaFinanceira();
                filtro.Tipo = entities.CategoriaFinanceiraTipo.Receber;
                var query = biz.GetAllSubcategoria(chaves, filtro, null, null, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Pagar lookup. Instead of a single Tipo, it passes two CategoriaFinanceira objects in the
        /// positions other actions use for filtroDe and filtroAte: one with Tipo Pagar and one with
        /// Tipo RecebePaga.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaPagar(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                filtro = filtro ?? new entities.CategoriaFinanceira();
                // Clearing Tipo drops any Tipo the client posted, so the two objects passed after
                // filtro are what GetAll receives for Tipo. A posted Tipo of Receber, for example,
                // has no effect here.
                filtro.Tipo = null;
                var query = biz.GetAll(chaves, filtro, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.Pagar }, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.RecebePaga }, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Superior-level version of the Pagar lookup: it clears Tipo the same way and passes the
        /// Pagar and RecebePaga objects to GetAllSuperior.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCategoriaSuperiorPagar(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };
                filtro = filtro ?? new entities.CategoriaFinanceira();
                filtro.Tipo = null;
                var query = biz.GetAllSuperior(chaves, filtro, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.Pagar }, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.RecebePaga }, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Subcategory version of the Pagar lookup: GetAllSubcategoria receives the cleared filtro
        /// plus the Pagar and RecebePaga objects in the third and fourth positions.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllSubcategoriaPagar(string chaves, ralmelio.entities.CategoriaFinanceira filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = this.User.GetCredentials() };

                filtro = filtro ?? new entities.CategoriaFinanceira();
                filtro.Tipo = null;
                var query = biz.GetAllSubcategoria(chaves, filtro, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.Pagar }, new entities.CategoriaFinanceira() { Tipo = entities.CategoriaFinanceiraTipo.RecebePaga }, null, sortExpression.ToDefault("Codigo"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CentroCusto lookup that forwards the posted filtro with the common "Nome", 0 and 10
        /// defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllCentroCusto(string chaves, ralmelio.entities.CentroCusto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CentroCusto();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// RateioCentroCusto lookup on the same five-argument GetAll pattern as the CentroCusto
        /// action.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllRateioCentroCusto(string chaves, ralmelio.entities.RateioCentroCusto filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.RateioCentroCusto();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// BandeiraCartao lookup using the eight-argument GetAll. The filtro goes second, followed
        /// by three nulls, the sort and the paging values.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBandeiraCartao(string chaves, ralmelio.entities.BandeiraCartao filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BandeiraCartao();
                var query = biz.GetAll(chaves, filtro, null, null, null, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);

                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Usuario lookup that passes the posted filtro to biz.Usuario.GetAll with the shared sort
        /// and paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllUsuario(string chaves, ralmelio.entities.Usuario filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Usuario();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);

                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// GrupoUsuario lookup with the common shape; the posted filtro narrows the list together
        /// with chaves.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllGrupoUsuario(string chaves, ralmelio.entities.GrupoUsuario filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.GrupoUsuario();
                var query = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Classe.GetAll is called with only chaves and filtro. As with GetAllEstado, ordering and
        /// result size are decided by that two-argument form.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllClasse(string chaves, ralmelio.entities.Classe filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Classe();
                var query = biz.GetAll(chaves, filtro);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// ClasseStatus rows are read through the Status member of a biz.Classe instance rather
        /// than through a standalone biz class, with the ToDefault("Nome") sort and the usual
        /// paging.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllClasseStatus(string chaves, ralmelio.entities.ClasseStatus filtro, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Classe();
                var query = biz.Status.GetAll(chaves, filtro, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        #endregion

        #region Base

        [HttpPost]
        public ActionResult GetAllBase(string chaves, ralmelio.entities.ObjetoGenerico filtro, ralmelio.entities.ObjetoGenerico filtroDe, ralmelio.entities.ObjetoGenerico filtroAte, List<ralmelio.entities.ObjetoGenerico> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {

                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Acompanhamento records are read through the Acompanhamento member of biz.BaseObject.
        /// GetAll receives chaves, filtro, filtroDe and filtroAte, so the range pair reaches the
        /// query.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseAcompanhamento(string chaves, ralmelio.entities.Acompanhamento filtro, ralmelio.entities.Acompanhamento filtroDe, ralmelio.entities.Acompanhamento filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BaseObject();
                var query = biz.Acompanhamento.GetAll(chaves, filtro, filtroDe, filtroAte);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Comentario lookup through biz.BaseObject.Comentario with the same four-argument call as
        /// the Acompanhamento action.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseComentario(string chaves, ralmelio.entities.Comentario filtro, ralmelio.entities.Comentario filtroDe, ralmelio.entities.Comentario filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BaseObject();
                var query = biz.Comentario.GetAll(chaves, filtro, filtroDe, filtroAte);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Compartilhamento records through the matching BaseObject member. The call passes chaves
        /// and the three filter objects, and nothing else.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseCompartilhamento(string chaves, ralmelio.entities.Compartilhamento filtro, ralmelio.entities.Compartilhamento filtroDe, ralmelio.entities.Compartilhamento filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BaseObject();
                var query = biz.Compartilhamento.GetAll(chaves, filtro, filtroDe, filtroAte);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Anexo lookup via biz.BaseObject.Anexo. Only chaves, filtro, filtroDe and filtroAte go to
        /// GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseAnexo(string chaves, ralmelio.entities.Anexo filtro, ralmelio.entities.Anexo filtroDe, ralmelio.entities.Anexo filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BaseObject();
                var query = biz.Anexo.GetAll(chaves, filtro, filtroDe, filtroAte);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Tag lookup through biz.BaseObject.Tag using the same four-argument GetAll as the other
        /// BaseObject members.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllBaseTag(string chaves, ralmelio.entities.Tag filtro, ralmelio.entities.Tag filtroDe, ralmelio.entities.Tag filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.BaseObject();
                var query = biz.Tag.GetAll(chaves, filtro, filtroDe, filtroAte);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// ModeloProcesso lookup passing all four filter inputs, including the filtroEm list, plus
        /// the ToDefault("Nome") sort and the 0 and 10 paging defaults.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllModeloProcesso(string chaves, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.ModeloProcesso();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Tarefa lookup with the same eight-argument call as ModeloProcesso; filtroDe and
        /// filtroAte are bound from the request and passed to biz.Tarefa.GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTarefa(string chaves, ralmelio.entities.Tarefa filtro, ralmelio.entities.Tarefa filtroDe, ralmelio.entities.Tarefa filtroAte, List<ralmelio.entities.Tarefa> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Tarefa();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Declared without [HttpPost], so MVC does not limit this action to POST and it also
        /// answers other verbs such as GET. The body is the eight-argument Demanda query.
        /// </summary>
        public ActionResult GetAllDemanda(string chaves, ralmelio.entities.Demanda filtro, ralmelio.entities.Demanda filtroDe, ralmelio.entities.Demanda filtroAte, List<ralmelio.entities.Demanda> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Demanda();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Chamado lookup, likewise without a verb attribute. It passes filtro, filtroDe, filtroAte
        /// and filtroEm to biz.Chamado.GetAll with the common defaults.
        /// </summary>
        public ActionResult GetAllChamado(string chaves, ralmelio.entities.Chamado filtro, ralmelio.entities.Chamado filtroDe, ralmelio.entities.Chamado filtroAte, List<ralmelio.entities.Chamado> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Chamado();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Projeto lookup on the same eight-argument pattern. The filtroEm list, whatever the
        /// binder produced for it, is passed to GetAll as is.
        /// </summary>
        public ActionResult GetAllProjeto(string chaves, ralmelio.entities.Projeto filtro, ralmelio.entities.Projeto filtroDe, ralmelio.entities.Projeto filtroAte, List<ralmelio.entities.Projeto> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Projeto();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// CategoriaTarefa lookup calling biz.CategoriaTarefa.GetAll with all four filters, the
        /// "Nome" sort and the offset 0 / take 10 defaults.
        /// </summary>
        public ActionResult GetAllCategoriaTarefa(string chaves, ralmelio.entities.CategoriaTarefa filtro, ralmelio.entities.CategoriaTarefa filtroDe, ralmelio.entities.CategoriaTarefa filtroAte, List<ralmelio.entities.CategoriaTarefa> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.CategoriaTarefa();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        /// <summary>
        /// Quadro lookup built like the Projeto and CategoriaTarefa actions, returning the GetAll
        /// result as Data when no exception occurs.
        /// </summary>
        public ActionResult GetAllQuadro(string chaves, ralmelio.entities.Quadro filtro, ralmelio.entities.Quadro filtroDe, ralmelio.entities.Quadro filtroAte, List<ralmelio.entities.Quadro> filtroEm, String sortExpression, Int32? skip, Int32? take)
        {
            var result = new JsonResponse();
            String jsonOutput;
            try
            {
                var biz = new ralmelio.biz.Quadro();
                var query = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Nome"), skip ?? 0, take ?? 10);
                result.Data = query;
                result.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;

            }

            jsonOutput = result.JsonSerialize();
            return new ContentResult { Content = jsonOutput, ContentType = "application/json" };
        }

        #endregion
    }
}
