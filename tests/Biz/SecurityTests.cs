using System;
using ralmelio.tests.Database;
using Xunit;

namespace ralmelio.tests.Biz
{
    /// <summary>
    /// biz.Security as the back office's SecurityController and the API's token provider call it,
    /// against the seeded database.
    /// </summary>
    [Collection("Database")]
    public class SecurityTests
    {
        static readonly Guid Admin = DatabaseFixture.Administrador;

        // Class "Product" of data/Classe.cs.
        static readonly Guid ClasseProduto = new Guid("D8D8B0D9-37CD-4BB6-8119-40B62FBF7CE7");

        [Fact]
        public void Authenticate_SeededAdministrator_RightAndWrongPassword()
        {
            var security = new ralmelio.biz.Security();

            // The seeded administrator's password is "admin".
            var usuario = security.Authenticate("admin", "admin");
            Assert.NotNull(usuario);
            Assert.Equal(Admin, usuario.ID);
            Assert.Equal("admin", usuario.Nome);

            Assert.Null(security.Authenticate("admin", "senha errada"));
            // An unknown user gives null, the same as a wrong password, rather than an exception.
            Assert.Null(security.Authenticate("ninguem", "admin"));
        }

        [Fact]
        public void CheckLicenca_RefusesWithoutLicenceAndWithASavedOne()
        {
            var security = new ralmelio.biz.Security();

            // With no licence saved, the check refuses.
            Assert.Throws<LicenseException>(() => security.CheckLicenca());

            // SaveLicenca stores the string as given, under the extended parameter Core.Licenca.
            security.SaveLicenca("LICENCA-DE-TESTE");
            Assert.Equal("LICENCA-DE-TESTE", new ralmelio.biz.Parametro().GetExtendedProperty("Core.Licenca"));

            // A stored licence that does not check out is still refused.
            Assert.Throws<LicenseException>(() => security.CheckLicenca());
        }

        [Fact]
        public void GetPermite_AdministratorMayDoEverything_UserWithoutRightsNothing()
        {
            var security = new ralmelio.biz.Security { Credentials = Admin };
            // A fresh GUID matches no user, so every flag must be false rather than null.
            var semDireitos = Guid.NewGuid();

            Assert.Equal(Tudo(true), Flags(security.GetPermiteClasse(Admin, ClasseProduto)));
            // The administrator's own user record serves as the object.
            Assert.Equal(Tudo(true), Flags(security.GetPermiteObjeto(Admin, Admin)));
            Assert.Equal(Tudo(true), Flags(security.GetPermiteRota(Admin, "/qualquer/rota")));

            Assert.Equal(Tudo(false), Flags(security.GetPermiteClasse(semDireitos, ClasseProduto)));
            Assert.Equal(Tudo(false), Flags(security.GetPermiteRota(semDireitos, "/qualquer/rota")));
        }

        /// <summary>
        /// This order of flags is the order Tudo compares against.
        /// </summary>
        static bool?[] Flags(ralmelio.entities.Permite p) =>
            new[] { p.Listar, p.Abrir, p.Criar, p.Modificar, p.Remover, p.AcessoEspecial };

        static bool?[] Tudo(bool valor) => new bool?[] { valor, valor, valor, valor, valor, valor };
    }
}
