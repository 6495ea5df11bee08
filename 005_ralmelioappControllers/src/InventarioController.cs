/*
 * Serves the inventory screens. Three GET actions return partial views, and the POST actions wrap
 * calls on biz.Inventario, or biz.ItemAjusteInventario for adjustment items. Each business object
 * is given the current user's credentials, and each action returns a JsonResponse as
 * application/json. Two flows span several requests through TempData. ImportarContagemColetor
 * stores the list of rejected import lines, and DownloadListaExcecaoImportacaoContagem later turns
 * that list into a CSV, so the download must follow the import. PrepareTxt keeps the posted
 * inventory under "inventario" for a later request. No action here checks for an administrator;
 * authentication is the only requirement.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize applies to every action, the file download included, so each one requires a
    /// signed-in user.
    /// </summary>
    [Authorize]
    public class InventarioController : Controller
    {
        public ActionResult Index()
        {
            // Returns the markup only, with no model.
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

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                // Every business object in this controller is built with the caller's credentials,
                // so the business layer sees who is acting on each call.
                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                response.Data = item.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                // The elapsed time is measured from the DateTime.Now captured above and formatted
                // with two decimals. For example, 0.256 s gives "0.26 segundos."
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, Inventario filtro, Inventario filtroDe, Inventario filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // When skip and take are absent they default to 0 and 20, so the first page holds
                // up to 20 inventories.
                List<ralmelio.entities.Inventario> lst = item.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                response.Data = lst;
                response.Status = JsonResponseStatus.Êxito;
                // The message pairs the record count with the timing. For example, 3 records in
                // 0.1 s give "3 registro(s) 0.10 segundos."
                response.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lst.Count, (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, Inventario filtro, Inventario filtroDe, Inventario filtroAte)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // Only chaves and filtro reach the business Count, matching what GetAll passes, so
                // the total lines up with the paged list.
                response.Data = item.Count(chaves, filtro);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllItemAjusteInventario(string chaves, ItemAjusteInventario filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                // Adjustment items are read through their own business class rather than through
                // biz.Inventario.
                var item = new biz.ItemAjusteInventario() { Credentials = this.User.GetCredentials() };
                // Absent skip and take both default to 0 here, and the business GetAll receives
                // that 0 as its take argument.
                response.Data = item.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 0);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // PrepareNew takes no input, so everything in the returned inventory comes from
                // the business layer and the credentials.
                response.Data = item.PrepareNew();
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewItem(string codigo, Inventario inventario)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // ItemInventario receives the typed or scanned code together with the inventory
                // posted by the client. The inventory it returns replaces the parameter and is
                // sent back as Data, so the client should continue from the returned object.
                inventario = item.ItemInventario.PrepareNew(codigo, inventario);

                response.Data = inventario;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(Inventario inventario)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                var data = item.Prepare(inventario);

                response.Data = inventario;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }        

        [HttpPost]
        public ActionResult Save(Inventario item)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var bizAcao = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // Save's return value is sent back as Data, so the client can refresh its copy of
                // the inventory from the response.
                response.Data = bizAcao.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // The Delete result is not used, so a successful response carries only the status
                // and timing.
                item.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GenerateRomaneioAjusteInventario(Guid id)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // Whatever GenerateRomaneioAjusteInventario returns for this inventory id is
                // passed straight back as Data.
                var data = item.GenerateRomaneioAjusteInventario(id);

                response.Data = data;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Cancel(Guid id)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.Inventario() { Credentials = this.User.GetCredentials() };
                // Cancel's return value is sent back as Data on success.
                var data = item.Cancel(id);

                response.Data = data;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult ImportarContagemColetor(Inventario item)
        {
            JsonResponse response = new JsonResponse();
            // The business object is created before the try block, so an exception while building
            // it leaves the action instead of becoming a JSON failure.
            var invBiz = new biz.Inventario() { Credentials = this.User.GetCredentials() };
            try
            {
                // The checks run in order: files present, first file not null, content type, then
                // non-zero length. The first one that fails throws an ApplicationException, and
                // its message becomes the JSON failure message.
                if (Request.Files.Count == 0)
                    throw new ApplicationException("Nenhum arquivo foi enviado.");

                // Only the first uploaded file is read; any others in the request are ignored.
                var file = Request.Files[0];

                if (file == null)
                    throw new ApplicationException("O conteúdo do arquivo parece estar núlo.");

                // The content type is lowercased before an exact comparison. So "TEXT/PLAIN" is
                // accepted, while "text/csv" or "text/plain; charset=utf-8" are rejected.
                if (file.ContentType.ToLower() != "text/plain")
                    throw new ApplicationException("O arquivo '" + file.FileName + "' não estão no formato correto (text/plain).");

                if (file.ContentLength == 0)
                    throw new ApplicationException("O arquivo '" + file.FileName + "' parece estar vazio.");


                // The import returns the lines it could not apply. They are kept in TempData for
                // the CSV download and also serialized into Message, so on success Message holds
                // JSON text instead of timing. Data carries back the posted item.
                var listaExcecoes = invBiz.ImportarContagemColetor(item, file);
                TempData["listaExcecaoParaCSV"] = listaExcecoes;
                response.Data = item;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = JsonConvert.SerializeObject(listaExcecoes);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        [HttpGet]
        public FileResult DownloadListaExcecaoImportacaoContagem()
        {
            // TempData entries are normally removed once read, so a second download gets nothing.
            // The as-cast yields null when the entry is missing or of another type.
            var lista = TempData["listaExcecaoParaCSV"] as List<InventarioExcecaoImportacaoContagem>;
            // The CSV uses semicolons as separators and CRLF line endings, and the header names
            // the three columns written per row.
            string conteudo = $"CodigoBarra;Quantidade;Excecao\r\n";
            // A null list is replaced by an empty one, so a missing entry produces a CSV
            // containing only the header row.
            foreach (var item in lista ?? new List<InventarioExcecaoImportacaoContagem>())
                conteudo += $"{item.CodigoBarra};{item.Quantidade.ToSqlString()};{item.Excecao}\r\n";

            // Encoding.UTF8.GetBytes writes no byte-order mark, so the file starts directly with
            // the header text.
            var content = Encoding.UTF8.GetBytes(conteudo);

            // Passing a download file name makes MVC send the bytes as an attachment named
            // lista-excecao-importacao-contagem.csv.
            return File(content, "application/octet-stream", "lista-excecao-importacao-contagem.csv");
        }
        
        [HttpPost]
        public ActionResult PrepareTxt(Inventario inventario)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;


                // The posted inventory is only stored in TempData under "inventario" for a later
                // request. Nothing else happens here, so the response reports just success and
                // timing.
                TempData["inventario"] = inventario;

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }
    }

}
