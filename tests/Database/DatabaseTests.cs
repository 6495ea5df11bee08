using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.Database
{
    /// <summary>
    /// The data layer against the schema and seed of 008_ralmeliodata/Database, through the SQL
    /// Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests
    {
        static readonly Guid Admin = DatabaseFixture.Administrador;

        [Fact]
        public void Marca_SaveGetSearchCountDelete()
        {
            var data = new ralmelio.data.Marca { Credentials = Admin };
            // The random suffix goes into the name so that GetAll and Count by this text find only
            // this test's row, whatever else the shared database holds.
            var chave = "M" + Guid.NewGuid().ToString("N").Substring(0, 10);

            var salva = data.Save(new entities.Marca { Nome = "Marca " + chave, Descricao = "Teste", Ativo = true });

            Assert.NotNull(salva);
            Assert.NotEqual(Guid.Empty, salva.ID);
            Assert.False(string.IsNullOrWhiteSpace(salva.Codigo));
            Assert.Equal(Admin, salva.CriadoPor.ID);

            var lida = data.Get(salva.ID);
            Assert.Equal("Marca " + chave, lida.Nome);
            Assert.Equal("Teste", lida.Descricao);
            Assert.True(lida.Ativo);

            lida.Nome = "Marca " + chave + " alterada";
            data.Save(lida);
            Assert.Equal("Marca " + chave + " alterada", data.Get(salva.ID).Nome);

            var achadas = data.GetAll(chave, true);
            Assert.Single(achadas);
            Assert.Equal(salva.ID, achadas[0].ID);
            Assert.Equal(1, data.Count(chave, true));
            // The row was saved with Ativo true, so the count with true is 1 and the count with
            // false is 0.
            Assert.Equal(0, data.Count(chave, false));

            data.Delete(salva.ID);

            Assert.Null(data.Get(salva.ID));
            // With null the count covers both states, so 0 shows the row is gone rather than only
            // inactive.
            Assert.Equal(0, data.Count(chave, null));
        }

        [Fact]
        public void VendaVarejo_SavesItemsAndPaymentsAndCancels()
        {
            var vendaData = new ralmelio.data.VendaVarejo { Credentials = Admin };
            var venda = new entities.VendaVarejo
            {
                Nome = "Venda",
                Emissao = new DateTime(2026, 1, 5, 10, 30, 0),
                PeriodoFechamento = "202601",
                QuantidadeVenda = 3,
                ValorSubtotal = 30m,
                ValorTotal = 27.5m,
                ValorPago = 27.5m,
                Itens = new List<entities.ItemVendaVarejo>
                {
                    new entities.ItemVendaVarejo { Sequencia = 1, Quantidade = 2, PrecoUnitario = 10m, PrecoLiquido = 9m, ValorTotal = 18m, CodigoBarra = "789000000001" },
                    new entities.ItemVendaVarejo { Sequencia = 2, Quantidade = 1, PrecoUnitario = 10m, PrecoLiquido = 9.5m, ValorTotal = 9.5m, CodigoBarra = "789000000002" },
                },
                Pagamentos = new List<entities.PagamentoVendaVarejo>
                {
                    new entities.PagamentoVendaVarejo { Parcela = "1", Tipo = entities.TipoPagamento.Dinheiro, Valor = 27.5m, Vencimento = new DateTime(2026, 1, 5) },
                },
            };

            var salva = vendaData.Save(venda);

            Assert.NotNull(salva);
            Assert.Equal(27.5m, salva.ValorTotal);
            // QuantidadeVenda comes back as a double. The 3 is the 2 + 1 units of the two items.
            Assert.Equal(3d, salva.QuantidadeVenda);
            Assert.Equal(new DateTime(2026, 1, 5, 10, 30, 0), salva.Emissao);

            // Items and payments are read back through a filter that carries only the sale's ID.
            var filtroItem = new entities.ItemVendaVarejo { VendaVarejo = new entities.VendaVarejo { ID = salva.ID } };
            var itens = new ralmelio.data.ItemVendaVarejo { Credentials = Admin }.GetAll(filtroItem, null, null).OrderBy(a => a.Sequencia).ToList();
            Assert.Equal(2, itens.Count);
            Assert.Equal(new[] { 18m, 9.5m }, itens.Select(a => a.ValorTotal.Value));
            Assert.Equal("789000000002", itens[1].CodigoBarra);
            Assert.Equal(salva.ID, itens[0].VendaVarejo.ID);

            var filtroPagamento = new entities.PagamentoVendaVarejo { VendaVarejo = new entities.VendaVarejo { ID = salva.ID } };
            var pagamentos = new ralmelio.data.PagamentoVendaVarejo { Credentials = Admin }.GetAll(filtroPagamento, null, null);
            Assert.Single(pagamentos);
            Assert.Equal(27.5m, pagamentos[0].Valor);

            vendaData.Cancel(salva.ID);
            var cancelada = vendaData.Get(salva.ID);
            Assert.Equal(entities.VendaVarejoStatus.Cancelado, cancelada.Status);
            // After Cancel, the cancelled quantity is the whole 3 units sold and every item is
            // marked cancelled.
            Assert.Equal(3d, cancelada.QuantidadeCancelada);
            Assert.All(new ralmelio.data.ItemVendaVarejo { Credentials = Admin }.GetAll(filtroItem, null, null), a => Assert.True(a.IndicaCancelado));

            vendaData.Delete(salva.ID);
            Assert.Null(vendaData.Get(salva.ID));
        }

        [Fact]
        public void GetItem_HidesRestrictedObjectsFromUsersWithoutPermission()
        {
            var outro = new ralmelio.data.Usuario { Credentials = Admin }.Save(new entities.Usuario
            {
                Nome = "u" + Guid.NewGuid().ToString("N").Substring(0, 10),
                Email = "outro@localhost",
                Perfil = entities.UsuarioPerfil.Operador,
                Senha = "outro",
            });

            var aberta = new ralmelio.data.CategoriaTarefa { Credentials = Admin }.Save(new entities.CategoriaTarefa { Nome = "Aberta", IndicaRestrito = false });
            var restrita = new ralmelio.data.CategoriaTarefa { Credentials = Admin }.Save(new entities.CategoriaTarefa { Nome = "Restrita", IndicaRestrito = true });

            var visaoOutro = new ralmelio.data.CategoriaTarefa { Credentials = outro.ID };
            Assert.NotNull(visaoOutro.Get(aberta.ID));
            // The operator sees the open category, but Get returns null for the restricted one.
            // The admin still reads it.
            Assert.Null(visaoOutro.Get(restrita.ID));

            Assert.NotNull(new ralmelio.data.CategoriaTarefa { Credentials = Admin }.Get(restrita.ID));
        }

        [Fact]
        public void GetPermiteClasse_GrantsWhatTheUsersGroupsAllow()
        {
            var marca = ralmelio.data.Classe.Default.Marca.ID;

            var admin = Security.GetPermiteClasse(Admin, marca);
            Assert.True(admin.Listar);
            Assert.True(admin.Remover);
            Assert.True(admin.AcessoEspecial);

            // A random user ID belongs to no group, so every permission is false.
            var ninguem = Security.GetPermiteClasse(Guid.NewGuid(), marca);
            Assert.False(ninguem.Listar);
            Assert.False(ninguem.Criar);
        }

        [Fact]
        public void EveryDataClassQuery_RunsAgainstTheSchema()
        {
            var falhas = new List<string>();
            var tipos = typeof(ralmelio.data.Marca).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && IsDataClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName)
                .ToList();

            // Guards against the filter matching nothing, which would let the loop pass with no
            // failures.
            Assert.True(tipos.Count > 150, "data classes found: " + tipos.Count);

            foreach (var tipo in tipos)
            {
                // Failures are collected rather than thrown, so one run lists every class whose
                // query does not match the schema.
                try
                {
                    var instancia = Activator.CreateInstance(tipo);
                    ((ralmelio.data.Base)instancia).Credentials = Admin;
                    var query = (string)tipo.GetProperty("Query").GetValue(instancia);
                    // Wrapping the query as a derived table with top 0 makes SQL Server compile it
                    // against the schema and return no rows. The alias is required, since a
                    // derived table without one is a syntax error.
                    Command.ExecuteReader("select top 0 * from (" + query + ") as q");
                }
                catch (Exception ex)
                {
                    // Activator.CreateInstance and PropertyInfo.GetValue wrap what a constructor
                    // or getter throws in a TargetInvocationException, so the inner message is the
                    // one that names the cause.
                    falhas.Add(tipo.FullName + ": " + (ex.InnerException ?? ex).Message);
                }
            }

            Assert.True(falhas.Count == 0, string.Join(Environment.NewLine, falhas));
        }

        static bool IsDataClass(Type t)
        {
            // Walks the whole base chain, since a data class may derive from Base<T> through
            // intermediate classes.
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ralmelio.data.Base<>))
                    return true;
            return false;
        }
    }
}
