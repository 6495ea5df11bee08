/*
 * Builds retail sales performance reports from item-level sale rows, each grouped by one
 * dimension: seller and store, product, or a product's group, subgroup, type, line, collection or
 * brand. Every method first runs an ungrouped query for the grand ValorPago under the caller's
 * filters. It then puts that total into a second, grouped query as a SQL literal, so each row's
 * Representatividade is its percentage of the whole. The seller and product reports group directly
 * through cx.ItemVendaVarejo.GroupAll. The category reports take the filtered item query text from
 * data.ItemVendaVarejo.QueryAll, wrap it in a join to CProduto that adds category code and name,
 * and group the wrapped text with cx.GroupAll.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.analytics
{
    /// <summary>
    /// Stateless apart from Credentials, which each method copies into the data objects it creates.
    /// Every public method takes the same three filter entities and passes them unchanged to both
    /// of its queries, so the total and the grouped rows cover the same items.
    /// </summary>
    public class ItemVendaVarejo : Base
    {
        /// <summary>
        /// Runs two queries with the same filters: first the grand total, then one row per seller
        /// and store with the full set of metrics.
        /// </summary>
        public List<Dictionary<string, object>> GetDesempenhoVendedor(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            // A new data object is created per call. Its ItemVendaVarejo member runs the
            // item-level grouping queries.
            var cx = new data.VendaVarejo() { Credentials = Credentials };

            // A null filter is replaced by an empty entity so the property reads below cannot
            // throw.
            if (filtro == null) filtro = new entities.ItemVendaVarejo();

            // When the filter asks for status Digitada, IndicaCancelado is forced to false.
            // Because filtro is the caller's own object when non-null, this change is visible to
            // the caller after the call returns.
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] fields;

            // Net paid value: sale rows add ValorTotal, exchange rows subtract its absolute value,
            // and both are scaled by the sale's discount coefficient. Example: a sale of 100 and
            // an exchange of 30 with coefficient 0.9 give 90 - 27 = 63.
            fields = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" };
            // With no groups, the query yields a single grand-total row. The total is read from
            // its ValorPago column and converted to decimal for use as a literal below.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, fields).FirstOrDefault()["ValorPago"].ToDecimal();

            // Representatividade divides each group's net value by the grand total and multiplies
            // by 100. With a group value of 63 and a total of 252, the share is 25. nullif turns a
            // zero divisor into null, so the ratio comes back null instead of raising a
            // divide-by-zero error. In this report the ValorPago column applies the coefficient
            // only to sale rows: with coefficient 0.9, a sale of 100 and an exchange of 30 give 90
            // - 30 = 60 here, against 63 in the share numerator. PercentualTroca with 10 pieces
            // sold and 2 exchanged is 20.
            fields = new string[] { "NomeVendedor = [Vendedor.Contato.Nome]", "CodigoVendedor = [Vendedor.Contato.Codigo]", "NomeLoja = [VendaVarejo.Filial.Empresa.Nome]", "CodigoLoja = [VendaVarejo.Filial.CodigoLoja]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal * [VendaVarejo.CoeficienteDesconto] else -abs(ValorTotal) end )", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            // Every non-aggregated field above must appear here, or the grouped SQL is invalid.
            // Grouping by both name and code keeps two sellers or stores that share a name in
            // separate rows.
            var groups = new string[] { "[Vendedor.Contato.Nome]", "[Vendedor.Contato.Codigo]", "[VendaVarejo.Filial.Empresa.Nome]", "[VendaVarejo.Filial.CodigoLoja]" };
            // Ordinal sort on the fifth field. Counting the list above, that is
            // Representatividade, so the largest share comes first. Adding, removing or reordering
            // fields before it changes which column is sorted.
            var orders = new string[] { "5 desc" };
            var obj = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, fields, groups, orders);
            return obj;
        }
        /// <summary>
        /// Same two-query pattern as the seller report, grouped by product name and code. Here
        /// ValorPago uses the same net formula as the total, so the column and the share agree.
        /// </summary>
        public List<Dictionary<string, object>> GetDesempenhoProduto(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            // The product report also goes through cx.ItemVendaVarejo. No separate item data
            // object is needed, because the product columns come straight from the item query.
            var cx = new data.VendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();

            // Same status override as the other reports, so the total and the grouped rows both
            // use the adjusted filter.
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] fields;


            fields = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" };
            // The grand total must be computed before the grouped fields are built, because its
            // value is spliced into the Representatividade expression as text.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, fields).FirstOrDefault()["ValorPago"].ToDecimal();


            // Only two non-aggregated fields precede the metrics, so Representatividade is the
            // third field here, not the fifth.
            fields = new string[] { "NomeProduto = [SKU.Produto.Nome]", "CodigoProduto = [SKU.Produto.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var groups = new string[] { "[SKU.Produto.Nome]", "[SKU.Produto.Codigo]" };
            // The third field is Representatividade, so products are ranked by share of the grand
            // total, highest first.
            var orders = new string[] { "3 desc" };
            var obj = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, fields, groups, orders);
            return obj;
        }

        /// <summary>
        /// Groups by product group. Group code and name are not columns of the item query, so they
        /// are attached by wrapping the query text in a join before grouping.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllGrupo(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            // iy is used only to generate the SQL text of the filtered item query. It never
            // executes a query itself in this method.
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // The total is computed with the same filters and formula as in the other reports. The
            // assignment to cs inside the call only supplies the field list.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            // The Produto.Grupo columns named here come from the wrapper query built below, not
            // from the raw item query.
            var fields = new string[] { "Nome = [Produto.Grupo.Nome]", "Codigo = [Produto.Grupo.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Grupo.Nome]", "[Produto.Grupo.Codigo]" };
            // Representatividade is the third field, so the largest share is listed first.
            var orders = new string[] { "3 desc" };

            // Returns SQL text, not rows. The filters are applied inside this inner query, before
            // the join.
            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // The inner join to CProduto matches each item's product ID. Items whose product has
            // no CProduto row are dropped, so shares can then add up to less than 100. coalesce
            // puts products without a group into a single bucket labelled 'Sem grupo' with code
            // '---'. The nolock hint reads CProduto without taking shared locks.
            query = @"
                select 
                    [Produto.Grupo.Codigo] = coalesce(b.[Grupo.Codigo], '---'),
                    [Produto.Grupo.Nome] = coalesce(b.[Grupo.Nome], 'Sem grupo'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            // This GroupAll overload takes raw query text instead of filters, then applies the
            // fields, grouping and ordering to it.
            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }

        /// <summary>
        /// Same flow as GroupAllGrupo, keyed on the product's subgroup instead of its group.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllSubgrupo(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // The grand total is computed without the CProduto join, so it includes items that the
            // join below may drop.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            var fields = new string[] { "Nome = [Produto.Subgrupo.Nome]", "Codigo = [Produto.Subgrupo.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Subgrupo.Nome]", "[Produto.Subgrupo.Codigo]" };
            var orders = new string[] { "3 desc" };

            // The filtered item query is used as the inner source so that the subgroup columns can
            // be added beside every item column.
            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // Products without a subgroup are grouped together under 'Sem subgrupo' with code
            // '---'. The column aliases must match the names used in fields and bys.
            query = @"
                select 
                    [Produto.Subgrupo.Codigo] = coalesce(b.[Subgrupo.Codigo], '---'),
                    [Produto.Subgrupo.Nome] = coalesce(b.[Subgrupo.Nome], 'Sem subgrupo'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            // Grouping runs over the wrapped text, so each subgroup row aggregates the item rows
            // of the products joined to it.
            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }

        /// <summary>
        /// Same flow as GroupAllGrupo, keyed on the product's type.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllTipo(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // Net paid value over every filtered item, used as the 100% base for the type shares.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            var fields = new string[] { "Nome = [Produto.Tipo.Nome]", "Codigo = [Produto.Tipo.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Tipo.Nome]", "[Produto.Tipo.Codigo]" };
            // The third field is Representatividade, so types are ordered by descending share.
            var orders = new string[] { "3 desc" };

            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // Products with no type form one bucket named 'Sem tipo' with code '---', instead of a
            // null-keyed group.
            query = @"
                select 
                    [Produto.Tipo.Codigo] = coalesce(b.[Tipo.Codigo], '---'),
                    [Produto.Tipo.Nome] = coalesce(b.[Tipo.Nome], 'Sem tipo'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }

        /// <summary>
        /// Same flow as GroupAllGrupo, keyed on the product's line.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllLinha(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // This must run before the fields array is built, because valorPago is spliced into
            // the Representatividade expression.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            // The metric expressions are identical across the category reports; only the two
            // leading dimension fields differ.
            var fields = new string[] { "Nome = [Produto.Linha.Nome]", "Codigo = [Produto.Linha.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Linha.Nome]", "[Produto.Linha.Codigo]" };
            var orders = new string[] { "3 desc" };

            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // Products without a line are grouped under 'Sem linha' with code '---'. Items with no
            // matching CProduto row are excluded by the inner join.
            query = @"
                select 
                    [Produto.Linha.Codigo] = coalesce(b.[Linha.Codigo], '---'),
                    [Produto.Linha.Nome] = coalesce(b.[Linha.Nome], 'Sem linha'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }

        /// <summary>
        /// Same flow as GroupAllGrupo, keyed on the product's collection.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllColecao(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // Grand net paid value for the filtered items, ignoring collection.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            var fields = new string[] { "Nome = [Produto.Colecao.Nome]", "Codigo = [Produto.Colecao.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Colecao.Nome]", "[Produto.Colecao.Codigo]" };
            var orders = new string[] { "3 desc" };

            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // Products without a collection are grouped under 'Sem coleção' with code '---'. The
            // wrapper adds these two columns ahead of all item columns.
            query = @"
                select 
                    [Produto.Colecao.Codigo] = coalesce(b.[Colecao.Codigo], '---'),
                    [Produto.Colecao.Nome] = coalesce(b.[Colecao.Nome], 'Sem coleção'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            // The result is one row per collection, ordered by share, largest first.
            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }

        /// <summary>
        /// Same flow as GroupAllGrupo, keyed on the product's brand.
        /// </summary>
        public List<Dictionary<string, object>> GroupAllMarca(ralmelio.entities.ItemVendaVarejo filtro, ralmelio.entities.ItemVendaVarejo filtroDe, ralmelio.entities.ItemVendaVarejo filtroAte)
        {
            var cx = new data.VendaVarejo() { Credentials = Credentials };
            var iy = new ralmelio.data.ItemVendaVarejo() { Credentials = Credentials };

            if (filtro == null) filtro = new entities.ItemVendaVarejo();
            if ((filtro.VendaVarejo != null) && (filtro.VendaVarejo.Status == entities.VendaVarejoStatus.Digitada)) filtro.IndicaCancelado = false;

            string[] cs;
            // Same ungrouped grand-total query as every other report here, so brand shares are
            // measured against the same base.
            var valorPago = cx.ItemVendaVarejo.GroupAll(filtro, filtroDe, filtroAte, cs = new string[] { "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])" }).FirstOrDefault()["ValorPago"].ToDecimal();

            var fields = new string[] { "Nome = [Produto.Marca.Nome]", "Codigo = [Produto.Marca.Codigo]", "Representatividade = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(" + valorPago.ToSqlString() + ", 0) * 100", "ValorPago = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto])", "NumeroVendas = nullif(count(distinct [VendaVarejo.ID]), 0)", "PecasPorAtendimento = sum(case when IndicaTroca = 0 then Quantidade else 0 end) / nullif(count(distinct [VendaVarejo.ID]), 0)", "ValorPorAtendimento = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(count(distinct [VendaVarejo.ID]), 0)", "PrecoMedio = sum(case when IndicaTroca = 0 then ValorTotal else -abs(ValorTotal) end * [VendaVarejo.CoeficienteDesconto]) / nullif(sum(Quantidade), 0)", "QuantidadeVenda = sum(case when IndicaTroca = 0 then Quantidade else 0 end)", "QuantidadeTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end)", "Quantidade = sum(Quantidade)", "PercentualTroca = sum(case when IndicaTroca = 1 then abs(Quantidade) else 0 end) / nullif(sum(case when IndicaTroca = 0 then Quantidade else 0 end), 0) * 100" };
            var bys = new string[] { "[Produto.Marca.Nome]", "[Produto.Marca.Codigo]" };
            var orders = new string[] { "3 desc" };

            var query = iy.QueryAll(filtro, filtroDe, filtroAte);
            // Products without a brand are grouped under 'Sem marca' with code '---'. Items whose
            // product is missing from CProduto do not appear in any brand row.
            query = @"
                select 
                    [Produto.Marca.Codigo] = coalesce(b.[Marca.Codigo], '---'),
                    [Produto.Marca.Nome] = coalesce(b.[Marca.Nome], 'Sem marca'),
                    a.*
                    from (" + query + @") a
                        join [CProduto] b (nolock) on a.[SKU.Produto.ID] = b.ID
                ";

            // The result is one row per brand, sorted by the third field, Representatividade, in
            // descending order.
            var obj = cx.GroupAll(query, fields, bys, orders);
            return obj;
        }
    }
}
