/*
 * Serves the NotaFiscal screens: two GET actions return model-less partial views, and the POST
 * actions each build a biz.NotaFiscal carrying the current user's credentials, forward the request
 * and return a serialized JsonResponse. Besides listing, counting, saving and deleting, the
 * actions forward Sefaz emission, re-emission, cancellation, inutilizacao and query calls, and
 * fetch stored XML for an invoice, its cancellation or its inutilizacao. Only the cancellation
 * action reshapes its input before calling the business layer and reports BusinessException apart
 * from other errors. DownloadAllXml breaks the JSON pattern: it returns the XML bytes directly, as
 * one file or a zip, and lets exceptions propagate.
 */
using System;
using System.IO.Compression;
using System.IO;

using System.Web.Mvc;
using System.Web.Security;
using System.Collections.Generic;

using ralmelio.biz;
using ralmelio.app.Helper;
using ralmelio.entities;
using System.Linq;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user, so the User passed to GetCredentials in each
    /// POST action is always an authenticated identity.
    /// </summary>
    [Authorize]
    public class NotaFiscalController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                // A new business object is built per request and given the caller's credentials
                // through the initializer; every POST action repeats this, so nothing is shared
                // between requests through the controller.
                biz.NotaFiscal s = new biz.NotaFiscal()
                {
                    Credentials = User.GetCredentials()
                };

                ret.Data = s.Get(id);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult GetAll(
            string chaves,
            entities.NotaFiscal filtro,
            entities.NotaFiscal filtroDe,
            entities.NotaFiscal filtroAte,
            List<entities.NotaFiscal> filtroEm,
            string sortExpression,
            int? skip,
            int? take)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.NotaFiscal s = new biz.NotaFiscal()
                {
                    Credentials = User.GetCredentials()
                };

                // The fallback handed to ToDefault orders by Emissao then Codigo, both descending;
                // skip and take default to 0 and 20 when not posted, and the four filter objects
                // and the filtroEm list go through unchanged.
                var r = s.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm,
                    sortExpression.ToDefault("Emissao desc, Codigo desc"), skip ?? 0, take ?? 20);

                ret.Data = r;

                ret.Status = JsonResponseStatus.Êxito;
                // r.Count is the number of rows returned for this request, not a filtered total;
                // the Count action takes the same filters without sort or paging for that.
                ret.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", r.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult Count(
            string chaves,
            entities.NotaFiscal filtro,
            entities.NotaFiscal filtroDe,
            entities.NotaFiscal filtroAte,
            List<entities.NotaFiscal> filtroEm)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.NotaFiscal s = new biz.NotaFiscal()
                {
                    Credentials = User.GetCredentials()
                };

                ret.Data = s.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult Save(entities.NotaFiscal item)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.NotaFiscal s = new biz.NotaFiscal()
                {
                    Credentials = User.GetCredentials()
                };

                // Unlike MarcaController.Save, no Prepare step runs here; the posted item goes to
                // Save as bound from the request.
                ret.Data = s.Save(item);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.NotaFiscal s = new biz.NotaFiscal()
                {
                    Credentials = User.GetCredentials()
                };

                // Data is not set on delete, so the client reads only Status and Message.
                s.Delete(id);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
        }

        [HttpPost]
		public ActionResult EnviarEmissaoSefaz(entities.NotaFiscal item)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				// Emission, re-emission, inutilizacao and query actions share one shape: the
				// posted item is forwarded as bound and whatever the business call returns becomes
				// Data; any exception, business ones included, is reported as Falha.
				ret.Data = s.EnviarEmissaoSefaz(item);

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

		[HttpPost]
		public ActionResult ReenviarEmissaoSefaz(entities.NotaFiscal item)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				ret.Data = s.ReenviarEmissaoSefaz(item);

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult EnviarCancelamentoSefaz(entities.NotaFiscal item)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				// A null CriadoEm is taken to mean the posted item is not a full stored record, so
				// the stored invoice is loaded and only the posted cancellation reason is carried
				// over; when CriadoEm is set, the posted item is sent as it came.
				if(item.CriadoEm == null)
				{
					// The reason is read before the reload because item is replaced by the stored
					// copy; it stays empty when the post carried no Sefaz or Cancelamento block.
					var motivoSalvo = "";
					if(item.Sefaz != null && item.Sefaz.Cancelamento != null){
						motivoSalvo = item.Sefaz.Cancelamento.Motivo;
					}
					// If Get returns null, the item.Sefaz access below throws and the request ends
					// in the Falha branch.
					item = s.Get(item.ID);

					// If the stored invoice has no Sefaz or no Cancelamento block, the missing
					// block is built so the reason has somewhere to go; an existing Sefaz block is
					// kept when only Cancelamento is missing.
					if(item.Sefaz == null || item.Sefaz.Cancelamento == null){
						if(item.Sefaz == null)
							item.Sefaz = new SefazNotaFiscal();
						item.Sefaz.Cancelamento = new SefazNotaFiscalCancelamento();
					}
					// The posted reason overwrites any reason already stored, with an empty string
					// when none was posted.
					item.Sefaz.Cancelamento.Motivo = motivoSalvo;
				}

				ret.Data = s.EnviarCancelamentoSefaz(item);

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (BusinessException e)
			{
				ret.Status = JsonResponseStatus.FalhaNegocio;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult EnviarInutilizacaoSefaz(entities.NotaFiscal item)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				ret.Data = s.EnviarInutilizacaoSefaz(item);

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult EnviarConsultaSefaz(entities.NotaFiscal item)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				ret.Data = s.EnviarConsultaSefaz(item);

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult GetXmlContentBase64(Guid id)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				// The result goes into Data as returned; GetXmlContentBase64Cancelamento and
				// GetXmlContentBase64Inutilizacao below do the same for the other two document
				// kinds.
				var xml = s.GetXmlContentBase64(id);

				ret.Data = xml;

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult GetXmlContentBase64Cancelamento(Guid id)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				var xml = s.GetXmlContentBase64Cancelamento(id);

				ret.Data = xml;

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

        [HttpPost]
		public ActionResult GetXmlContentBase64Inutilizacao(Guid id)
		{
			JsonResponse ret = new JsonResponse();
			try
			{
				DateTime inicio = DateTime.Now;
				biz.NotaFiscal s = new biz.NotaFiscal()
				{
					Credentials = User.GetCredentials()
				};

				var xml = s.GetXmlContentBase64Inutilizacao(id);

				ret.Data = xml;

				ret.Status = JsonResponseStatus.Êxito;
				ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
			}
			catch (Exception e)
			{
				ret.Status = JsonResponseStatus.Falha;
				ret.Message = e.Message;
				ret.Exception = e;
			}
			string jsonret = ret.JsonSerialize();
			return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
		}

    /// <summary>
    /// Takes the same filters as Count, gets name and content pairs from the business layer and
    /// returns them as a file download instead of JSON; with no try/catch here, an error from the
    /// business layer or the zip step propagates out of the action.
    /// </summary>
    [HttpPost]
    public FileContentResult DownloadAllXml(
			string chaves,
			entities.NotaFiscal filtro,
			entities.NotaFiscal filtroDe,
			entities.NotaFiscal filtroAte,
			List<entities.NotaFiscal> filtroEm)
		{
			biz.NotaFiscal notafiscal = new biz.NotaFiscal()
			{
				Credentials = User.GetCredentials()
			};

			var xmls = notafiscal.DownloadAllXml(chaves, filtro, filtroDe, filtroAte, filtroEm);
			
			// Exactly one result is sent as a plain XML file named by its key; zero or several go
			// into a zip, so an empty result yields a zip with no entries.
			if(xmls.Count == 1)
			{
                var xml = xmls.First();
                return File(xml.Value, "application/xml", xml.Key);
			}
			else
			{
				using (MemoryStream compressedFileStream = new MemoryStream())
				{
				    // With leaveOpen false the archive closes the stream when disposed; it must be
				    // disposed before ToArray so its directory gets written, and
				    // MemoryStream.ToArray still returns the bytes after the stream is closed.
				    using (ZipArchive zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Update, false))
				    {
				        foreach(var xml in xmls)
				        {
				            // Each key becomes the entry name and its byte array is written as-is;
				            // for three results the zip holds three entries.
				            ZipArchiveEntry zipArchiveEntry = zipArchive.CreateEntry($"{xml.Key}");
				            using (BinaryWriter writer = new BinaryWriter(zipArchiveEntry.Open()))
				            {
				                writer.Write(xml.Value);
				            }
				        }
				    }

				    // Several files are sent as application/octet-stream under the fixed name
				    // documentos-fiscais.zip.
				    return File(compressedFileStream.ToArray(), "application/octet-stream", "documentos-fiscais.zip");
				}
			}
		}

	}
}
