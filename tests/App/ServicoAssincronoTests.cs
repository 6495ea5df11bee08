/*
 * Saves asynchronous service records by posting entities.ServicoAssincrono objects, then checks
 * through Get what the back office stores. Saving the Get result again keeps the fields that were
 * not touched, a saved event becomes UltimoEvento, and keyword lists find services that have no
 * Descricao. Codes carry a random suffix so lists and counts see only these rows.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.App
{
    /// <summary>The asynchronous services register of the back office (ServicoAssincrono).</summary>
    [Collection("App")]
    public class ServicoAssincronoTests
    {
        readonly AppSite site;

        public ServicoAssincronoTests(AppSite site)
        {
            this.site = site;
        }

        [Fact]
        public void Save_NovoSemUltimoEvento_ESalvoDeNovoComoGetDevolve()
        {
            var codigo = "SA" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Each pass creates its own service with a fresh ID and repeats the save, Get, edit
            // and save round trip.
            foreach (var n in new[] { 1, 2 })
            {
                var id = Guid.NewGuid();
                site.Ok("/ServicoAssincrono/Save", new { item = new entities.ServicoAssincrono { ID = id, Codigo = codigo + n, Nome = "Serviço " + n, Descricao = "Importação " + n, NomeAssembly = "ralmelio.jobs", Ativo = true } });
                var item = (JObject)site.Ok("/ServicoAssincrono/Get", new { id });
                item["Nome"] = "Serviço " + n + " alterado";
                // The first save set no schedule, so this line needs Get to return
                // Execucao.Intervalo as an object; a null there would make the assignment throw.
                item["Execucao"]["Intervalo"]["Minuto"] = 15;
                site.Ok("/ServicoAssincrono/Save", new { item });

                var salvo = site.Ok("/ServicoAssincrono/Get", new { id });
                Assert.Equal("Serviço " + n + " alterado", salvo.Value<string>("Nome"));
                Assert.Equal("Importação " + n, salvo.Value<string>("Descricao"));
                Assert.Equal("ralmelio.jobs", salvo.Value<string>("NomeAssembly"));
                Assert.Equal(15, salvo["Execucao"]["Intervalo"].Value<int>("Minuto"));
            }
        }

        [Fact]
        public void SaveNewEvento_OEventoNovoViraOUltimoEventoNoGet()
        {
            var id = Guid.NewGuid();
            site.Ok("/ServicoAssincrono/Save", new { item = new entities.ServicoAssincrono { ID = id, Codigo = "SA" + Guid.NewGuid().ToString("N").Substring(0, 8), Nome = "Serviço", Ativo = true } });
            // The event refers to its service only by ID.
            var evento = new entities.EventoServicoAssincrono { ID = Guid.NewGuid(), ServicoAssincrono = new entities.ServicoAssincrono { ID = id }, Mensagem = "3 registro(s)", Status = entities.EventoServicoAssincronoStatus.Normal, CriadoEm = DateTime.Now };
            site.Ok("/ServicoAssincrono/SaveNewEvento", new { item = evento });

            var ultimo = site.Ok("/ServicoAssincrono/Get", new { id })["UltimoEvento"];
            Assert.Equal(evento.ID.ToString(), ultimo.Value<string>("ID"));
            Assert.Equal("3 registro(s)", ultimo.Value<string>("Mensagem"));
        }

        [Fact]
        public void GetAllECount_PorChaves_AchamServicoSemDescricao()
        {
            var codigo = "SA" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The codes are codigo and codigo + "2", so the key codigo matches both.
            foreach (var n in new[] { "", "2" })
                site.Ok("/ServicoAssincrono/Save", new { item = new entities.ServicoAssincrono { ID = Guid.NewGuid(), Codigo = codigo + n, Nome = "Serviço", Ativo = true } });
            // Sorted descending and taking one row gives the "2" code first.
            Assert.Equal(new[] { codigo + "2" }, site.Ok("/ServicoAssincrono/GetAll", new { chaves = codigo, sortExpression = "Codigo desc", skip = 0, take = 1 }).Select(s => (string)s["Codigo"]));
            codigo += "2";

            // With the longer key, only the second service matches, both in Count and in GetAll.
            Assert.Equal(1, site.Ok("/ServicoAssincrono/Count", new { chaves = codigo }).Value<int>());
            Assert.Equal(codigo, (string)Assert.Single(site.Ok("/ServicoAssincrono/GetAll", new { chaves = codigo }))["Codigo"]);
        }
    }
}
