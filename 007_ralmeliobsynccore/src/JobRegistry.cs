using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Jobs;
using Base = ralmelio.services.service.Infra.Base;

namespace ralmelio.bsynccore
{
    /// <summary>
    /// The job registry: each sync job paired with the Guid a ServicoIntegracao names in JobID.
    /// </summary>
    public static class JobRegistry
    {
        /// <summary>
        /// Every call builds a new instance of every job for this servico, so callers never share
        /// job objects. Each Guid must stay unique and unchanged, because ServicoIntegracao.JobID
        /// stores it; a changed Guid leaves the stored JobID matching no job.
        /// </summary>
        public static List<Base> All(ServicoIntegracao servico)
        {
            // Base here is the Infra alias that pairs a job with its Guid. List order only matters
            // if two entries share a Guid. Entries are sorted by job class name, so a new job goes
            // in its sorted place with a freshly generated Guid.
            return new List<Base>
            {
                new Base(new BandeiraCartaoJob(servico), new Guid("017a1332-404a-4031-bcd9-f9d8c8d5bc95")),
                new Base(new ClassificacaoTributariaIBSCBSJob(servico), new Guid("f60a477b-1961-48bd-8a51-2abceed22e61")),
                new Base(new CodigoBarraJob(servico), new Guid("1d0711f9-f30e-40cf-b512-4c7b776eac52")),
                new Base(new ColecaoJob(servico), new Guid("5499ff10-d8d7-449a-939c-63efaf66e2ef")),
                new Base(new ComposicaoImpostoJob(servico), new Guid("9dc00052-a62b-4fa8-a177-a60086cdf11f")),
                new Base(new ComposicaoJob(servico), new Guid("c1837c0e-6585-4d77-845f-af50854bb4a1")),
                new Base(new CondicaoPagamentoJob(servico), new Guid("bbe9ba0d-652a-49ed-b13f-cb8626db507f")),
                new Base(new ContatoJob(servico), new Guid("5d1a088b-f82f-4e03-9f63-050004a0df35")),
                new Base(new EmpresaJob(servico), new Guid("42fa1394-3afe-491b-8ca3-c759d853de2c")),
                new Base(new EntradaJob(servico), new Guid("214c3e87-6ef2-4464-bafb-547acd35bd1e")),
                new Base(new EspecieSerieJob(servico), new Guid("3e5dc472-1609-472e-9ba3-7c149eaa0f8d")),
                new Base(new EstoqueJob(servico), new Guid("f572a359-de26-49b5-a03b-d4792bbb22d0")),
                new Base(new GradeJob(servico), new Guid("87a20288-0877-4460-a833-59a6e51350ed")),
                new Base(new GrupoComposicaoImpostoJob(servico), new Guid("11bdb311-22f5-4ee5-84d1-e1e880eeef5b")),
                new Base(new GrupoJob(servico), new Guid("42c180d2-76ca-4b91-b3d3-6b4c3e24d432")),
                new Base(new IBPTJob(servico), new Guid("c105d5c5-4465-4e16-86b8-0d5c609481ef")),
                new Base(new InventarioJob(servico), new Guid("c25e454e-d326-49e1-8d5a-005f636aaf59")),
                new Base(new LancamentoCaixaJob(servico), new Guid("9e79f420-0282-44cb-8d8d-9c4d62025e67")),
                new Base(new LinhaJob(servico), new Guid("6cf76236-e419-4896-8719-248c6dbcee08")),
                new Base(new MarcaJob(servico), new Guid("951bf413-8921-4edb-8ec5-2e3e7ac252c7")),
                new Base(new NCMJob(servico), new Guid("909de694-8306-4a4a-a084-d34e7d73a8e5")),
                new Base(new NaturezaOperacaoJob(servico), new Guid("ea3d144f-af62-447e-9f2e-ae7d0a853303")),
                new Base(new NotaFiscalJob(servico), new Guid("e8e07f9c-a99d-4623-a095-2ca014588aff")),
                new Base(new NotaFiscalSATJob(servico), new Guid("4c692db9-5ca9-49a5-83a4-c8ba54cbc33c")),
                new Base(new OperacaoVendaJob(servico), new Guid("c15c6749-13e4-4c3c-8cde-f5c19c0dca10")),
                new Base(new PedidoCompraJob(servico), new Guid("a29b4a01-fdfc-41df-bec4-e5b9916e3ee2")),
                new Base(new PedidoVarejoJob(servico), new Guid("fd0aa098-9028-49ab-8588-f6c66f1cb5aa")),
                new Base(new PrecoProdutoJob(servico), new Guid("95a5bf95-2ccf-4dd4-a7fd-498f353f1500")),
                new Base(new ProdutoJob(servico), new Guid("29eb599e-a020-4903-9bfa-fec81384146a")),
                new Base(new RomaneioJob(servico), new Guid("3b0ba6a1-9b5e-4137-a62e-09ff521681aa")),
                new Base(new SaidaJob(servico), new Guid("6422b252-c3bb-4f9f-9c49-1029f3a8a8ea")),
                new Base(new SerieNFJob(servico), new Guid("c14ae098-fd99-4f94-8ac3-c144e3eb553e")),
                new Base(new TabelaPrecoJob(servico), new Guid("46f66516-32e4-4626-8932-ba6d30f42b99")),
                new Base(new TipoClienteJob(servico), new Guid("32a5f6b3-4258-45c2-bead-735c10cf86a9")),
                new Base(new TipoEntradaSaidaJob(servico), new Guid("76671b9c-1242-422d-a621-ec2bc25f19ce")),
                new Base(new TipoLancamentoCaixaJob(servico), new Guid("faaeffe6-db51-49f2-b6d8-17d19a988db5")),
                new Base(new TipoProdutoJob(servico), new Guid("5683a044-7433-4673-a233-f1d3f168b164")),
                new Base(new UnidadeJob(servico), new Guid("1019d374-6370-40c1-bceb-2da650cf79a1")),
                new Base(new VarianteBasicaJob(servico), new Guid("84c0d432-2c3b-4862-8a47-b726aec69a5d")),
                new Base(new VarianteJob(servico), new Guid("7b46e8cc-c9b3-4fa2-a759-3f70aa91962a")),
                new Base(new VendaVarejoJob(servico), new Guid("d97fd4e0-8f5c-4090-8d5e-35e0bcd8d128")),
                new Base(new VendedorJob(servico), new Guid("27864656-1943-43f9-b776-a963414f4ace")),
            };
        }

        /// <summary>
        /// The job the service's JobID names, or null when no job has that Guid.
        /// </summary>
        public static IBase Get(ServicoIntegracao servico)
        {
            // Every job's constructor runs before the match is made. FirstOrDefault takes the
            // first hit, so with a repeated Guid the earlier entry wins. With no hit, ?. skips
            // Service and the result is null.
            return All(servico).FirstOrDefault(obj => obj.Id == servico.JobID)?.Service;
        }
    }
}
