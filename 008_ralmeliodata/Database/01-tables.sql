-- ralmelio database: tables
-- T-SQL (SQL Server). Batches are separated by lines holding only GO.

-- [Object] is the supertable every BaseObject save writes (ID, ClassID, Code, Name, ...); the other
-- tables are those the data classes save (AddTableFragment/AddColumnItem: a class table is named by
-- its Classe catalogue entry), those the code's own SQL names, the sync logs (CoreSync,
-- CoreSyncDestination, CoreSyncDestinationHistory, logsync) and the lookups only read (City,
-- SefazUnit, ...). Column types follow what is written and how it is read back.


create table [Object] (
    [ID] uniqueidentifier primary key,
    [ClassID] uniqueidentifier,
    [Code] nvarchar(max),
    [Name] nvarchar(max),
    [Description] nvarchar(max),
    [PictureID] uniqueidentifier,
    [Rate] int,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime default getdate(),
    [Active] bit default '1',
    [ExternalKey] nvarchar(max),
    [IsRestrict] bit default '0',
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime default getdate()
)
GO

create table [Account] (
    [ID] uniqueidentifier primary key,
    [BankAccountCode] nvarchar(max),
    [BankAgencyCode] nvarchar(max),
    [BankAgencyName] nvarchar(max),
    [BankID] uniqueidentifier,
    [ParentID] uniqueidentifier,
    [GroupCode] int,
    [TypeCode] int
)
GO

