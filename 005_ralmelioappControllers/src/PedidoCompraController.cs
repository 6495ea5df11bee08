/*
 * Serves the PedidoCompra screens: the parameterless actions return partial views, and the POST
 * actions call a fresh ralmelio.biz.PedidoCompra and wrap the result in a JsonResponse serialized
 * as application/json. Besides plain get, list, count, save and delete, it offers an item listing
 * built from several order loads, a Calculate-based Prepare, and item preparation that also
 * returns a flag. PrepareNew and PrepareNewItem set the user's credentials on the business object;
 * the other actions do not. Exceptions are caught and turned into a Falha envelope.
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
    /// AuthorizeAttribute requires an authenticated user for every action, so anonymous requests
    /// are rejected before any code here runs.
    /// </summary>
    [Authorize]
    public class PedidoCompraController : Controller
    {
        /// <summary>
        /// Index, Detail and Edit return the partial view named after the action, with no model and
        /// no layout page.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// Returns biz.Get's result for the id in Data, with an elapsed-seconds message.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();
                res.Data = biz.Get(id);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Forwards chaves, filtro, the sort text and the paging values to the business GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, PedidoCompra filtro, PedidoCompra filtroDe, PedidoCompra filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();
                // The sort text goes through ToDefault with "CriadoEm desc, Codigo desc" as its
                // argument; GetAll in the other controllers here passes sortExpression straight
                // through. A null skip becomes 0 and a null take becomes 20.
                var re = biz.GetAll(chaves, filtro, sortExpression.ToDefault("CriadoEm desc, Codigo desc"), skip ?? 0, take ?? 20);
                res.Data = re;
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{re.Count:N0} registro(s) {(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Builds the count from chaves and filtro and returns the number in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, PedidoCompra filtro, PedidoCompra filtroDe, PedidoCompra filtroAte)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();
                res.Data = biz.Count(chaves, filtro);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Flattens the items of every order that matches the posted filter into one list, and
        /// links each item back to its order.
        /// </summary>
        [HttpPost]
        public ActionResult GetByPedidoCompra(PedidoCompra pedidoCompra)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                // If Filial or Fornecedor has no Empresa.Nome, the whole nested object is replaced
                // with null, so an empty sub-object bound from the form is not passed on to
                // GetAll. If pedidoCompra itself is null, this line throws and the catch reports
                // Falha.
                if (string.IsNullOrEmpty(pedidoCompra.Filial?.Empresa?.Nome)) pedidoCompra.Filial = null;
                if (string.IsNullOrEmpty(pedidoCompra.Fornecedor?.Empresa?.Nome)) pedidoCompra.Fornecedor = null;

                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();
                // The matching orders come back with a null chaves argument and with no sort or
                // paging given here.
                var pedidoCompras = biz.GetAll(null, pedidoCompra);

                var itens = new List<ItemPedidoCompra>();

                // Each matching order is loaded again with Get to reach its Itens, which means one
                // extra load per order; a null Itens throws and ends in Falha.
                foreach (var pedido in pedidoCompras)
                    foreach (var item in biz.Get(pedido.ID).Itens)
                    {
                        // Each item gets a reference to the order from the GetAll result, so the
                        // client can tell which order it came from. For example, three orders
                        // holding 2, 0 and 4 items give a list of 6 items.
                        item.PedidoCompra = pedido;
                        itens.Add(item);
                    }

                res.Data = itens;
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                // Unlike most actions here, this one builds the business object with the user's
                // credentials before calling PrepareNew.
                var biz = new ralmelio.biz.PedidoCompra { Credentials = User.GetCredentials() };
                res.Data = biz.PrepareNew();
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// This action records no timing, and on success it sets only Data. Status and Message are
        /// set only on the catch path.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(PedidoCompra pedidoCompra)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var biz = new ralmelio.biz.PedidoCompra();
                // Calculate is called with true as its second argument, and whatever it returns is
                // sent back as Data.
                var re = biz.Calculate(pedidoCompra, true);
                res.Data = re;
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Adds the item identified by codigo to the posted order through the credentialed business
        /// object's ItemPedidoCompra member.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewItem(string codigo, PedidoCompra pedidoCompra)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra { Credentials = User.GetCredentials() };
                bool recalcular = false;
                // The out parameter recalcular is filled by PrepareNew, and the order it returns
                // replaces the posted one.
                pedidoCompra = biz.ItemPedidoCompra.PrepareNew(codigo, pedidoCompra, out recalcular);
                // The order and the flag are wrapped in one anonymous object, so the JSON Data
                // holds both PedidoCompra and Recalcular properties.
                res.Data = new { PedidoCompra = pedidoCompra, Recalcular = recalcular };
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Returns biz.Save's result for the posted order in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PedidoCompra item)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();
                res.Data = biz.Save(item);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// On success only Status and Message are set, and Data is left unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.PedidoCompra();                
                biz.Delete(id);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }
    }
}
