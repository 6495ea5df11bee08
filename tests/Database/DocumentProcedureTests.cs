/*
 * Tests that drive database procedures and functions through the biz and data classes, against the
 * one database the shared "Database" collection fixture prepares. Each test writes the rows it
 * needs with the Sql helper or a data class's Save, calls one biz operation, then reads the result
 * back through biz or plain SQL. Codes and keys come from fresh Guids, so rows left by earlier
 * runs in a database the fixture kept do not collide with new ones. The tests share no state
 * except that database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.Database
{
    /// <summary>
    /// The jobs that run procedures and functions of 03-functions.sql and 04-procedures.sql (the
    /// invoice of a Saida, Entrada or retail sale and their status after Sefaz, the code of a cash
    /// entry, the navigation's update script),
    /// through biz as the controllers call them.
    /// </summary>
    [Collection("Database")]
    public class DocumentProcedureTests
    {
        static readonly Guid Admin = DatabaseFixture.Administrador;

        static object Sql(string texto, params object[] valores)
        {
            using (var conexao = new SqlConnection(ralmelio.data.Command.ConnectionString))
            using (var comando = new SqlCommand(texto, conexao))
            {
                for (var i = 0; i < valores.Length; i++) comando.Parameters.AddWithValue("@p" + i, valores[i]);
                conexao.Open();
                return comando.ExecuteScalar();
            }
        }

        // Products are catalogue rows these jobs only read.
        static entities.Produto Produto(string codigo)
        {
            // Writes the Object row and the Product row under the same ID. The random ClassID
            // points at no inserted class. The returned entity carries only ID and Codigo, which
            // is all an item needs to reference the product.
            var id = Guid.NewGuid();
            Sql("insert into [Object] ([ID], [ClassID], [Code], [Name], [Active], [IsRestrict], [CreatedOn], [ModifiedOn]) values (@p0, @p1, @p2, @p3, '1', '0', getdate(), getdate())",
                id, Guid.NewGuid(), codigo, "Produto " + codigo);
            Sql("insert into [Product] ([ID], [TaxClassificationCode]) values (@p0, @p1)", id, "61091000");
            return new entities.Produto { ID = id, Codigo = codigo };
        }

        [Fact]
        public void Saida_GenerateNotaFiscal_MakesThePreInvoiceAndUpdateStatusFollowsIt()
        {
            // Eight hex digits of a new Guid make the product code unique in this run and across
            // earlier runs.
            var codigo = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var produto = Produto(codigo);
            var saida = new ralmelio.data.Saida { Credentials = Admin }.Save(new entities.Saida
            {
                Nome = "Saída " + codigo,
                Emissao = new DateTime(2026, 2, 3),
                Quantidade = 2,
                ValorSubtotal = 40m,
                ValorTotal = 40m,
                Itens = new List<entities.ItemSaida>
                {
                    new entities.ItemSaida { Produto = produto, Sequencial = 1, Quantidade = 2, PrecoUnitario1 = 20m, PrecoLiquido1 = 20m, ValorTotal = 40m },
                },
            });

            var biz = new ralmelio.biz.Saida { Credentials = Admin };
            // GenerateNotaFiscal returns the sale with NotaFiscal filled in, and that ID is the
            // only link to the generated invoice.
            var gerada = biz.GenerateNotaFiscal(saida);

            Assert.NotEqual(Guid.Empty, gerada.NotaFiscal.ID);
            var nota = new ralmelio.biz.NotaFiscal { Credentials = Admin }.Get(gerada.NotaFiscal.ID);
            // The pre-invoice is numbered with "PN#" before the code that Save assigned to the
            // sale, so Codigo must come back from Save.
            Assert.Equal("PN#" + saida.Codigo, nota.Codigo);
            Assert.True(nota.IndicaPreNota);
            Assert.Equal(entities.IndicadorTipoMovimentacao.Saída, nota.TipoMovimentacao);
            Assert.Equal(40m, nota.ValorTotal);
            var item = Assert.Single(nota.Itens);
            Assert.Equal(codigo, item.Codigo);
            Assert.Equal(2, item.Quantidade);
            Assert.Equal(40m, item.ValorTotal);

            // Setting the Sefaz status directly and then calling UpdateStatus checks that the
            // sale's status is derived from its invoice. After a cancelled invoice the test
            // expects 1 in StatusMovimentacao.
            new ralmelio.data.NotaFiscal { Credentials = Admin }.SetSefazStatus(nota.ID, entities.NotaFiscalSefazStatus.Cancelada);
            biz.UpdateStatus(saida.ID);
            Assert.Equal(1, Convert.ToInt32(Sql("select [StatusMovimentacao] from [SaleInvoice] where [ID] = @p0", saida.ID)));
        }

        [Fact]
        public void Entrada_GenerateNotaFiscal_MakesTheInvoiceAndUpdateStatusFollowsIt()
        {
            var codigo = "E" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var produto = Produto(codigo);
            // The ID is set here rather than left to Save because each item points back at this
            // same Entrada object. The emitter and recipient Guids match no inserted rows.
            var entrada = new entities.Entrada
            {
                ID = Guid.NewGuid(),
                Nome = "Entrada " + codigo,
                Emitente = new entities.Empresa { ID = Guid.NewGuid() },
                Destinatario = new entities.Filial { Empresa = new entities.Empresa { ID = Guid.NewGuid() } },
                Emissao = new DateTime(2026, 2, 3),
                Quantidade = 3,
                ValorTotal = 30m,
                SugestaoNotaFiscal = new entities.SugestaoNotaFiscal { Codigo = "000123", CodigoSerie = "1", NumeroModeloFiscal = "55" },
            };
            // Items are added after the object is built because each ItemEntrada refers back to
            // entrada.
            entrada.Itens = new List<entities.ItemEntrada>
            {
                new entities.ItemEntrada { Entrada = entrada, Produto = produto, Sequencial = 1, Quantidade = 3, PrecoLiquido1 = 10m, ValorTotal = 30m },
            };
            new ralmelio.data.Entrada { Credentials = Admin }.Save(entrada);

            var biz = new ralmelio.biz.Entrada { Credentials = Admin };
            var gerada = biz.GenerateNotaFiscal(entrada.ID);

            Assert.NotEqual(Guid.Empty, gerada.NotaFiscal.ID);
            var nota = new ralmelio.biz.NotaFiscal { Credentials = Admin }.Get(gerada.NotaFiscal.ID);
            // The invoice number comes from SugestaoNotaFiscal.Codigo, not from a "PN#" prefix as
            // on the sale's pre-invoice.
            Assert.Equal("000123", nota.Codigo);
            Assert.Equal(entities.IndicadorTipoMovimentacao.Entrada, nota.TipoMovimentacao);
            Assert.Equal(entrada.Emitente.ID, nota.Emitente.ID);
            var item = Assert.Single(nota.Itens);
            Assert.Equal(codigo, item.Codigo);
            Assert.Equal(30m, item.ValorTotal);

            new ralmelio.data.NotaFiscal { Credentials = Admin }.SetSefazStatus(nota.ID, entities.NotaFiscalSefazStatus.Cancelada);
            biz.UpdateStatus(entrada.ID);
            Assert.Equal((int)entities.EntradaStatus.Cancelado, Convert.ToInt32(Sql("select [StatusMovimentacao] from [PurchaseInvoice] where [ID] = @p0", entrada.ID)));
        }

        [Fact]
        public void Entrada_GenerateFinanceiroEntrada_MakesThePayableWithOneBillPerInstallment()
        {
            var codigo = "F" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The payment condition exists only as an ID. Its two installments split the total 40%
            // at 30 days and 60% at 60 days.
            var condicao = new entities.CondicaoPagamento { ID = Guid.NewGuid() };
            var parcelas = new ralmelio.data.ParcelaPagamento { Credentials = Admin };
            parcelas.Save(new entities.ParcelaPagamento { CondicaoPagamento = condicao, Codigo = "1", Percentual = 40, PrazoEmDias = 30, Tipo = entities.TipoPagamento.Boleto });
            parcelas.Save(new entities.ParcelaPagamento { CondicaoPagamento = condicao, Codigo = "2", Percentual = 60, PrazoEmDias = 60, Tipo = entities.TipoPagamento.Boleto });
            var entrada = new ralmelio.data.Entrada { Credentials = Admin }.Save(new entities.Entrada
            {
                Nome = "Entrada " + codigo,
                Emitente = new entities.Empresa { ID = Guid.NewGuid() },
                Destinatario = new entities.Filial { Empresa = new entities.Empresa { ID = Guid.NewGuid() } },
                Emissao = new DateTime(2026, 3, 1),
                CondicaoPagamento = condicao,
                ValorTotal = 250m,
                SugestaoNotaFiscal = new entities.SugestaoNotaFiscal { Codigo = "4567" },
            });

            // GenerateFinanceiroEntrada takes the saved entity, whereas GenerateNotaFiscal takes
            // an ID.
            new ralmelio.biz.Entrada { Credentials = Admin }.GenerateFinanceiroEntrada(entrada);

            // Finds the payable through its origin row. The unboxing cast fails if no origin row
            // was written.
            var faturaID = (Guid)Sql("select [APInvoiceID] from [APInvoiceOrigin] where [ObjectID] = @p0", entrada.ID);
            var fatura = new ralmelio.biz.FaturaPagar { Credentials = Admin }.Get(faturaID);
            Assert.Equal(250m, fatura.ValorOriginal);
            Assert.Equal(entrada.ID, Assert.Single(fatura.Origens).Origem.ID);
            var titulos = fatura.Titulos.OrderBy(a => a.Vencimento).ToList();
            // Sorting by due date pairs each bill with its installment: the issue day plus 30
            // days, then plus 60 days.
            Assert.Equal(new[] { new DateTime(2026, 3, 31), new DateTime(2026, 4, 30) }, titulos.Select(a => a.Vencimento.Value.Date));
            // Worked values: 40% of 250 gives 100, and 60% of 250 gives 150.
            Assert.Equal(new[] { 100m, 150m }, titulos.Select(a => a.ValorOriginal.Value));
            Assert.All(titulos, a => Assert.Equal("4567", a.NumeroNotaFiscal));
        }

        [Fact]
        public void LancamentoCaixa_SaveWithoutCodigo_NumbersTheEntriesOfTheTerminalAndDay()
        {
            // A new store code means no earlier entries share this prefix, so the counter is
            // expected to start at 0001.
            var loja = "L" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var filial = new entities.Filial { CodigoLoja = loja, Empresa = new entities.Empresa { ID = Guid.NewGuid() } };
            var terminal = new entities.Terminal { ID = Guid.NewGuid(), Codigo = "T2" };
            Sql("insert into [BusinessUnit] ([ID], [StoreCode]) values (@p0, @p1)", filial.Empresa.ID, loja);
            Sql("insert into [cashregister] ([ID], [Code], [BusinessUnitID]) values (@p0, @p1, @p2)", terminal.ID, terminal.Codigo, filial.Empresa.ID);
            var operador = Guid.NewGuid();
            // The operator's Code is what the later GetAll filter matches, so it is derived from
            // the unique store code.
            Sql("insert into [Object] ([ID], [Code], [Name]) values (@p0, @p1, @p1)", operador, "O" + loja);
            var biz = new ralmelio.biz.LancamentoCaixa { Credentials = Admin };
            // Each call makes a new ID with the same terminal and timestamp, so the second save
            // lands on the same terminal and day and takes the next number.
            Func<entities.LancamentoCaixa> novo = () => new entities.LancamentoCaixa
            {
                ID = Guid.NewGuid(), Filial = filial, Terminal = terminal, Emissao = new DateTime(2026, 5, 6, 9, 30, 0), Valor = 10m,
                OperadorCaixa = new entities.Vendedor { Contato = new entities.Contato { ID = operador } },
                Tipo = new entities.TipoLancamentoCaixa { ID = Guid.NewGuid() },
            };

            // The expected code is the store code, then terminal code T2, then the year, month and
            // day of Emissao as eight digits, then a four-digit counter: 0001 for the first entry
            // and 0002 for the second.
            Assert.Equal(loja + "T2202605060001", biz.SaveByExternalKey(novo()).Codigo);
            Assert.Equal(loja + "T2202605060002", biz.SaveByExternalKey(novo()).Codigo);
            // the list filtered by the operator's code
            Assert.Equal(2, biz.GetAll(null, new entities.LancamentoCaixa { OperadorCaixa = new entities.Vendedor { Contato = new entities.Contato { Codigo = "O" + loja } } }).Count);
        }

        [Fact]
        public void VendaVarejo_GerarNota_MakesTheStoresConsumerInvoiceUnderItsNextNumber()
        {
            var codigo = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var produto = Produto(codigo);
            Guid loja = Guid.NewGuid(), serie = Guid.NewGuid(), especie = Guid.NewGuid(), sku = Guid.NewGuid();
            // Builds a chain of rows: a series with code 9, linked through KindSerie to model 65,
            // and set as the store's NFC-e series. GerarNota reads the number, series and model
            // from this chain.
            Sql("insert into [Object] ([ID], [Code], [Name]) values (@p0, @p1, @p2)", serie, "9", "Série NFC-e");
            Sql("insert into [KindSerie] ([ID], [ModelNumber]) values (@p0, '65')", especie);
            Sql("insert into [InvoiceSerie] ([ID], [KindSerieID]) values (@p0, @p1)", serie, especie);
            Sql("insert into [BusinessUnit] ([ID], [StoreCode], [InvoiceSerieNfceID]) values (@p0, @p1, @p2)", loja, codigo, serie);
            Sql("insert into [SKU] ([ID], [ProductID]) values (@p0, @p1)", sku, produto.ID);
            // The second item is marked cancelled, so the invoice is expected to hold only the
            // first item, 2 × 15 = 30, with one payment of 30.
            var venda = new ralmelio.data.VendaVarejo { Credentials = Admin }.Save(new entities.VendaVarejo
            {
                Nome = "Venda " + codigo,
                Filial = new entities.Filial { Empresa = new entities.Empresa { ID = loja } },
                Emissao = new DateTime(2026, 4, 2, 15, 0, 0),
                QuantidadeVenda = 2,
                ValorSubtotal = 30m,
                ValorTotal = 30m,
                Itens = new List<entities.ItemVendaVarejo>
                {
                    new entities.ItemVendaVarejo { Sequencia = 1, SKU = new entities.SKU { ID = sku }, Quantidade = 2, PrecoUnitario = 15m, PrecoLiquido = 15m, ValorTotal = 30m, CodigoBarra = "789000000003" },
                    new entities.ItemVendaVarejo { Sequencia = 2, SKU = new entities.SKU { ID = sku }, Quantidade = 1, PrecoUnitario = 15m, PrecoLiquido = 15m, ValorTotal = 15m, IndicaCancelado = true },
                },
                Pagamentos = new List<entities.PagamentoVendaVarejo>
                {
                    new entities.PagamentoVendaVarejo { Parcela = "1", Tipo = entities.TipoPagamento.Dinheiro, Valor = 30m, Vencimento = new DateTime(2026, 4, 2) },
                },
            });
            var biz = new ralmelio.biz.VendaVarejo { Credentials = Admin };

            biz.GerarNota(venda.ID);

            var nota = new ralmelio.biz.NotaFiscal { Credentials = Admin }.Get(biz.Get(venda.ID).NotaFiscal.ID);
            // A new series yields its first number, padded to nine digits.
            Assert.Equal("000000001", nota.Codigo);
            Assert.Equal("9", nota.Serie.Codigo);
            Assert.Equal("65", nota.NumeroModeloFiscal);
            Assert.Equal(loja, nota.Emitente.ID);
            Assert.True(nota.IndicaConsumidor);
            Assert.False(nota.IndicaPreNota);
            Assert.Equal(30m, nota.ValorTotal);
            var item = Assert.Single(nota.Itens);
            Assert.Equal(codigo, item.Codigo);
            Assert.Equal(2, item.Quantidade);
            Assert.Equal(30m, Assert.Single(nota.Pagamentos).Valor);
        }

        [Fact]
        public void Navegacao_GenerateUpdate_ScriptsTheRowsBackAndLeavesExistingOnes()
        {
            var id = Guid.NewGuid();
            // The apostrophe in Codigo and the null Controlador test that the generated script
            // quotes text and writes nulls so that they load back unchanged.
            Sql("insert into [Rota] ([ID], [Codigo], [Url], [Controlador]) values (@p0, @p1, @p2, null)", id, "it's", "/rota/" + id);
            new ralmelio.biz.Navegacao { Credentials = Admin }.GenerateUpdate();

            var linhas = new List<string>();
            using (var conexao = new SqlConnection(ralmelio.data.Command.ConnectionString))
            {
                conexao.Open();
                // Every row the script procedure returns is read before any statement runs. The
                // connection cannot run another command while this reader is open, and the reader
                // is disposed before the statements are executed.
                using (var leitor = new SqlCommand("exec [GenerateSystemUpdateInsertScript] Rota, 0, 1", conexao).ExecuteReader())
                    while (leitor.Read()) linhas.Add(leitor.GetString(0));
                // Deleting the row before replaying the script shows that the script puts it back.
                // Rows that were not deleted must take the replay without an error or a duplicate.
                Sql("delete from [Rota] where [ID] = @p0", id);
                foreach (var linha in linhas) new SqlCommand(linha, conexao).ExecuteNonQuery();
            }

            Assert.Equal("it's", Sql("select [Codigo] from [Rota] where [ID] = @p0", id));
            Assert.Equal(DBNull.Value, Sql("select [Controlador] from [Rota] where [ID] = @p0", id));
            // The row count equals the number of statements, so the script covers each row of Rota
            // once.
            Assert.Equal(linhas.Count, Convert.ToInt32(Sql("select count(*) from [Rota]")));
        }
    }
}
