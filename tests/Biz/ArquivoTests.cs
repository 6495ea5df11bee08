using System;
using System.Data.SqlClient;
using System.Net;
using ralmelio.tests.Database;
using Xunit;

namespace ralmelio.tests.Biz
{
    /// <summary>
    /// biz.Arquivo as ArquivoController calls it: an image goes to S3 (s3rver on 127.0.0.1:4569)
    /// and its record to the database; Delete removes both.
    /// </summary>
    [Collection("Database")]
    public class ArquivoTests
    {
        [Fact]
        public void Save_UploadsImageToS3_Delete_RemovesIt()
        {
            var biz = new ralmelio.biz.Arquivo { Credentials = DatabaseFixture.Administrador };
            // The bytes are arbitrary; only the prefix of the data URI decides the content type.
            var conteudo = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

            var arquivo = biz.Save(new ralmelio.entities.Arquivo { Base64 = "data:image/png;base64," + Convert.ToBase64String(conteudo) });

            Assert.Equal("image/png", arquivo.TipoConteudo);
            // The name is built from the record's ID and the extension of the content type.
            Assert.Equal(arquivo.ID + ".png", arquivo.Nome);
            var banco = new SqlConnectionStringBuilder(ralmelio.data.Command.ConnectionString).InitialCatalog;
            // The object key sits under the database's catalog name, taken from the connection
            // string.
            Assert.Equal("http://127.0.0.1:4569/calvoza-core/" + banco + "/" + arquivo.ID + ".jpeg", arquivo.Url);
            // The stored object must be the decoded bytes, not the base64 text.
            Assert.Equal(conteudo, new WebClient().DownloadData(arquivo.Url));
            Assert.Equal(arquivo.Url, biz.Get(arquivo.ID).Url);

            biz.Delete(arquivo.ID);

            Assert.Null(biz.Get(arquivo.ID));
            // After Delete the S3 object itself answers 404, so removing the record alone would
            // fail here.
            var erro = Assert.Throws<WebException>(() => new WebClient().DownloadData(arquivo.Url));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)erro.Response).StatusCode);
        }
    }
}
