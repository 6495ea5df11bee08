/*
 * Visits each kind of consumer evaluation and adds one column item with the evaluated entity's ID
 * to the generator's DataQuery, so the column chosen depends on the evaluation's runtime type.
 */
using ralmelio.entities;

namespace ralmelio.data
{
    internal class TableFragmentAvaliacaoConsumidorVisitor : IAvaliacaoConsumidorVisitor
    {
        public TableFragmentAvaliacaoConsumidorVisitor(TableCommandFragmentGenerator fragmentGenerator)
        {
            FragmentGenerator = fragmentGenerator;
        }

        /// <summary>
        /// Set only by the constructor; every visit writes into this generator's DataQuery.
        /// </summary>
        public TableCommandFragmentGenerator FragmentGenerator { get; private set; }

        public void visit(AvaliacaoCampanhaCRM avaliacao)
        {
            FragmentGenerator.DataQuery.AddColumnItem("CRMCampaignID", avaliacao.CampanhaCRM.ID);
        }

        public void visit(AvaliacaoProduto avaliacao)
        {
            FragmentGenerator.DataQuery.AddColumnItem("ProductID", avaliacao.Produto.ID);
        }

        /// <summary>
        /// The branch is recorded through its Empresa's ID, not an ID of the Filial itself.
        /// </summary>
        public void visit(AvaliacaoFilial avaliacao)
        {
            FragmentGenerator.DataQuery.AddColumnItem("BusinessUnitID", avaliacao.Filial.Empresa.ID);
        }

        /// <summary>
        /// The seller is recorded through its Contato's ID.
        /// </summary>
        public void visit(AvaliacaoVendedor avaliacao)
        {
            FragmentGenerator.DataQuery.AddColumnItem("SellerID", avaliacao.Vendedor.Contato.ID);
        }
    }
}
