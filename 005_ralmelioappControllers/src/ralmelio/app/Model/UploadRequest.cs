using System.Web;

namespace ralmelio.app.Model
{
    /// <summary>
    /// Arquivo enviado num formulário multipart (campo "File").
    /// </summary>
    public class UploadRequest
    {
        public HttpPostedFileBase File { get; set; }
    }
}