create table [AccountTransaction] (
    [ID] uniqueidentifier primary key,
    [AccountID] uniqueidentifier,
    [Code] nvarchar(max),
    [History] nvarchar(max),
    [Date] datetime,
    [Debit] decimal(18,4),
    [Credit] decimal(18,4),
    [IsAutomatic] bit,
    [IsReconciled] bit,
    [OriginID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [Address] (
    [ID] uniqueidentifier primary key,
    [ContactID] uniqueidentifier,
    [Name] nvarchar(max),
    [Line1] nvarchar(max),
    [Line2] nvarchar(max),
    [Line3] nvarchar(max),
    [Region] nvarchar(max),
    [City] nvarchar(max),
    [CityFederalCode] nvarchar(max),
    [State] nvarchar(max),
    [StateFederalCode] nvarchar(max),
    [PostalCode] nvarchar(max),
    [Country] nvarchar(max),
    [Latitude] float,
    [Longitude] float,
    [TypeCode] int,
    [CreatedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [ModifiedByID] uniqueidentifier,
    [BusinessPartnerID] uniqueidentifier,
    [FreightTermsCode] nvarchar(max),
    [ShippingMethodCode] nvarchar(max),
    [ContactName] nvarchar(max),
    [Telephone] nvarchar(max),
    [Fax] nvarchar(max)
)
GO

create table [APBill] (
    [ID] uniqueidentifier primary key,
    [APInvoiceID] uniqueidentifier,
    [OriginalDueDate] datetime,
    [DueDate] datetime,
    [AccrualMonthID] uniqueidentifier,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [BankSlipNumber] nvarchar(max),
    [BankBarCode] nvarchar(max),
    [BankPortfolioID] uniqueidentifier,
    [InvoiceNumber] nvarchar(max),
    [InvoiceUrl] nvarchar(max),
    [IsReconciled] bit,
    [IsForecast] bit
)
GO

create table [APBillPayment] (
    [ID] uniqueidentifier primary key,
    [APBillID] uniqueidentifier,
    [PaidDue] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [Notes] nvarchar(max),
    [Batch] int,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [APCard] (
    [ID] uniqueidentifier primary key,
    [SupplierID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [OriginID] uniqueidentifier,
    [CardBrandID] uniqueidentifier,
    [DateOfIssue] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [Installment] int,
    [PartialCardNumber] nvarchar(max),
    [AuthorizationCode] nvarchar(max),
    [GatewayTransactionCode] nvarchar(max)
)
GO

create table [APCardDue] (
    [ID] uniqueidentifier primary key,
    [APCardID] uniqueidentifier,
    [DueDate] datetime,
    [OriginalDueDate] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [IsReconciled] bit
)
GO

create table [APCardPayment] (
    [ID] uniqueidentifier primary key,
    [APCardDueID] uniqueidentifier,
    [PaidDue] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [Notes] nvarchar(max),
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [APCheck] (
    [ID] uniqueidentifier primary key,
    [SellerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [OriginID] uniqueidentifier,
    [Payee] nvarchar(max),
    [BankID] uniqueidentifier,
    [AgencyCode] nvarchar(max),
    [AccountCode] nvarchar(max),
    [Number] nvarchar(max),
    [CMC7] nvarchar(max),
    [IsCrossed] bit,
    [DateOfIssue] datetime,
    [OriginalDueDate] datetime,
    [DueDate] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier
)
GO

create table [APCheckPayment] (
    [ID] uniqueidentifier primary key,
    [APCheckID] uniqueidentifier,
    [Date] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [BouncedCode] nvarchar(max),
    [Notes] nvarchar(max),
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [APInvoice] (
    [ID] uniqueidentifier primary key,
    [SupplierID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [IndexID] uniqueidentifier,
    [DateOfIssue] datetime,
    [BillCount] int,
    [Fine] float,
    [InterestOnArrears] float,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4)
)
GO

create table [APInvoiceOrigin] (
    [ID] uniqueidentifier primary key,
    [APInvoiceID] uniqueidentifier,
    [ObjectID] uniqueidentifier
)
GO

create table [ARBill] (
    [ID] uniqueidentifier primary key,
    [ARInvoiceID] uniqueidentifier,
    [OriginalDueDate] datetime,
    [DueDate] datetime,
    [AccrualMonthID] uniqueidentifier,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [BankSlipNumber] nvarchar(max),
    [BankBarCode] nvarchar(max),
    [BankPortfolioID] uniqueidentifier,
    [InvoiceNumber] nvarchar(max),
    [InvoiceUrl] nvarchar(max),
    [IsReconciled] bit,
    [IsForecast] bit
)
GO

create table [ARBillPayment] (
    [ID] uniqueidentifier primary key,
    [ARBillID] uniqueidentifier,
    [PaidDue] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [Notes] nvarchar(max),
    [Batch] int,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [ARCard] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [OriginID] uniqueidentifier,
    [CardBrandID] uniqueidentifier,
    [DateOfIssue] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [TaxRate] float,
    [Installment] int,
    [PartialCardNumber] nvarchar(max),
    [AuthorizationCode] nvarchar(max),
    [GatewayTransactionCode] nvarchar(max)
)
GO

create table [ARCardDue] (
    [ID] uniqueidentifier primary key,
    [InstallmentCode] nvarchar(max),
    [ARCardID] uniqueidentifier,
    [DueDate] datetime,
    [OriginalDueDate] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [TaxAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [IsReconciled] bit
)
GO

create table [ARCardPayment] (
    [ID] uniqueidentifier primary key,
    [ARCardDueID] uniqueidentifier,
    [PaidDue] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [Notes] nvarchar(max),
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [ARCheck] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [OriginID] uniqueidentifier,
    [Payee] nvarchar(max),
    [BankCode] nvarchar(max),
    [AgencyCode] nvarchar(max),
    [AccountCode] nvarchar(max),
    [Number] nvarchar(max),
    [CMC7] nvarchar(max),
    [IsCrossed] bit,
    [DateOfIssue] datetime,
    [OriginalDueDate] datetime,
    [DueDate] datetime,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4),
    [FinancialCategoryID] uniqueidentifier,
    [CostCenterSplittingID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier
)
GO

create table [ARCheckPayment] (
    [ID] uniqueidentifier primary key,
    [ARCheckID] uniqueidentifier,
    [Date] datetime,
    [Amount] decimal(18,4),
    [TypeCode] int,
    [BouncedCode] nvarchar(max),
    [Notes] nvarchar(max),
    [AccountID] uniqueidentifier,
    [AccountTransactionID] uniqueidentifier,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [ARInvoice] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [IndexID] uniqueidentifier,
    [DateOfIssue] datetime,
    [BillCount] int,
    [Fine] float,
    [InterestOnArrears] float,
    [Amount] decimal(18,4),
    [Outstanding] decimal(18,4),
    [PaidAmount] decimal(18,4),
    [RebateAmount] decimal(18,4)
)
GO

create table [ARInvoiceOrigin] (
    [ID] uniqueidentifier primary key,
    [ARInvoiceID] uniqueidentifier,
    [ObjectID] uniqueidentifier
)
GO

create table [AsyncService] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [Description] nvarchar(max),
    [CreatedOn] datetime,
    [Active] bit,
    [LastEventID] uniqueidentifier,
    [Code] nvarchar(max),
    [ExecutionFrequenceCode] int,
    [ExecutionDailyTimes] nvarchar(max),
    [ExecutionErrorIntervalHour] int,
    [ExecutionErrorIntervalMinute] int,
    [ExecutionIntervalHour] int,
    [ExecutionIntervalMinute] int,
    [AsyncServiceEventID] nvarchar(max),
    [AssemblyName] nvarchar(max)
)
GO

create table [AsyncServiceEvent] (
    [ID] uniqueidentifier primary key,
    [Message] nvarchar(max),
    [StatusCode] int,
    [CreatedOn] datetime,
    [AsyncServiceID] uniqueidentifier,
    [Exception] nvarchar(max),
    [ProcessedRecords] int,
    [UnprocessedRecords] int,
    [Startedon] datetime,
    [FinishedOn] datetime
)
GO

create table [Attachment] (
    [ID] uniqueidentifier primary key,
    [FileID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [Bank] (
    [ID] uniqueidentifier primary key,
    [TypeCode] int
)
GO

create table [BankPortfolio] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [BankID] uniqueidentifier,
    [AccountID] uniqueidentifier,
    [TransferorCode] nvarchar(max),
    [TransferorName] nvarchar(max),
    [TransferorLocation] nvarchar(max),
    [Kind] nvarchar(max),
    [Acceptance] bit,
    [TermInDays] int,
    [Active] bit,
    [BillInstruction] nvarchar(max),
    [InputCharge] decimal(18,4),
    [OutputCharge] decimal(18,4),
    [SettlementCharge] decimal(18,4),
    [Date] datetime,
    [Rate] float,
    [IndexID] uniqueidentifier
)
GO

create table [BarCode] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [Active] bit,
    [TypeCode] int,
    [SKUID] uniqueidentifier
)
GO

create table [Brand] (
    [ID] uniqueidentifier primary key
)
GO

create table [BusinessPartner] (
    [ID] uniqueidentifier primary key,
    [typecode] int,
    [LicenceLimit] nvarchar(max),
    [BackofficeID] uniqueidentifier,
    [ContactID] uniqueidentifier,
    [FullName] nvarchar(max),
    [AreaCode1] nvarchar(max),
    [Telephone1] nvarchar(max),
    [AreaCode2] nvarchar(max),
    [Telephone2] nvarchar(max),
    [AreaCode3] nvarchar(max),
    [Telephone3] nvarchar(max),
    [AreaCodeFax] nvarchar(max),
    [Fax] nvarchar(max),
    [Email] nvarchar(max),
    [EmailFinanceiro] nvarchar(max),
    [WebSiteUrl] nvarchar(max),
    [FederalIdentity] nvarchar(max),
    [RegionalIdentity] nvarchar(max),
    [Category] nvarchar(max),
    [Sector] nvarchar(max),
    [RevenueCode] int,
    [OwnershipCode] int,
    [NumberOfEmployeesCode] int,
    [IsContact] bit,
    [IsCustomer] bit,
    [IsSupplier] bit,
    [IsSeller] bit,
    [IsShipper] bit,
    [IsBusinessUnit] bit,
    [ChannelCode] int,
    [BrandID] uniqueidentifier,
    [TaxGroupOfPartnerID] uniqueidentifier,
    [TaxCompositionGroupID] uniqueidentifier,
    [Fisco.CRT] int,
    [BillToID] uniqueidentifier,
    [ShipToID] uniqueidentifier
)
GO

create table [BusinessUnit] (
    [ID] uniqueidentifier primary key,
    [StoreCode] nvarchar(max),
    [IsStore] bit,
    [IsAutonomousStore] bit,
    [InvoiceSerieNfceID] uniqueidentifier,
    [InvoiceSerieNfeID] uniqueidentifier,
    [TaxOperationID] uniqueidentifier,
    [SalePresetID] uniqueidentifier,
    [Active] bit,
    [AllowNegativeStock] bit,
    [SEFAZ.CPFContabil] nvarchar(max),
    [SEFAZ.CNPJContabil] nvarchar(max),
    [SEFAZ.DadosCartaoUF] nvarchar(max),
    [SEFAZ.ChaveToken] nvarchar(max),
    [SEFAZ.TokenID] nvarchar(max),
    [Migrate.InfoAdicional] nvarchar(max),
    [Migrate.ChaveCliente] nvarchar(max),
    [Migrate.TipoAmbiente] int,
    [Migrate.Ativo] bit
)
GO

create table [CardBrand] (
    [ID] uniqueidentifier primary key,
    [TypeCode] int,
    [TaxRate] float,
    [AllowInstallment] bit,
    [DaysBetweenDues] int,
    [DueDay] int,
    [AffiliateCode] nvarchar(max),
    [StoreCode] nvarchar(max),
    [NumeroMaximoParcelas] int,
    [NSUType] nvarchar(max)
)
GO

create table [CardSettings] (
    [ID] uniqueidentifier primary key,
    [CardBrandID] uniqueidentifier,
    [Installment] int,
    [MinimumAmountValue] decimal(18,4),
    [TaxRate] float
)
GO

create table [cashregister] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [Nickname] nvarchar(max),
    [IP] nvarchar(max),
    [BusinessUnitID] uniqueidentifier,
    [IsCustomerTerminal] bit,
    [IsPresaleTerminal] bit,
    [IsProductTerminal] bit
)
GO

create table [CashRegisterEntry] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [BusinessUnitID] uniqueidentifier,
    [CashRegisterID] uniqueidentifier,
    [Date] datetime,
    [EntryOn] datetime,
    [CashRegisterEntryTypeID] uniqueidentifier,
    [Amount] decimal(18,4),
    [History] nvarchar(max),
    [Period] nvarchar(max),
    [SellerID] uniqueidentifier,
    [CancelledOn] datetime,
    [CancelledAmount] decimal(18,4),
    [CancelledReason] nvarchar(max)
)
GO

create table [CashRegisterEntryType] (
    [ID] uniqueidentifier primary key,
    [TypeCode] int
)
GO

create table [Chamado] (
    [ID] uniqueidentifier primary key
)
GO

create table [City] (
    [IBGECode] nvarchar(max),
    [Name] nvarchar(max),
    [StateCode] nvarchar(max)
)
GO

create table [Class] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [Title] nvarchar(max),
    [Sequence] int default 0
)
GO

create table [ClassificacaoTributariaIBSCBS] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit,
    [ReducaoAliquotaIBS] decimal(18,4),
    [ReducaoAliquotaCBS] decimal(18,4),
    [ClassificacaoTributaria] nvarchar(max),
    [DescricaoClassificacaoTributaria] nvarchar(max),
    [Diferimento] bit,
    [Monofasica] bit
)
GO

create table [CollectionOfProduct] (
    [ID] uniqueidentifier primary key,
    [StartedOn] datetime,
    [FinishedOn] datetime,
    [AllowedToStore] bit,
    [AllowedToFranchising] bit,
    [AllowedToB2C] bit,
    [AllowedToSFA] bit,
    [AllowedToB2B] bit,
    [AllowedToCatalog] bit,
    [Season] int
)
GO

create table [Comment] (
    [ID] uniqueidentifier primary key,
    [Text] nvarchar(max),
    [Rate] int,
    [ObjectID] uniqueidentifier,
    [OwnerID] uniqueidentifier,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [CompositionOfProduct] (
    [ID] uniqueidentifier primary key
)
GO

create table [ConsultaDinamica] (
    [ID] uniqueidentifier primary key,
    [Titulo] nvarchar(max),
    [View] nvarchar(max),
    [Rota.Codigo] nvarchar(max)
)
GO

create table [ConsumerFeedback] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [CRMCampaignID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [Comment] nvarchar(max),
    [CreatedOn] datetime
)
GO

create table [ConsumerReview] (
    [ID] uniqueidentifier primary key,
    [Review] int,
    [CustomerID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [ConsumptionItem] (
    [ID] uniqueidentifier primary key,
    [UnitID] uniqueidentifier,
    [UnitPrice] decimal(18,4),
    [TaxClassificationCode] nvarchar(max),
    [TaxOriginCode] nvarchar(max),
    [TaxSituationCode] nvarchar(max),
    [TaxSubstitutionCode] nvarchar(max),
    [TaxGroupOfProductID] uniqueidentifier,
    [TaxCompositionGroupID] uniqueidentifier
)
GO

create table [Contact] (
    [ID] uniqueidentifier primary key,
    [AreaCodeMobile] nvarchar(max),
    [MobilePhone] nvarchar(max),
    [AreaCode1] nvarchar(max),
    [Telephone1] nvarchar(max),
    [AreaCode2] nvarchar(max),
    [Telephone2] nvarchar(max),
    [AreaCode3] nvarchar(max),
    [Telephone3] nvarchar(max),
    [AreaCodeFax] nvarchar(max),
    [Fax] nvarchar(max),
    [ManagerName] nvarchar(max),
    [ManagerAreaCode] nvarchar(max),
    [ManagerPhone] nvarchar(max),
    [AssistantName] nvarchar(max),
    [AssistantAreaCode] nvarchar(max),
    [AssistantPhone] nvarchar(max),
    [Anniversary] datetime,
    [Email] nvarchar(max),
    [WebSiteUrl] nvarchar(max),
    [FederalIdentity] nvarchar(max),
    [IsCompany] bit,
    [DocumentIdentity] nvarchar(max),
    [Department] nvarchar(max),
    [CompanyRoleCode] int,
    [GenderCode] int,
    [BirthDate] datetime,
    [FamilyStatusCode] int,
    [SpousesName] nvarchar(max),
    [Origin] nvarchar(max),
    [IsCustomer] bit,
    [IsSupplier] bit,
    [IsSeller] bit,
    [BusinessPartnerID] uniqueidentifier,
    [BillToID] uniqueidentifier,
    [ShipToID] uniqueidentifier,
    [FullName] nvarchar(max),
    [JobTitle] nvarchar(max)
)
GO

create table [ContendoConsultaDinamica] (
    [ID] uniqueidentifier primary key,
    [ConsultaDinamica.ID] uniqueidentifier,
    [Expressao] nvarchar(max),
    [OperadorComparativo] int,
    [Valor1] nvarchar(max),
    [Valor2] nvarchar(max)
)
GO

create table [CoreSync] (
    [ID] uniqueidentifier primary key,
    [ClassID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [ActionCode] int,
    [StatusCode] int,
    [LoggedOn] datetime,
    [OriginTypeCode] int,
    [OriginCode] nvarchar(max)
)
GO

create table [CoreSyncDestination] (
    [ID] uniqueidentifier primary key,
    [ClassID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [ActionCode] int,
    [StatusCode] int,
    [LoggedOn] datetime,
    [OriginTypeCode] int,
    [OriginCode] nvarchar(max),
    [DestinationTypeCode] int,
    [DestinationCode] nvarchar(max),
    [iginTypeCode] int
)
GO

create table [CoreSyncDestinationHistory] (
    [ID] uniqueidentifier primary key,
    [ClassID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [ActionCode] int,
    [LoggedOn] datetime,
    [OriginTypeCode] int,
    [OriginCode] nvarchar(max),
    [DestinationTypeCode] int,
    [DestinationCode] nvarchar(max),
    [UpdatedOn] datetime
)
GO

create table [CostCenter] (
    [ID] uniqueidentifier primary key,
    [MainServiceID] uniqueidentifier
)
GO

create table [CostCenterSplitting] (
    [ID] uniqueidentifier primary key
)
GO

create table [CostCenterSplittingItem] (
    [ID] uniqueidentifier primary key,
    [CostCenterSplittingID] uniqueidentifier,
    [CostCenterID] uniqueidentifier,
    [Rate] float
)
GO

create table [CRMCampaign] (
    [ID] uniqueidentifier primary key,
    [StartedOn] datetime,
    [FinishedOn] datetime,
    [Level1Value] float,
    [Level2Value] float,
    [Level3Value] float,
    [Level4Value] float,
    [Level5Value] float,
    [IsRestrict] bit,
    [Subtitle] nvarchar(max),
    [Policy] nvarchar(max),
    [NotifiedOn] datetime,
    [ConsumerNotified] bit,
    [Url] nvarchar(max),
    [NotificationTemplate] nvarchar(max)
)
GO

create table [CRMCampaignPaymentTermException] (
    [ID] uniqueidentifier primary key,
    [Level1Value] float,
    [Level2Value] float,
    [Level3Value] float,
    [CRMCampaignID] uniqueidentifier
)
GO

create table [CRMCampaignProductException] (
    [ID] uniqueidentifier primary key,
    [Level1Value] float,
    [Level2Value] float,
    [Level3Value] float,
    [CRMCampaignID] uniqueidentifier,
    [ProductID] uniqueidentifier
)
GO

create table [Customer] (
    [ID] uniqueidentifier primary key,
    [IsBusinessDenied] bit,
    [BusinessDeniedDate] datetime,
    [IsFinancialDenied] bit,
    [FinancialDeniedDate] datetime,
    [IsPackingDenied] bit,
    [PackingDeniedDate] datetime,
    [BusinessUnitID] uniqueidentifier,
    [CustomerTypeID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [ShipperID] uniqueidentifier,
    [Active] bit,
    [DiscountRate] float,
    [DiscountRate1] float,
    [DiscountRate2] float,
    [DiscountRate3] float,
    [DiscountRate4] float,
    [UserName] nvarchar(max),
    [CreditLimit] decimal(18,4),
    [NoCredit] bit,
    [LastPurchase] datetime,
    [Password] nvarchar(max)
)
GO

create table [CustomerSeller] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [Commission] float,
    [ManagerCommission] float
)
GO

create table [CustomerType] (
    [ID] uniqueidentifier primary key,
    [TaxGroupOfPartnerID] uniqueidentifier,
    [TypeCode] int
)
GO

create table [Demanda] (
    [ID] uniqueidentifier primary key
)
GO

create table [ExpressaoConsultaDinamica] (
    [ID] uniqueidentifier primary key,
    [ConsultaDinamica.ID] uniqueidentifier,
    [Sequencia] int,
    [Expressao] nvarchar(max),
    [Rotulo] nvarchar(max),
    [Tipo] int
)
GO

create table [File] (
    [ID] uniqueidentifier primary key,
    [Length] int,
    [ContentType] nvarchar(max),
    [ContentBase64] nvarchar(max),
    [ThumbBase64] nvarchar(max),
    [IconBase64] nvarchar(max),
    [LastWriteTime] datetime,
    [ThumbLength] nvarchar(max),
    [IconLength] nvarchar(max),
    [IsSystemObject] bit,
    [Url] nvarchar(max)
)
GO

create table [FinancialCategory] (
    [ID] uniqueidentifier primary key,
    [IsAnalytical] bit,
    [IndicadorDRE] int,
    [TypeCode] int,
    [ParentID] uniqueidentifier
)
GO

create table [FollowUp] (
    [ID] uniqueidentifier primary key,
    [Sequence] int,
    [Text] nvarchar(max),
    [StateLog] nvarchar(max),
    [StartOn] datetime,
    [FinishOn] datetime,
    [FromID] uniqueidentifier,
    [OwningID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [Priority] int,
    [IsComplete] bit,
    [IsCorrected] bit,
    [IsInternal] bit,
    [StatusID] uniqueidentifier,
    [ActionCode] int,
    [Name] nvarchar(max),
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime,
    [CorrectedByID] uniqueidentifier,
    [CorrectedOn] datetime
)
GO

create table [GridOfProduct] (
    [ID] uniqueidentifier primary key,
    [GridOfProductTypeID] uniqueidentifier
)
GO

create table [GridOfProductItem] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [Name] nvarchar(max),
    [GridOfProductID] uniqueidentifier,
    [Active] bit
)
GO

create table [GridOfProductType] (
    [ID] uniqueidentifier primary key
)
GO

create table [Group] (
    [ID] uniqueidentifier primary key,
    [Email] nvarchar(max),
    [LeaderID] uniqueidentifier,
    [CostCenterID] uniqueidentifier
)
GO

create table [GroupOfProduct] (
    [ID] uniqueidentifier primary key
)
GO

create table [Impressoras] (
    [ID] uniqueidentifier primary key,
    [Nome] nvarchar(max),
    [Data] datetime
)
GO

create table [Index] (
    [ID] uniqueidentifier primary key
)
GO

create table [IndexRate] (
    [ID] uniqueidentifier primary key,
    [IndexID] uniqueidentifier,
    [Date] datetime,
    [Value] decimal(18,4)
)
GO

create table [IntegrationService] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [Description] nvarchar(max),
    [CreatedOn] datetime,
    [IntegrationServiceEventId] uniqueidentifier,
    [Code] nvarchar(max),
    [Active] bit,
    [DestinationEndPointID] uniqueidentifier,
    [SourceEndPointID] uniqueidentifier,
    [JobID] uniqueidentifier,
    [BatchID] uniqueidentifier,
    [OriginCode] nvarchar(max),
    [OriginTypeCode] int,
    [DirectionCode] int,
    [ExecutionFrequenceCode] int,
    [ExecutionDailyTimes] nvarchar(max),
    [ExecutionIntervalHour] int,
    [ExecutionIntervalMinute] int,
    [ExecutionErrorIntervalHour] int,
    [ExecutionErrorIntervalMinute] int,
    [OriginPackageRows] int
)
GO

-- The endpoints an integration service reads from and writes to (IntegrationService.SourceEndPointID,
-- DestinationEndPointID): the API's address and the user and password its /token is asked with.
create table [IntegrationEndPoint] (
    [ID] uniqueidentifier primary key,
    [Address] nvarchar(max),
    [AccessKey] nvarchar(max),
    [SecretKey] nvarchar(max)
)
GO

create table [IntegrationServiceEvent] (
    [ID] uniqueidentifier primary key,
    [Message] nvarchar(max),
    [StatusCode] int,
    [CreatedOn] datetime,
    [IntegrationServiceId] uniqueidentifier,
    [Exception] nvarchar(max),
    [ProcessedRecords] int,
    [UnprocessedRecords] int,
    [QueuedRecords] int,
    [Startedon] datetime,
    [FinishedOn] datetime
)
GO

create table [Inventory] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitID] uniqueidentifier,
    [StockAdjustInID] uniqueidentifier,
    [StockAdjustOutID] uniqueidentifier,
    [Date] datetime,
    [TotalQtty] int,
    [AllProducts] bit,
    [Checked] bit,
    [DateofAdjustment] datetime,
    [IsAdjusted] bit,
    [LocalName] nvarchar(max),
    [DepartmentName] nvarchar(max),
    [ResponsibleName] nvarchar(max)
)
GO

create table [InventoryItem] (
    [ID] uniqueidentifier primary key,
    [InventoryID] uniqueidentifier,
    [Sequence] int,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [Qtty] int
)
GO

create table [InventorySKU] (
    [ID] uniqueidentifier primary key,
    [SKUID] uniqueidentifier,
    [Qtty] int,
    [BarCode] nvarchar(max),
    [InventoryItemID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedOn] datetime
)
GO

create table [Invoice] (
    [ID] uniqueidentifier primary key,
    [InvoiceSerieCode] nvarchar(max),
    [ModelNumber] nvarchar(max),
    [BusinessPartnerOriginID] uniqueidentifier,
    [BusinessPartnerDestinationID] uniqueidentifier,
    [CustomerID] uniqueidentifier,
    [ShipperID] uniqueidentifier,
    [CPF] nvarchar(max),
    [IOTypeCode] int,
    [TaxOperationTypeID] uniqueidentifier,
    [TaxOperationID] uniqueidentifier,
    [DateOfIssue] datetime,
    [MovementDate] datetime,
    [CancellationDate] datetime,
    [OriginCode] int,
    [FreightTypeCode] int,
    [VolumeQuantity] float,
    [VolumeKind] nvarchar(max),
    [VolumeBrand] nvarchar(max),
    [GrossWeight] float,
    [NetWeight] float,
    [ItensAmount] decimal(18,4),
    [FreightAmount] decimal(18,4),
    [InsuranceAmount] decimal(18,4),
    [DiscountAmount] decimal(18,4),
    [ChargeAmount] decimal(18,4),
    [Amount] decimal(18,4),
    [IBPTAmount] decimal(18,4),
    [IBPTFederalAmount] decimal(18,4),
    [IBPTStateAmount] decimal(18,4),
    [IBPTMunicipalAmount] decimal(18,4),
    [Quantity] float,
    [Notes] nvarchar(max),
    [ComplementaryInfo] nvarchar(max),
    [SATEquipmentNumber] nvarchar(max),
    [SATErrorQtty] int,
    [IsPrinted] bit,
    [IsCancelled] bit,
    [IsConsumer] bit,
    [IsDraft] bit,
    [eDocIssuanceTypeCode] int,
    [eDocStatusCode] int,
    [eDocKey] nvarchar(max),
    [eDocAuthorizationTicket] nvarchar(max),
    [eDocAuthorizationDate] datetime,
    [eDocEmail] nvarchar(max),
    [eDocQRCode] nvarchar(max),
    [eDocXmlContentBase64] nvarchar(max),
    [eDocPdfID] uniqueidentifier,
    [eDocTypeCode] int,
    [eDocIsStoredInCloud] bit,
    [eDocCancellationKey] nvarchar(max),
    [eDocCancellationDate] datetime,
    [eDocCancellationTicket] nvarchar(max),
    [eDocCancellationReason] nvarchar(max),
    [eDocCancelationIsStoredInCloud] bit,
    [eDocXmlCancelContentBase64] nvarchar(max),
    [Sefaz.Inutilizacao.Protocolo] nvarchar(max),
    [Sefaz.Inutilizacao.Data] datetime,
    [Sefaz.Inutilizacao.Motivo] nvarchar(max),
    [Sefaz.Inutilizacao.XMLBase64] nvarchar(max)
)
GO

create table [InvoiceItem] (
    [ID] uniqueidentifier primary key,
    [InvoiceID] uniqueidentifier,
    [ProductVariantCode] nvarchar(max),
    [GridOfProductItemCode] nvarchar(max),
    [Code] nvarchar(max),
    [Name] nvarchar(max),
    [Quantity] float,
    [UnitPrice] decimal(18,4),
    [UnitDiscount] decimal(18,4),
    [NetPrice] decimal(18,4),
    [Amount] decimal(18,4),
    [ReplaceTaxSituationIBSCBSCode] nvarchar(max),
    [ReplaceClassificationIBSCBSCode] nvarchar(max),
    [Unit] nvarchar(max),
    [TaxCodeOperationCode] nvarchar(max),
    [Reference] nvarchar(max),
    [Sequence] int,
    [TaxClassificationCode] nvarchar(max),
    [TaxOriginCode] nvarchar(max),
    [TaxSituationCode] nvarchar(max),
    [TaxSubstitutionCode] nvarchar(max),
    [TaxGroupOfProductID] uniqueidentifier,
    [TaxCompositionID] uniqueidentifier,
    [IBPTAmount] decimal(18,4),
    [IBPTFederalTax] float,
    [IBPTStateTax] float,
    [IBPTMunicipalTax] float,
    [Notes] nvarchar(max),
    [GTIN] nvarchar(max)
)
GO

create table [InvoiceSerie] (
    [ID] uniqueidentifier primary key,
    [KindSerieID] uniqueidentifier
)
GO

create table [InvoiceTax] (
    [ID] uniqueidentifier primary key,
    [InvoiceItemID] uniqueidentifier,
    [TaxID] uniqueidentifier,
    [Rate] float,
    [AmountBase] decimal(18,4),
    [Amount] decimal(18,4),
    [AddAfterDiscounts] bit,
    [AddAfterCharges] bit,
    [IncidenceCode] int,
    [RateReduction] float,
    [RateBase] decimal(18,4),
    [TaxSituationCode] nvarchar(max)
)
GO

create table [ItemAjusteInventario] (
    [ID] uniqueidentifier primary key,
    [Inventario.ID] uniqueidentifier,
    [Produto.ID] uniqueidentifier,
    [Variante.ID] uniqueidentifier,
    [Quantidades.EstoqueNaData] int,
    [Quantidades.Contagem] int,
    [Quantidades.Ajuste] int
)
GO

create table [KindSerie] (
    [ID] uniqueidentifier primary key,
    [ModelNumber] nvarchar(max)
)
GO

create table [LabelPrintPlan] (
    [ID] uniqueidentifier primary key,
    [Qtty] int,
    [Status] int,
    [Modelo] nvarchar(max),
    [ImpressoraID] uniqueidentifier
)
GO

create table [LineOfProduct] (
    [ID] uniqueidentifier primary key
)
GO

create table [Log] (
    [ID] uniqueidentifier primary key,
    [Event] nvarchar(max),
    [Data] nvarchar(max),
    [CustomerID] uniqueidentifier,
    [CreatedByID] uniqueidentifier,
    [GetOn] datetime
)
GO

create table [logsync] (
    [tablename] nvarchar(max),
    [dateincluded] datetime,
    [action] nvarchar(max),
    [guid] uniqueidentifier,
    [content] nvarchar(max),
    [user] nvarchar(max),
    [processed] bit default '0'
)
GO

create table [Look] (
    [ID] uniqueidentifier primary key,
    [LookbookID] uniqueidentifier,
    [Active] bit
)
GO

create table [Lookbook] (
    [ID] uniqueidentifier primary key,
    [BrandID] uniqueidentifier,
    [CollectionID] uniqueidentifier
)
GO

create table [LookProduct] (
    [ID] uniqueidentifier primary key,
    [LookID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [Active] nvarchar(max)
)
GO

create table [Member] (
    [ID] uniqueidentifier primary key,
    [UserID] uniqueidentifier,
    [GroupID] uniqueidentifier
)
GO

create table [MovementType] (
    [ID] uniqueidentifier primary key,
    [Indicator] int,
    [statetaxoperationid] uniqueidentifier,
    [InterstateTaxOperationID] uniqueidentifier
)
GO

create table [Navegacao] (
    [ID] uniqueidentifier primary key,
    [Rota.Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [MaterialIcon] nvarchar(max),
    [Modulo] nvarchar(max),
    [ModuloPrincipal] nvarchar(max),
    [Grupo] nvarchar(max),
    [Tipo] nvarchar(max),
    [SequenciaEstruturada] nvarchar(max),
    [Ativo] bit
)
GO

create table [OrdemConsultaDinamica] (
    [ID] uniqueidentifier primary key,
    [ConsultaDinamica.ID] uniqueidentifier,
    [Sequencia] int,
    [Expressao] nvarchar(max)
)
GO

create table [Order] (
    [ID] uniqueidentifier primary key,
    [ExternalCode] nvarchar(max),
    [CustomerOrderCode] nvarchar(max),
    [CustomerID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [ManagerID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier,
    [SalePresetID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [TaxOperationID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [ShipperID] uniqueidentifier,
    [CollectionOfProductID] uniqueidentifier,
    [OrderTypeID] uniqueidentifier,
    [MasterOrder] uniqueidentifier,
    [CommercialDiscount] float,
    [PaymentTermsDiscount] float,
    [TotalItemDiscount] float,
    [DiscountType] int,
    [Discount5] float,
    [Discount1] float,
    [Discount2] float,
    [Discount3] float,
    [Discount4] float,
    [StartDate] datetime,
    [FinishDate] datetime,
    [DeliveryDate] datetime,
    [DeliveryLimit] datetime,
    [FreightCode] nvarchar(max),
    [ItemCount] int,
    [Notes] nvarchar(max),
    [SellerCommission] float,
    [EmployeeCommission] float,
    [ManagerCommission] float,
    [TotalQtty] float,
    [DeliveringQtty] float,
    [DeliveredQtty] float,
    [CancelledQtty] float,
    [DeliveringAmount] decimal(18,4),
    [DeliveredAmount] decimal(18,4),
    [CancelledAmount] decimal(18,4),
    [Subtotal] decimal(18,4),
    [TaxAmount] decimal(18,4),
    [StatusCode] int
)
GO

create table [OrderType] (
    [ID] uniqueidentifier primary key,
    [TypeCode] int
)
GO

create table [Parameter] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [Name] nvarchar(max),
    [Description] nvarchar(max),
    [SystemType] nvarchar(max),
    [Value] nvarchar(max),
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [ParameterBusinessUnit] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitID] uniqueidentifier,
    [Value] nvarchar(max),
    [ModifiedOn] datetime,
    [ParameterID] uniqueidentifier
)
GO

create table [PaymentMethod] (
    [ID] uniqueidentifier primary key,
    [PaymentTermID] uniqueidentifier,
    [Code] nvarchar(max),
    [ParcialRate] float,
    [TypeCode] int,
    [TermInDays] int,
    [CardBrandID] uniqueidentifier
)
GO

create table [PaymentTerm] (
    [ID] uniqueidentifier primary key,
    [IsPreSale] bit,
    [StartsOn] datetime,
    [FinishesOn] datetime,
    [MarketCode] int,
    [DiscountRate] float,
    [MinimumAllowed] decimal(18,4)
)
GO

create table [Period] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Inicio] datetime,
    [Termino] datetime,
    [Ativo] bit default '1'
)
GO

create table [Permission] (
    [ID] uniqueidentifier primary key,
    [ClassID] uniqueidentifier,
    [GroupID] uniqueidentifier,
    [CanList] bit,
    [CanOpen] bit,
    [CanCreate] bit,
    [CanModify] bit,
    [CanDelete] bit,
    [Permite.AcessoEspecial] bit
)
GO

create table [PosicaoAjusteInventario] (
    [ID] uniqueidentifier primary key,
    [ItemAjusteInventario.ID] uniqueidentifier,
    [SKU.ID] uniqueidentifier,
    [Quantidades.EstoqueNaData] int,
    [Quantidades.Contagem] int,
    [Quantidades.Ajuste] int,
    [CriadoPor.ID] uniqueidentifier,
    [CriadoEm] datetime
)
GO

create table [PriceTable] (
    [ID] uniqueidentifier primary key,
    [StartsOn] datetime,
    [FinishesOn] datetime,
    [PriceTableBaseID] uniqueidentifier,
    [AllowedToStore] bit,
    [AllowedToFranchising] bit,
    [AllowedToSFA] bit,
    [AllowedToB2B] bit,
    [AllowedToB2C] bit,
    [RateOverPriceTableBase] float
)
GO

create table [PrintTag] (
    [ID] uniqueidentifier primary key,
    [CodigoBarra] nvarchar(max),
    [CodigoProduto] nvarchar(max),
    [Cor] nvarchar(max),
    [Grade] nvarchar(max),
    [Preco] decimal(18,4),
    [Quantidade] int,
    [DescontoProduto] nvarchar(max),
    [NomeProduto] nvarchar(max),
    [Terminal] nvarchar(max),
    [StatusImpressao] nvarchar(max),
    [Tecido] nvarchar(max),
    [Dimensao] int,
    [LabelPrintJobID] uniqueidentifier,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit default '1',
    [ModificadoEm] datetime default getdate()
)
GO

create table [ProcessModel] (
    [ID] uniqueidentifier primary key,
    [Sequencia] int,
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Classe.ID] uniqueidentifier,
    [Classe.Nome] nvarchar(max),
    [Classe.Titulo] nvarchar(max),
    [ProcessoPai.ID] uniqueidentifier,
    [ProcessoPai.Sequencia] int,
    [ProcessoPai.Nome] nvarchar(max),
    [ProcessoPredecessor.ID] uniqueidentifier,
    [ProcessoPredecessor.Sequencia] int,
    [ProcessoPredecessor.Nome] nvarchar(max),
    [Grupo] nvarchar(max),
    [Ativo] bit,
    [Tarefa.Nome] nvarchar(max),
    [Tarefa.Corpo] nvarchar(max),
    [Tarefa.Empresa.ID] uniqueidentifier,
    [Tarefa.Empresa.Codigo] nvarchar(max),
    [Tarefa.Empresa.Nome] nvarchar(max),
    [Tarefa.Categoria.ID] uniqueidentifier,
    [Tarefa.Categoria.Codigo] nvarchar(max),
    [Tarefa.Categoria.Nome] nvarchar(max),
    [Tarefa.Previsao.InicioEm] datetime,
    [Tarefa.Previsao.TerminoEm] datetime,
    [Tarefa.Previsao.Duracao] float,
    [Tarefa.HorasPrevistas] int,
    [Tarefa.Solicitante.ID] uniqueidentifier,
    [Tarefa.Solicitante.Codigo] nvarchar(max),
    [Tarefa.Solicitante.Nome] nvarchar(max),
    [Tarefa.Responsavel.ID] uniqueidentifier,
    [Tarefa.Responsavel.Codigo] nvarchar(max),
    [Tarefa.Responsavel.Nome] nvarchar(max),
    [Tarefa.Projeto.ID] uniqueidentifier,
    [Tarefa.Projeto.Codigo] nvarchar(max),
    [Tarefa.Projeto.Nome] nvarchar(max)
)
GO

create table [Product] (
    [ID] uniqueidentifier primary key,
    [BrandID] uniqueidentifier,
    [OriginCode] nvarchar(max),
    [TypeOfProductID] uniqueidentifier,
    [Anniversary] datetime,
    [IsSimplified] bit,
    [AllowedToSFA] bit,
    [AllowedToB2B] bit,
    [AllowedToB2C] bit,
    [AllowedToFranchising] bit,
    [AllowedToStore] bit,
    [CollectionOfProductID] uniqueidentifier,
    [CompositionOfProductID] uniqueidentifier,
    [Height] float,
    [Length] float,
    [Width] float,
    [ProductManufacturerID] uniqueidentifier,
    [ManufacturerProductCode] nvarchar(max),
    [QualityLevel] int,
    [PriceLevel] int,
    [FashionLevel] int,
    [TaxDescription] nvarchar(max),
    [TaxClassificationCode] nvarchar(max),
    [TaxOriginCode] nvarchar(max),
    [TaxSituationCode] nvarchar(max),
    [TaxSubstitutionCode] nvarchar(max),
    [TaxGroupOfProductID] uniqueidentifier,
    [TaxCompositionGroupID] uniqueidentifier,
    [GenderCode] int,
    [GridOfProductID] uniqueidentifier,
    [MainGroupOfProductID] uniqueidentifier,
    [SubgroupOfProductID] uniqueidentifier,
    [LineOfProductID] uniqueidentifier,
    [Warranty] nvarchar(max),
    [Notes] nvarchar(max),
    [TechnicalDetails] nvarchar(max),
    [HasPack] bit,
    [GrossWeight] float,
    [NetWeight] float,
    [StatusCode] int,
    [SeasonableCode] int,
    [UnitID] uniqueidentifier,
    [CostVariationCode] int,
    [PriceVariationCode] int,
    [Cost1] decimal(18,4),
    [Cost2] decimal(18,4),
    [Cost3] decimal(18,4),
    [Cost4] decimal(18,4),
    [PricePositionMap] nvarchar(max)
)
GO

create table [ProductAssociation] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [ProductAssociationID] uniqueidentifier
)
GO

create table [ProductCodeImport] (
    [ProductCode] nvarchar(max),
    [ColorCode] nvarchar(max),
    [ColorDescription] nvarchar(max),
    [Tamanho] nvarchar(max),
    [Barcode] nvarchar(max),
    [ImportedAt] datetime
)
GO

create table [ProductCollection] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [CollectionOfProductID] uniqueidentifier
)
GO

create table [ProductGroup] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [GroupOfProductID] uniqueidentifier
)
GO

create table [ProductImport] (
    [ProductCode] nvarchar(max),
    [ProductName] nvarchar(max),
    [ProductDescription] nvarchar(max),
    [Linha] nvarchar(max),
    [Marca] nvarchar(max),
    [Colecao] nvarchar(max),
    [Tipo] nvarchar(max),
    [Composicao] nvarchar(max),
    [Temporada] nvarchar(max),
    [Grupo] nvarchar(max),
    [Subgrupo] nvarchar(max),
    [Fornecedor] nvarchar(max),
    [PrecoVenda] decimal(18,4),
    [PrecoCusto] decimal(18,4),
    [PrecoAtacado] decimal(18,4),
    [GradeCompleta] nvarchar(max),
    [Genero] nvarchar(max),
    [Unidade] nvarchar(max),
    [DescricaoFiscalProduto] nvarchar(max),
    [NCM] nvarchar(max),
    [OrigemTributo] nvarchar(max),
    [GrupoFiscalProduto] nvarchar(max),
    [CST] nvarchar(max),
    [CEST] nvarchar(max),
    [ImportedAt] datetime
)
GO

create table [ProductManufacturer] (
    [ID] uniqueidentifier primary key,
    [Code] nvarchar(max),
    [ProductID] uniqueidentifier,
    [SupplierID] uniqueidentifier
)
GO

create table [ProductMedia] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [Sequence] int,
    [MediaID] uniqueidentifier,
    [Title] nvarchar(max),
    [TypeCode] int,
    [MediaHTML] nvarchar(max),
    [AllowedToB2B] nvarchar(max),
    [AllowedToB2C] nvarchar(max),
    [Url] nvarchar(max),
    [ProductVariantID] uniqueidentifier,
    [MainMedia] bit,
    [Active] bit
)
GO

create table [ProductPrice] (
    [ID] uniqueidentifier primary key,
    [PriceTableID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [Price1] decimal(18,4),
    [Price2] decimal(18,4),
    [Price3] decimal(18,4),
    [Price4] decimal(18,4),
    [StartedOn] datetime,
    [FinishedOn] datetime,
    [Discount] float,
    [LimitDiscount] float,
    [griditemid] nvarchar(max)
)
GO

create table [ProductSimilar] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [ProductSimilarID] uniqueidentifier
)
GO

create table [ProductVariant] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [Code] nvarchar(max),
    [Name] nvarchar(max),
    [VariantID] uniqueidentifier,
    [StartOn] datetime,
    [FinishOn] datetime,
    [Active] bit,
    [Cost1] decimal(18,4),
    [Cost2] decimal(18,4),
    [Cost3] decimal(18,4),
    [Cost4] decimal(18,4)
)
GO

create table [Projeto] (
    [ID] uniqueidentifier primary key
)
GO

create table [PurchaseInvoice] (
    [ID] uniqueidentifier primary key,
    [BusinessPartnerOriginID] uniqueidentifier,
    [BusinessUnitDestinationID] uniqueidentifier,
    [ConsumerID] uniqueidentifier,
    [Date] datetime,
    [TaxOperationID] uniqueidentifier,
    [IndicaFinanceiro] bit,
    [IndicaDevolucao] bit,
    [PaymentTermID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [StatusMovimentacao] int,
    [IndicaTransferencia] bit,
    [BillToID] uniqueidentifier,
    [ShipToID] uniqueidentifier,
    [Notes] nvarchar(max),
    [TotalQtty] float,
    [DiscountRate] float,
    [Subtotal] decimal(18,4),
    [TotalCharges] decimal(18,4),
    [TotalDiscount] decimal(18,4),
    [Total] decimal(18,4),
    [Responsavel] nvarchar(max),
    [StockIOID] uniqueidentifier,
    [InvoiceCode] nvarchar(max),
    [InvoiceSerieCode] nvarchar(max),
    [InvoiceSerieModelNumber] nvarchar(max),
    [InvoiceeDocKey] nvarchar(max),
    [FreightTypeCode] int,
    [FreightAmount] int,
    [VolumeBrand] nvarchar(max),
    [VolumeQuantity] float,
    [VolumeKind] nvarchar(max),
    [GrossWeight] float,
    [NetWeight] float,
    [ShipperID] uniqueidentifier,
    [SaleInvoiceCode] nvarchar(max),
    [SaleInvoiceSerieCode] nvarchar(max),
    [MovementTypeID] uniqueidentifier,
    [InvoiceID] uniqueidentifier
)
GO

create table [PurchaseInvoiceItem] (
    [ID] uniqueidentifier primary key,
    [PurchaseInvoiceID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [Sequence] int,
    [Qtty] float,
    [DiscountRate] float,
    [NetPrice1] decimal(18,4),
    [NetPrice2] decimal(18,4),
    [NetPrice3] decimal(18,4),
    [NetPrice4] decimal(18,4),
    [UnitPrice1] decimal(18,4),
    [UnitPrice2] decimal(18,4),
    [UnitPrice3] decimal(18,4),
    [UnitPrice4] decimal(18,4),
    [UnitDiscount1] decimal(18,4),
    [UnitDiscount2] decimal(18,4),
    [UnitDiscount3] decimal(18,4),
    [UnitDiscount4] decimal(18,4),
    [Amount] decimal(18,4),
    [PurchaseOrderItemID] uniqueidentifier
)
GO

create table [PurchaseInvoiceSku] (
    [ID] uniqueidentifier primary key,
    [PurchaseInvoiceItemID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [PurchaseOrder] (
    [ID] uniqueidentifier primary key,
    [TypeCode] int,
    [BusinessUnitDestinationID] uniqueidentifier,
    [BusinessPartnerOriginID] uniqueidentifier,
    [Date] datetime,
    [StatusMovimentacao] int,
    [TaxOperationID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [DeliveringQtty] float,
    [DeliveredQtty] float,
    [TotalQtty] float,
    [DeliveringAmount] decimal(18,4),
    [DeliveredAmount] decimal(18,4),
    [CancelledAmount] decimal(18,4),
    [Subtotal] decimal(18,4),
    [TotalCharges] decimal(18,4),
    [TotalDiscount] decimal(18,4),
    [Total] decimal(18,4),
    [DiscountRate] float,
    [IndicaDevolucao] bit,
    [NOTES] nvarchar(max)
)
GO

create table [PurchaseOrderItem] (
    [ID] uniqueidentifier primary key,
    [PurchaseOrderID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [TypeCode] int,
    [Sequence] int,
    [Qtty] float,
    [DeliveredQtty] float,
    [DeliveringQtty] float,
    [CancelledQtty] float,
    [UnitCost] decimal(18,4),
    [UnitDiscount] decimal(18,4),
    [Amount] decimal(18,4),
    [DeliveredAmount] decimal(18,4)
)
GO

create table [PurchaseOrderSKU] (
    [ID] uniqueidentifier primary key,
    [PurchaseOrderItemID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [DeliveringQtty] float,
    [DeliveredQtty] float,
    [CancelledQtty] float,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [Quadro] (
    [ID] uniqueidentifier primary key
)
GO

create table [RetailOrder] (
    [ID] uniqueidentifier primary key,
    [CustomerID] uniqueidentifier,
    [CPF] nvarchar(max),
    [BusinessUnitID] uniqueidentifier,
    [OperatorID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [SalePresetID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [CashRegisterID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [TypeCode] int,
    [StatusCode] int,
    [DateOfIssue] datetime,
    [StartedOn] datetime,
    [FinishedOn] datetime,
    [TotalQtty] float,
    [Period] nvarchar(max),
    [ChangeQtty] float,
    [CancelledQtty] float,
    [PaidAmount] decimal(18,4),
    [Discharged] decimal(18,4),
    [TotalDiscount] decimal(18,4),
    [PaymentTermDiscount] decimal(18,4),
    [ChangeAmount] decimal(18,4),
    [TotalAddedOn] decimal(18,4),
    [TotalFreight] decimal(18,4),
    [Subtotal] decimal(18,4),
    [Total] decimal(18,4),
    [DiscountRate] float,
    [TrackingCode] nvarchar(max),
    [ShipperID] uniqueidentifier,
    [ShipToID] uniqueidentifier,
    [BillToID] uniqueidentifier,
    [CardMessage] nvarchar(max),
    [RetailTicketID] uniqueidentifier,
    [ManagerID] uniqueidentifier
)
GO

create table [RetailOrderItem] (
    [ID] uniqueidentifier primary key,
    [RetailOrderID] uniqueidentifier,
    [Sequence] int,
    [SKUID] uniqueidentifier,
    [UnitPrice] decimal(18,4),
    [UnitDiscount] decimal(18,4),
    [NetPrice] decimal(18,4),
    [DiscountRate] float,
    [Qtty] float,
    [Amount] decimal(18,4),
    [UnitCost] decimal(18,4),
    [SellerID] uniqueidentifier,
    [CommissionRate] float,
    [IsCancelled] bit,
    [IsChanged] bit,
    [BarCode] nvarchar(max),
    [DueDate] datetime,
    [TypeCode] int,
    [CardBrandID] uniqueidentifier,
    [Number] nvarchar(max),
    [AuthorizationNumber] nvarchar(max),
    [Installment] int,
    [BankCode] nvarchar(max),
    [AgencyCode] nvarchar(max),
    [BankAccountCode] nvarchar(max)
)
GO

create table [RetailOrderPayment] (
    [ID] uniqueidentifier primary key,
    [RetailOrderID] uniqueidentifier,
    [DueDate] datetime,
    [Sequence] int,
    [TypeCode] int,
    [Amount] decimal(18,4),
    [CardBrandID] uniqueidentifier,
    [Number] nvarchar(max),
    [AuthorizationNumber] nvarchar(max),
    [Installment] int,
    [BankCode] nvarchar(max),
    [AgencyCode] nvarchar(max),
    [BankAccountCode] nvarchar(max)
)
GO

create table [RetailTicket] (
    [ID] uniqueidentifier primary key,
    [ContactID] uniqueidentifier,
    [CPF] nvarchar(max),
    [BusinessUnitID] uniqueidentifier,
    [OperatorID] uniqueidentifier,
    [SellerID] uniqueidentifier,
    [SalePresetID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [CashRegisterID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [TypeCode] int,
    [Period] nvarchar(max),
    [InvoiceID] uniqueidentifier,
    [StatusCode] int,
    [DateOfIssue] datetime,
    [StartedOn] datetime,
    [FinishedOn] datetime,
    [TotalQtty] float,
    [ChangeQtty] float,
    [CancelledQtty] float,
    [PaidAmount] decimal(18,4),
    [Discharged] decimal(18,4),
    [TotalDiscount] decimal(18,4),
    [PaymentTermDiscount] decimal(18,4),
    [ChangeAmount] decimal(18,4),
    [TotalFreight] decimal(18,4),
    [Subtotal] decimal(18,4),
    [Total] decimal(18,4),
    [TrackingCode] nvarchar(max),
    [ShipperID] uniqueidentifier,
    [ShipToID] uniqueidentifier,
    [BillToID] uniqueidentifier,
    [CardMessage] nvarchar(max),
    [CommissionRate] float,
    [DiscountRate] float,
    [Notes] nvarchar(max),
    [IsautoNumber] bit,
    [StockIOID] uniqueidentifier,
    [StockIOTrocaID] uniqueidentifier,
    [IsCancelled] bit
)
GO

create table [RetailTicketItem] (
    [ID] uniqueidentifier primary key,
    [RetailTicketID] uniqueidentifier,
    [Sequence] int,
    [SKUID] uniqueidentifier,
    [UnitPrice] decimal(18,4),
    [UnitDiscount] decimal(18,4),
    [NetPrice] decimal(18,4),
    [DiscountRate] float,
    [Qtty] float,
    [Amount] decimal(18,4),
    [UnitCost] decimal(18,4),
    [SellerID] uniqueidentifier,
    [CommissionRate] float,
    [IsCancelled] bit,
    [IsChanged] bit,
    [IsReturned] bit,
    [BarCode] nvarchar(max),
    [ChangedKeyReferenced] nvarchar(max),
    [ChangedReason] nvarchar(max),
    [ChangedRetailTicketCode] nvarchar(max),
    [ChangedInvoiceID] uniqueidentifier
)
GO

create table [RetailTicketPayment] (
    [ID] uniqueidentifier primary key,
    [RetailTicketID] uniqueidentifier,
    [DueDate] datetime,
    [Sequence] nvarchar(max),
    [TypeCode] int,
    [Amount] decimal(18,4),
    [CardBrandID] uniqueidentifier,
    [AuthorizationNumber] nvarchar(max),
    [Number] nvarchar(max),
    [Installment] int,
    [BankCode] nvarchar(max),
    [AgencyCode] nvarchar(max),
    [BankAccountCode] nvarchar(max),
    [IndicaFinanceiroGerado] bit default '0'
)
GO

create table [Rota] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Url] nvarchar(max),
    [UrlTemplate] nvarchar(max),
    [Controlador] nvarchar(max)
)
GO

create table [SaleInvoice] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitOriginID] uniqueidentifier,
    [BusinessPartnerDestinationID] uniqueidentifier,
    [Date] datetime,
    [StatusMovimentacao] int,
    [TaxOperationID] uniqueidentifier,
    [PriceTableID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier,
    [TotalQtty] float,
    [DiscountRate] float,
    [Subtotal] decimal(18,4),
    [TotalCharges] decimal(18,4),
    [TotalDiscount] decimal(18,4),
    [Total] decimal(18,4),
    [ManagerID] uniqueidentifier,
    [ManagerRate] float,
    [SellerID] uniqueidentifier,
    [CommissionRate] float,
    [BillToID] uniqueidentifier,
    [ShipToID] uniqueidentifier,
    [IndicaDevolucao] bit,
    [IndicaTransferencia] bit,
    [Presence] bit,
    [IndicaConsumidor] bit,
    [InvoiceID] uniqueidentifier,
    [InvoiceSerieID] uniqueidentifier,
    [InvoiceCode] nvarchar(max),
    [InvoiceSerieCode] nvarchar(max),
    [InvoiceSerieModelNumber] nvarchar(max),
    [InvoiceeDocKey] nvarchar(max),
    [FreightAmount] decimal(18,4),
    [FreightTypeCode] int,
    [VolumeBrand] nvarchar(max),
    [VolumeQuantity] float,
    [VolumeKind] nvarchar(max),
    [GrossWeight] float,
    [NetWeight] float,
    [ShipperID] uniqueidentifier,
    [SugestaoNotaFiscal.InformacaoAdicional] nvarchar(max),
    [SugestaoNotaFiscal.Sefaz.TipoEmissao] int,
    [Responsavel] nvarchar(max),
    [StockIOID] uniqueidentifier,
    [MovementTypeID] uniqueidentifier,
    [Notes] nvarchar(max)
)
GO

create table [SaleInvoiceItem] (
    [ID] uniqueidentifier primary key,
    [SaleInvoiceID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [Sequence] int,
    [Qtty] float,
    [DiscountRate] float,
    [NetPrice1] decimal(18,4),
    [NetPrice2] decimal(18,4),
    [NetPrice3] decimal(18,4),
    [NetPrice4] decimal(18,4),
    [UnitPrice1] decimal(18,4),
    [UnitPrice2] decimal(18,4),
    [UnitPrice3] decimal(18,4),
    [UnitPrice4] decimal(18,4),
    [UnitDiscount1] decimal(18,4),
    [UnitDiscount2] decimal(18,4),
    [UnitDiscount3] decimal(18,4),
    [UnitDiscount4] decimal(18,4),
    [Amount] decimal(18,4),
    [OrderItemID] uniqueidentifier
)
GO

create table [SaleInvoiceItemOrigin] (
    [ID] uniqueidentifier primary key,
    [InvoiceID] uniqueidentifier
)
GO

create table [SaleInvoiceSKU] (
    [ID] uniqueidentifier primary key,
    [SaleInvoiceItemID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [SaleInvoiceSKUOrigin] (
    [ID] uniqueidentifier primary key,
    [SaleInvoiceItemOriginID] uniqueidentifier
)
GO

create table [SalePreset] (
    [ID] uniqueidentifier primary key,
    [StartsOn] datetime,
    [FinishesOn] datetime,
    [PriceTableID] uniqueidentifier,
    [CanChangeDiscount] bit,
    [CanChangePrice] bit,
    [CanChangePriceTable] bit,
    [CanRegisterCustomer] bit,
    [AllowMixedPayment] bit,
    [DiscountRate] float,
    [LimitDiscount] float,
    [ItemLimitDiscount] float,
    [ManagerLimitDiscount] float,
    [ManagerItemLimitDiscount] float
)
GO

create table [SalePresetBusinessUnitAllowed] (
    [ID] uniqueidentifier primary key,
    [DiscountRate] float,
    [SalePresetID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier
)
GO

create table [SalePresetCustomerTypeAllowed] (
    [ID] uniqueidentifier primary key,
    [DiscountRate] float,
    [SalePresetID] uniqueidentifier,
    [CustomerTypeID] uniqueidentifier
)
GO

create table [SalePresetPaymentTermAllowed] (
    [ID] uniqueidentifier primary key,
    [DiscountRate] float,
    [SalePresetID] uniqueidentifier,
    [PaymentTermID] uniqueidentifier
)
GO

create table [SefazUnit] (
    [Code] nvarchar(max)
)
GO

create table [Seller] (
    [ID] uniqueidentifier primary key,
    [Password] nvarchar(max),
    [HasManagerCredentials] bit,
    [IsStoreCashier] bit,
    [IsManager] bit,
    [CommissionRate] float,
    [Active] bit,
    [ManagerRate] float,
    [BusinessUnitID] uniqueidentifier,
    [ManagerID] uniqueidentifier
)
GO

create table [Service] (
    [ID] uniqueidentifier primary key
)
GO

create table [ServicePrice] (
    [ID] uniqueidentifier primary key,
    [PriceTableID] uniqueidentifier,
    [ServiceID] uniqueidentifier,
    [Price1] decimal(18,4)
)
GO

create table [Sharing] (
    [ID] uniqueidentifier primary key,
    [AuthorizedId] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [MarkAsRead] bit,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [Shipper] (
    [ID] uniqueidentifier primary key,
    [UrlTracking] nvarchar(max),
    [Active] bit
)
GO

create table [SKU] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [GridOfProductItemID] uniqueidentifier
)
GO

create table [State] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [Abbreviation] nvarchar(max),
    [FederalCode] nvarchar(max),
    [AreaID] uniqueidentifier
)
GO

create table [Status] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [Description] nvarchar(max),
    [MasterStatus] int,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime,
    [ModifiedByID] uniqueidentifier,
    [ModifiedOn] datetime,
    [ClassTypeID] uniqueidentifier
)
GO

create table [Stock] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [Qtty] float,
    [LastIn] datetime,
    [LastOut] datetime
)
GO

create table [StockIO] (
    [ID] uniqueidentifier primary key,
    [Date] datetime,
    [TotalQtty] float,
    [TypeCode] int,
    [PriceTableID] uniqueidentifier,
    [OriginTypeCode] int,
    [MovementTypeID] uniqueidentifier,
    [StatusCode] int,
    [BusinessUnitID] uniqueidentifier,
    [OriginCode] nvarchar(max),
    [Total] decimal(18,4)
)
GO

create table [StockIOItem] (
    [ID] uniqueidentifier primary key,
    [StockIOID] uniqueidentifier,
    [ProductID] uniqueidentifier,
    [Sequence] int,
    [ProductVariantID] uniqueidentifier,
    [Qtty] float,
    [UnitValue] decimal(18,4),
    [Total] decimal(18,4)
)
GO

create table [StockIOSKU] (
    [ID] uniqueidentifier primary key,
    [StockIOItemID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [StockSKU] (
    [ID] uniqueidentifier primary key,
    [StockID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [Supplier] (
    [ID] uniqueidentifier primary key,
    [BusinessDeniedDate] datetime,
    [IsBusinessDenied] bit,
    [Active] bit
)
GO

create table [SupplyOrder] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitId] uniqueidentifier,
    [BusinessUnitOriginID] uniqueidentifier,
    [Status] int,
    [TotalQtty] float,
    [SupplyDate] datetime,
    [EndDate] datetime,
    [SupplyPlanID] uniqueidentifier,
    [CheckedQtty] float
)
GO

create table [SupplyOrderCheckItem] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [SupplyOrderID] uniqueidentifier,
    [Qtty] float,
    [CancelledQtty] float,
    [OriginalQtty] float,
    [IsChecked] bit,
    [CheckedOn] datetime
)
GO

create table [SupplyOrderItem] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [SupplyOrderID] uniqueidentifier,
    [qtty] float
)
GO

create table [SupplyPlan] (
    [ID] uniqueidentifier primary key,
    [BusinessUnitId] uniqueidentifier,
    [TotalQtty] float
)
GO

create table [SupplyPlanItem] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [SupplyPlanID] uniqueidentifier,
    [IdealStock] float,
    [CriticalStock] float
)
GO

create table [TabelaIBPT] (
    [ID] uniqueidentifier primary key,
    [AliquotaEstadual] float,
    [AliquotaImportado] float,
    [AliquotaMunicipal] float,
    [AliquotaNacional] float,
    [Descricao] nvarchar(max),
    [Chave] nvarchar(max),
    [Codigo] nvarchar(max),
    [Estado.Sigla] nvarchar(max),
    [Ex] int,
    [Fonte] nvarchar(max),
    [Tipo] int,
    [Versao] nvarchar(max),
    [Vigencia.Inicio] datetime,
    [Vigencia.Termino] datetime,
    [ProductID] nvarchar(max)
)
GO

create table [Tag] (
    [ID] uniqueidentifier primary key,
    [Name] nvarchar(max),
    [ObjectID] uniqueidentifier,
    [IsAuto] bit,
    [IsShown] bit,
    [CreatedByID] uniqueidentifier,
    [CreatedOn] datetime
)
GO

create table [Task] (
    [ID] uniqueidentifier primary key,
    [HoursPlaned] int,
    [Text] nvarchar(max),
    [BusinessPartnerID] uniqueidentifier,
    [RequesterID] uniqueidentifier,
    [ProjectID] uniqueidentifier,
    [ParentID] uniqueidentifier,
    [PredecessorID] uniqueidentifier,
    [TaskCategoryID] uniqueidentifier,
    [ContactID] uniqueidentifier,
    [ContractObjectID] uniqueidentifier,
    [ObjectID] uniqueidentifier,
    [Chamado.ID] uniqueidentifier,
    [Demanda.ID] uniqueidentifier
)
GO

create table [TaskCategory] (
    [ID] uniqueidentifier primary key
)
GO

create table [tax] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit,
    [AliquotaPadrao] float,
    [AliquotaFixa] bit,
    [Incidencia] int,
    [TributarNaEntrada] bit,
    [TributarNaSaida] bit,
    [TributarNaLoja] bit,
    [AgregarAposDescontos] bit,
    [AgregarAposEncargos] bit,
    [ValorMinimoArrecadacao] decimal(18,4),
    [Imposto.ID] uniqueidentifier,
    [Imposto.Codigo] nvarchar(max),
    [Imposto.Nome] nvarchar(max)
)
GO

create table [TaxClassification] (
    [ID] uniqueidentifier primary key,
    [Active] bit,
    [Code] nvarchar(max),
    [Description] nvarchar(max),
    [Name] nvarchar(max),
    [Rate] float
)
GO

create table [TaxCodeComposition] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [CodigoExterior] nvarchar(max),
    [CodigoInterestadual] nvarchar(max),
    [Ativo] bit,
    [GrupoFiscalProduto.ID] uniqueidentifier,
    [GrupoFiscalProduto.Codigo] nvarchar(max),
    [GrupoFiscalProduto.Nome] nvarchar(max),
    [GrupoFiscalProduto.Descricao] nvarchar(max),
    [GrupoFiscalProduto.Ativo] bit,
    [GrupoFiscalEmpresa.ID] uniqueidentifier,
    [GrupoFiscalEmpresa.Codigo] nvarchar(max),
    [GrupoFiscalEmpresa.Nome] nvarchar(max),
    [GrupoFiscalEmpresa.Descricao] nvarchar(max),
    [GrupoFiscalEmpresa.Ativo] bit,
    [GrupoFiscalOperacao.ID] uniqueidentifier,
    [GrupoFiscalOperacao.Codigo] nvarchar(max),
    [GrupoFiscalOperacao.Nome] nvarchar(max),
    [GrupoFiscalOperacao.Descricao] nvarchar(max),
    [GrupoFiscalOperacao.Ativo] bit,
    [GrupoFiscalOperacao.GerarFinanceiro] bit,
    [GrupoFiscalOperacao.TipoMovimentacao] int
)
GO

create table [TaxCodeOperation] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit,
    [GerarFinanceiro] bit,
    [TipoMovimentacao] int,
    [CodigoRetornoDevolucao] nvarchar(max),
    [CodigoRetornoSimbolico] nvarchar(max)
)
GO

create table [TaxComposition] (
    [ID] uniqueidentifier primary key,
    [StartedDate] datetime,
    [FinishedDate] datetime,
    [CriteriaTaxOperationID] uniqueidentifier,
    [CriteriaBusinessUnitID] uniqueidentifier,
    [CriteriaTaxCodeOperationCode] nvarchar(max),
    [CriteriaTaxGroupOfProductID] uniqueidentifier,
    [CriteriaTaxGroupOfPartnerID] uniqueidentifier,
    [CriteriaTaxCompositionGroupID] uniqueidentifier,
    [CriteriaBusinessPartnerStateShortName] nvarchar(max),
    [CriteriaBusinessUnitStateShortName] nvarchar(max),
    [CriteriaTaxOriginCode] nvarchar(max),
    [CriteriaBusinessPartnerID] uniqueidentifier,
    [CriteriaProductID] uniqueidentifier,
    [CriteriaTaxClassificationStartedCode] nvarchar(max),
    [CriteriaTaxClassificationFinishedCode] nvarchar(max),
    [ReplaceTaxSituationCode] nvarchar(max),
    [ReplaceTaxCodeOperationCode] nvarchar(max),
    [ReplaceTaxSituationIBSCBSCode] nvarchar(max),
    [ReplaceClassificationIBSCBSCode] nvarchar(max)
)
GO

create table [TaxCompositionGroup] (
    [ID] uniqueidentifier primary key
)
GO

create table [TaxCompositionItem] (
    [ID] uniqueidentifier primary key,
    [TaxCompositionID] uniqueidentifier,
    [TaxID] uniqueidentifier,
    [BaseReduction] float,
    [Rate] float,
    [RateReduction] float,
    [LegalNotes] nvarchar(max),
    [CodigoBeneficiario] nvarchar(max),
    [AddAfterDiscounts] bit,
    [AddAfterCharges] bit,
    [IncidenceCode] int,
    [TaxSituationCode] nvarchar(max)
)
GO

create table [taxgroupofpartner] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit
)
GO

create table [taxgroupofproduct] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit
)
GO

create table [TaxGroupOfProductBusinessUnit] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [TaxGroupOfProductID] uniqueidentifier,
    [BusinessUnitID] uniqueidentifier
)
GO

create table [TaxOperation] (
    [ID] uniqueidentifier primary key,
    [TaxOperationTypeID] uniqueidentifier,
    [MarketCode] int,
    [SelfReferenceCode] nvarchar(max),
    [InState] bit
)
GO

create table [taxoperationtype] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit,
    [GerarFinanceiro] bit,
    [TipoMovimentacao] int,
    [IndicadorOperacao] int
)
GO

create table [TaxOrigin] (
    [ID] uniqueidentifier primary key,
    [Codigo] nvarchar(max),
    [Nome] nvarchar(max),
    [Descricao] nvarchar(max),
    [Ativo] bit
)
GO

create table [TransitStore] (
    [ID] uniqueidentifier primary key,
    [Date] datetime,
    [BusinessUnitID] uniqueidentifier,
    [SaleInvoiceCode] nvarchar(max),
    [OriginBusinessUnitID] uniqueidentifier,
    [pricefactor] nvarchar(max),
    [PriceTableID] uniqueidentifier,
    [TotalQtty] float,
    [TotalAmount] decimal(18,4),
    [BillToID] uniqueidentifier,
    [MovementTypeCode] int,
    [StatusMovimentacao] nvarchar(max),
    [InvoiceCode] nvarchar(max),
    [InvoiceSerieCode] nvarchar(max),
    [InvoiceeDocKey] nvarchar(max),
    [InvoiceSerieModelNumber] nvarchar(max),
    [NOTES] nvarchar(max)
)
GO

create table [TransitStoreItem] (
    [ID] uniqueidentifier primary key,
    [ProductID] uniqueidentifier,
    [ProductVariantID] uniqueidentifier,
    [TransitStoreID] uniqueidentifier,
    [Quantity] float,
    [Amount] decimal(18,4),
    [Price] decimal(18,4)
)
GO

create table [TransitStoreSKU] (
    [ID] uniqueidentifier primary key,
    [TransitStoreItemID] uniqueidentifier,
    [SKUID] uniqueidentifier,
    [Qtty] float,
    [CreatedOn] datetime,
    [ModifiedOn] datetime
)
GO

create table [TypeOfProduct] (
    [ID] uniqueidentifier primary key
)
GO

create table [Unit] (
    [ID] uniqueidentifier primary key,
    [CodigoSEFAZ] nvarchar(max)
)
GO

create table [User] (
    [ID] uniqueidentifier primary key,
    [Email] nvarchar(max),
    [TypeCode] int,
    [DepartmentID] uniqueidentifier,
    [ChangePasswordNextLogon] bit,
    [Token] nvarchar(max),
    [TokenExpiry] datetime,
    [Password] nvarchar(max)
)
GO

create table [Variant] (
    [ID] uniqueidentifier primary key,
    [VariantTypeID] uniqueidentifier
)
GO

create table [VariantType] (
    [ID] uniqueidentifier primary key
)
GO
