/*
 * Keeps a fixed in-memory catalogue of entity kinds, each a ClasseEntity with a GUID, an internal
 * Nome and a Portuguese display Titulo, and hands out new sequential codes for them. Lookups never
 * touch the database: Get by ID or by name searches the static list, and the nested Default class
 * turns each hard-coded GUID into an entity through that same Get. GetNewCodigo is the only path
 * that reaches the database. It reads the last sequence and the code mask for a class, writes back
 * the incremented sequence, then formats the new code. Instances also carry a ClasseStatus helper,
 * built from members the base class provides.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using ClasseEntity = ralmelio.entities.Classe;

namespace ralmelio.data
{
    /// <summary>
    /// The static members (All, Get, GetNewCodigo, Default) work without any instance. Only Status
    /// and the inherited data-access members need a constructed Classe.
    /// </summary>
    public class Classe : Base<ClasseEntity>
    {

        /// <summary>
        /// Passes "Class" and the injected command builder and sync task provider to
        /// Base&lt;ClasseEntity&gt;. Status is assigned only after the base constructor has run.
        /// </summary>
        public Classe(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("Class", commandBuilder, syncTaskProvider)
        {

            // Status is built from the inherited CommandBuilder and SyncTaskProvider rather than
            // the raw parameters. It therefore gets whatever the base constructor stored. Moving
            // this line above the base call is not possible, and reassigning those base members
            // later does not update Status.
            Status = new ClasseStatus(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Same as the other constructor, except only "Class" is passed to the base. Status is then
        /// built from whatever CommandBuilder and SyncTaskProvider the base sets up on its own.
        /// </summary>
        public Classe() : base("Class")
        {
            Status = new ClasseStatus(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Exposes the same List instance held in _all, not a copy. Any Add, Remove or edit made
        /// through All changes what Get and every Default property return for the rest of the
        /// process.
        /// </summary>
        public static List<ClasseEntity> All { get { return _all; } }

        /// <summary>
        /// Looks up by GUID in the static list only, with no database call. Returns null when no
        /// entry has that ID. SingleOrDefault throws InvalidOperationException if two entries share
        /// the ID, so IDs in _all must stay unique.
        /// </summary>
        public static ClasseEntity Get(Guid id)
        {
            // Guid equality ignores the letter case used in the source text. So an entry written
            // in lowercase, such as the SaleInvoice one, still matches an uppercase GUID passed
            // in.
            var entity = All.SingleOrDefault(a => a.ID == id);

            return entity;
        }

        /// <summary>
        /// Resolves a Nome to its ID, returning Guid.Empty instead of null when nothing matches.
        /// Callers must check for Guid.Empty, since it is not an ID of any entry. For example,
        /// "customer" or "CUSTOMER" both return the Customer GUID, and "Clientes" returns
        /// Guid.Empty.
        /// </summary>
        public static Guid Get(string nome)
        {

            // The comparison ignores case under the current culture, so results can depend on the
            // thread's culture settings. A null nome matches no entry here, because every Nome in
            // _all is non-null. If two Nome values differ only by case, SingleOrDefault throws
            // instead of choosing one.
            var entity = All.SingleOrDefault(a => string.Equals(a.Nome, nome, StringComparison.CurrentCultureIgnoreCase));

            // The null-conditional and coalescing operators turn a missing entity into Guid.Empty
            // without a separate null check.
            return entity?.ID ?? Guid.Empty;
        }

        /// <summary>
        /// Produces the next code for a class in a single read-increment-write-format sequence.
        /// Each call consumes one sequence number in the database, even if the caller never uses
        /// the returned code. Throws DataAccessLayerException when the ID has no row.
        /// </summary>
        public static string GetNewCodigo(Guid id)
        {
            // Reads the mask and the last used sequence from CClasse for this ID. The Guid is
            // interpolated in its default hyphenated form, such as
            // 24e8d07c-5311-48c4-a442-000954a6216a.
            var sql = $"select MascaraCodigo, UltimaSequencia from CClasse where ID = '{id}'";

            // Only the first row returned is used. Any further rows for the same ID are ignored.
            var dr = Command.ExecuteReader(sql).FirstOrDefault();

            // A missing row is an error here rather than a default code, so an unknown ID stops
            // before anything is written.
            if (dr == null) throw new DataAccessLayerException("Classe não pôde ser encontrada.");

            // The stored value is converted with ToInt32(0) and then incremented. For example, if
            // UltimaSequencia holds 41, the new sequence is 42.
            var sequencia = dr["UltimaSequencia"].ToInt32(0) + 1;

            // The mask comes from MascaraCodigo, run through ToDefault with "{0:d6}". When that
            // mask is the one used, sequence 42 is zero-padded to six digits.
            var mascara = dr["MascaraCodigo"].ToString().ToDefault("{0:d6}");

            // The new sequence is written before the code string is built, using the same ID
            // filter as the read above.
            sql = $"update [Class] set [Sequence] = '{sequencia}' where [ID] = '{id}'";

            // Because the write happens here, a later failure in string.Format still leaves the
            // sequence advanced. A retry then gets the next number, not the same one.
            Command.ExecuteNonQuery(sql);

            // The mask is a composite format string with the sequence as argument {0}. With
            // "{0:d6}" and 42 the result is "000042". A mask such as "PV-{0:d4}" gives "PV-0042".
            // A mask with no placeholder returns the mask unchanged. A mask that refers to {1} or
            // has unbalanced braces throws FormatException.
            var resultado = string.Format(mascara, sequencia);

            return resultado;
        }

        /// <summary>
        /// Prepends a prefix to the code from the single-argument overload. It shares that
        /// overload's side effect of advancing the stored sequence. For example, "PC" with code
        /// "000042" gives "PC000042". A null prefix concatenates as an empty string, so the bare
        /// code comes back.
        /// </summary>
        public static string GetNewCodigo(string prefixo, Guid id)
        {
            return prefixo + GetNewCodigo(id);
        }

        /// <summary>
        /// The whole catalogue, created once when the class is first used and never reloaded from
        /// the database. Nome is the key that Get(string) searches, and Titulo is the display text.
        /// Add new kinds here with a unique GUID and a Nome that differs from all others beyond
        /// letter case, or the Get lookups will throw.
        /// </summary>
        static readonly List<ClasseEntity> _all = new List<ClasseEntity>
        {
            new ClasseEntity{ID = new Guid("6312D717-07EE-42E3-B053-94447577DAE9"),Nome="LabelPrintPlan",Titulo="Impressão Etiqueta"},                                                          
            new ClasseEntity{ID = new Guid("24E8D07C-5311-48C4-A442-000954A6216A"), Nome = "PurchaseInvoice", Titulo = "Entradas"  },
            new ClasseEntity{ID = new Guid("F873C791-A468-410C-89B5-AC69E6C4AC6E"),Nome="PurchaseOrder",Titulo="Pedidos de Compra"},
            new ClasseEntity{ID = new Guid("92B6C205-A445-4FFD-B77D-1C4133E9B94A"), Nome = "File", Titulo = "Arquivos"  },
            new ClasseEntity{ID = new Guid("71213C97-A69B-4895-9416-EECF785CEA06"), Nome = "CardBrand", Titulo = "Bandeiras de Cartão"  },
            new ClasseEntity{ID = new Guid("79CBF4D5-34C6-4977-98C8-B02548277DF8"), Nome = "CRMCampaign", Titulo = "Campanhas de CRM"  },
            new ClasseEntity{ID = new Guid("81A5FC3A-5606-4027-9992-A40DE900E445"), Nome = "Customer", Titulo = "Consumidores"  },
            new ClasseEntity{ID = new Guid("39CC639F-D1DD-4CBE-841C-55954F2E72E6"), Nome = "BarCode", Titulo = "Códigos de Barra"  },
            new ClasseEntity{ID = new Guid("9E00C7E2-EFFC-40AA-89D4-168FBC083236"), Nome = "CollectionOfProduct", Titulo = "Coleções"  },
            new ClasseEntity{ID = new Guid("550A6C95-BFFF-4CDB-8EEB-13D9E864F40D"), Nome = "CompositionOfProduct", Titulo = "Composições de Etiqueta"  },
            new ClasseEntity{ID = new Guid("37C92E13-1744-438C-9342-B30BB41D9A06"), Nome = "PaymentTerm", Titulo = "Condições de Pagamentos"  },
            new ClasseEntity{ID = new Guid("C93BF107-9EE4-47E9-B754-400C529E28E9"), Nome = "Contact", Titulo = "Contatos"  },
            new ClasseEntity{ID = new Guid("507985C6-C3E7-4473-9BE7-C5D65AB5F854"), Nome = "BusinessPartner", Titulo = "Empresas"  },
            new ClasseEntity{ID = new Guid("CDFFF733-5BDC-4512-9835-52DB52BFE624"), Nome = "KindSerie", Titulo = "Espécies de Série"},
            new ClasseEntity{ID = new Guid("4782F0F3-DD7D-4A29-B091-E1B4A05466C3"),Nome="Stock",Titulo="Estoques"},
            new ClasseEntity{ID = new Guid("2F30AADB-D856-43E8-B1D3-6169809C8B56"), Nome = "BusinessUnit", Titulo = "Filiais"  },
            new ClasseEntity{ID = new Guid("9A5A0534-D78A-4217-95B4-AAA90B8EC2E6"), Nome = "GridOfProduct", Titulo = "Grades de Produto"  },
            new ClasseEntity{ID = new Guid("70588940-36BE-4D04-B62E-D12C654879CD"), Nome = "GroupOfProduct", Titulo = "Grupos de Produto"  },
            new ClasseEntity{ID = new Guid("13874F8A-CBB0-4877-A2D9-3C53EB8C17A6"), Nome = "CashRegisterEntryType", Titulo = "Tipos de Lançamento de Caixa"  },
            new ClasseEntity{ID = new Guid("B2108AC4-D430-44B1-A112-825880B799BA"), Nome = "CashRegisterEntry", Titulo = "Lançamentos de Caixa"  },
            new ClasseEntity{ID = new Guid("18E47BB7-D460-4196-8DCC-3DC3A6F8E95F"), Nome = "LineOfProduct", Titulo = "Linhas de Produto"  },
            new ClasseEntity{ID = new Guid("240962B1-5040-404D-9496-EF021571BEBB"), Nome = "Look", Titulo = "Looks"  },
            new ClasseEntity{ID = new Guid("5FE15E82-F480-4CD3-BC1A-264EB4257D8C"), Nome = "Lookbook", Titulo = "Lookbooks"  },
            new ClasseEntity{ID = new Guid("66303DA4-4B44-4DB6-B139-D5278D84DCDF"), Nome = "Brand", Titulo = "Marcas"  },
            new ClasseEntity{ID = new Guid("F02587B8-9BDD-4488-83DA-C02572D74981"), Nome = "Invoice", Titulo = "Notas Fiscais"  },
            new ClasseEntity{ID = new Guid("3A9F5B55-7D7D-417F-B9F2-5D34F58AB875"), Nome = "SalePreset", Titulo = "Operações de Venda"  },
            new ClasseEntity{ID = new Guid("F2BA30CC-534D-4B25-8BBE-E248AA03B75B"), Nome = "TaxOperation", Titulo = "Naturezas de Operação" },
            new ClasseEntity{ID = new Guid("66D39C2D-825A-43E3-85C4-2F6DA0FCCB2B"), Nome = "Order", Titulo = "Pedidos de Atacado"},
            new ClasseEntity{ID = new Guid("836653D2-EB85-4731-A1CD-D2F6F1869B3F"), Nome = "RetailOrder", Titulo = "Pré-vendas de Varejo"  },
            new ClasseEntity{ID = new Guid("C20B4840-C5B2-45B3-AA1F-02C7AE736C30"), Nome = "ProductPrice", Titulo = "Preços de Produto"  },
            new ClasseEntity{ID = new Guid("D8D8B0D9-37CD-4BB6-8119-40B62FBF7CE7"), Nome = "Product", Titulo = "Produtos"  },
            new ClasseEntity{ID = new Guid("F2CC2E88-8100-41BD-8A2B-8153B2BF615D"), Nome = "InvoiceSerie", Titulo = "Séries de NF" },
            new ClasseEntity{ID = new Guid("0362F960-342B-4C93-BFF3-99D11F9CD566"), Nome = "Service", Titulo = "Serviços"  },
            new ClasseEntity{ID = new Guid("6d237800-9c14-4d5d-846c-206921c59a7f"),Nome="SaleInvoice",Titulo="Saídas"},
            new ClasseEntity{ID = new Guid("09EBC02B-CC5B-48D0-B65E-5ACE8419CD0D"), Nome = "PriceTable", Titulo = "Tabelas de Preço" },
            new ClasseEntity{ID = new Guid("7020D013-AEB4-4788-9FF7-382DDD0811CC"), Nome = "CustomerType", Titulo = "Tipos de Cliente" },
            new ClasseEntity{ID = new Guid("C8393DD8-B173-4D1A-BE0D-489E0D8A3E9B"), Nome = "MovementType", Titulo = "Tipos de Movimentação de Mercadoria" },
            new ClasseEntity{ID = new Guid("2186CF68-5527-4FB3-A1B8-BC8A33D1B818"), Nome = "GridOfProductType", Titulo = "Tipos de Grade de Produto"  },
            new ClasseEntity{ID = new Guid("AD105BEB-D379-46E0-BD21-229964FCC884"), Nome = "OrderType", Titulo = "Tipos de Pedido de Atacado"  },
            new ClasseEntity{ID = new Guid("6F552995-4524-4523-ADDE-67DB84BDD051"), Nome = "TypeOfProduct", Titulo = "Tipos de Produto" },
            new ClasseEntity{ID = new Guid("89C020DB-DC7A-433A-8954-C3DA31E478A7"), Nome = "VariantType", Titulo = "Tipos de Variante" },
            new ClasseEntity{ID = new Guid("979F135B-1D91-4821-8E7D-6C2D2C0A168B"), Nome = "Unit", Titulo = "Unidades" },
            new ClasseEntity{ID = new Guid("CCD71F87-A2AC-48DA-BD25-85544FAA5008"), Nome = "User", Titulo = "Usuários" },
            new ClasseEntity{ID = new Guid("5A198FC8-5DF1-4D33-9664-9D9778E45AA8"), Nome = "Group", Titulo = "Grupos de Usuário" },
            new ClasseEntity{ID = new Guid("324BEB26-C7D0-4630-9FB8-CA84E8B768AB"), Nome = "RetailTicket", Titulo = "Vendas de Varejo"  },
            new ClasseEntity{ID = new Guid("45A75E17-748A-4ADD-B775-76E31C83A334"), Nome = "SKU", Titulo = "SKU" },
            new ClasseEntity{ID = new Guid("87923000-5A32-4E58-9EB2-B8BB0BFF3FF3"), Nome = "TaxComposition", Titulo = "Composição de Imposto" },
            new ClasseEntity{ID = new Guid("4DBB8FE9-B4D7-4334-9BE0-9EF798D196EB"), Nome = "TaxCompositionGroup", Titulo = "Grupos de Composição de Imposto" },
            new ClasseEntity{ID = new Guid("270A2EA9-39CC-4794-BF1D-E0E04274CA89"), Nome = "CostCenter", Titulo = "Centros de Custo" },
            new ClasseEntity{ID = new Guid("3DA17524-13E1-4B1C-8177-E48A9F455A20"), Nome = "CostCenterSplitting", Titulo = "Rateios de Centro de Custo" },
            new ClasseEntity{ID = new Guid("344B119A-919D-4226-B2C9-E696CFD43771"), Nome = "StockIO", Titulo = "Romaneios" },
            new ClasseEntity{ID = new Guid("254342F6-9179-488A-A1A1-7BA1873CD2D6"), Nome = "Seller", Titulo = "Vendedores" },
            new ClasseEntity{ID = new Guid("285EC203-1045-422D-A3BA-1A3AB65EDCC5"), Nome = "ProductVariant", Titulo = "Variantes" },
            new ClasseEntity{ID = new Guid("BEC091DA-E0BF-4CB4-BC01-00541A24608A"), Nome = "Variant", Titulo = "Variantes Básicas" },
            new ClasseEntity{ID = new Guid("0C6AB49A-F695-4DAD-8720-6CE782C8C1A4"),Nome="TransitStore",Titulo="Trânsito de Mercadorias"},
            new ClasseEntity{ID = new Guid("F7456674-726F-4AA0-AEF9-4C892915F242"),Nome="Bank",Titulo="Bancos"},
            new ClasseEntity{ID = new Guid("71C15DDB-9394-49BA-9811-DBC1AC7CD14B"),Nome="Account",Titulo="Contas Contábeis"},
            new ClasseEntity{ID = new Guid("2F615516-8BC3-4AD2-800E-1FA4D18AA45D"),Nome="FinancialCategory",Titulo="Categorias Financeiras"},
            new ClasseEntity{ID = new Guid("6BD26C68-3F17-4280-A80C-E0803D10CFD0"),Nome="Index",Titulo="Índices Monetários"},
            new ClasseEntity{ID = new Guid("E6DFD575-8C6C-4FB2-9FE7-AC2CE9FBFCFF"),Nome="Inventory",Titulo="Inventários de Mercadoria"},
            new ClasseEntity{ID = new Guid("04A39ABA-489E-43C9-A4BE-6CA77575C058"),Nome="ARInvoice",Titulo="Faturas a Receber"},
            new ClasseEntity{ID = new Guid("9C0EE560-4E90-4A20-935D-7A05DD0E13E4"),Nome="ARBill",Titulo="Títulos a Receber"},
            new ClasseEntity{ID = new Guid("F122FAA5-3660-4837-A2C2-BF5202341A01"),Nome="ARCard",Titulo="Cartões a Receber"},
            new ClasseEntity{ID = new Guid("61267F46-9EB0-47A8-AF88-1C5C0E8D8DE7"),Nome="ARCardDue",Titulo="Parcelas de Cartão a Receber"},
            new ClasseEntity{ID = new Guid("7EC4D65D-D9CC-42DA-84B4-AB815E272ADC"),Nome="ARCheck",Titulo="Cheques a Receber"},
            new ClasseEntity{ID = new Guid("3C3F499E-B11C-4662-A9AE-98B44E43576D"),Nome="APInvoice",Titulo="Faturas a Pagar"},
            new ClasseEntity{ID = new Guid("8A2575F8-FEE7-4608-B23D-1A1D93662627"),Nome="APBill",Titulo="Títulos a Pagar"},
            new ClasseEntity{ID = new Guid("5E6D65E2-9AEB-40D2-BC0E-04CCB0C1A63F"),Nome="APCard",Titulo="Cartões a Pagar"},
            new ClasseEntity{ID = new Guid("7B61500B-F412-4EE8-91AD-B095F3AC121C"),Nome="APCardDue",Titulo="Parcelas de Cartão a Pagar"},
            new ClasseEntity{ID = new Guid("9232AE72-E649-4596-9FDF-BE6A111240B0"),Nome="APCheck",Titulo="Cheques a Pagar"},
            new ClasseEntity{ID = new Guid("7A0B9A80-B76D-49AA-8626-23A769AD5E0F"),Nome="Task",Titulo="Tarefas"},
            new ClasseEntity{ID = new Guid("14D2F185-3D18-4E09-88F4-64FF6EC45621"),Nome="Chamado",Titulo="Chamados"},
            new ClasseEntity{ID = new Guid("4B4E20B1-F545-4639-8040-CCE13F448501"),Nome="Quadro",Titulo="Quadros"},
            new ClasseEntity{ID = new Guid("3FF1F047-CECB-4911-9C99-47248DCE60BD"),Nome="Demanda",Titulo="Demandas"},
            new ClasseEntity{ID = new Guid("FE5DD09D-8F89-4E6F-90D4-4C9DE0343D1D"),Nome="Projeto",Titulo="Projetos"},
            new ClasseEntity{ID = new Guid("AB02C711-A274-45A9-9399-6CB1F3E9D02E"),Nome="TaskCategory",Titulo="Categorias de Tarefa"},
            new ClasseEntity{ID = new Guid("7AECD592-409E-48E0-AC34-428353219FCA"),Nome="Object",Titulo="Base de objetos"},
            new ClasseEntity{ID = new Guid("01B929B1-402F-4FD4-B678-DBA90B4B3399"),Nome="IBPT",Titulo="Imposto Item Nota Fiscal"},
            new ClasseEntity{ID = new Guid("9054C60F-1F19-4326-A7FD-6E3FA67E9A5D"),Nome="NCM",Titulo="Natureza de mercadorias"},
            new ClasseEntity{ID = new Guid("B2B4E0B1-1AA9-48C4-B71B-C092213074E3"),Nome="ClassificacaoTributariaIBSCBS",Titulo="Classificacao Tributaria do IBSCBS"},
            new ClasseEntity{ID = new Guid("357C1E2B-FEDC-488B-AA23-87BED5AEA0FA"),Nome="ConsumptionItem",Titulo="Itens de Consumo"},
            new ClasseEntity{ID = new Guid("73CA627E-DA22-49A0-9A4E-A66E3D142E17"),Nome="SupplyPlan",Titulo="Plano Abastecimento"},
            new ClasseEntity{ID = new Guid("C8C185B7-AE79-4A34-AD62-212516059692"),Nome="SupplyOrder",Titulo="Pedido Abastecimento"}
        };

        /// <summary>
        /// Named shortcuts to catalogue entries, keyed by the same GUIDs that appear in _all. Each
        /// property is computed on every access by calling Get, so nothing is cached. It returns
        /// the list's own instance, or null if no entry with that ID is present. Several Portuguese
        /// property names differ from the English Nome of their entry, such as TipoEntradaSaida for
        /// MovementType.
        /// </summary>
        public static class Default
        {            
            /// <summary>
            /// Pattern shared by the properties below: parse a GUID literal, then search _all.
            /// Changing an ID in _all without changing it here makes the matching property return
            /// null.
            /// </summary>
            public static ClasseEntity PlanoImpressaoEtiqueta => Get(new Guid("6312D717-07EE-42E3-B053-94447577DAE9"));                   
            public static ClasseEntity Transito => Get(new Guid("0C6AB49A-F695-4DAD-8720-6CE782C8C1A4"));
            public static ClasseEntity Entrada => Get(new Guid("24E8D07C-5311-48C4-A442-000954A6216A")); /* Entradas */
            /// <summary>
            /// Written in uppercase, while the SaleInvoice entry in _all uses lowercase. The match
            /// still succeeds, because parsed Guid values compare by value and not by text.
            /// </summary>
            public static ClasseEntity Saida => Get(new Guid("6D237800-9C14-4D5D-846C-206921C59A7F"));
            public static ClasseEntity Inventario => Get(new Guid("E6DFD575-8C6C-4FB2-9FE7-AC2CE9FBFCFF"));
            public static ClasseEntity PedidoCompra => Get(new Guid("F873C791-A468-410C-89B5-AC69E6C4AC6E"));          
            public static ClasseEntity Arquivo => Get(new Guid("92B6C205-A445-4FFD-B77D-1C4133E9B94A"));
            public static ClasseEntity BandeiraCartao => Get(new Guid("71213C97-A69B-4895-9416-EECF785CEA06"));
            public static ClasseEntity CampanhaCRM => Get(new Guid("79CBF4D5-34C6-4977-98C8-B02548277DF8"));
            public static ClasseEntity Colecao => Get(new Guid("9E00C7E2-EFFC-40AA-89D4-168FBC083236"));
            public static ClasseEntity Composicao => Get(new Guid("550A6C95-BFFF-4CDB-8EEB-13D9E864F40D"));
            public static ClasseEntity CondicaoPagamento => Get(new Guid("37C92E13-1744-438C-9342-B30BB41D9A06"));
            public static ClasseEntity Contato => Get(new Guid("C93BF107-9EE4-47E9-B754-400C529E28E9"));
            public static ClasseEntity Empresa => Get(new Guid("507985C6-C3E7-4473-9BE7-C5D65AB5F854"));
            public static ClasseEntity EspecieSerie => Get(new Guid("CDFFF733-5BDC-4512-9835-52DB52BFE624"));
            public static ClasseEntity Grade => Get(new Guid("9A5A0534-D78A-4217-95B4-AAA90B8EC2E6"));
            public static ClasseEntity Grupo => Get(new Guid("70588940-36BE-4D04-B62E-D12C654879CD"));
            public static ClasseEntity TipoEntradaSaida => Get(new Guid("C8393DD8-B173-4D1A-BE0D-489E0D8A3E9B"));
            public static ClasseEntity Linha => Get(new Guid("18E47BB7-D460-4196-8DCC-3DC3A6F8E95F"));
            public static ClasseEntity Look => Get(new Guid("240962B1-5040-404D-9496-EF021571BEBB"));
            public static ClasseEntity Lookbook => Get(new Guid("5FE15E82-F480-4CD3-BC1A-264EB4257D8C"));
            public static ClasseEntity Marca => Get(new Guid("66303DA4-4B44-4DB6-B139-D5278D84DCDF"));
            public static ClasseEntity NotaFiscal => Get(new Guid("F02587B8-9BDD-4488-83DA-C02572D74981"));
            public static ClasseEntity OperacaoVenda => Get(new Guid("3A9F5B55-7D7D-417F-B9F2-5D34F58AB875"));
            public static ClasseEntity NaturezaOperacao => Get(new Guid("F2BA30CC-534D-4B25-8BBE-E248AA03B75B"));
            public static ClasseEntity PedidoAtacado => Get(new Guid("66D39C2D-825A-43E3-85C4-2F6DA0FCCB2B"));
            public static ClasseEntity PedidoVarejo => Get(new Guid("836653D2-EB85-4731-A1CD-D2F6F1869B3F"));
            public static ClasseEntity PlanoAbastecimento => Get(new Guid("73CA627E-DA22-49A0-9A4E-A66E3D142E17"));
            public static ClasseEntity PedidoAbastecimento => Get(new Guid("C8C185B7-AE79-4A34-AD62-212516059692"));
            public static ClasseEntity PrecoProduto => Get(new Guid("C20B4840-C5B2-45B3-AA1F-02C7AE736C30"));
            public static ClasseEntity Produto => Get(new Guid("D8D8B0D9-37CD-4BB6-8119-40B62FBF7CE7"));
            public static ClasseEntity SerieNF => Get(new Guid("F2CC2E88-8100-41BD-8A2B-8153B2BF615D"));
            public static ClasseEntity Servico => Get(new Guid("0362F960-342B-4C93-BFF3-99D11F9CD566"));
            public static ClasseEntity TabelaPreco => Get(new Guid("09EBC02B-CC5B-48D0-B65E-5ACE8419CD0D"));
            public static ClasseEntity TipoCliente => Get(new Guid("7020D013-AEB4-4788-9FF7-382DDD0811CC"));
            public static ClasseEntity TipoGrade => Get(new Guid("2186CF68-5527-4FB3-A1B8-BC8A33D1B818"));
            public static ClasseEntity TipoPedidoAtacado => Get(new Guid("AD105BEB-D379-46E0-BD21-229964FCC884"));
            public static ClasseEntity TipoProduto => Get(new Guid("6F552995-4524-4523-ADDE-67DB84BDD051"));
            public static ClasseEntity TipoVariante => Get(new Guid("89C020DB-DC7A-433A-8954-C3DA31E478A7"));
            public static ClasseEntity Unidade => Get(new Guid("979F135B-1D91-4821-8E7D-6C2D2C0A168B"));
            public static ClasseEntity Usuario => Get(new Guid("CCD71F87-A2AC-48DA-BD25-85544FAA5008"));
            public static ClasseEntity GrupoUsuario => Get(new Guid("5A198FC8-5DF1-4D33-9664-9D9778E45AA8"));
            public static ClasseEntity VarianteBasica => Get(new Guid("BEC091DA-E0BF-4CB4-BC01-00541A24608A"));
            public static ClasseEntity VendaVarejo => Get(new Guid("324BEB26-C7D0-4630-9FB8-CA84E8B768AB"));
            public static ClasseEntity SKU => Get(new Guid("45A75E17-748A-4ADD-B775-76E31C83A334"));
            public static ClasseEntity ComposicaoImposto => Get(new Guid("87923000-5A32-4E58-9EB2-B8BB0BFF3FF3"));
            public static ClasseEntity GrupoComposicaoImposto => Get(new Guid("4DBB8FE9-B4D7-4334-9BE0-9EF798D196EB"));
            public static ClasseEntity CentroCusto => Get(new Guid("270A2EA9-39CC-4794-BF1D-E0E04274CA89"));
            public static ClasseEntity RateioCentroCusto => Get(new Guid("3DA17524-13E1-4B1C-8177-E48A9F455A20"));
            public static ClasseEntity Romaneio => Get(new Guid("344B119A-919D-4226-B2C9-E696CFD43771"));
            public static ClasseEntity Variante => Get(new Guid("285EC203-1045-422D-A3BA-1A3AB65EDCC5"));
            public static ClasseEntity TipoLancamentoCaixa => Get(new Guid("13874F8A-CBB0-4877-A2D9-3C53EB8C17A6"));
            public static ClasseEntity LancamentoCaixa => Get(new Guid("B2108AC4-D430-44B1-A112-825880B799BA"));
            public static ClasseEntity ItemConsumo => Get(new Guid("357C1E2B-FEDC-488B-AA23-87BED5AEA0FA"));
            public static ClasseEntity Banco => Get(new Guid("F7456674-726F-4AA0-AEF9-4C892915F242"));
            public static ClasseEntity ContaContabil => Get(new Guid("71C15DDB-9394-49BA-9811-DBC1AC7CD14B"));
            public static ClasseEntity CategoriaFinanceira => Get(new Guid("2F615516-8BC3-4AD2-800E-1FA4D18AA45D"));
            public static ClasseEntity IndiceMonetario => Get(new Guid("6BD26C68-3F17-4280-A80C-E0803D10CFD0"));
            public static ClasseEntity FaturaReceber => Get(new Guid("04A39ABA-489E-43C9-A4BE-6CA77575C058"));
            public static ClasseEntity TituloReceber => Get(new Guid("9C0EE560-4E90-4A20-935D-7A05DD0E13E4"));
            public static ClasseEntity CartaoReceber => Get(new Guid("F122FAA5-3660-4837-A2C2-BF5202341A01"));
            public static ClasseEntity ParcelaCartaoReceber => Get(new Guid("61267F46-9EB0-47A8-AF88-1C5C0E8D8DE7"));
            public static ClasseEntity ChequeReceber => Get(new Guid("7EC4D65D-D9CC-42DA-84B4-AB815E272ADC"));
            public static ClasseEntity FaturaPagar => Get(new Guid("3C3F499E-B11C-4662-A9AE-98B44E43576D"));
            public static ClasseEntity TituloPagar => Get(new Guid("8A2575F8-FEE7-4608-B23D-1A1D93662627"));
            public static ClasseEntity CartaoPagar => Get(new Guid("5E6D65E2-9AEB-40D2-BC0E-04CCB0C1A63F"));
            public static ClasseEntity ParcelaCartaoPagar => Get(new Guid("7B61500B-F412-4EE8-91AD-B095F3AC121C"));
            public static ClasseEntity ChequePagar => Get(new Guid("9232AE72-E649-4596-9FDF-BE6A111240B0"));
            public static ClasseEntity Tarefa => Get(new Guid("7A0B9A80-B76D-49AA-8626-23A769AD5E0F"));
            public static ClasseEntity Chamado => Get(new Guid("14D2F185-3D18-4E09-88F4-64FF6EC45621"));
            public static ClasseEntity Quadro => Get(new Guid("4B4E20B1-F545-4639-8040-CCE13F448501"));
            public static ClasseEntity Demanda => Get(new Guid("3FF1F047-CECB-4911-9C99-47248DCE60BD"));
            public static ClasseEntity Projeto => Get(new Guid("FE5DD09D-8F89-4E6F-90D4-4C9DE0343D1D"));
            public static ClasseEntity CategoriaTarefa => Get(new Guid("AB02C711-A274-45A9-9399-6CB1F3E9D02E"));
            public static ClasseEntity ObjetoGenerico => Get(new Guid("7AECD592-409E-48E0-AC34-428353219FCA"));
            public static ClasseEntity IBPT => Get(new Guid("01B929B1-402F-4FD4-B678-DBA90B4B3399"));
            public static ClasseEntity NCM => Get(new Guid("9054C60F-1F19-4326-A7FD-6E3FA67E9A5D"));
            public static ClasseEntity ClassificacaoTributariaIBSCBS => Get(new Guid("B2B4E0B1-1AA9-48C4-B71B-C092213074E3"));
        }

        /// <summary>
        /// Assigned in both constructors and publicly settable. Code that replaces it takes over
        /// the helper that the constructor built from the base members.
        /// </summary>
        public ClasseStatus Status { get; set; }
    }
}
