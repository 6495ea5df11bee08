using System;
using System.Text;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using ralmelio.app.Controllers;
using ralmelio.tests.Database;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.App
{
    /// <summary>
    /// The back office's controllers called in process, as the site answers a POST: the JSON
    /// response ({Status, Message, Data, Exception}) of each action, on the test database.
    /// The licence stays in force, so signing in is refused; the other calls are made as the
    /// seeded administrator, the way the sign-in cookie would present him.
    /// </summary>
    [Collection("Database")]
    public class AppControllerTests
    {
        /// <summary>
        /// ID of the seeded administrator, under whom the calls are made.
        /// </summary>
        static readonly Guid Admin = DatabaseFixture.Administrador;

        static JObject Json(ActionResult result)
        {
            // Every action answers a ContentResult of application/json; any other result fails
            // here before parsing.
            var content = Assert.IsType<ContentResult>(result);
            Assert.Equal("application/json", content.ContentType);
            return JObject.Parse(content.Content);
        }

        static JToken Ok(ActionResult result)
        {
            var json = Json(result);
            // Status 0 is success; on failure the whole JSON is shown as the message.
            Assert.True(json.Value<int>("Status") == 0, json.ToString());
            return json["Data"];
        }

        [Fact]
        public void Security_SignInAndCheckLicenca_AnswerLicenciamentoPendente_EvenAfterSaveLicenca()
        {
            // One context for all the calls, so session values set by one are seen by the next.
            var context = new FakeHttpContext();
            var security = FakeHttpContext.Controller<SecurityController>(null, context);

            var signIn = Json(security.SignIn("admin", "admin", true));
            // Status -2 means the licence is pending; the session gets no user, so nothing is
            // signed in.
            Assert.True(signIn.Value<int>("Status") == -2, signIn.ToString());
            Assert.Null(context.Session["usuario"]);

            Ok(security.SaveLicenca("LICENCA-DO-BACK-OFFICE"));

            // The cached flag is cleared so CheckLicenca has to decide again, and it stays null:
            // the licence is never cached as granted.
            context.Session["IndicaLicenciado"] = null;
            var check = Json(security.CheckLicenca());
            Assert.Equal(-2, check.Value<int>("Status"));
            Assert.Null(context.Session["IndicaLicenciado"]);

            // Even after SaveLicenca, signing in is still refused with -2.
            Assert.Equal(-2, Json(security.SignIn("admin", "admin", true)).Value<int>("Status"));
        }

        [Fact]
        public void Linha_SaveGetAllPagedCountGetDelete()
        {
            var linha = FakeHttpContext.Controller<LinhaController>(Admin);
            // A ten-hex-digit key shared by both names; every filter below uses it, so only these
            // two rows count.
            var chave = "L" + Guid.NewGuid().ToString("N").Substring(0, 10);

            var a = Ok(linha.Save(new entities.Linha { Nome = chave + " A", Ativo = true }));
            var b = Ok(linha.Save(new entities.Linha { Nome = chave + " B", Ativo = true }));
            var idA = a.Value<string>("ID");
            // Save is given no Codigo and still answers one.
            Assert.False(string.IsNullOrEmpty(a.Value<string>("Codigo")));

            // With one row per page ordered by Nome, page 0 holds A and page 1 holds B.
            var pagina1 = (JArray)Ok(linha.GetAll(chave, true, "Nome", 0, 1));
            var pagina2 = (JArray)Ok(linha.GetAll(chave, true, "Nome", 1, 1));
            Assert.Equal(chave + " A", Assert.Single(pagina1).Value<string>("Nome"));
            Assert.Equal(chave + " B", Assert.Single(pagina2).Value<string>("Nome"));
            Assert.Equal(2, Ok(linha.Count(chave, true)).Value<int>());
            // Both rows are active, so the count for inactive ones is 0.
            Assert.Equal(0, Ok(linha.Count(chave, false)).Value<int>());

            Assert.Equal(chave + " A", Ok(linha.Get(new Guid(idA))).Value<string>("Nome"));

            Ok(linha.Delete(new Guid(idA)));
            Assert.Equal(1, Ok(linha.Count(chave, true)).Value<int>());
            // Getting a deleted ID succeeds with Data null rather than an error.
            Assert.Equal(JTokenType.Null, Ok(linha.Get(new Guid(idA))).Type);
            Ok(linha.Delete(new Guid(b.Value<string>("ID"))));
        }

        // Runs once the schema gives RetailTicketPayment.IndicaFinanceiroGerado its default
        // ("bit default '0'" in 008_ralmeliodata/Database/01-tables.sql): the sale's payments are
        // saved without it, and GenerateFinanceiro selects only those whose flag is 0.
        [Fact]
        public void VendaVarejo_SaleSaved_FinanceiroGeneratedIntoTheConfiguredCashAccount()
        {
            var context = new FakeHttpContext();
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);

            // The account code carries the key, so the movement search by that code below finds
            // only this test's movement.
            var conta = Ok(FakeHttpContext.Controller<ContaContabilController>(Admin).Save(new entities.ContaContabil { Codigo = "CX" + chave, Nome = "Caixa " + chave, Grupo = entities.ContaContabilGrupo.Ativo, Tipo = entities.ContaContabilTipo.Conta_Corrente, Ativo = true }));
            var contaId = new Guid(conta.Value<string>("ID"));

            var configController = FakeHttpContext.Controller<ConfigController>(Admin, context);
            var config = Ok(configController.Get(true)).ToObject<entities.Config>();
            // Only the account's ID is set; the saved config must still point at it.
            config.Varejo.ContaLancamentoDinheiro = new entities.ContaContabil { ID = contaId };
            var salva = Ok(configController.Save(config));
            Assert.Equal(contaId.ToString(), (string)salva["Varejo"]["ContaLancamentoDinheiro"]["ID"]);

            var vendaVarejo = FakeHttpContext.Controller<VendaVarejoController>(Admin, context);
            // One item, 3 × 12.50 = 37.50, paid by one cash payment of 37.50 with no financial
            // entry yet.
            var venda = Ok(vendaVarejo.Save(new entities.VendaVarejo
            {
                Nome = "Venda " + chave,
                Emissao = DateTime.Today,
                Status = entities.VendaVarejoStatus.Concluida,
                Filial = new entities.Filial { CodigoLoja = "L" + chave },
                Itens = new System.Collections.Generic.List<entities.ItemVendaVarejo>
                {
                    new entities.ItemVendaVarejo { Sequencia = 1, Quantidade = 3, PrecoUnitario = 12.5m, PrecoLiquido = 12.5m, ValorTotal = 37.5m, CodigoBarra = "789" + chave }
                },
                Pagamentos = new System.Collections.Generic.List<entities.PagamentoVendaVarejo>
                {
                    new entities.PagamentoVendaVarejo { Parcela = "1", Tipo = entities.TipoPagamento.Dinheiro, Valor = 37.5m, Vencimento = DateTime.Today, IndicaFinanceiroGerado = false }
                }
            }));
            var vendaId = new Guid(venda.Value<string>("ID"));
            // Before generation the sale has exactly its one payment without a financial entry.
            Assert.Single((JArray)Ok(vendaVarejo.GetVendaPagamentoSemFinanceiro(vendaId))["Pagamentos"]);

            // The filter names only the sale, so only its payments are processed.
            var filtro = new entities.PagamentoVendaVarejo { VendaVarejo = new entities.VendaVarejo { ID = vendaId } };
            Ok(vendaVarejo.GenerateFinanceiro(filtro, null, null));

            Assert.Empty((JArray)Ok(vendaVarejo.GetVendaPagamentoSemFinanceiro(vendaId))["Pagamentos"]);
            var movimentos = (JArray)Ok(FakeHttpContext.Controller<MovimentacaoContaController>(Admin).GetAll("CX" + chave, null, null, null, null, 0, 20));
            var movimento = Assert.Single(movimentos);
            Assert.Equal(contaId.ToString(), (string)movimento["ContaContabil"]["ID"]);
            // The cash payment becomes a credit of 37.50 in the configured account.
            Assert.Equal(37.5m, movimento.Value<decimal>("Credito"));
        }

        [Fact]
        public void ReportFinanceiro_GetResumoReceber_TotalsTheMonthsCheques()
        {
            var report = FakeHttpContext.Controller<ReportFinanceiroController>(Admin);
            // The total is read first because other cheques may already fall in the month; only
            // the difference is checked.
            var antes = Ok(report.GetResumoReceber()).Value<decimal>("ReceberMesVigente");

            var banco = Ok(FakeHttpContext.Controller<BancoController>(Admin).Save(new entities.Banco { Codigo = "B" + Guid.NewGuid().ToString("N").Substring(0, 6), Nome = "Banco do teste", Ativo = true }));
            // Day 28 exists in every month, so the due date always stays in the current month.
            var vencimento = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 28);
            Ok(FakeHttpContext.Controller<ChequeReceberController>(Admin).Save(new entities.ChequeReceber
            {
                Nome = "Cheque",
                Emissao = DateTime.Today,
                Vencimento = vencimento,
                VencimentoOriginal = vencimento,
                ValorOriginal = 250m,
                Banco = new entities.Banco { ID = new Guid(banco.Value<string>("ID")) },
                Agencia = "0001",
                ContaCorrente = "12345-6",
                Numero = "000101",
                CMC7 = "00100010000101123456"
            }));

            var depois = Ok(report.GetResumoReceber());
            // The new cheque adds exactly its 250 to the month's total.
            Assert.Equal(antes + 250m, depois.Value<decimal>("ReceberMesVigente"));
        }

        [Fact]
        public void Arquivo_TextUploaded_DownloadsAsAttachment()
        {
            var arquivo = FakeHttpContext.Controller<ArquivoController>(Admin);
            var conteudo = Encoding.UTF8.GetBytes("codigo;quantidade\n789000000001;3\n");

            // The content is sent as a data URL whose prefix gives the type; the download must
            // return the bytes without it and type text/csv.
            var salvo = Ok(arquivo.Save(new entities.Arquivo { Nome = "contagem.csv", Base64 = "data:text/csv;base64," + Convert.ToBase64String(conteudo) }));
            var id = new Guid(salvo.Value<string>("ID"));
            // The URL is /arquivo/download/ followed by the ID.
            Assert.Equal("/arquivo/download/" + id, salvo.Value<string>("Url"));

            var download = Assert.IsType<FileContentResult>(arquivo.Download(id));
            Assert.Equal(conteudo, download.FileContents);
            Assert.Equal("text/csv", download.ContentType);
            Assert.Equal("contagem.csv", download.FileDownloadName);

            Ok(arquivo.Delete(id));
        }
    }
}
