using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ralmelio.data;
using Xunit;

namespace ralmelio.tests.Biz
{
    /// <summary>
    /// biz.ProdutoImportacao.ImportarPlanilha as ProdutoController.UploadExcel calls it, with a
    /// workbook built here: sheet 1 products, sheet 2 barcodes, into the staging tables.
    /// </summary>
    [Collection("Database")]
    public class ProdutoImportacaoTests
    {
        [Fact]
        public void ImportarPlanilha_FillsTheStagingTables()
        {
            var stream = new MemoryStream();
            using (var wb = new XLWorkbook())
            {
                var produtos = wb.AddWorksheet("Produtos");
                // Row 1 is the header; data starts on row 2.
                produtos.Cell(1, 1).Value = "Código";
                produtos.Cell(2, 1).Value = "P001";
                produtos.Cell(2, 2).Value = "Camiseta";
                produtos.Cell(2, 5).Value = "Marca A";
                // Column 13 is the sale price, 14 the cost and 15 the wholesale price. The sale
                // price is a numeric cell; the other two are text in Brazilian format, with a dot
                // for thousands and a comma for decimals: "1.234,50" is 1234.5.
                produtos.Cell(2, 13).Value = 59.9;
                produtos.Cell(2, 14).SetValue("1.234,50");
                produtos.Cell(2, 15).SetValue("12,50");
                // Row 3 stays blank, and P002 below it must still be imported. Its missing price
                // is stored as 0.
                produtos.Cell(4, 1).Value = "P002";
                produtos.Cell(4, 2).Value = "Bermuda";

                var codigos = wb.AddWorksheet("Codigos");
                codigos.Cell(1, 1).Value = "Código";
                codigos.Cell(2, 1).Value = "P001";
                codigos.Cell(2, 4).Value = "M";
                // The barcode is set as text so its 13 digits are not turned into a number.
                codigos.Cell(2, 5).SetValue("7890000000017");
                wb.SaveAs(stream);
            }

            // The first sheet is read as products and the second as barcodes; in the second,
            // column 4 is the size and column 5 the barcode.
            new ralmelio.biz.ProdutoImportacao().ImportarPlanilha(stream);

            var linhas = Command.ExecuteReader("select * from ProductImport order by ProductCode");
            Assert.Equal(new[] { "P001", "P002" }, linhas.Select(a => a.GetValue("ProductCode").ToString()));
            Assert.Equal("Camiseta", linhas[0].GetValue("ProductName").ToString());
            Assert.Equal("Marca A", linhas[0].GetValue("Marca").ToString());
            Assert.Equal(59.9m, linhas[0].GetValue("PrecoVenda").ToDecimal());
            Assert.Equal(1234.5m, linhas[0].GetValue("PrecoCusto").ToDecimal());
            Assert.Equal(12.5m, linhas[0].GetValue("PrecoAtacado").ToDecimal());
            Assert.Equal(0m, linhas[1].GetValue("PrecoVenda").ToDecimal());

            var barras = Command.ExecuteReader("select ProductCode as [ProductCode], Tamanho as [Tamanho], Barcode as [Barcode] from ProductCodeImport");
            Assert.Single(barras);
            Assert.Equal("P001", barras[0].GetValue("ProductCode").ToString());
            Assert.Equal("M", barras[0].GetValue("Tamanho").ToString());
            Assert.Equal("7890000000017", barras[0].GetValue("Barcode").ToString());
        }
    }
}
