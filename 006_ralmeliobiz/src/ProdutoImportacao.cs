/*
 * Imports a product spreadsheet into two tables, ProductImport and ProductCodeImport.
 * ImportarPlanilha opens the workbook from the stream and reads the first sheet as product rows
 * and the second as code rows, in that order. For each sheet, the header row is skipped, each
 * non-blank row becomes a private DTO, and the DTO is inserted through SQLCommandBuilder with one
 * timestamp shared by the whole run. Afterwards every row in the table with a different timestamp
 * is deleted, so each table ends up holding only the latest import. Price cells go through a
 * parser that accepts both invariant and pt-BR number formats.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;
using ralmelio.data;

namespace ralmelio.biz
{
    public class ProdutoImportacao
    {
        public void ImportarPlanilha(Stream stream)
        {
            // Rewinds before reading, so a stream the caller has already read or written still
            // loads from the start; the stream must therefore be seekable.
            stream.Position = 0;

            using (var wb = new XLWorkbook(stream))
            {
                // Sheets are taken by position, not by name: sheet 1 has to hold the products and
                // sheet 2 the codes. Both sheets are fetched before either import runs.
                var planilhaProdutos = wb.Worksheet(1);
                var planilhaCodigos = wb.Worksheet(2);

                // Products are imported before codes. If the product import throws, the codes
                // table is not touched.
                ImportarAbaProdutos(planilhaProdutos);
                ImportarAbaCodigos(planilhaCodigos);
            }
        }

        private void ImportarAbaProdutos(IXLWorksheet ws)
        {
            // Row 1 is treated as the header. Data is read from row 2 through the last used row,
            // so blank rows in between are visited and then skipped.
            var lastRow = ws.LastRowUsed().RowNumber();
            // Captured once so that every row of this run gets the same ImportedAt, which the
            // final delete relies on to tell this run's rows apart from older ones.
            var dataImportacao = DateTime.Now;

            for (var row = 2; row <= lastRow; row++)
            {
                var productCode = ws.Cell(row, 1).GetValue<string>()?.Trim();
                var productName = ws.Cell(row, 2).GetValue<string>()?.Trim();

                // A row is skipped only when both code and name are blank. For example, a row with
                // only a description is skipped, while a row with a name but no code is still
                // inserted.
                if (string.IsNullOrWhiteSpace(productCode) && string.IsNullOrWhiteSpace(productName))
                    continue;

                // Columns 1 to 24 map in order onto the DTO. Text cells are trimmed, column 13
                // becomes a decimal that defaults to 0, and columns 14 and 15 go through
                // GetNullableDecimal.
                var item = new ProductImportDto
                {
                    ProductCode = productCode,
                    ProductName = productName,
                    ProductDescription = ws.Cell(row, 3).GetValue<string>()?.Trim(),
                    Linha = ws.Cell(row, 4).GetValue<string>()?.Trim(),
                    Marca = ws.Cell(row, 5).GetValue<string>()?.Trim(),
                    Colecao = ws.Cell(row, 6).GetValue<string>()?.Trim(),
                    Tipo = ws.Cell(row, 7).GetValue<string>()?.Trim(),
                    Composicao = ws.Cell(row, 8).GetValue<string>()?.Trim(),
                    Temporada = ws.Cell(row, 9).GetValue<string>()?.Trim(),
                    Grupo = ws.Cell(row, 10).GetValue<string>()?.Trim(),
                    Subgrupo = ws.Cell(row, 11).GetValue<string>()?.Trim(),
                    Fornecedor = ws.Cell(row, 12).GetValue<string>()?.Trim(),
                    PrecoVenda = GetDecimal(ws.Cell(row, 13)),
                    PrecoCusto = GetNullableDecimal(ws.Cell(row, 14)),
                    PrecoAtacado = GetNullableDecimal(ws.Cell(row, 15)),
                    GradeCompleta = ws.Cell(row, 16).GetValue<string>()?.Trim(),
                    Genero = ws.Cell(row, 17).GetValue<string>()?.Trim(),
                    Unidade = ws.Cell(row, 18).GetValue<string>()?.Trim(),
                    DescricaoFiscalProduto = ws.Cell(row, 19).GetValue<string>()?.Trim(),
                    NCM = ws.Cell(row, 20).GetValue<string>()?.Trim(),
                    OrigemTributo = ws.Cell(row, 21).GetValue<string>()?.Trim(),
                    GrupoFiscalProduto = ws.Cell(row, 22).GetValue<string>()?.Trim(),
                    CST = ws.Cell(row, 23).GetValue<string>()?.Trim(),
                    CEST = ws.Cell(row, 24).GetValue<string>()?.Trim()
                };

                // A new builder per row produces one INSERT per row, each run through its own
                // ExecuteNonQuery call. No transaction is opened here, so a failure partway
                // through the sheet keeps the rows already inserted and skips the delete, leaving
                // old and new rows together.
                var sql = new SQLCommandBuilder();
                var fragment = sql.AddTableFragment("ProductImport", ralmelio.entities.ChangeKind.Add);
                fragment.DataQuery.AddColumnItem("ProductCode", item.ProductCode);
                fragment.DataQuery.AddColumnItem("ProductName", item.ProductName);
                fragment.DataQuery.AddColumnItem("ProductDescription", item.ProductDescription);
                fragment.DataQuery.AddColumnItem("Linha", item.Linha);
                fragment.DataQuery.AddColumnItem("Marca", item.Marca);
                fragment.DataQuery.AddColumnItem("Colecao", item.Colecao);
                fragment.DataQuery.AddColumnItem("Tipo", item.Tipo);
                fragment.DataQuery.AddColumnItem("Composicao", item.Composicao);
                fragment.DataQuery.AddColumnItem("Temporada", item.Temporada);
                fragment.DataQuery.AddColumnItem("Grupo", item.Grupo);
                fragment.DataQuery.AddColumnItem("Subgrupo", item.Subgrupo);
                fragment.DataQuery.AddColumnItem("Fornecedor", item.Fornecedor);
                fragment.DataQuery.AddColumnItem("PrecoVenda", item.PrecoVenda);
                fragment.DataQuery.AddColumnItem("PrecoCusto", item.PrecoCusto);
                fragment.DataQuery.AddColumnItem("PrecoAtacado", item.PrecoAtacado);
                fragment.DataQuery.AddColumnItem("GradeCompleta", item.GradeCompleta);
                fragment.DataQuery.AddColumnItem("Genero", item.Genero);
                fragment.DataQuery.AddColumnItem("Unidade", item.Unidade);
                fragment.DataQuery.AddColumnItem("DescricaoFiscalProduto", item.DescricaoFiscalProduto);
                fragment.DataQuery.AddColumnItem("NCM", item.NCM);
                fragment.DataQuery.AddColumnItem("OrigemTributo", item.OrigemTributo);
                fragment.DataQuery.AddColumnItem("GrupoFiscalProduto", item.GrupoFiscalProduto);
                fragment.DataQuery.AddColumnItem("CST", item.CST);
                fragment.DataQuery.AddColumnItem("CEST", item.CEST);
                fragment.DataQuery.AddColumnItem("ImportedAt", dataImportacao);

                var insert = fragment.DataQuery.InsertString();
                Command.ExecuteNonQuery(insert);
            }

            // Runs after all inserts and removes every row whose ImportedAt differs from this
            // run's stamp, replacing the previous import. If the sheet had no data rows, this
            // removes the earlier rows as well.
            var delete = $" delete ProductImport where ImportedAt != '{dataImportacao.ToSqlString()}' ";
            Command.ExecuteNonQuery(delete);
        }

        private void ImportarAbaCodigos(IXLWorksheet ws)
        {
            // Takes its own timestamp after the product sheet has finished, so the two tables
            // carry different ImportedAt values.
            var lastRow = ws.LastRowUsed().RowNumber();
            var dataImportacao = DateTime.Now;

            for (var row = 2; row <= lastRow; row++)
            {
                var productCode = ws.Cell(row, 1).GetValue<string>()?.Trim();
                var colorCode = ws.Cell(row, 2).GetValue<string>()?.Trim();
                var colorDescription = ws.Cell(row, 3).GetValue<string>()?.Trim();
                var tamanho = ws.Cell(row, 4).GetValue<string>()?.Trim();
                var barcode = ws.Cell(row, 5).GetValue<string>()?.Trim();

                // Unlike the product sheet, a row here is skipped only when all five cells are
                // blank, so a row with only a barcode is kept.
                if (string.IsNullOrWhiteSpace(productCode) &&
                    string.IsNullOrWhiteSpace(colorCode) &&
                    string.IsNullOrWhiteSpace(colorDescription) &&
                    string.IsNullOrWhiteSpace(tamanho) &&
                    string.IsNullOrWhiteSpace(barcode))
                    continue;

                var item = new ProductCodeImportDto
                {
                    ProductCode = productCode,
                    ColorCode = colorCode,
                    ColorDescription = colorDescription,
                    Tamanho = tamanho,
                    Barcode = barcode
                };

                var sql = new SQLCommandBuilder();
                var fragment = sql.AddTableFragment("ProductCodeImport", ralmelio.entities.ChangeKind.Add);
                fragment.DataQuery.AddColumnItem("ProductCode", item.ProductCode);
                fragment.DataQuery.AddColumnItem("ColorCode", item.ColorCode);
                fragment.DataQuery.AddColumnItem("ColorDescription", item.ColorDescription);
                fragment.DataQuery.AddColumnItem("Tamanho", item.Tamanho);
                fragment.DataQuery.AddColumnItem("Barcode", item.Barcode);
                fragment.DataQuery.AddColumnItem("ImportedAt", dataImportacao);

                var insert = fragment.DataQuery.InsertString();
                Command.ExecuteNonQuery(insert);
            }

            var delete = $" delete ProductCodeImport where ImportedAt != '{dataImportacao.ToSqlString()}' ";
            Command.ExecuteNonQuery(delete);
        }

        /// <summary>
        /// Blank or whitespace cells give 0. For example, "1.234" has no comma, so it is read
        /// invariantly as 1.234, not 1234. By contrast, "R$ 12,50" skips the invariant attempt, and
        /// pt-BR, whose currency symbol NumberStyles.Any allows, yields 12.50. Text that neither
        /// culture can parse falls back to converting the raw cell value.
        /// </summary>
        private decimal GetDecimal(IXLCell cell)
        {
            var text = cell.GetValue<string>()?.Trim();
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            // Invariant culture is tried first, so "1,234.5" reads as 1234.5. A value whose last
            // separator is a comma, such as "1.234,50" or "12,50", skips it and is read as pt-BR.
            if (!(text.LastIndexOf(',') > text.LastIndexOf('.')) && decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var valueInvariant))
                return valueInvariant;

            if (decimal.TryParse(text, NumberStyles.Any, new CultureInfo("pt-BR"), out var valuePtBr))
                return valuePtBr;

            return Convert.ToDecimal(cell.Value);
        }

        /// <summary>
        /// Follows the same rules as GetDecimal. A blank cell gives 0 rather than null, and every
        /// path returns a value, so the result is never null.
        /// </summary>
        private decimal? GetNullableDecimal(IXLCell cell)
        {
            var text = cell.GetValue<string>()?.Trim();
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            if (!(text.LastIndexOf(',') > text.LastIndexOf('.')) && decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var valueInvariant))
                return valueInvariant;

            if (decimal.TryParse(text, NumberStyles.Any, new CultureInfo("pt-BR"), out var valuePtBr))
                return valuePtBr;

            return Convert.ToDecimal(cell.Value);
        }

        /// <summary>
        /// Holds one product row between reading its cells and building the insert. Its property
        /// names match the ProductImport column names passed to AddColumnItem.
        /// </summary>
        private class ProductImportDto
        {
            public string ProductCode { get; set; }
            public string ProductName { get; set; }
            public string ProductDescription { get; set; }
            public string Linha { get; set; }
            public string Marca { get; set; }
            public string Colecao { get; set; }
            public string Tipo { get; set; }
            public string Composicao { get; set; }
            public string Temporada { get; set; }
            public string Grupo { get; set; }
            public string Subgrupo { get; set; }
            public string Fornecedor { get; set; }
            public decimal PrecoVenda { get; set; }
            public decimal? PrecoCusto { get; set; }
            public decimal? PrecoAtacado { get; set; }
            public string GradeCompleta { get; set; }
            public string Genero { get; set; }
            public string Unidade { get; set; }
            public string DescricaoFiscalProduto { get; set; }
            public string NCM { get; set; }
            public string OrigemTributo { get; set; }
            public string GrupoFiscalProduto { get; set; }
            public string CST { get; set; }
            public string CEST { get; set; }
        }

        /// <summary>
        /// Holds ProductCode, ColorCode, ColorDescription, Tamanho and Barcode, read from columns 1
        /// to 5 of one row of the second sheet.
        /// </summary>
        private class ProductCodeImportDto
        {
            public string ProductCode { get; set; }
            public string ColorCode { get; set; }
            public string ColorDescription { get; set; }
            public string Tamanho { get; set; }
            public string Barcode { get; set; }
        }
    }
}
