using System;
using System.Linq;
using ralmelio.tests.Database;
using Xunit;

namespace ralmelio.tests.Biz
{
    /// <summary>
    /// A master-data round through biz.Banco as BancoController calls it.
    /// </summary>
    [Collection("Database")]
    public class BancoTests
    {
        [Fact]
        public void PrepareNew_Save_GetAll_Delete()
        {
            using (var biz = new ralmelio.biz.Banco { Credentials = DatabaseFixture.Administrador })
            {
                // Code "341" may belong to other banks in the shared database, so searches go by
                // this key inside the name.
                var chave = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
                var banco = biz.PrepareNew();
                Assert.True(banco.Ativo);
                banco.Codigo = "341";
                banco.Nome = "Banco " + chave;

                var salvo = biz.Save(banco);

                Assert.Equal(banco.ID, salvo.ID);
                Assert.Equal("Banco " + chave, salvo.Nome);
                var achados = biz.GetAll(chave, null);
                Assert.Equal(new[] { banco.ID }, achados.Select(a => a.ID));
                Assert.Equal(1, biz.Count(chave, null));
                // The saved bank also matches a Tipo Proprio filter, though no Tipo was set here.
                Assert.Equal(1, biz.Count(chave, new ralmelio.entities.Banco { Tipo = ralmelio.entities.BancoTipo.Proprio }));

                biz.Delete(banco.ID);

                Assert.Empty(biz.GetAll(chave, null));
                Assert.Null(biz.Get(banco.ID));
            }
        }
    }
}
