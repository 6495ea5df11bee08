/*
 * Builds the financial reports of an analytics layer: income statements, cash-flow projections,
 * the span of years in the data, and current-month summaries of receivables and payables. Two
 * methods call stored procedures and pass Credentials as a parameter. The DRE methods that take a
 * filial run three entity-based GroupAll queries and merge their rows in memory. Every other
 * method formats Credentials into a hand-written SQL string that joins each source table to
 * dbo.GetItem, then runs it through GroupAll, and most return the rows unchanged. The two resumo
 * methods pick month, week and day totals out of a ROLLUP result and add a separate overdue total.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using ralmelio.data;

#endregion

namespace ralmelio.analytics
{
    /// <summary>
    /// Holds no fields of its own. Every method reads the Credentials member and builds fresh
    /// command objects, so calls are independent of one another and can be made in any order.
    /// </summary>
    public class Financeiro : Base
    {
        #region Metodos

        /// <summary>
        /// Returns one year of income-statement rows from a stored procedure chosen by regime. The
        /// rows come back as column-name dictionaries, exactly as Command.ExecuteReader yields
        /// them, with no reshaping in this class.
        /// </summary>
        public List<Dictionary<string, object>> GetAllDRE(entities.Regime? regime, int ano, entities.Filial filial)
        {
            // The accrual-basis procedure is the default. A null regime and any regime other than
            // Caixa both read by competência.
            string commandText = "exec [GetAllDRECompetencia] @p0, @p1, @p2";

            // Only Regime.Caixa switches to the cash-basis procedure. Both procedures take the
            // same three parameters, so the argument list below serves either one unchanged.
            if (regime == entities.Regime.Caixa)
                commandText = "exec [GetAllDRECaixa] @p0, @p1, @p2";

            // The three values after commandText line up with @p0, @p1 and @p2 in the order given:
            // Credentials, the year, then the company id of the filial. A null filial, or a filial
            // whose Empresa is null, makes the null-conditional chain pass null as the third value
            // instead of throwing.
            var result = Command.ExecuteReader(commandText, Credentials, ano, filial?.Empresa?.ID);

            return result;
        }

        /// <summary>
        /// Returns the yearly cash-flow rows from the GetAllFluxoCaixa procedure. Unlike GetAllDRE
        /// there is no regime choice, so there is only one command text.
        /// </summary>
        public List<Dictionary<string, object>> GetAllFluxoCaixa(int ano, entities.Filial filial)
        {
            string commandText = "exec [GetAllFluxoCaixa] @p0, @p1, @p2";

            // Uses the same parameter layout as GetAllDRE: Credentials, then the year, then the
            // company id. The company id is null when filial or its Empresa is null.
            var result = Command.ExecuteReader(commandText, Credentials, ano, filial?.Empresa?.ID);

            return result;
        }

        /// <summary>
        /// Finds the first and last year that appear anywhere in the payable and receivable data.
        /// This gives the range of years the yearly reports have anything to show for.
        /// </summary>
        public List<Dictionary<string, object>> GetBase()
        {
            // The data object only runs GroupAll here. Credentials reaches the query through the
            // formatted SQL text, not through a property of this object.
            var command = new data.VendaVarejo();
            // The column list is a single star, and both filter arrays are empty, for a query that
            // already produces its final two columns.
            string[] columns = { "*" };
            string[] filterColumns = { };
            string[] filterColumns0 = { };

            // Each of the six branches yields one date per row: competência start for títulos,
            // emissão for cheques and cards, on both the payable and receivable side. UNION ALL
            // stacks these under the alias data. The outer select has no GROUP BY, so it returns
            // exactly one row with minAno and maxAno, and both are null when no source has any
            // row. The same Credentials value fills all six GetItem placeholders.
            string commandText = string.Format(@"select year(min(data)) as minAno, year(max(data)) maxAno  
                       from (
                            select [competencia.inicio] as data from ctituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.id = ai.id
                            union all
                            select emissao as data  from cchequePagar a (nolock) join dbo.GetItem('{1}') ai on a.id = ai.id
                            union all
                            select emissao as data from ccartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.id = ai.id
                            union all
                            select [competencia.inicio] as data from ctituloReceber a (nolock) join dbo.GetItem('{3}') ai on a.id = ai.id
                            union all
                            select emissao as data  from cchequeReceber a (nolock) join dbo.GetItem('{4}') ai on a.id = ai.id
                            union all
                            select emissao as data from ccartaoReceber a (nolock) join dbo.GetItem('{5}') ai on a.id = ai.id
                        ) sub", Credentials, Credentials, Credentials, Credentials, Credentials, Credentials);

            // The single-row result is returned as is, carrying minAno and maxAno.
            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns0);

            return resut;
        }

        /// <summary>
        /// Builds a payable income statement for one year and one filial. Three queries, over
        /// títulos, cheques and card installments, each pivot ValorOriginal into twelve month
        /// columns per category and subcategory. The three lists are then merged so that each
        /// category pair appears once with summed months. The year arrives as a string and is
        /// converted with ToInt32 every time a boundary date is built.
        /// </summary>
        public List<Dictionary<string, object>> GetDREPagar(string ano, entities.Filial filial)
        {
            // The título query reaches the filial through the invoice the título belongs to. That
            // is why Filial is set on Fatura inside the filter entity rather than on the título
            // itself. Credentials is copied onto each command object so the entity-based GroupAll
            // calls run under it.
            var fatura = new TituloPagar { Credentials = Credentials };
            var argumento = new entities.TituloPagar { Fatura = new entities.FaturaPagar { Filial = filial } };

            // Cheques carry the filial directly, so the filter entity sets Filial at the top
            // level.
            var baixas = new ChequePagar { Credentials = Credentials };
            var baseCheque = new entities.ChequePagar { Filial = filial };

            // Card installments reach the filial through their parent card, so Filial is set on
            // Cartao inside the installment entity.
            var cartao = new ParcelaCartaoPagar { Credentials = Credentials };
            var baseCartao = new entities.ParcelaCartaoPagar { Cartao = new entities.CartaoPagar { Filial = filial } };

            // Each month column sums ValorOriginal only for rows whose competência start falls in
            // that month, so one input row adds to exactly one month and to Total. Example: a
            // título of 120 with competência start in March adds 120 to Marco and 120 to Total,
            // and zero elsewhere. A missing category or subcategory name falls back to 'Nenhuma'.
            // These aliases become the dictionary keys that the merge below reads.
            string[] selects =
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Janeiro        = sum(case when month([competencia.inicio]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([competencia.inicio]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([competencia.inicio]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([competencia.inicio]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([competencia.inicio]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([competencia.inicio]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([competencia.inicio]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([competencia.inicio]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([competencia.inicio]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([competencia.inicio]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([competencia.inicio]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([competencia.inicio]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            // Grouping uses the raw name columns, while the selects wrap them in coalesce. As a
            // result, rows with a null name form one group that is labelled 'Nenhuma'.
            string[] groupBy = { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            // The same groupBy and having pair is rebuilt before each of the three queries. This
            // keeps every query's output shaped alike for the merge.
            string[] having = { "1", "2" };

            // After the null comes the filial filter. Then come a lower and an upper entity whose
            // competência start is January 1 and December 31 of the requested year; these bound
            // the query to that year. A year outside 1 to 9999 makes the DateTime constructor
            // throw before any query runs.
            var result1 = fatura.GroupAll(null, argumento,
                new entities.TituloPagar
                {
                    Competencia = new entities.Competencia
                    {
                        Inicio =
                            new System.DateTime(ano.ToInt32(), 1, 1)
                    }
                },
                new entities.TituloPagar
                {
                    Competencia = new entities.Competencia
                    {
                        Inicio =
                            new System.DateTime(ano.ToInt32(), 12, 31)
                    }
                }, selects,
                groupBy, having);

            // Cheques have no competência, so the same pivot is built on Emissao. The column
            // aliases stay identical to the título query because the merge reads them by name;
            // renaming one here would lose that month for cheques.
            selects = new[]
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Janeiro        = sum(case when month([Emissao]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([Emissao]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([Emissao]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([Emissao]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([Emissao]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([Emissao]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([Emissao]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([Emissao]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([Emissao]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([Emissao]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([Emissao]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([Emissao]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            groupBy = new[] { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            having = new[] { "1", "2" };

            // The cheque query is bounded by emission date from January 1 to December 31 of the
            // year and filtered by the filial on the cheque.
            var result2 = baixas.GroupAll(null, baseCheque,
                new entities.ChequePagar
                {
                    Emissao =
                        new System.DateTime(ano.ToInt32(), 1, 1)
                },
                new entities.ChequePagar
                {
                    Emissao =
                        new System.DateTime(ano.ToInt32(), 12, 31)
                }, selects, groupBy,
                having);

            // Installments take their month from the parent card's emission date. All installments
            // of one card therefore land in the card's emission month, even those that fall due in
            // later months.
            selects = new[]
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Janeiro        = sum(case when month([Cartao.Emissao]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([Cartao.Emissao]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([Cartao.Emissao]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([Cartao.Emissao]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([Cartao.Emissao]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([Cartao.Emissao]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([Cartao.Emissao]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([Cartao.Emissao]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([Cartao.Emissao]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([Cartao.Emissao]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([Cartao.Emissao]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([Cartao.Emissao]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            groupBy = new[] { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            having = new[] { "1", "2" };

            // The bounds sit on the nested Cartao.Emissao, so the year limit applies to the card's
            // emission date, the same date the month columns use.
            var result3 = cartao.GroupAll(null, baseCartao,
                new entities.ParcelaCartaoPagar
                {
                    Cartao = new entities.CartaoPagar
                    {
                        Emissao =
                            new System.DateTime(ano.ToInt32(), 1, 1)
                    }
                },
                new entities.ParcelaCartaoPagar
                {
                    Cartao = new entities.CartaoPagar
                    {
                        Emissao =
                            new System.DateTime(ano.ToInt32(), 12, 31)
                    }
                }, selects, groupBy,
                having);


            // Dictionary does not override equality, so Union compares rows by reference. Because
            // the three queries produce distinct row objects, Union keeps every one of them and in
            // effect concatenates the lists. A category pair present in several sources therefore
            // appears several times until the grouping below.
            var finalResult = result1.Union(result2).Union(result3).ToList();

            // Rows are regrouped on their Categoria and SubCategoria values. The anonymous-type
            // key compares members with Equals, so equal names from different sources fall into
            // one group. Each month and Total are summed after ToDecimal. Example: Aluguel /
            // Nenhuma with Janeiro 100 from títulos and Janeiro 50 from cheques becomes one row
            // with Janeiro 150, and its Total includes both. Each output row carries exactly the
            // fifteen keys listed here.
            var fresult = finalResult
                .GroupBy(a => new { Categoria = a["Categoria"], SubCategoria = a["SubCategoria"] })
                .Select(a => new Dictionary<string, object>
                {
                    {"Categoria", a.Key.Categoria},
                    {"SubCategoria", a.Key.SubCategoria},
                    {
                        "Janeiro",
                        a.Sum(s => s["Janeiro"].ToDecimal())
                    },
                    {
                        "Fevereiro",
                        a.Sum(s => s["Fevereiro"].ToDecimal())
                    },
                    {
                        "Marco",
                        a.Sum(s => s["Marco"].ToDecimal())
                    },
                    {
                        "Abril",
                        a.Sum(s => s["Abril"].ToDecimal())
                    },
                    {
                        "Maio",
                        a.Sum(s => s["Maio"].ToDecimal())
                    },
                    {
                        "Junho",
                        a.Sum(s => s["Junho"].ToDecimal())
                    },
                    {
                        "Julho",
                        a.Sum(s => s["Julho"].ToDecimal())
                    },
                    {
                        "Agosto",
                        a.Sum(s => s["Agosto"].ToDecimal())
                    },
                    {
                        "Setembro",
                        a.Sum(s => s["Setembro"].ToDecimal())
                    },
                    {
                        "Outubro",
                        a.Sum(s => s["Outubro"].ToDecimal())
                    },
                    {
                        "Novembro",
                        a.Sum(s => s["Novembro"].ToDecimal())
                    },
                    {
                        "Dezembro",
                        a.Sum(s => s["Dezembro"].ToDecimal())
                    },
                    {
                        "Total",
                        a.Sum(s => s["Total"].ToDecimal())
                    }
                })
                .ToList();

            return fresult;
        }

        /// <summary>
        /// The receivable counterpart of GetDREPagar. It runs the same three-source pivot over
        /// títulos, cheques and card installments of the filial, merged into one row per category
        /// pair.
        /// </summary>
        public List<Dictionary<string, object>> GetDREReceber(string ano, entities.Filial filial)
        {
            // The filters mirror the payable side. Títulos reach the filial through their invoice,
            // cheques carry it directly, and installments reach it through the parent card.
            var fatura = new TituloReceber { Credentials = Credentials };
            var argumento = new entities.TituloReceber { Fatura = new entities.FaturaReceber { Filial = filial } };

            var baixas = new ChequeReceber { Credentials = Credentials };
            var baseCheque = new entities.ChequeReceber { Filial = filial };

            var cartao = new ParcelaCartaoReceber { Credentials = Credentials };
            var baseCartao = new entities.ParcelaCartaoReceber { Cartao = new entities.CartaoReceber { Filial = filial } };

            // Unlike the other two selects, this one also returns a Valororiginal sum. The merge
            // builds new dictionaries from a fixed key list, so that column does not reach the
            // result.
            string[] selects =
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Valororiginal  = sum(valororiginal)",
                "Janeiro        = sum(case when month([competencia.inicio]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([competencia.inicio]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([competencia.inicio]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([competencia.inicio]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([competencia.inicio]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([competencia.inicio]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([competencia.inicio]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([competencia.inicio]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([competencia.inicio]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([competencia.inicio]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([competencia.inicio]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([competencia.inicio]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            string[] groupBy = { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            string[] having = { "1", "2" };

            // The título query is bounded to competência starts from January 1 to December 31 of
            // the parsed year.
            var result1 = fatura.GroupAll(null, argumento,
                new entities.TituloReceber
                {
                    Competencia = new entities.Competencia
                    {
                        Inicio =
                            new System.DateTime(ano.ToInt32(), 1, 1)
                    }
                },
                new entities.TituloReceber
                {
                    Competencia = new entities.Competencia
                    {
                        Inicio =
                            new System.DateTime(ano.ToInt32(), 12, 31)
                    }
                }, selects,
                groupBy, having);

            // Cheques pivot on Emissao with the same aliases as the título query, so the merge can
            // add their months together.
            selects = new[]
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Janeiro        = sum(case when month([Emissao]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([Emissao]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([Emissao]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([Emissao]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([Emissao]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([Emissao]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([Emissao]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([Emissao]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([Emissao]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([Emissao]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([Emissao]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([Emissao]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            groupBy = new[] { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            having = new[] { "1", "2" };

            // The cheque query is bounded by emission date within the requested year.
            var result2 = baixas.GroupAll(null, baseCheque,
                new entities.ChequeReceber
                {
                    Emissao =
                        new System.DateTime(ano.ToInt32(), 1, 1)
                },
                new entities.ChequeReceber
                {
                    Emissao =
                        new System.DateTime(ano.ToInt32(), 12, 31)
                }, selects, groupBy,
                having);

            // Installments pivot on their card's emission date, so every installment of a card
            // counts in the month the card was issued.
            selects = new[]
            {
                "Categoria      = coalesce([Categoria.Nome], 'Nenhuma')",
                "SubCategoria   = coalesce([Subcategoria.Nome], 'Nenhuma')",
                "Janeiro        = sum(case when month([Cartao.Emissao]) =  1 then ValorOriginal else 0 end)",
                "Fevereiro      = sum(case when month([Cartao.Emissao]) =  2 then ValorOriginal else 0 end)",
                "Marco          = sum(case when month([Cartao.Emissao]) =  3 then ValorOriginal else 0 end)",
                "Abril          = sum(case when month([Cartao.Emissao]) =  4 then ValorOriginal else 0 end)",
                "Maio           = sum(case when month([Cartao.Emissao]) =  5 then ValorOriginal else 0 end)",
                "Junho          = sum(case when month([Cartao.Emissao]) =  6 then ValorOriginal else 0 end)",
                "Julho          = sum(case when month([Cartao.Emissao]) =  7 then ValorOriginal else 0 end)",
                "Agosto         = sum(case when month([Cartao.Emissao]) =  8 then ValorOriginal else 0 end)",
                "Setembro       = sum(case when month([Cartao.Emissao]) =  9 then ValorOriginal else 0 end)",
                "Outubro        = sum(case when month([Cartao.Emissao]) = 10 then ValorOriginal else 0 end)",
                "Novembro       = sum(case when month([Cartao.Emissao]) = 11 then ValorOriginal else 0 end)",
                "Dezembro       = sum(case when month([Cartao.Emissao]) = 12 then ValorOriginal else 0 end)",
                "Total          = sum(ValorOriginal)"
            };
            groupBy = new[] { "[Categoria.Nome]", "[SubCategoria.Nome]" };
            having = new[] { "1", "2" };

            // The year bounds apply to the nested card emission date, which matches the month
            // columns above.
            var result3 = cartao.GroupAll(null, baseCartao,
                new entities.ParcelaCartaoReceber
                {
                    Cartao = new entities.CartaoReceber
                    {
                        Emissao =
                            new System.DateTime(ano.ToInt32(), 1,
                                1)
                    }
                },
                new entities.ParcelaCartaoReceber
                {
                    Cartao = new entities.CartaoReceber
                    {
                        Emissao =
                            new System.DateTime(ano.ToInt32(), 12,
                                31)
                    }
                }, selects, groupBy, having);

            // Union is reference-based for dictionaries, so every row from the three sources is
            // kept; merging happens only in the grouping below.
            var finalResult = result1.Union(result2).Union(result3).ToList();

            // Rows from the three sources are regrouped by category pair, and each month and Total
            // are summed. The 'Nenhuma' fallback in every select makes unnamed rows from all
            // sources merge into one group.
            var fresult = finalResult
                .GroupBy(a => new { Categoria = a["Categoria"], SubCategoria = a["SubCategoria"] })
                .Select(a => new Dictionary<string, object>
                {
                    {"Categoria", a.Key.Categoria},
                    {"SubCategoria", a.Key.SubCategoria},
                    {
                        "Janeiro",
                        a.Sum(s => s["Janeiro"].ToDecimal())
                    },
                    {
                        "Fevereiro",
                        a.Sum(s => s["Fevereiro"].ToDecimal())
                    },
                    {
                        "Marco",
                        a.Sum(s => s["Marco"].ToDecimal())
                    },
                    {
                        "Abril",
                        a.Sum(s => s["Abril"].ToDecimal())
                    },
                    {
                        "Maio",
                        a.Sum(s => s["Maio"].ToDecimal())
                    },
                    {
                        "Junho",
                        a.Sum(s => s["Junho"].ToDecimal())
                    },
                    {
                        "Julho",
                        a.Sum(s => s["Julho"].ToDecimal())
                    },
                    {
                        "Agosto",
                        a.Sum(s => s["Agosto"].ToDecimal())
                    },
                    {
                        "Setembro",
                        a.Sum(s => s["Setembro"].ToDecimal())
                    },
                    {
                        "Outubro",
                        a.Sum(s => s["Outubro"].ToDecimal())
                    },
                    {
                        "Novembro",
                        a.Sum(s => s["Novembro"].ToDecimal())
                    },
                    {
                        "Dezembro",
                        a.Sum(s => s["Dezembro"].ToDecimal())
                    },
                    {
                        "Total",
                        a.Sum(s => s["Total"].ToDecimal())
                    }
                })
                .ToList();

            return fresult;
        }

        /// <summary>
        /// Builds a receivable income statement for a year with no filial filter. One hand-written
        /// query stacks títulos, cheques and card installments, each row carrying a month pivot.
        /// GroupAll then aggregates the pivot columns per category and subcategory.
        /// </summary>
        public List<Dictionary<string, object>> GetDREReceber(string ano)
        {
            // The data object only runs the SQL; Credentials is embedded in the text.
            var command = new data.VendaVarejo();
            // Each source row holds its value in exactly one mesN column. Summing mesN per group
            // therefore gives the monthly totals, and summing valororiginal gives the yearly one.
            // These expressions refer to the aliases produced by the query below, so renaming an
            // alias there means changing it here too.
            string[] columns = { "categoria", "subcategoria", "sum(valororiginal) as valororiginal",
                                "sum(mes1) as mes1", "sum(mes2) as mes2", "sum(mes3) as mes3", "sum(mes4) as mes4",
                                "sum(mes5) as mes5", "sum(mes6) as mes6", "sum(mes7) as mes7", "sum(mes8) as mes8",
                                "sum(mes9) as mes9", "sum(mes10) as mes10", "sum(mes11) as mes11", "sum(mes12) as mes12" };
            // These name the two non-aggregated entries of columns and are passed to GroupAll
            // along with them.
            string[] filterColumns = { "categoria", "subcategoria" };
            string[] filterColumns0 = { "1" };

            // The placeholders alternate: even ones take Credentials for GetItem, and odd ones
            // take the integer year. The quoted year is implicitly converted back to a number when
            // compared with YEAR(). Títulos are dated by competência start, cheques by emissão,
            // and installments by their card's emissão, and each branch's where keeps that date
            // inside the year. A missing name becomes 'Nenhum'. Example: a cheque emitted in March
            // for 200 yields mes3 = 200 and every other mesN = 0.
            string commandText = string.Format(@"
                            select [competencia.inicio] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valororiginal ,
                              case when month([competencia.inicio]) = 1 then valororiginal else 0 end as mes1,
                              case when month([competencia.inicio]) = 2 then valororiginal else 0 end as mes2,
                              case when month([competencia.inicio]) = 3 then valororiginal else 0 end as mes3,
                              case when month([competencia.inicio]) = 4 then valororiginal else 0 end as mes4,
                              case when month([competencia.inicio]) = 5 then valororiginal else 0 end as mes5,
                              case when month([competencia.inicio]) = 6 then valororiginal else 0 end as mes6,
                              case when month([competencia.inicio]) = 7 then valororiginal else 0 end as mes7,
                              case when month([competencia.inicio]) = 8 then valororiginal else 0 end as mes8,
                              case when month([competencia.inicio]) = 9 then valororiginal else 0 end as mes9,
                              case when month([competencia.inicio]) = 10 then valororiginal else 0 end as mes10,
                              case when month([competencia.inicio]) = 11 then valororiginal else 0 end as mes11,
                              case when month([competencia.inicio]) = 12 then valororiginal else 0 end as mes12
                                from ctituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.id = ai.id
                            where year([competencia.inicio]) = '{1}'
                        union all
                            select emissao as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valororiginal,
                            case when month([emissao]) = 1 then valororiginal else 0 end as mes1,
                              case when month([emissao]) = 2 then valororiginal else 0 end as mes2,
                              case when month([emissao]) = 3 then valororiginal else 0 end as mes3,
                              case when month([emissao]) = 4 then valororiginal else 0 end as mes4,
                              case when month([emissao]) = 5 then valororiginal else 0 end as mes5,
                              case when month([emissao]) = 6 then valororiginal else 0 end as mes6,
                              case when month([emissao]) = 7 then valororiginal else 0 end as mes7,
                              case when month([emissao]) = 8 then valororiginal else 0 end as mes8,
                              case when month([emissao]) = 9 then valororiginal else 0 end as mes9,
                              case when month([emissao]) = 10 then valororiginal else 0 end as mes10,
                              case when month([emissao]) = 11 then valororiginal else 0 end as mes11,
                              case when month([emissao]) = 12 then valororiginal else 0 end as mes12  
                                from cchequeReceber a (nolock) join dbo.GetItem('{2}') ai on a.id = ai.id
                            where year([emissao]) = '{3}'
                        union all
                            select [cartao.emissao] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valororiginal  ,
                            case when month([cartao.emissao]) = 1 then valororiginal else 0 end as mes1,
                              case when month([cartao.emissao]) = 2 then valororiginal else 0 end as mes2,
                              case when month([cartao.emissao]) = 3 then valororiginal else 0 end as mes3,
                              case when month([cartao.emissao]) = 4 then valororiginal else 0 end as mes4,
                              case when month([cartao.emissao]) = 5 then valororiginal else 0 end as mes5,
                              case when month([cartao.emissao]) = 6 then valororiginal else 0 end as mes6,
                              case when month([cartao.emissao]) = 7 then valororiginal else 0 end as mes7,
                              case when month([cartao.emissao]) = 8 then valororiginal else 0 end as mes8,
                              case when month([cartao.emissao]) = 9 then valororiginal else 0 end as mes9,
                              case when month([cartao.emissao]) = 10 then valororiginal else 0 end as mes10,
                              case when month([cartao.emissao]) = 11 then valororiginal else 0 end as mes11,
                              case when month([cartao.emissao]) = 12 then valororiginal else 0 end as mes12  
                                from cPARCELAcartaoReceber a (nolock) join dbo.GetItem('{4}') ai on a.id = ai.id
                            where year([cartao.emissao]) = '{5}'
                        ", Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32());

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns0);

            return resut;
        }

        /// <summary>
        /// Projects payable cash flow for a year. Six sources are stacked: open títulos, cheques
        /// and card installments, plus the liquidação records of each. Each row places its amount
        /// in one month column, and GroupAll then aggregates per category and subcategory.
        /// </summary>
        public List<Dictionary<string, object>> GetFluxoCaixaPagar(string ano)
        {
            var command = new data.VendaVarejo();
            // This is the same column list as the receivable DRE overload. For the open-item
            // branches, valororiginal holds the open balance. For the liquidação branches, it
            // holds their valor.
            string[] columns = { "categoria", "subcategoria", "sum(valororiginal) as valororiginal",
                                "sum(mes1) as mes1", "sum(mes2) as mes2", "sum(mes3) as mes3", "sum(mes4) as mes4",
                                "sum(mes5) as mes5", "sum(mes6) as mes6", "sum(mes7) as mes7", "sum(mes8) as mes8",
                                "sum(mes9) as mes9", "sum(mes10) as mes10", "sum(mes11) as mes11", "sum(mes12) as mes12" };
            string[] filterColumns = { "categoria", "subcategoria" };
            string[] filterColumns0 = { "1" };

            // Open branches bucket each row in one of two ways. If it is due by now and still has
            // an open balance, that balance goes to the current month's column, whatever its own
            // dates. If it is due later, it goes to the month of its competência start; cheques
            // use emissão and installments use card emissão. The where clause admits future-due
            // rows of the requested year and overdue open rows of any year. Example: in May, a
            // título due in March with 300 open lands in mes5.
            string commandText = string.Format(@"
                            select [competencia.inicio] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valoremaberto valororiginal ,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([competencia.inicio]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([competencia.inicio]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([competencia.inicio]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([competencia.inicio]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([competencia.inicio]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([competencia.inicio]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([competencia.inicio]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([competencia.inicio]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([competencia.inicio]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([competencia.inicio]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([competencia.inicio]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([competencia.inicio]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from ctituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.id = ai.id
                            where (year([competencia.inicio]) = '{1}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                            union all
                                select [data] as data, isnull([Titulo.categoria.nome], 'Nenhum') as Categoria, isnull([Titulo.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
                                  case when month([Data]) = 1  then valor  else 0 end as mes1,
                                  case when month([Data]) = 2  then valor  else 0 end as mes2,
                                  case when month([Data]) = 3  then valor  else 0 end as mes3,
                                  case when month([Data]) = 4  then valor  else 0 end as mes4,
                                  case when month([Data]) = 5  then valor  else 0 end as mes5,
                                  case when month([Data]) = 6  then valor  else 0 end as mes6,
                                  case when month([Data]) = 7  then valor  else 0 end as mes7,
                                  case when month([Data]) = 8  then valor  else 0 end as mes8,
                                  case when month([Data]) = 9  then valor  else 0 end as mes9,
                                  case when month([Data]) = 10 then valor else 0 end as mes10,
                                  case when month([Data]) = 11 then valor else 0 end as mes11,
                                  case when month([Data]) = 12 then valor else 0 end as mes12
                                    from cLiquidacaotituloPagar a (nolock) join dbo.GetItem('{2}') ai on a.[Titulo.ID] = ai.ID
                                where year([Data]) = '{3}' 
                        union all
                            select emissao as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria, valoremaberto valororiginal,
                            case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([emissao]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([emissao]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([Emissao]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([Emissao]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([Emissao]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([Emissao]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([Emissao]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([Emissao]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([Emissao]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([Emissao]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([Emissao]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([Emissao]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from cchequePagar a (nolock) join dbo.GetItem('{4}') ai on a.ID = ai.ID
                            where (year([Emissao]) = '{5}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                        union all
                            select [data] as data, isnull([cheque.categoria.nome], 'Nenhum') as Categoria, 
						    isnull([cheque.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
                              case when month([Data]) = 1  then valor  else 0 end as mes1,
                              case when month([Data]) = 2  then valor  else 0 end as mes2,
                              case when month([Data]) = 3  then valor  else 0 end as mes3,
                              case when month([Data]) = 4  then valor  else 0 end as mes4,
                              case when month([Data]) = 5  then valor  else 0 end as mes5,
                              case when month([Data]) = 6  then valor  else 0 end as mes6,
                              case when month([Data]) = 7  then valor  else 0 end as mes7,
                              case when month([Data]) = 8  then valor  else 0 end as mes8,
                              case when month([Data]) = 9  then valor  else 0 end as mes9,
                              case when month([Data]) = 10 then valor else 0 end as mes10,
                              case when month([Data]) = 11 then valor else 0 end as mes11,
                              case when month([Data]) = 12 then valor else 0 end as mes12
                                from cliquidacaochequePagar a (nolock) join dbo.GetItem('{6}') ai on a.[Cheque.ID] = ai.ID
                            where year([Data]) = '{7}'
                         union all
                            select [cartao.Emissao] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria, valoremaberto valororiginal  ,
                            case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([cartao.Emissao]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([cartao.Emissao]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([cartao.Emissao]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([cartao.Emissao]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([cartao.Emissao]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([cartao.Emissao]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([cartao.Emissao]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([cartao.Emissao]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([cartao.Emissao]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([cartao.Emissao]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([cartao.Emissao]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([cartao.Emissao]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from cPARCELAcartaoPagar a (nolock) join dbo.GetItem('{8}') ai on a.ID = ai.ID
                            where (year([cartao.emissao]) = '{9}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                         union all
                             select [data] as data, isnull([parcela.categoria.nome], 'Nenhum') as Categoria, 
								isnull([parcela.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
									case when month([Data]) = 1  then valor  else 0 end as mes1,
									case when month([Data]) = 2  then valor  else 0 end as mes2,
									case when month([Data]) = 3  then valor  else 0 end as mes3,
									case when month([Data]) = 4  then valor  else 0 end as mes4,
									case when month([Data]) = 5  then valor  else 0 end as mes5,
									case when month([Data]) = 6  then valor  else 0 end as mes6,
									case when month([Data]) = 7  then valor  else 0 end as mes7,
									case when month([Data]) = 8  then valor  else 0 end as mes8,
									case when month([Data]) = 9  then valor  else 0 end as mes9,
									case when month([Data]) = 10 then valor else 0 end as mes10,
									case when month([Data]) = 11 then valor else 0 end as mes11,
									case when month([Data]) = 12 then valor else 0 end as mes12
                                from cliquidacaocartaoPagar a (nolock) join dbo.GetItem('{10}') ai on a.[Parcela.ID] = ai.ID
                            where year([Data]) = '{11}' 
                        ", Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32());

            // A UNION ALL takes its column names from the first branch, so each liquidação
            // branch's valor lands under valororiginal, matched by position. Liquidação rows are
            // bucketed by the month of their own data, limited to that year. They take their
            // category from the parent título, cheque or installment. The twelve placeholders
            // alternate Credentials and year, so any added branch must keep that pairing.
            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns0);

            return resut;
        }


        /// <summary>
        /// Projects receivable cash flow, built like GetFluxoCaixaPagar but over the receivable
        /// tables. It stacks open títulos, cheques and card installments with their liquidação
        /// records, places each row in one month column, and aggregates per category and
        /// subcategory.
        /// </summary>
        public List<Dictionary<string, object>> GetFluxoCaixaReceber(string ano)
        {
            // The data object only runs the SQL; the row limits come from the GetItem joins in the
            // text.
            var command = new data.VendaVarejo();
            string[] columns = { "categoria", "subcategoria", "sum(valororiginal) as valororiginal",
                                "sum(mes1) as mes1", "sum(mes2) as mes2", "sum(mes3) as mes3", "sum(mes4) as mes4",
                                "sum(mes5) as mes5", "sum(mes6) as mes6", "sum(mes7) as mes7", "sum(mes8) as mes8",
                                "sum(mes9) as mes9", "sum(mes10) as mes10", "sum(mes11) as mes11", "sum(mes12) as mes12" };
            string[] filterColumns = { "categoria", "subcategoria" };
            string[] filterColumns0 = { "1" };

            // A row due at exactly the current instant meets neither where branch, because one
            // needs vencimento after now and the other before. An open row that is past due but
            // has a zero open amount is also dropped. Liquidação rows join GetItem on the parent
            // id, so the parent's admission decides whether they are included. Example: an
            // installment due next month, from a card issued in June, adds its open amount to mes6
            // rather than to its due month.
            string commandText = string.Format(@"
                       select [competencia.inicio] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valoremaberto valororiginal ,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([competencia.inicio]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([competencia.inicio]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([competencia.inicio]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([competencia.inicio]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([competencia.inicio]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([competencia.inicio]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([competencia.inicio]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([competencia.inicio]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([competencia.inicio]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([competencia.inicio]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([competencia.inicio]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([competencia.inicio]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from ctituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID
                            where (year([competencia.inicio]) = '{1}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                            union all
                                select [data] as data, isnull([Titulo.categoria.nome], 'Nenhum') as Categoria, isnull([Titulo.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
                                  case when month([Data]) = 1  then valor  else 0 end as mes1,
                                  case when month([Data]) = 2  then valor  else 0 end as mes2,
                                  case when month([Data]) = 3  then valor  else 0 end as mes3,
                                  case when month([Data]) = 4  then valor  else 0 end as mes4,
                                  case when month([Data]) = 5  then valor  else 0 end as mes5,
                                  case when month([Data]) = 6  then valor  else 0 end as mes6,
                                  case when month([Data]) = 7  then valor  else 0 end as mes7,
                                  case when month([Data]) = 8  then valor  else 0 end as mes8,
                                  case when month([Data]) = 9  then valor  else 0 end as mes9,
                                  case when month([Data]) = 10 then valor else 0 end as mes10,
                                  case when month([Data]) = 11 then valor else 0 end as mes11,
                                  case when month([Data]) = 12 then valor else 0 end as mes12
                                    from cLiquidacaotituloReceber a (nolock) join dbo.GetItem('{2}') ai on a.[Titulo.ID] = ai.ID
                                where year([Data]) = '{3}' 
                        union all
                            select emissao as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria,valoremaberto valororiginal,
                            case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([emissao]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([emissao]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([Emissao]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([Emissao]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([Emissao]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([Emissao]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([Emissao]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([Emissao]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([Emissao]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([Emissao]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([Emissao]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([Emissao]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from cchequeReceber a (nolock) join dbo.GetItem('{4}') ai on a.ID = ai.ID
                            where (year([Emissao]) = '{5}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                        union all
                            select [data] as data, isnull([cheque.categoria.nome], 'Nenhum') as Categoria, 
						    isnull([cheque.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
                              case when month([Data]) = 1  then valor  else 0 end as mes1,
                              case when month([Data]) = 2  then valor  else 0 end as mes2,
                              case when month([Data]) = 3  then valor  else 0 end as mes3,
                              case when month([Data]) = 4  then valor  else 0 end as mes4,
                              case when month([Data]) = 5  then valor  else 0 end as mes5,
                              case when month([Data]) = 6  then valor  else 0 end as mes6,
                              case when month([Data]) = 7  then valor  else 0 end as mes7,
                              case when month([Data]) = 8  then valor  else 0 end as mes8,
                              case when month([Data]) = 9  then valor  else 0 end as mes9,
                              case when month([Data]) = 10 then valor else 0 end as mes10,
                              case when month([Data]) = 11 then valor else 0 end as mes11,
                              case when month([Data]) = 12 then valor else 0 end as mes12
                                from cliquidacaochequeReceber a (nolock) join dbo.GetItem('{6}') ai on a.[Cheque.ID] = ai.ID
                            where year([Data]) = '{7}'
                         union all
                            select [cartao.Emissao] as data, isnull([categoria.nome], 'Nenhum') as Categoria, isnull([SubCategoria.nome], 'Nenhum') as SubCategoria, valoremaberto valororiginal  ,
                            case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 1) or
                               (month([cartao.Emissao]) = 1 and vencimento > getdate() ) then valoremaberto else 0 end as mes1,
                              case when  
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 2) or
                              (month([cartao.Emissao]) = 2 and vencimento > getdate() ) then valoremaberto else 0 end as mes2,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 3) or
                              (month([cartao.Emissao]) = 3 and vencimento > getdate() ) then valoremaberto else 0 end as mes3,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 4) or
                               (month([cartao.Emissao]) = 4 and vencimento > getdate() ) then valoremaberto else 0 end as mes4,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 5) or
                               (month([cartao.Emissao]) = 5 and vencimento > getdate() ) then valoremaberto else 0 end as mes5,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 6) or
                               (month([cartao.Emissao]) = 6 and vencimento > getdate() ) then valoremaberto else 0 end as mes6,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 7) or
                               (month([cartao.Emissao]) = 7 and vencimento > getdate() ) then valoremaberto else 0 end as mes7,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 8) or
                               (month([cartao.Emissao]) = 8 and vencimento > getdate() ) then valoremaberto else 0 end as mes8,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 9) or
                               (month([cartao.Emissao]) = 9 and vencimento > getdate() ) then valoremaberto else 0 end as mes9,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 10) or
                               (month([cartao.Emissao]) = 10 and vencimento > getdate() ) then valoremaberto else 0 end as mes10,
                              case when
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 11) or
                               (month([cartao.Emissao]) = 11 and vencimento > getdate() ) then valoremaberto else 0 end as mes11,
                              case when 
                              (vencimento <= getdate() and valoremaberto > 0 and month(getdate()) = 12) or
                              (month([cartao.Emissao]) = 12 and vencimento > getdate() ) then valoremaberto else 0 end as mes12
                                from cPARCELAcartaoReceber a (nolock) join dbo.GetItem('{8}') ai on a.ID = ai.ID
                            where (year([cartao.emissao]) = '{9}' and vencimento > getdate()) or (vencimento < getdate() and valoremaberto > 0)
                         union all
                             select [data] as data, isnull([parcela.categoria.nome], 'Nenhum') as Categoria, 
								isnull([parcela.SubCategoria.nome], 'Nenhum') as SubCategoria,valor ,
									case when month([Data]) = 1  then valor  else 0 end as mes1,
									case when month([Data]) = 2  then valor  else 0 end as mes2,
									case when month([Data]) = 3  then valor  else 0 end as mes3,
									case when month([Data]) = 4  then valor  else 0 end as mes4,
									case when month([Data]) = 5  then valor  else 0 end as mes5,
									case when month([Data]) = 6  then valor  else 0 end as mes6,
									case when month([Data]) = 7  then valor  else 0 end as mes7,
									case when month([Data]) = 8  then valor  else 0 end as mes8,
									case when month([Data]) = 9  then valor  else 0 end as mes9,
									case when month([Data]) = 10 then valor else 0 end as mes10,
									case when month([Data]) = 11 then valor else 0 end as mes11,
									case when month([Data]) = 12 then valor else 0 end as mes12
                                from cliquidacaocartaoReceber a (nolock) join dbo.GetItem('{10}') ai on a.[Parcela.ID] = ai.ID
                            where year([Data]) = '{11}' 
                        ", Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32(), Credentials, ano.ToInt32());

            // This uses the same columns and filter arrays as the payable projection, so both
            // calls are shaped alike.
            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns0);

            return resut;
        }

        /// <summary>
        /// Summarises receivables due this month. One ROLLUP query over títulos, cheques and card
        /// installments yields detail and subtotal rows, and the month, current-week and today
        /// totals are picked from them in memory. The overdue total comes from
        /// GetValorReceberAtraso. All amounts are open balances, not original values.
        /// </summary>
        public Dictionary<string, object> GetResumoContasReceber()
        {
            // TituloReceber only runs GroupAll here; Credentials reaches the query through the SQL
            // text.
            var command = new TituloReceber();
            string[] columns = { "Vencimento", "MesVencimento", "SemanaVencimento", "DiaVencimento", "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // ROLLUP over the four columns emits five levels: full detail; DiaVencimento null;
            // SemanaVencimento and DiaVencimento null; only Vencimento left; and the grand total
            // with all four null. Month, week and day are all derived from Vencimento, so each
            // subtotal for one due date repeats that date's detail amount. DATEPART(WEEK) counts
            // week 1 from January 1, with new weeks starting on the session's DATEFIRST day.
            string commandText = string.Format(@"select 
	                        Vencimento, 
	                        MesVencimento, 
	                        SemanaVencimento,
	                        DiaVencimento,
	                        ValorReceber = SUM(ValorReceber) 
                        from (
	                        select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorReceber = ValorEmAberto
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorReceber = ValorEmAberto
	                         from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                         union all

	                         select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorReceber = ValorEmAberto
	                         from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where MesVencimento = DATEPART(MONTH, GETDATE()) and YEAR(Vencimento) = YEAR(GETDATE())
                        group by ROLLUP(Vencimento, MesVencimento, SemanaVencimento, DiaVencimento)", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            // The current month, week and day come from the local clock, while the SQL filter uses
            // the server's GETDATE. Both clocks must agree on the date for the picks below to line
            // up with the query.
            var mesAtual = System.DateTime.Now.Month;
            // GetWeekOfYear with FirstDay and Sunday starts week 1 on January 1 and each following
            // week on a Sunday. This is the same numbering DATEPART(WEEK) gives when DATEFIRST is
            // Sunday. Under another DATEFIRST the two week numbers no longer line up.
            var semanaAtual = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(System.DateTime.Now, CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday);
            var diaAtual = System.DateTime.Now.Day;

            // ROLLUP(Vencimento, MesVencimento, SemanaVencimento, DiaVencimento) returns a
            // grand-total row with all four columns null. The SQL filter keeps only rows due in
            // the current month of the current year, so that row is the month's total.
            var receberMesVigente = resut.Where(x => x["Vencimento"].ToDateTimeNullable() == null && x["MesVencimento"].ToInt32Nullable() == null && x["SemanaVencimento"].ToInt32Nullable() == null && x["DiaVencimento"].ToInt32Nullable() == null)
                                         .Sum(x => x["ValorReceber"].ToDecimal());

            // Of the rollup levels, this matches the one that keeps Vencimento, month and week but
            // drops the day, which is one subtotal per due date. It sums those in the current
            // month and week. Example: if the week runs from day 12 to day 18, amounts of 100 due
            // on day 14 and 50 due on day 15 give 150, while 70 due on day 20 is left out.
            var receberSemanaVigente = resut.Where(x => x["Vencimento"].ToDateTimeNullable() != null && x["MesVencimento"].ToInt32(0) == mesAtual && x["SemanaVencimento"].ToInt32(0) == semanaAtual && x["DiaVencimento"].ToInt32Nullable() == null)
                                            .Sum(x => x["ValorReceber"].ToDecimal());

            // Only full-detail rollup rows carry a day number. The SQL already limits rows to this
            // month and year, so the rows whose day equals today's are the amounts due today.
            // Example: with 50 due on day 15 and today being day 15, the result is 50.
            var receberDiaVigente = resut.Where(x => x["DiaVencimento"].ToInt32(0) == diaAtual)
                                         .Sum(x => x["ValorReceber"].ToDecimal());

            // The overdue total comes from a separate query that is not limited to this month. It
            // therefore overlaps the month total for open rows due earlier in the current month.
            var receberAtrasado = GetValorReceberAtraso();

            // The four totals are returned under fixed keys. The first three are decimals summed
            // above, and the last is the decimal from the overdue query.
            return new Dictionary<string, object>
            {
                { "ReceberMesVigente", receberMesVigente },
                { "ReceberSemanaVigente", receberSemanaVigente },
                { "ReceberDiaVigente", receberDiaVigente },
                { "ReceberAtraso", receberAtrasado }
            };
        }

        /// <summary>
        /// Sums the open balance of receivable títulos, cheques and card installments whose due
        /// date is before now, across every year.
        /// </summary>
        public decimal GetValorReceberAtraso()
        {
            var command = new TituloReceber();
            string[] columns = { "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { };

            // The query has no GROUP BY, so it returns exactly one row. Its ValorReceber is NULL
            // when no row is overdue.
            string commandText = string.Format(@"select 
	                        ValorReceber = SUM(ValorReceber) 
                        from (
	                        select 
		                        Vencimento,
		                        ValorReceber = ValorEmAberto
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        ValorReceber = ValorEmAberto
	                         from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                         union all

	                         select 
		                        Vencimento,
		                        ValorReceber = ValorEmAberto
	                         from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where Vencimento < GETDATE()", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            // FirstOrDefault takes that single row's sum. If GroupAll returns an empty list, the
            // default decimal 0 is returned.
            var total = resut.Select(x => x["ValorReceber"].ToDecimal()).FirstOrDefault();

            return total;
        }

        /// <summary>
        /// Totals open receivables due in the given year per month. indicaContasVencidas restricts
        /// them either to rows already overdue or to rows due from now on.
        /// </summary>
        public List<Dictionary<string, object>> GetContasReceberPorMes(string ano, bool indicaContasVencidas)
        {
            var command = new TituloReceber();
            string[] columns = { "Mes", "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Each group is labelled with the first day of its due month via DATETIMEFROMPARTS, so
            // Mes is a date, not a month number. Months with no rows are absent rather than zero.
            // The fifth placeholder gets one of two fixed conditions, and they are complements, so
            // a true call and a false call split the year's open balance with no row counted
            // twice. Example: 80 open on a title due on the 20th of March of that year, already
            // past, lands in the row dated the 1st of March when the flag is true.
            string commandText = string.Format(@"select
	                        Mes = DATETIMEFROMPARTS(AnoVencimento, MesVencimento, 1, 0, 0, 0, 0),
	                        SUM(ValorReceber) as ValorReceber
                        from (
	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorEmAberto
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorEmAberto
	                        from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorEmAberto
	                        from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where YEAR(Vencimento) = '{3}' and {4}
                        group by AnoVencimento, MesVencimento", Credentials, Credentials, Credentials, ano.ToInt32(), indicaContasVencidas ? "Vencimento < GETDATE()" : "Vencimento >= GETDATE()");

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Uses the same monthly grouping as GetContasReceberPorMes, but sums ValorOriginal and has
        /// no overdue split. It shows the full billed amount falling due in each month of the year,
        /// whether or not anything is still open.
        /// </summary>
        public List<Dictionary<string, object>> GetEvolucaoReceberPorMes(string ano)
        {
            var command = new TituloReceber();
            string[] columns = { "Mes", "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Mes is the first day of each due month. Months without rows are missing from the
            // list, so callers wanting twelve points must fill the gaps.
            string commandText = string.Format(@"select
	                        Mes = DATETIMEFROMPARTS(AnoVencimento, MesVencimento, 1, 0, 0, 0, 0),
	                        SUM(ValorReceber) as ValorReceber
                        from (
	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where YEAR(Vencimento) = '{3}'
                        group by AnoVencimento, MesVencimento", Credentials, Credentials, Credentials, ano.ToInt32());

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Splits the original value of receivables due in the current calendar month by category
        /// name. Missing names are grouped as 'Indefinida'.
        /// </summary>
        public List<Dictionary<string, object>> GetContasReceberPorCategoriaMes()
        {
            var command = new TituloReceber();
            string[] columns = { "Categoria", "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Each branch computes the year and month of the due date so the outer where can
            // compare them with GETDATE. The branches list their columns in the same order because
            // UNION ALL matches columns by position.
            string commandText = string.Format(@"select
	                        Categoria,
	                        SUM(ValorReceber) as ValorReceber
                        from (
	                        select 
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorReceber = ValorOriginal
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorReceber = ValorOriginal
	                        from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorReceber = ValorOriginal
	                        from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where AnoVencimento = YEAR(GETDATE()) and MesVencimento = MONTH(GETDATE())
                        group by Categoria", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Splits the original value of receivables due this month by kind of document. Each branch
        /// stamps a fixed label, so the result has at most three rows.
        /// </summary>
        public List<Dictionary<string, object>> GetContasReceberPorTipoPagamentoMes()
        {
            var command = new TituloReceber();
            string[] columns = { "TipoPagamento", "ValorReceber" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // The labels are literal strings in the SQL, including the accented 'Cartão'. A kind
            // with nothing due this month has no row at all, not a zero row.
            string commandText = string.Format(@"select
	                        TipoPagamento,
	                        SUM(ValorReceber) as ValorReceber
                        from (
	                        select 
		                        TipoPagamento = 'Titulo',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        TipoPagamento = 'Cheque',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CChequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select
		                        TipoPagamento = 'Cartão',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorReceber = ValorOriginal
	                        from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where AnoVencimento = YEAR(GETDATE()) and MesVencimento = MONTH(GETDATE())
                        group by TipoPagamento", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Spreads the original value of receivables due this month over cost centres, using the
        /// items of each document's rateio.
        /// </summary>
        public List<Dictionary<string, object>> GetContasReceberPorCentroCusto()
        {
            var command = new TituloReceber();
            string[] columns = { "ValorTotal", "centroCusto" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // The left join keeps documents that have no rateio items. For them, percentualrateio
            // is null, ISNULL turns it into 100, and 100 / 100 leaves the full value under
            // 'Indefinido'. A document whose rateio has several items contributes once per item.
            // Each branch totals per cost centre, and the outer query adds the three branch totals
            // that share a centre name.
            string commandText = string.Format(@"select sum(valor) as ValorTotal, centroCusto from(
                            select sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto  from CTituloReceber a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID
                                left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
                            where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
                         union all
                            select sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto from CchequeReceber a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID
                                left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
                            where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
                        union all
                           select sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto from CParcelaCartaoReceber a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                                left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
                            where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
                    ) as sub
                    group by centroCusto", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// The payable counterpart of GetResumoContasReceber. It runs a ROLLUP over the open
        /// balances of títulos, cheques and card installments due this month, and turns the result
        /// into month, week and day totals plus the overdue total from GetValorPagarAtraso. The
        /// returned dictionary uses the same four key names as the receivable summary.
        /// </summary>
        public Dictionary<string, object> GetResumoContasPagar()
        {
            var command = new TituloPagar();
            string[] columns = { "Vencimento", "MesVencimento", "SemanaVencimento", "DiaVencimento", "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // This is the same five-level ROLLUP as the receivable query, run over the payable
            // tables, with the amount column named ValorPagar. The where clause keeps only rows
            // due in the current month of the current year.
            string commandText = string.Format(@"select 
	                        Vencimento, 
	                        MesVencimento, 
	                        SemanaVencimento,
	                        DiaVencimento,
	                        ValorPagar = SUM(ValorPagar) 
                        from (
	                        select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorPagar = ValorEmAberto
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorPagar = ValorEmAberto
	                         from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                         union all

	                         select 
		                        Vencimento,
		                        MesVencimento = DATEPART(MONTH, Vencimento),
		                        SemanaVencimento = DATEPART(WEEK, Vencimento),
		                        DiaVencimento = DATEPART(DAY, Vencimento),
		                        ValorPagar = ValorEmAberto
	                         from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where MesVencimento = DATEPART(MONTH, GETDATE()) and YEAR(Vencimento) = YEAR(GETDATE())
                        group by ROLLUP(Vencimento, MesVencimento, SemanaVencimento, DiaVencimento)", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            // These local-clock values follow the receivable summary: Sunday-start weeks, with
            // week 1 containing January 1.
            var mesAtual = System.DateTime.Now.Month;
            var semanaAtual = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(System.DateTime.Now, CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday);
            var diaAtual = System.DateTime.Now.Day;

            // The grand-total row, with all four rollup columns null, is the month's payable
            // total, because the SQL keeps only rows due this month and year.
            var receberMesVigente = resut.Where(x => x["Vencimento"].ToDateTimeNullable() == null && x["MesVencimento"].ToInt32Nullable() == null && x["SemanaVencimento"].ToInt32Nullable() == null && x["DiaVencimento"].ToInt32Nullable() == null)
                                         .Sum(x => x["ValorPagar"].ToDecimal());

            // Matches the rollup level with Vencimento, month and week but no day, one subtotal
            // per due date, and sums those in the current week.
            var receberSemanaVigente = resut.Where(x => x["Vencimento"].ToDateTimeNullable() != null && x["MesVencimento"].ToInt32(0) == mesAtual && x["SemanaVencimento"].ToInt32(0) == semanaAtual && x["DiaVencimento"].ToInt32Nullable() == null)
                                            .Sum(x => x["ValorPagar"].ToDecimal());

            // Sums the full-detail rows whose day number is today's, within the current month and
            // year.
            var receberDiaVigente = resut.Where(x => x["DiaVencimento"].ToInt32(0) == diaAtual)
                                         .Sum(x => x["ValorPagar"].ToDecimal());

            // The overdue payables come from a query over all years, which overlaps the month
            // total for open rows due earlier this month.
            var receberAtrasado = GetValorPagarAtraso();

            // The keys are the same four names the receivable summary returns, in the same order.
            return new Dictionary<string, object>
            {
                { "ReceberMesVigente", receberMesVigente },
                { "ReceberSemanaVigente", receberSemanaVigente },
                { "ReceberDiaVigente", receberDiaVigente },
                { "ReceberAtraso", receberAtrasado }
            };
        }

        /// <summary>
        /// Sums the open balance of payable títulos, cheques and card installments due before now,
        /// across all years.
        /// </summary>
        public decimal GetValorPagarAtraso()
        {
            var command = new TituloReceber();
            string[] columns = { "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { };

            // This is a single-row aggregate with no GROUP BY; the sum is NULL when nothing is
            // overdue.
            string commandText = string.Format(@"select 
	                        ValorPagar = SUM(ValorPagar) 
                        from (
	                        select 
		                        Vencimento,
		                        ValorPagar = ValorEmAberto
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        ValorPagar = ValorEmAberto
	                         from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                         union all

	                         select 
		                        Vencimento,
		                        ValorPagar = ValorEmAberto
	                         from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where Vencimento < GETDATE()", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            // An empty result list yields decimal 0 through FirstOrDefault.
            var total = resut.Select(x => x["ValorPagar"].ToDecimal()).FirstOrDefault();

            return total;
        }

        /// <summary>
        /// Totals open payables due in the given year per month. indicaContasVencidas selects
        /// either rows due before now or rows due from now on; the two choices are complementary.
        /// </summary>
        public List<Dictionary<string, object>> GetContasPagarPorMes(string ano, bool indicaContasVencidas)
        {
            var command = new TituloPagar();
            string[] columns = { "Mes", "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Mes is the first day of the due month, and only months with rows appear. The fifth
            // placeholder receives one of two fixed conditions. The year is compared as a quoted
            // value that SQL converts to a number.
            string commandText = string.Format(@"select
	                        Mes = DATETIMEFROMPARTS(AnoVencimento, MesVencimento, 1, 0, 0, 0, 0),
	                        SUM(ValorPagar) as ValorPagar
                        from (
	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorEmAberto
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorEmAberto
	                        from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorEmAberto
	                        from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where YEAR(Vencimento) = '{3}' and {4}
                        group by AnoVencimento, MesVencimento", Credentials, Credentials, Credentials, ano.ToInt32(), indicaContasVencidas ? "Vencimento < GETDATE()" : "Vencimento >= GETDATE()");

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Totals the original value of payables falling due in each month of the given year,
        /// whether or not anything is still open.
        /// </summary>
        public List<Dictionary<string, object>> GetEvolucaoPagarPorMes(string ano)
        {
            var command = new TituloReceber();
            string[] columns = { "Mes", "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Has the same shape as GetEvolucaoReceberPorMes, with the amount under ValorPagar and
            // Mes as the first day of each due month; months without rows are absent.
            string commandText = string.Format(@"select
	                        Mes = DATETIMEFROMPARTS(AnoVencimento, MesVencimento, 1, 0, 0, 0, 0),
	                        SUM(ValorPagar) as ValorPagar
                        from (
	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        Vencimento,
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where YEAR(Vencimento) = '{3}'
                        group by AnoVencimento, MesVencimento", Credentials, Credentials, Credentials, ano.ToInt32());

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Totals the original value of payables due in the current month and year, by category,
        /// with 'Indefinida' for missing names.
        /// </summary>
        public List<Dictionary<string, object>> GetContasPagarPorCategoriaMes()
        {
            var command = new TituloReceber();
            string[] columns = { "Categoria", "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // Each branch lists its columns in the same order because UNION ALL aligns them by
            // position. The outer filter compares the computed year and month with GETDATE.
            string commandText = string.Format(@"select
	                        Categoria,
	                        SUM(ValorPagar) as ValorPagar
                        from (
	                        select 
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorPagar = ValorOriginal
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorPagar = ValorOriginal
	                        from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        Categoria = ISNULL([Categoria.Nome], 'Indefinida'),
		                        ValorPagar = ValorOriginal
	                        from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where AnoVencimento = YEAR(GETDATE()) and MesVencimento = MONTH(GETDATE())
                        group by Categoria", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Totals the original value of payables due this month by kind of document, using the
        /// fixed labels Titulo, Cheque and Cartão, so there are at most three rows.
        /// </summary>
        public List<Dictionary<string, object>> GetContasPagarPorTipoPagamentoMes()
        {
            var command = new TituloReceber();
            string[] columns = { "TipoPagamento", "ValorPagar" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // A kind with nothing due this month has no row, not a zero row.
            string commandText = string.Format(@"select
	                        TipoPagamento,
	                        SUM(ValorPagar) as ValorPagar
                        from (
	                        select 
		                        TipoPagamento = 'Titulo',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID

	                        union all

	                        select 
		                        TipoPagamento = 'Cheque',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CChequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID

	                        union all

	                        select
		                        TipoPagamento = 'Cartão',
		                        AnoVencimento = YEAR(Vencimento),
		                        MesVencimento = MONTH(Vencimento),
		                        ValorPagar = ValorOriginal
	                        from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
                        ) as Q
                        where AnoVencimento = YEAR(GETDATE()) and MesVencimento = MONTH(GETDATE())
                        group by TipoPagamento", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }

        /// <summary>
        /// Spreads the original value of payables due this month over cost centres by rateio
        /// percentage. Documents without rateio fall under 'Indefinido'.
        /// </summary>
        public List<Dictionary<string, object>> GetContasPagarPorCentroCusto()
        {
            var command = new TituloReceber();
            string[] columns = { "ValorTotal", "centroCusto" };
            string[] filterColumns = { };
            string[] filterColumns2 = { "1" };

            // The inner branches total per cost centre for each source, and the outer group adds
            // the three subtotals per centre name. The left join keeps documents without rateio
            // items, and ISNULL gives them 100 percent, so 100 / 100 keeps their full value. A
            // document with several rateio items contributes one share per item.
            string commandText = string.Format(@"select 
	                        sum(valor) as ValorTotal,
	                        centroCusto 
                        from 
                        (
	                        select 
		                        sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, 
		                        isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto  
	                        from CTituloPagar a (nolock) join dbo.GetItem('{0}') ai on a.ID = ai.ID
		                        left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
	                        where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
    
	                        union all
    
	                        select 
		                        sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, 
		                        isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto 
	                        from CchequePagar a (nolock) join dbo.GetItem('{1}') ai on a.ID = ai.ID
		                        left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
	                        where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
    
	                        union all
    
	                        select 
		                        sum(a.valororiginal * (isnull(percentualrateio, 100) / 100)) as valor, 
		                        isnull( b.[centrocusto.nome], 'Indefinido') as centroCusto 
	                        from CParcelaCartaoPagar a (nolock) join dbo.GetItem('{2}') ai on a.ID = ai.ID
		                        left join CItemRateioCentroCusto b on a.[rateiocentrocusto.id]  = b.[rateiocentrocusto.id]
	                        where year(vencimento) = year(getdate()) and month(vencimento) = month(getdate())
                            group by  isnull( b.[centrocusto.nome], 'Indefinido')
                        ) as sub
                        group by centroCusto", Credentials, Credentials, Credentials);

            var resut = command.GroupAll(commandText, columns, filterColumns, filterColumns2);

            return resut;
        }
        #endregion
    }
}
