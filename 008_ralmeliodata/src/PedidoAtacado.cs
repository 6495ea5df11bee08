/*
 * Reads and writes PedidoAtacado entities for the BaseObject base class. Reading starts from
 * GetQuery, which selects every column of CPedidoAtacado joined to the IDs that dbo.GetItem
 * returns for the current Credentials. QueryAll can wrap that text in a keyword filter, GetAll and
 * Count run it through Command, and ConvertData turns each row dictionary into a nested entity
 * graph. Writing goes the other way: BuildSaveCommand adds one table fragment that maps the
 * entity's nested properties onto flat column names, keyed by ID. Query, Command, CommandBuilder,
 * TableName and ChangeKind all come from the base class, and this class declares no fields of its
 * own.
 */
using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// The class has the same simple name as the entity it handles, so the entity type is written
    /// fully qualified throughout to keep it apart from this class.
    /// </summary>
    public class PedidoAtacado : BaseObject< ralmelio.entities.PedidoAtacado >
    {
        /// <summary>
        /// Takes a caller-supplied command builder and sync task provider; both constructors pass
        /// Default.PedidoAtacado to the base as well.
        /// </summary>
        public PedidoAtacado( SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider )
            : base( commandBuilder, syncTaskProvider, Default.PedidoAtacado )
        { }

        /// <summary>
        /// Passes only Default.PedidoAtacado, so the command builder and sync task provider are
        /// left to the base constructor.
        /// </summary>
        public PedidoAtacado()
            : base( Default.PedidoAtacado )
        { }

        protected override string GetQuery()
        {
            // Credentials is formatted straight into the SQL text as the single argument of
            // dbo.GetItem, and the join keeps only rows of CPedidoAtacado whose ID appears in that
            // function's result, so every query built on top of this one is already limited to
            // those IDs.
            return string.Format( @"
                select a.*
                    from [CPedidoAtacado] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                    ", Credentials
            );
        }

        /// <summary>
        /// Builds one entity per row, in row order, and an empty input list gives an empty result.
        /// Column keys use dots to name nested properties, so the key Cliente.Empresa.CNPJ fills
        /// entity.Cliente.Empresa.CNPJ. Related records such as Usuario, OperacaoVenda or Colecao
        /// are created as shallow objects holding only the ID, code and name columns the query
        /// returns; PedidoMaster becomes a second entity of the same type carrying just ID and
        /// Codigo, so the graph never nests further.
        /// </summary>
        protected override List< ralmelio.entities.PedidoAtacado > ConvertData( List< Dictionary< string, object > > data )
        {
            var items = data.Select( item => new ralmelio.entities.PedidoAtacado
            {
                ID = item.GetValue( "ID" ).ToGuid(),
                Codigo = item.GetValue( "Codigo" ).ToString(),
                Nome = item.GetValue( "Nome" ).ToString(),
                Descricao = item.GetValue( "Descricao" ).ToString(),
                Ativo = item.GetValue( "Ativo" ).ToBoolean(),
                CriadoEm = item.GetValue( "CriadoEm" ).ToDateTime(),
                CriadoPor = new entities.Usuario
                {
                    ID = item.GetValue( "CriadoPor.ID" ).ToGuid()
                },
                ModificadoEm = item.GetValue( "ModificadoEm" ).ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item.GetValue( "ModificadoPor.ID" ).ToGuid()
                },
                CodigoExterno = item.GetValue( "CodigoExterno" ).ToString(),
                CodigoOrdemCompra = item.GetValue( "CodigoOrdemCompra" ).ToString(),
                Cliente = new Cliente
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue( "Cliente.Empresa.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Cliente.Empresa.Codigo" ).ToString(),
                        Nome = item.GetValue( "Cliente.Empresa.Nome" ).ToString(),
                        CNPJ = item.GetValue( "Cliente.Empresa.CNPJ" ).ToString()
                    },
                    Contato = new entities.Contato
                    {
                        ID = item.GetValue( "Cliente.Contato.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Cliente.Contato.Codigo" ).ToString(),
                        Nome = item.GetValue( "Cliente.Contato.Nome" ).ToString(),
                        CPF = item.GetValue( "Cliente.Contato.CPF" ).ToString()
                    }
                },
                Representante = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue( "Representante.Empresa.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Representante.Empresa.Codigo" ).ToString(),
                        Nome = item.GetValue( "Representante.Empresa.Nome" ).ToString(),
                        CNPJ = item.GetValue( "Representante.Empresa.CNPJ" ).ToString()
                    }
                },
                Gerente = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue( "Gerente.Empresa.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Gerente.Empresa.Codigo" ).ToString(),
                        Nome = item.GetValue( "Gerente.Empresa.Nome" ).ToString(),
                        CNPJ = item.GetValue( "Gerente.Empresa.CNPJ" ).ToString()
                    }
                },
                Filial = new Filial
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue( "Filial.Empresa.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Filial.Empresa.Codigo" ).ToString(),
                        Nome = item.GetValue( "Filial.Empresa.Nome" ).ToString(),
                        CNPJ = item.GetValue( "Filial.Empresa.CNPJ" ).ToString()
                    },
                    CodigoLoja = item.GetValue( "Filial.CodigoLoja" ).ToString()
                },
                OperacaoVenda = new entities.OperacaoVenda
                {
                    ID = item.GetValue( "OperacaoVenda.ID" ).ToGuid(),
                    Codigo = item.GetValue( "OperacaoVenda.Codigo" ).ToString(),
                    Nome = item.GetValue( "OperacaoVenda.Nome" ).ToString()
                },
                CondicaoPagamento = new entities.CondicaoPagamento
                {
                    ID = item.GetValue( "CondicaoPagamento.ID" ).ToGuid(),
                    Codigo = item.GetValue( "CondicaoPagamento.Codigo" ).ToString(),
                    Nome = item.GetValue( "CondicaoPagamento.Nome" ).ToString()
                },
                TabelaPreco = new entities.TabelaPreco
                {
                    ID = item.GetValue( "TabelaPreco.ID" ).ToGuid(),
                    Codigo = item.GetValue( "TabelaPreco.Codigo" ).ToString(),
                    Nome = item.GetValue( "TabelaPreco.Nome" ).ToString()
                },
                NaturezaOperacao = new entities.NaturezaOperacao
                {
                    ID = item.GetValue( "NaturezaOperacao.ID" ).ToGuid(),
                    Codigo = item.GetValue( "NaturezaOperacao.Codigo" ).ToString(),
                    Nome = item.GetValue( "NaturezaOperacao.Nome" ).ToString()
                },
                Transportadora = new Transportadora
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue( "Transportadora.Empresa.ID" ).ToGuid(),
                        Codigo = item.GetValue( "Transportadora.Empresa.Codigo" ).ToString(),
                        Nome = item.GetValue( "Transportadora.Empresa.Nome" ).ToString()
                    }
                },
                Colecao = new entities.Colecao
                {
                    ID = item.GetValue( "Colecao.ID" ).ToGuid(),
                    Codigo = item.GetValue( "Colecao.Codigo" ).ToString(),
                    Nome = item.GetValue( "Colecao.Nome" ).ToString(),
                },
                Tipo = new entities.TipoPedidoAtacado
                {
                    ID = item.GetValue( "Tipo.ID" ).ToGuid(),
                    Codigo = item.GetValue( "Tipo.Codigo" ).ToString(),
                    Nome = item.GetValue( "Tipo.Nome" ).ToString(),
                    Indicador = item.GetValue( "Tipo.Indicador" ).ToEnum( IndicadorTipoPedidoAtacado.Normal )
                },
                PedidoMaster = new ralmelio.entities.PedidoAtacado
                {
                    ID = item.GetValue( "PedidoMaster.ID" ).ToGuid(),
                    Codigo = item.GetValue( "PedidoMaster.Codigo" ).ToString()
                },
                Desconto = new PedidoAtacadoDesconto
                {
                    PercentualComercial = item.GetValue( "Desconto.PercentualComercial" ).ToDouble(),
                    PercentualCondicaoPagamento = item.GetValue( "Desconto.PercentualCondicaoPagamento" ).ToDouble(),
                    PercentualTotalItens = item.GetValue( "Desconto.PercentualTotalItens" ).ToDouble(),
                    TipoDescontoProgressivo = item.GetValue( "Desconto.TipoDescontoProgressivo" ).ToEnum( TipoDescontoProgressivo.Nenhum ),
                    PercentualProgressivo = item.GetValue( "Desconto.PercentualProgressivo" ).ToDouble(),
                    PercentualProgressivo1 = item.GetValue( "Desconto.PercentualProgressivo1" ).ToDouble(),
                    PercentualProgressivo2 = item.GetValue( "Desconto.PercentualProgressivo2" ).ToDouble(),
                    PercentualProgressivo3 = item.GetValue( "Desconto.PercentualProgressivo3" ).ToDouble(),
                    PercentualProgressivo4 = item.GetValue( "Desconto.PercentualProgressivo4" ).ToDouble()
                },
                Emissao = new Periodo
                {
                    Inicio = item.GetValue( "Emissao.Inicio" ).ToDateTime(),
                    Termino = item.GetValue( "Emissao.Termino" ).ToDateTime()
                },
                Entrega = new PeriodoEntrega
                {
                    Data = item.GetValue( "Entrega.Data" ).ToDateTime(),
                    Limite = item.GetValue( "Entrega.Limite" ).ToDateTime()
                },
                Frete = item.GetValue( "Frete" ).ToEnum( TipoFrete.Nenhum ),
                NumeroItens = item.GetValue( "NumeroItens" ).ToInt32( 0 ),
                Notas = item.GetValue( "Notas" ).ToString(),
                PercentualComissao = item.GetValue( "PercentualComissao" ).ToDouble( 0 ),
                PercentualComissaoAssistente = item.GetValue( "PercentualComissaoAssistente" ).ToDouble( 0 ),
                PercentualComissaoGerente = item.GetValue( "PercentualComissaoGerente" ).ToDouble( 0 ),
                Quantidade = new AtacadoQuantidades
                {
                    Total = item.GetValue( "Quantidade.Total" ).ToDouble( 0 ),
                    Entregar = item.GetValue( "Quantidade.Entregar" ).ToDouble( 0 ),
                    Entregue = item.GetValue( "Quantidade.Entregue" ).ToDouble( 0 ),
                    Cancelada = item.GetValue( "Quantidade.Cancelada" ).ToDouble( 0 )
                },
                Valor = new AtacadoValores
                {
                    Entregar = item.GetValue( "Valor.Entregar" ).ToDecimal(),
                    Entregue = item.GetValue( "Valor.Entregue" ).ToDecimal(),
                    Cancelado = item.GetValue( "Valor.Cancelado" ).ToDecimal(),
                    Subtotal = item.GetValue( "Valor.Subtotal" ).ToDecimal(),
                    Total = item.GetValue( "Valor.Total" ).ToDecimal()
                },
                ValorIPI = item.GetValue( "ValorIPI" ).ToDecimal(),
                Status = item.GetValue( "Status" ).ToEnum( PedidoAtacadoStatus.Aberto )
            } ).ToList();

            // ToList has already run the projection, so every conversion happens before this
            // method returns, not later when the caller enumerates.
            return items;
        }

        /// <summary>
        /// Returns SQL text without executing it, so GetAll and Count share exactly the same
        /// filtered query. When chaves is null, empty or whitespace, the base Query comes back
        /// unchanged.
        /// </summary>
        public string QueryAll( string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte )
        {
            var query = Query;
            var whereClausule = string.Empty;
            // The search compares the concatenation of Codigo, Nome and Descricao against the key
            // produced by ToSqlSearchKey. Each single quote in that key is then doubled so it
            // stays inside the SQL string literal; a key containing O'Neil becomes O''Neil.
            if ( !string.IsNullOrWhiteSpace( chaves ) )
                whereClausule += string.Format( " and (Codigo + Nome + Descricao like '{0}')", chaves.ToSqlSearchKey().Replace( "'", "''" ) );
            if ( !string.IsNullOrWhiteSpace( whereClausule ) )
                query = string.Format( "select * from ({0}) as sw where {1}", query, whereClausule.Substring( 5 ) );
            return query;
        }

        /// <summary>
        /// Runs the filtered query without paging and converts every returned row.
        /// </summary>
        public List< ralmelio.entities.PedidoAtacado > GetAll( string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte )
        {
            var query = QueryAll( chaves, filtro, filtroDe, filtroAte );
            var data = Command.ExecuteReader( query );
            var items = ConvertData( data );

            return items;
        }

        public List< ralmelio.entities.PedidoAtacado > GetAll( string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte, string sortExpression, int skip, int take )
        {
            var query = QueryAll( chaves, filtro, filtroDe, filtroAte );
            // sortExpression goes through ToDefault with "ModificadoEm desc" as the fallback, so
            // when the fallback applies, rows come most recently modified first; skip and take are
            // passed to ExecuteReader together with the sort.
            var data = Command.ExecuteReader( query, sortExpression.ToDefault( "ModificadoEm desc" ), skip, take );
            var items = ConvertData( data );

            return items;
        }

        public int Count( string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte )
        {
            // Wrapping QueryAll as derived table sc counts exactly the rows the matching GetAll
            // would return, with no ordering or paging applied.
            var query = "select count(0) from (" + QueryAll( chaves, filtro, filtroDe, filtroAte ) + ") sc";
            // ToInt32 is given 0 as its fallback value.
            var count = Command.ExecuteScalar( query ).ToInt32( 0 );

            return count;
        }

        /// <summary>
        /// Precondition: every nested object read below (Cliente.Empresa, Representante.Empresa,
        /// Desconto, Emissao, Entrega, Quantidade, Valor and the rest) must be non-null, or the
        /// property access throws NullReferenceException; entities built by ConvertData always have
        /// all of them. The column names here belong to the written table and differ from the
        /// dotted names ConvertData reads.
        /// </summary>
        public override void BuildSaveCommand( ralmelio.entities.PedidoAtacado entity )
        {
            // The base call comes first, so anything it adds to CommandBuilder comes before this
            // class's fragment.
            base.BuildSaveCommand( entity );
            // One fragment for TableName using the current ChangeKind; every column below goes
            // into its DataQuery.
            var fragment = CommandBuilder.AddTableFragment( TableName, ChangeKind );
            // ID is the only column added with the extra true argument, and the same ID value is
            // reused as the where condition at the end.
            fragment.DataQuery.AddColumnItem( "ID", entity.ID, true );
            fragment.DataQuery.AddColumnItem( "ExternalCode", entity.CodigoExterno );
            fragment.DataQuery.AddColumnItem( "CustomerOrderCode", entity.CodigoOrdemCompra );
            // Customer, seller, manager, business unit and shipper are stored by the ID of their
            // Empresa, not by any ID of the wrapping Cliente, Vendedor, Filial or Transportadora
            // object.
            fragment.DataQuery.AddColumnItem( "CustomerID", entity.Cliente.Empresa.ID );
            fragment.DataQuery.AddColumnItem( "SellerID", entity.Representante.Empresa.ID );
            fragment.DataQuery.AddColumnItem( "ManagerID", entity.Gerente.Empresa.ID );
            fragment.DataQuery.AddColumnItem( "BusinessUnitID", entity.Filial.Empresa.ID );
            fragment.DataQuery.AddColumnItem( "SalePresetID", entity.OperacaoVenda.ID );
            fragment.DataQuery.AddColumnItem( "PaymentTermID", entity.CondicaoPagamento.ID );
            fragment.DataQuery.AddColumnItem( "TaxOperationID", entity.NaturezaOperacao.ID );
            fragment.DataQuery.AddColumnItem( "PriceTableID", entity.TabelaPreco.ID );
            fragment.DataQuery.AddColumnItem( "ShipperID", entity.Transportadora.Empresa.ID );
            fragment.DataQuery.AddColumnItem( "CollectionOfProductID", entity.Colecao.ID );
            fragment.DataQuery.AddColumnItem( "OrderTypeID", entity.Tipo.ID );
            // Only the master order's ID is stored; its Codigo is read by ConvertData but not
            // written here.
            fragment.DataQuery.AddColumnItem( "MasterOrder", entity.PedidoMaster.ID );
            fragment.DataQuery.AddColumnItem( "CommercialDiscount", entity.Desconto.PercentualComercial );
            fragment.DataQuery.AddColumnItem( "PaymentTermsDiscount", entity.Desconto.PercentualCondicaoPagamento );
            fragment.DataQuery.AddColumnItem( "TotalItemDiscount", entity.Desconto.PercentualTotalItens );
            fragment.DataQuery.AddColumnItem( "DiscountType", entity.Desconto.TipoDescontoProgressivo );
            // Discount5 receives the unnumbered PercentualProgressivo, while Discount1 to
            // Discount4 take PercentualProgressivo1 to PercentualProgressivo4 in order; this
            // pairing has to stay in step with the fields ConvertData fills.
            fragment.DataQuery.AddColumnItem( "Discount5", entity.Desconto.PercentualProgressivo );
            fragment.DataQuery.AddColumnItem( "Discount1", entity.Desconto.PercentualProgressivo1 );
            fragment.DataQuery.AddColumnItem( "Discount2", entity.Desconto.PercentualProgressivo2 );
            fragment.DataQuery.AddColumnItem( "Discount3", entity.Desconto.PercentualProgressivo3 );
            fragment.DataQuery.AddColumnItem( "Discount4", entity.Desconto.PercentualProgressivo4 );
            fragment.DataQuery.AddColumnItem( "StartDate", entity.Emissao.Inicio );
            fragment.DataQuery.AddColumnItem( "FinishDate", entity.Emissao.Termino );
            fragment.DataQuery.AddColumnItem( "DeliveryDate", entity.Entrega.Data );
            fragment.DataQuery.AddColumnItem( "DeliveryLimit", entity.Entrega.Limite );
            // Frete is cast to a nullable int so its numeric code is written, whereas DiscountType
            // and StatusCode receive the enum values as they are.
            fragment.DataQuery.AddColumnItem( "FreightCode", ( int? )entity.Frete );
            fragment.DataQuery.AddColumnItem( "ItemCount", entity.NumeroItens );
            fragment.DataQuery.AddColumnItem( "Notes", entity.Notas );
            fragment.DataQuery.AddColumnItem( "SellerCommission", entity.PercentualComissao );
            fragment.DataQuery.AddColumnItem( "EmployeeCommission", entity.PercentualComissaoAssistente );
            fragment.DataQuery.AddColumnItem( "ManagerCommission", entity.PercentualComissaoGerente );
            fragment.DataQuery.AddColumnItem( "TotalQtty", entity.Quantidade.Total );
            fragment.DataQuery.AddColumnItem( "DeliveringQtty", entity.Quantidade.Entregar );
            fragment.DataQuery.AddColumnItem( "DeliveredQtty", entity.Quantidade.Entregue );
            fragment.DataQuery.AddColumnItem( "CancelledQtty", entity.Quantidade.Cancelada );
            fragment.DataQuery.AddColumnItem( "DeliveringAmount", entity.Valor.Entregar );
            fragment.DataQuery.AddColumnItem( "DeliveredAmount", entity.Valor.Entregue );
            fragment.DataQuery.AddColumnItem( "CancelledAmount", entity.Valor.Cancelado );
            fragment.DataQuery.AddColumnItem( "Subtotal", entity.Valor.Subtotal );
            // TaxAmount holds ValorIPI. Valor.Total, Codigo, Nome, Descricao, Ativo and the
            // created and modified fields that ConvertData fills are not added to this fragment,
            // so changing them on the entity does not reach this command.
            fragment.DataQuery.AddColumnItem( "TaxAmount", entity.ValorIPI );
            fragment.DataQuery.AddColumnItem( "StatusCode", entity.Status );
            // The where item limits the write to the row whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem( new PairColumnValue( "ID", entity.ID ), Conditional.Equal );
        }

        /// <summary>
        /// Adds nothing beyond the base delete command for this entity.
        /// </summary>
        public override void BuildDeleteCommand( ralmelio.entities.PedidoAtacado entity )
        {
            base.BuildDeleteCommand( entity );
        }
    }
}
