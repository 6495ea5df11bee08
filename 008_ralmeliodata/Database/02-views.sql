-- ralmelio database: views
-- T-SQL (SQL Server). Batches are separated by lines holding only GO.

-- The C-prefixed views each data class reads (GetQuery), with every column its ConvertData and
-- filters read: Portuguese names, dotted for nested objects ([CriadoPor.ID], [Marca.Nome]),
-- taken from [Object] (Codigo, Nome, CriadoEm, ...), the class table and the tables of the objects
-- referred to; a column nothing writes is null.


create view [CArquivo] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    t1.[ContentType] as [TipoConteudo],
    t1.[Length] as [Tamanho],
    t1.[LastWriteTime] as [DataModificacao],
    t1.[Url] as [Url],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [File] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CAvaliacaoConsumidor] as
select
    cast(null as uniqueidentifier) as [Vendedor.ID],
    cast(null as nvarchar(max)) as [Vendedor.Codigo],
    cast(null as nvarchar(max)) as [Vendedor.Nome],
    cast(null as uniqueidentifier) as [CampanhaCRM.ID],
    cast(null as nvarchar(max)) as [CampanhaCRM.Codigo],
    cast(null as nvarchar(max)) as [CampanhaCRM.Nome],
    cast(null as uniqueidentifier) as [Filial.ID],
    cast(null as nvarchar(max)) as [Filial.Codigo],
    cast(null as nvarchar(max)) as [Filial.Nome],
    cast(null as uniqueidentifier) as [Produto.ID],
    cast(null as nvarchar(max)) as [Produto.Codigo],
    cast(null as nvarchar(max)) as [Produto.Nome],
    t0.[ID] as [ID],
    t0.[CustomerID] as [Cliente.ID],
    r1.[Code] as [Cliente.Codigo],
    r1.[Name] as [Cliente.Nome],
    t0.[Review] as [Avaliacao],
    t0.[CreatedOn] as [CriadoEm]
  from [ConsumerReview] t0
    left join [Object] r1 on r1.[ID] = t0.[CustomerID]
GO

create view [CBanco] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[TypeCode] as [Tipo],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Bank] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CBandeiraCartao] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[AffiliateCode] as [CodigoAfiliacao],
    t1.[StoreCode] as [CodigoFilial],
    t1.[DueDay] as [DiaAcerto],
    t1.[DaysBetweenDues] as [DiasEntreParcelas],
    t1.[TaxRate] as [PercentualTaxa],
    t1.[AllowInstallment] as [PermiteParcelamento],
    t1.[NumeroMaximoParcelas] as [NumeroMaximoParcelas],
    t1.[TypeCode] as [TipoOperacao],
    o.[Rate] as [NivelAvaliacao],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CardBrand] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CAcompanhamento] as
select
    t0.[ID] as [ID],
    t0.[ActionCode] as [Acao.Codigo],
    t0.[Name] as [Acao.Nome],
    cast(null as uniqueidentifier) as [Anterior.ID],
    cast(null as int) as [Anterior.Sequencia],
    t0.[ObjectID] as [Base.ID],
    r1.[Code] as [Base.Codigo],
    r1.[Name] as [Base.Nome],
    t0.[Text] as [Corpo],
    t0.[CorrectedByID] as [Correcao.Por.ID],
    r2.[Code] as [Correcao.Por.Codigo],
    r2.[Name] as [Correcao.Por.Nome],
    t0.[CorrectedOn] as [Correcao.Em],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    r3.[Code] as [CriadoPor.Codigo],
    r3.[Name] as [CriadoPor.Nome],
    t0.[FromID] as [De.ID],
    r4.[Code] as [De.Codigo],
    r4.[Name] as [De.Nome],
    t0.[IsComplete] as [IndicaConcluido],
    t0.[IsCorrected] as [IndicaCorrigido],
    t0.[IsInternal] as [IndicaInterno],
    t0.[StateLog] as [Log],
    t0.[StartOn] as [Previsao.InicioEm],
    t0.[FinishOn] as [Previsao.TerminoEm],
    t0.[Priority] as [Prioridade],
    t0.[OwningID] as [Responsavel.ID],
    r5.[Code] as [Responsavel.Codigo],
    r5.[Name] as [Responsavel.Nome],
    t0.[Sequence] as [Sequencia],
    t0.[StatusID] as [Status.ID],
    r6.[Name] as [Status.Nome],
    r6.[MasterStatus] as [Status.StatusMestre]
  from [FollowUp] t0
    left join [Object] r1 on r1.[ID] = t0.[ObjectID]
    left join [Object] r2 on r2.[ID] = t0.[CorrectedByID]
    left join [Object] r3 on r3.[ID] = t0.[CreatedByID]
    left join [Object] r4 on r4.[ID] = t0.[FromID]
    left join [Object] r5 on r5.[ID] = t0.[OwningID]
    left join [Status] r6 on r6.[ID] = t0.[StatusID]
GO

create view [CComentario] as
select
    t0.[ID] as [ID],
    t0.[ObjectID] as [Base.ID],
    r1.[Code] as [Base.Codigo],
    r1.[Name] as [Base.Nome],
    t0.[Text] as [Corpo],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    r2.[Code] as [CriadoPor.Codigo],
    r2.[Name] as [CriadoPor.Nome],
    t0.[Rate] as [Avaliacao],
    t0.[OwnerID] as [Por.ID],
    r3.[Code] as [Por.Codigo],
    r3.[Name] as [Por.Nome]
  from [Comment] t0
    left join [Object] r1 on r1.[ID] = t0.[ObjectID]
    left join [Object] r2 on r2.[ID] = t0.[CreatedByID]
    left join [Object] r3 on r3.[ID] = t0.[OwnerID]
GO

create view [CCompartilhamento] as
select
    t0.[ID] as [ID],
    t0.[ObjectID] as [Base.ID],
    r1.[Code] as [Base.Codigo],
    r1.[Name] as [Base.Nome],
    t0.[AuthorizedId] as [Autorizado.ID],
    r2.[Code] as [Autorizado.Codigo],
    r2.[Name] as [Autorizado.Nome],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    r3.[Code] as [CriadoPor.Codigo],
    r3.[Name] as [CriadoPor.Nome],
    t0.[MarkAsRead] as [IndicaLido]
  from [Sharing] t0
    left join [Object] r1 on r1.[ID] = t0.[ObjectID]
    left join [Object] r2 on r2.[ID] = t0.[AuthorizedId]
    left join [Object] r3 on r3.[ID] = t0.[CreatedByID]
GO

create view [CAnexo] as
select
    t0.[ID] as [ID],
    t0.[ObjectID] as [Base.ID],
    r1.[Code] as [Base.Codigo],
    r1.[Name] as [Base.Nome],
    t0.[FileID] as [Arquivo.ID],
    r2.[Code] as [Arquivo.Codigo],
    r2.[Name] as [Arquivo.Nome],
    r3.[ContentType] as [Arquivo.TipoConteudo],
    r3.[Url] as [Arquivo.Url],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    r4.[Code] as [CriadoPor.Codigo],
    r4.[Name] as [CriadoPor.Nome]
  from [Attachment] t0
    left join [Object] r1 on r1.[ID] = t0.[ObjectID]
    left join [Object] r2 on r2.[ID] = t0.[FileID]
    left join [File] r3 on r3.[ID] = t0.[FileID]
    left join [Object] r4 on r4.[ID] = t0.[CreatedByID]
GO

create view [CTag] as
select
    t0.[ID] as [ID],
    t0.[Name] as [Nome],
    t0.[ObjectID] as [Base.ID],
    r1.[Code] as [Base.Codigo],
    r1.[Name] as [Base.Nome],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    r2.[Code] as [CriadoPor.Codigo],
    r2.[Name] as [CriadoPor.Nome],
    t0.[IsAuto] as [IndicaAutomatico],
    t0.[IsShown] as [IndicaVisivel]
  from [Tag] t0
    left join [Object] r1 on r1.[ID] = t0.[ObjectID]
    left join [Object] r2 on r2.[ID] = t0.[CreatedByID]
GO

create view [CCampanhaCRM] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[PictureID] as [Imagem.ID],
    t1.[Subtitle] as [Subtitulo],
    t1.[StartedOn] as [InicioEm],
    t1.[FinishedOn] as [TerminoEm],
    t1.[Level1Value] as [ValorNivel1],
    t1.[Level2Value] as [ValorNivel2],
    t1.[Level3Value] as [ValorNivel3],
    t1.[Level4Value] as [ValorNivel4],
    t1.[Level5Value] as [ValorNivel5],
    t1.[IsRestrict] as [Divulgacao.IndicaRestrita],
    t1.[Url] as [Divulgacao.Url],
    t1.[NotifiedOn] as [NotificacaoPush.Em],
    t1.[NotificationTemplate] as [NotificacaoPush.Template],
    t1.[ConsumerNotified] as [NotificacaoPush.IndicaConsumidoresNotificados],
    t1.[Policy] as [PoliticaCampanha],
    o.[Rate] as [NivelAvaliacao],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CRMCampaign] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CCampanhaCRMExcecaoCondicaoPagamento] as
select
    t0.[ID] as [ID],
    cast(null as uniqueidentifier) as [CondicaoPagamento.ID],
    cast(null as nvarchar(max)) as [CondicaoPagamento.Codigo],
    cast(null as nvarchar(max)) as [CondicaoPagamento.Nome],
    t0.[Level1Value] as [ValorNivel1],
    t0.[Level2Value] as [ValorNivel2],
    t0.[Level3Value] as [ValorNivel3],
    t0.[CRMCampaignID] as [CampanhaCRM.ID]
  from [CRMCampaignPaymentTermException] t0
GO

create view [CCampanhaCRMExcecaoProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[Level1Value] as [ValorNivel1],
    t0.[Level2Value] as [ValorNivel2],
    t0.[Level3Value] as [ValorNivel3],
    t0.[CRMCampaignID] as [CampanhaCRM.ID]
  from [CRMCampaignProductException] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
GO

create view [CCartaoPagar] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[SupplierID] as [Fornecedor.Empresa.ID],
    r1.[Code] as [Fornecedor.Empresa.Codigo],
    r1.[Name] as [Fornecedor.Empresa.Nome],
    r2.[FederalIdentity] as [Fornecedor.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Fornecedor.Contato.ID],
    cast(null as nvarchar(max)) as [Fornecedor.Contato.Codigo],
    cast(null as nvarchar(max)) as [Fornecedor.Contato.Nome],
    cast(null as nvarchar(max)) as [Fornecedor.Contato.CPF],
    r3.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r4.[Code] as [Filial.Empresa.Codigo],
    r4.[Name] as [Filial.Empresa.Nome],
    r5.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[Installment] as [NumeroParcelas],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[AuthorizationCode] as [CodigoAutorizacao],
    t1.[GatewayTransactionCode] as [CodigoTrancacao],
    t1.[PartialCardNumber] as [NumeroCartaoParcial],
    t1.[CardBrandID] as [Bandeira.ID],
    r6.[Code] as [Bandeira.Codigo],
    r6.[Name] as [Bandeira.Nome],
    t1.[OriginID] as [Origem.ID],
    r7.[Code] as [Origem.Codigo],
    r7.[Name] as [Origem.Nome],
    cast(null as nvarchar(max)) as [Fornecedor.Contato.CNPJ],
    o.[ClassID] as [Classe.ID],
    r8.[Name] as [Classe.Nome],
    r8.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r9.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r9.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r10.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r11.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r11.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r12.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r13.[Name] as [UltimoAcompanhamento.Status.Nome],
    r13.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [APCard] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[SupplierID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[SupplierID]
    left join [BusinessUnit] r3 on r3.[ID] = t1.[BusinessUnitID]
    left join [Object] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = t1.[CardBrandID]
    left join [Object] r7 on r7.[ID] = t1.[OriginID]
    left join [Class] r8 on r8.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r9 on r9.[ID] = ua.[OwningID]
    left join [User] r10 on r10.[ID] = ua.[OwningID]
    left join [Object] r11 on r11.[ID] = r10.[DepartmentID]
    left join [Object] r12 on r12.[ID] = ua.[FromID]
    left join [Status] r13 on r13.[ID] = ua.[StatusID]
GO

create view [CCartaoReceber] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    r2.[FederalIdentity] as [Cliente.Empresa.CNPJ],
    t1.[CustomerID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r3.[FederalIdentity] as [Cliente.Contato.CPF],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[Installment] as [NumeroParcelas],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[TaxRate] as [PercentualTaxa],
    t1.[AuthorizationCode] as [CodigoAutorizacao],
    t1.[GatewayTransactionCode] as [CodigoTrancacao],
    t1.[PartialCardNumber] as [NumeroCartaoParcial],
    t1.[CardBrandID] as [Bandeira.ID],
    r7.[Code] as [Bandeira.Codigo],
    r7.[Name] as [Bandeira.Nome],
    t1.[OriginID] as [Origem.ID],
    r8.[Code] as [Origem.Codigo],
    r8.[Name] as [Origem.Nome],
    cast(null as nvarchar(max)) as [Cliente.Contato.CNPJ],
    o.[ClassID] as [Classe.ID],
    r9.[Name] as [Classe.Nome],
    r9.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r10.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r10.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r11.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r12.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r12.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r13.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r14.[Name] as [UltimoAcompanhamento.Status.Nome],
    r14.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ARCard] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[CustomerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[CustomerID]
    left join [Contact] r3 on r3.[ID] = t1.[CustomerID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t1.[CardBrandID]
    left join [Object] r8 on r8.[ID] = t1.[OriginID]
    left join [Class] r9 on r9.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r10 on r10.[ID] = ua.[OwningID]
    left join [User] r11 on r11.[ID] = ua.[OwningID]
    left join [Object] r12 on r12.[ID] = r11.[DepartmentID]
    left join [Object] r13 on r13.[ID] = ua.[FromID]
    left join [Status] r14 on r14.[ID] = ua.[StatusID]
GO

create view [CCarteiraCobranca] as
select
    t0.[ID] as [ID],
    t0.[BankID] as [Banco.ID],
    r1.[Code] as [Banco.Codigo],
    r1.[Name] as [Banco.Nome],
    t0.[Code] as [Codigo],
    t0.[AccountID] as [ContaCorrente.ID],
    r2.[Code] as [ContaCorrente.Codigo],
    r2.[Name] as [ContaCorrente.Nome],
    t0.[TransferorCode] as [Cedente.Codigo],
    t0.[TransferorName] as [Cedente.Nome],
    t0.[TransferorLocation] as [Cedente.Endereco],
    t0.[Kind] as [Cedente.Especie],
    t0.[Acceptance] as [Cedente.Aceite],
    t0.[TermInDays] as [Cedente.Prazo],
    t0.[BillInstruction] as [Cedente.InstrucaoBancaria],
    t0.[Active] as [Cedente.Ativo],
    t0.[InputCharge] as [Tarifa.Entrada],
    t0.[OutputCharge] as [Tarifa.Baixa],
    t0.[SettlementCharge] as [Tarifa.Liquidacao]
  from [BankPortfolio] t0
    left join [Object] r1 on r1.[ID] = t0.[BankID]
    left join [Object] r2 on r2.[ID] = t0.[AccountID]
GO

create view [CCategoriaFinanceira] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[TypeCode] as [Tipo],
    t1.[IsAnalytical] as [IndicaAnalitica],
    t1.[ParentID] as [CategoriaSuperior.ID],
    r1.[Code] as [CategoriaSuperior.Codigo],
    r1.[Name] as [CategoriaSuperior.Nome],
    t1.[IndicadorDRE] as [IndicadorDRE],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [FinancialCategory] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[ParentID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CCategoriaTarefa] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TaskCategory] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CCentroCusto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[MainServiceID] as [Servico.ID],
    r1.[Code] as [Servico.Codigo],
    r1.[Name] as [Servico.Nome],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CostCenter] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[MainServiceID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CChamado] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Chamado] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CChequePagar] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[SellerID] as [Fornecedor.Empresa.ID],
    r1.[Code] as [Fornecedor.Empresa.Codigo],
    r1.[Name] as [Fornecedor.Empresa.Nome],
    r2.[FederalIdentity] as [Fornecedor.Empresa.CNPJ],
    t1.[SellerID] as [Fornecedor.Contato.ID],
    r1.[Code] as [Fornecedor.Contato.Codigo],
    r1.[Name] as [Fornecedor.Contato.Nome],
    r3.[FederalIdentity] as [Fornecedor.Contato.CPF],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[Payee] as [Favorecido],
    t1.[AgencyCode] as [Agencia],
    t1.[AccountCode] as [ContaCorrente],
    t1.[Number] as [Numero],
    t1.[CMC7] as [CMC7],
    t1.[BankID] as [Banco.ID],
    r7.[Code] as [Banco.Codigo],
    r7.[Name] as [Banco.Nome],
    t1.[IsCrossed] as [IndicaCruzado],
    r8.[ParentID] as [Categoria.ID],
    r9.[Code] as [Categoria.Codigo],
    r9.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r10.[Code] as [Subcategoria.Codigo],
    r10.[Name] as [Subcategoria.Nome],
    r8.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r11.[Code] as [RateioCentroCusto.Codigo],
    r11.[Name] as [RateioCentroCusto.Nome],
    t1.[AccountID] as [ContaAnalitica.ID],
    r12.[Code] as [ContaAnalitica.Codigo],
    r12.[Name] as [ContaAnalitica.Nome],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r13.[Code] as [MovimentacaoConta.Codigo],
    r13.[Date] as [MovimentacaoConta.Data],
    r13.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t1.[OriginID] as [Origem.ID],
    r14.[Code] as [Origem.Codigo],
    r14.[Name] as [Origem.Nome],
    cast(null as nvarchar(max)) as [Fornecedor.Contato.CNPJ],
    o.[ClassID] as [Classe.ID],
    r15.[Name] as [Classe.Nome],
    r15.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r16.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r16.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r17.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r18.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r18.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r19.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r20.[Name] as [UltimoAcompanhamento.Status.Nome],
    r20.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [APCheck] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[SellerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[SellerID]
    left join [Contact] r3 on r3.[ID] = t1.[SellerID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t1.[BankID]
    left join [FinancialCategory] r8 on r8.[ID] = t1.[FinancialCategoryID]
    left join [Object] r9 on r9.[ID] = r8.[ParentID]
    left join [Object] r10 on r10.[ID] = t1.[FinancialCategoryID]
    left join [Object] r11 on r11.[ID] = t1.[CostCenterSplittingID]
    left join [Object] r12 on r12.[ID] = t1.[AccountID]
    left join [AccountTransaction] r13 on r13.[ID] = t1.[AccountTransactionID]
    left join [Object] r14 on r14.[ID] = t1.[OriginID]
    left join [Class] r15 on r15.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r16 on r16.[ID] = ua.[OwningID]
    left join [User] r17 on r17.[ID] = ua.[OwningID]
    left join [Object] r18 on r18.[ID] = r17.[DepartmentID]
    left join [Object] r19 on r19.[ID] = ua.[FromID]
    left join [Status] r20 on r20.[ID] = ua.[StatusID]
GO

create view [CChequeReceber] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    r2.[FederalIdentity] as [Cliente.Empresa.CNPJ],
    t1.[CustomerID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r3.[FederalIdentity] as [Cliente.Contato.CPF],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[Payee] as [Favorecido],
    t1.[AgencyCode] as [Agencia],
    t1.[AccountCode] as [ContaCorrente],
    t1.[Number] as [Numero],
    t1.[CMC7] as [CMC7],
    cast(null as uniqueidentifier) as [Banco.ID],
    t1.[BankCode] as [Banco.Codigo],
    cast(null as nvarchar(max)) as [Banco.Nome],
    t1.[IsCrossed] as [IndicaCruzado],
    r7.[ParentID] as [Categoria.ID],
    r8.[Code] as [Categoria.Codigo],
    r8.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r9.[Code] as [Subcategoria.Codigo],
    r9.[Name] as [Subcategoria.Nome],
    r7.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r10.[Code] as [RateioCentroCusto.Codigo],
    r10.[Name] as [RateioCentroCusto.Nome],
    t1.[AccountID] as [ContaAnalitica.ID],
    r11.[Code] as [ContaAnalitica.Codigo],
    r11.[Name] as [ContaAnalitica.Nome],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r12.[Code] as [MovimentacaoConta.Codigo],
    r12.[Date] as [MovimentacaoConta.Data],
    r12.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t1.[OriginID] as [Origem.ID],
    r13.[Code] as [Origem.Codigo],
    r13.[Name] as [Origem.Nome],
    cast(null as nvarchar(max)) as [Cliente.Contato.CNPJ],
    o.[ClassID] as [Classe.ID],
    r14.[Name] as [Classe.Nome],
    r14.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r15.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r15.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r16.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r17.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r17.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r18.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r19.[Name] as [UltimoAcompanhamento.Status.Nome],
    r19.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ARCheck] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[CustomerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[CustomerID]
    left join [Contact] r3 on r3.[ID] = t1.[CustomerID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessUnitID]
    left join [FinancialCategory] r7 on r7.[ID] = t1.[FinancialCategoryID]
    left join [Object] r8 on r8.[ID] = r7.[ParentID]
    left join [Object] r9 on r9.[ID] = t1.[FinancialCategoryID]
    left join [Object] r10 on r10.[ID] = t1.[CostCenterSplittingID]
    left join [Object] r11 on r11.[ID] = t1.[AccountID]
    left join [AccountTransaction] r12 on r12.[ID] = t1.[AccountTransactionID]
    left join [Object] r13 on r13.[ID] = t1.[OriginID]
    left join [Class] r14 on r14.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r15 on r15.[ID] = ua.[OwningID]
    left join [User] r16 on r16.[ID] = ua.[OwningID]
    left join [Object] r17 on r17.[ID] = r16.[DepartmentID]
    left join [Object] r18 on r18.[ID] = ua.[FromID]
    left join [Status] r19 on r19.[ID] = ua.[StatusID]
GO

create view [CClasseStatus] as
select
    t0.[ID] as [ID],
    t0.[Name] as [Nome],
    t0.[Description] as [Descricao],
    cast(null as float) as [PrevisaoConclusao],
    t0.[MasterStatus] as [StatusMestre],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[ClassTypeID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo]
  from [Status] t0
    left join [Class] r1 on r1.[ID] = t0.[ClassTypeID]
GO

create view [CCodigoBarra] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Active] as [Ativo],
    t0.[SKUID] as [SKU.ID],
    r1.[ProductID] as [SKU.Produto.ID],
    r2.[Code] as [SKU.Produto.Codigo],
    r2.[Name] as [SKU.Produto.Nome],
    r1.[ProductVariantID] as [SKU.Variante.ID],
    r3.[Code] as [SKU.Variante.Codigo],
    r3.[Name] as [SKU.Variante.Nome],
    r1.[GridOfProductItemID] as [SKU.Posicao.ID],
    r4.[Code] as [SKU.Posicao.Codigo],
    r4.[Name] as [SKU.Posicao.Nome],
    t0.[TypeCode] as [Tipo]
  from [barcode] t0
    left join [SKU] r1 on r1.[ID] = t0.[SKUID]
    left join [Object] r2 on r2.[ID] = r1.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = r1.[ProductVariantID]
    left join [GridOfProductItem] r4 on r4.[ID] = r1.[GridOfProductItemID]
GO

create view [CCodigoFiscalOperacao] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo],
    t0.[GerarFinanceiro] as [GerarFinanceiro],
    t0.[TipoMovimentacao] as [TipoMovimentacao],
    t0.[CodigoRetornoDevolucao] as [CodigoRetornoDevolucao],
    t0.[CodigoRetornoSimbolico] as [CodigoRetornoSimbolico]
  from [TaxCodeOperation] t0
GO

create view [CColecao] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[Season] as [Temporada],
    t1.[StartedOn] as [Periodo.Inicio],
    t1.[FinishedOn] as [Periodo.Termino],
    t1.[AllowedToStore] as [CanalVenda.Loja],
    t1.[AllowedToFranchising] as [CanalVenda.Franquia],
    t1.[AllowedToB2C] as [CanalVenda.LojaVirtual],
    t1.[AllowedToSFA] as [CanalVenda.AFV],
    t1.[AllowedToB2B] as [CanalVenda.B2B],
    t1.[AllowedToCatalog] as [CanalVenda.Catalogo],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CollectionOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CColecaoProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[CollectionOfProductID] as [Colecao.ID],
    r2.[Code] as [Colecao.Codigo],
    r2.[Name] as [Colecao.Nome]
  from [ProductCollection] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[CollectionOfProductID]
GO

create view [CCombinacaoProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[ProductAssociationID] as [Combinado.ID],
    r2.[Code] as [Combinado.Codigo],
    r2.[Name] as [Combinado.Nome],
    r2.[PictureID] as [Combinado.Imagem.ID],
    cast(null as nvarchar(max)) as [Combinado.Imagem.Codigo],
    cast(null as nvarchar(max)) as [Combinado.Imagem.Nome],
    cast(null as nvarchar(max)) as [Combinado.Imagem.Url]
  from [ProductAssociation] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[ProductAssociationID]
GO

create view [CComissaoEspecial] as
select
    t0.[ID] as [ID],
    t0.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    t0.[SellerID] as [Representante.Empresa.ID],
    r2.[Code] as [Representante.Empresa.Codigo],
    r2.[Name] as [Representante.Empresa.Nome],
    t0.[Commission] as [Comissao],
    t0.[ManagerCommission] as [ComissaoGerente]
  from [CustomerSeller] t0
    left join [Object] r1 on r1.[ID] = t0.[CustomerID]
    left join [Object] r2 on r2.[ID] = t0.[SellerID]
GO

create view [CCompetencia] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Inicio] as [Inicio],
    t0.[Termino] as [Termino],
    t0.[Ativo] as [Ativo],
    cast(null as datetime) as [ModificadoEm]
  from [Period] t0
GO

create view [CComposicao] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CompositionOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CComposicaoCFOP] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[CodigoExterior] as [CodigoExterior],
    t0.[CodigoInterestadual] as [CodigoInterestadual],
    t0.[Ativo] as [Ativo],
    t0.[GrupoFiscalProduto.ID] as [GrupoFiscalProduto.ID],
    t0.[GrupoFiscalProduto.Codigo] as [GrupoFiscalProduto.Codigo],
    t0.[GrupoFiscalProduto.Nome] as [GrupoFiscalProduto.Nome],
    t0.[GrupoFiscalProduto.Descricao] as [GrupoFiscalProduto.Descricao],
    t0.[GrupoFiscalProduto.Ativo] as [GrupoFiscalProduto.Ativo],
    t0.[GrupoFiscalEmpresa.ID] as [GrupoFiscalEmpresa.ID],
    t0.[GrupoFiscalEmpresa.Codigo] as [GrupoFiscalEmpresa.Codigo],
    t0.[GrupoFiscalEmpresa.Nome] as [GrupoFiscalEmpresa.Nome],
    t0.[GrupoFiscalEmpresa.Descricao] as [GrupoFiscalEmpresa.Descricao],
    t0.[GrupoFiscalEmpresa.Ativo] as [GrupoFiscalEmpresa.Ativo],
    t0.[GrupoFiscalOperacao.ID] as [GrupoFiscalOperacao.ID],
    t0.[GrupoFiscalOperacao.Codigo] as [GrupoFiscalOperacao.Codigo],
    t0.[GrupoFiscalOperacao.Nome] as [GrupoFiscalOperacao.Nome],
    t0.[GrupoFiscalOperacao.Descricao] as [GrupoFiscalOperacao.Descricao],
    t0.[GrupoFiscalOperacao.Ativo] as [GrupoFiscalOperacao.Ativo],
    t0.[GrupoFiscalOperacao.GerarFinanceiro] as [GrupoFiscalOperacao.GerarFinanceiro],
    t0.[GrupoFiscalOperacao.TipoMovimentacao] as [GrupoFiscalOperacao.TipoMovimentacao]
  from [TaxCodeComposition] t0
GO

create view [CComposicaoImposto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[StartedDate] as [Vigencia.Inicio],
    t1.[FinishedDate] as [Vigencia.Termino],
    t1.[CriteriaTaxOperationID] as [Criterios.NaturezaOperacao.ID],
    r2.[TipoMovimentacao] as [Criterios.NaturezaOperacao.GrupoFiscalOperacao.TipoMovimentacao],
    r3.[Code] as [Criterios.NaturezaOperacao.Codigo],
    r3.[Name] as [Criterios.NaturezaOperacao.Nome],
    t1.[CriteriaBusinessUnitID] as [Criterios.Filial.Empresa.ID],
    r4.[Code] as [Criterios.Filial.Empresa.Codigo],
    r4.[Name] as [Criterios.Filial.Empresa.Nome],
    cast(null as uniqueidentifier) as [Criterios.CodigoFiscalOperacao.ID],
    t1.[CriteriaTaxCodeOperationCode] as [Criterios.CodigoFiscalOperacao.Codigo],
    cast(null as nvarchar(max)) as [Criterios.CodigoFiscalOperacao.Nome],
    t1.[CriteriaTaxGroupOfProductID] as [Criterios.GrupoFiscalProduto.ID],
    r5.[Codigo] as [Criterios.GrupoFiscalProduto.Codigo],
    r5.[Nome] as [Criterios.GrupoFiscalProduto.Nome],
    t1.[CriteriaTaxGroupOfPartnerID] as [Criterios.GrupoFiscalEmpresa.ID],
    r6.[Codigo] as [Criterios.GrupoFiscalEmpresa.Codigo],
    r6.[Nome] as [Criterios.GrupoFiscalEmpresa.Nome],
    t1.[CriteriaBusinessPartnerStateShortName] as [Criterios.EstadoEmpresa.Sigla],
    t1.[CriteriaBusinessUnitStateShortName] as [Criterios.EstadoFilial.Sigla],
    cast(null as uniqueidentifier) as [Criterios.OrigemTributo.ID],
    t1.[CriteriaTaxOriginCode] as [Criterios.OrigemTributo.Codigo],
    cast(null as nvarchar(max)) as [Criterios.OrigemTributo.Nome],
    t1.[CriteriaBusinessPartnerID] as [Criterios.Empresa.ID],
    r7.[Code] as [Criterios.Empresa.Codigo],
    r7.[Name] as [Criterios.Empresa.Nome],
    t1.[CriteriaProductID] as [Criterios.Produto.ID],
    r8.[Code] as [Criterios.Produto.Codigo],
    r8.[Name] as [Criterios.Produto.Nome],
    t1.[CriteriaTaxClassificationStartedCode] as [Criterios.FaixaNCM.De],
    t1.[CriteriaTaxClassificationFinishedCode] as [Criterios.FaixaNCM.Ate],
    t1.[CriteriaTaxCompositionGroupID] as [Criterios.GrupoComposicaoImposto.ID],
    r9.[Code] as [Criterios.GrupoComposicaoImposto.Codigo],
    r9.[Name] as [Criterios.GrupoComposicaoImposto.Nome],
    cast(null as uniqueidentifier) as [Alteracao.SituacaoTributaria.ID],
    t1.[ReplaceTaxSituationCode] as [Alteracao.SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Alteracao.SituacaoTributaria.Nome],
    cast(null as uniqueidentifier) as [Alteracao.CodigoFiscalOperacao.ID],
    t1.[ReplaceTaxCodeOperationCode] as [Alteracao.CodigoFiscalOperacao.Codigo],
    cast(null as nvarchar(max)) as [Alteracao.CodigoFiscalOperacao.Nome],
    cast(null as uniqueidentifier) as [Alteracao.SituacaoTributariaIBSCBS.ID],
    t1.[ReplaceTaxSituationIBSCBSCode] as [Alteracao.SituacaoTributariaIBSCBS.Codigo],
    cast(null as nvarchar(max)) as [Alteracao.SituacaoTributariaIBSCBS.Descricao],
    cast(null as uniqueidentifier) as [Alteracao.ClassificacaoTributariaIBSCBS.ID],
    t1.[ReplaceClassificationIBSCBSCode] as [Alteracao.ClassificacaoTributariaIBSCBS.Codigo],
    cast(null as nvarchar(max)) as [Alteracao.ClassificacaoTributariaIBSCBS.Descricao],
    o.[ClassID] as [Classe.ID],
    r10.[Name] as [Classe.Nome],
    r10.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r11.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r11.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r12.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r13.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r13.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r14.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r15.[Name] as [UltimoAcompanhamento.Status.Nome],
    r15.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TaxComposition] t1 on t1.[ID] = o.[ID]
    left join [TaxOperation] r1 on r1.[ID] = t1.[CriteriaTaxOperationID]
    left join [taxoperationtype] r2 on r2.[ID] = r1.[TaxOperationTypeID]
    left join [Object] r3 on r3.[ID] = t1.[CriteriaTaxOperationID]
    left join [Object] r4 on r4.[ID] = t1.[CriteriaBusinessUnitID]
    left join [taxgroupofproduct] r5 on r5.[ID] = t1.[CriteriaTaxGroupOfProductID]
    left join [taxgroupofpartner] r6 on r6.[ID] = t1.[CriteriaTaxGroupOfPartnerID]
    left join [Object] r7 on r7.[ID] = t1.[CriteriaBusinessPartnerID]
    left join [Object] r8 on r8.[ID] = t1.[CriteriaProductID]
    left join [Object] r9 on r9.[ID] = t1.[CriteriaTaxCompositionGroupID]
    left join [Class] r10 on r10.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r11 on r11.[ID] = ua.[OwningID]
    left join [User] r12 on r12.[ID] = ua.[OwningID]
    left join [Object] r13 on r13.[ID] = r12.[DepartmentID]
    left join [Object] r14 on r14.[ID] = ua.[FromID]
    left join [Status] r15 on r15.[ID] = ua.[StatusID]
GO

create view [CCondicaoPagamento] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[IsPreSale] as [IndicaPreVenda],
    t1.[StartsOn] as [InicioEm],
    t1.[FinishesOn] as [TerminoEm],
    t1.[MarketCode] as [Mercado],
    t1.[DiscountRate] as [PercentualDesconto],
    t1.[MinimumAllowed] as [ValorMinimo],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [PaymentTerm] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [COperacaoVendaCondicaoPagamentoPermitida] as
select
    t0.[ID] as [ID],
    t0.[SalePresetID] as [OperacaoVenda.ID],
    r1.[Code] as [OperacaoVenda.Codigo],
    r1.[Name] as [OperacaoVenda.Nome],
    t0.[PaymentTermID] as [CondicaoPagamento.ID],
    r2.[Code] as [CondicaoPagamento.Codigo],
    r2.[Name] as [CondicaoPagamento.Nome],
    t0.[DiscountRate] as [PercentualDesconto]
  from [SalePresetPaymentTermAllowed] t0
    left join [Object] r1 on r1.[ID] = t0.[SalePresetID]
    left join [Object] r2 on r2.[ID] = t0.[PaymentTermID]
GO

create view [CConsultaDinamica] as
select
    t0.[ID] as [ID],
    t0.[Titulo] as [Titulo],
    t0.[View] as [View],
    cast(null as nvarchar(max)) as [Codigo]
  from [ConsultaDinamica] t0
GO

create view [CContaContabil] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[ExternalKey] as [ChaveExterna],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[BankID] as [Banco.ID],
    r1.[Code] as [Banco.Codigo],
    r1.[Name] as [Banco.Nome],
    t1.[BankAgencyCode] as [Agencia.Codigo],
    t1.[BankAgencyName] as [Agencia.Nome],
    t1.[BankAccountCode] as [ContaCorrente],
    t1.[GroupCode] as [Grupo],
    t1.[TypeCode] as [Tipo],
    t1.[ParentID] as [ContaSuperior.ID],
    r2.[Code] as [ContaSuperior.Codigo],
    r2.[Name] as [ContaSuperior.Nome],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Account] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BankID]
    left join [Object] r2 on r2.[ID] = t1.[ParentID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CContato] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    t1.[Anniversary] as [CadastradoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[FullName] as [NomeCompleto],
    t1.[FederalIdentity] as [CPF],
    t1.[IsCompany] as [IndicaEmpresa],
    t1.[JobTitle] as [Cargo],
    t1.[SpousesName] as [Conjuge],
    t1.[Department] as [Departamento],
    t1.[Origin] as [OrigemCadastro],
    t1.[BirthDate] as [Nascimento],
    cast(null as int) as [EstadoCivil],
    cast(null as int) as [Funcao],
    cast(null as int) as [Genero],
    t1.[AssistantName] as [Assistente.Nome],
    t1.[AssistantAreaCode] as [Assistente.Telefone.DDD],
    t1.[AssistantPhone] as [Assistente.Telefone.Numero],
    t1.[ManagerName] as [Gerente.Nome],
    t1.[ManagerAreaCode] as [Gerente.Telefone.DDD],
    t1.[ManagerPhone] as [Gerente.Telefone.Numero],
    t1.[Email] as [Email],
    t1.[BusinessPartnerID] as [Empresa.ID],
    r1.[Code] as [Empresa.Codigo],
    r1.[Name] as [Empresa.Nome],
    r1.[Description] as [Empresa.Descricao],
    r2.[FullName] as [Empresa.RazaoSocial],
    r2.[FederalIdentity] as [Empresa.CNPJ],
    r2.[RegionalIdentity] as [Empresa.InscricaoEstadual],
    t1.[BillToID] as [EnderecoCobranca.ID],
    r3.[TypeCode] as [EnderecoCobranca.Tipo],
    r3.[Name] as [EnderecoCobranca.Nome],
    r3.[Line1] as [EnderecoCobranca.Linha1],
    r3.[Line2] as [EnderecoCobranca.Linha2],
    r3.[Line3] as [EnderecoCobranca.Linha3],
    r3.[Region] as [EnderecoCobranca.Bairro],
    r3.[PostalCode] as [EnderecoCobranca.CEP],
    r3.[City] as [EnderecoCobranca.Cidade.Nome],
    r3.[CityFederalCode] as [EnderecoCobranca.Cidade.CodigoIBGE],
    r3.[State] as [EnderecoCobranca.Estado.Nome],
    r3.[StateFederalCode] as [EnderecoCobranca.Estado.CodigoIBGE],
    r3.[Latitude] as [EnderecoCobranca.Latitude],
    r3.[Longitude] as [EnderecoCobranca.Longitude],
    r3.[Country] as [EnderecoCobranca.Pais],
    t1.[ShipToID] as [EnderecoEntrega.ID],
    r4.[TypeCode] as [EnderecoEntrega.Tipo],
    r4.[Name] as [EnderecoEntrega.Nome],
    r4.[Line1] as [EnderecoEntrega.Linha1],
    r4.[Line2] as [EnderecoEntrega.Linha2],
    r4.[Line3] as [EnderecoEntrega.Linha3],
    r4.[Region] as [EnderecoEntrega.Bairro],
    r4.[PostalCode] as [EnderecoEntrega.CEP],
    r4.[City] as [EnderecoEntrega.Cidade.Nome],
    r4.[CityFederalCode] as [EnderecoEntrega.Cidade.CodigoIBGE],
    r4.[State] as [EnderecoEntrega.Estado.Nome],
    r4.[StateFederalCode] as [EnderecoEntrega.Estado.CodigoIBGE],
    r4.[Latitude] as [EnderecoEntrega.Latitude],
    r4.[Longitude] as [EnderecoEntrega.Longitude],
    r4.[Country] as [EnderecoEntrega.Pais],
    t1.[DocumentIdentity] as [RG],
    t1.[IsCustomer] as [IndicaCliente],
    t1.[IsSupplier] as [IndicaFornecedor],
    t1.[IsSeller] as [IndicaVendedor],
    t1.[AreaCodeMobile] as [Telefones.Celular.DDD],
    t1.[MobilePhone] as [Telefones.Celular.Numero],
    t1.[AreaCode1] as [Telefones.Comercial.DDD],
    t1.[Telephone1] as [Telefones.Comercial.Numero],
    t1.[AreaCode3] as [Telefones.Outro.DDD],
    t1.[Telephone3] as [Telefones.Outro.Numero],
    t1.[AreaCode2] as [Telefones.Residencial.DDD],
    t1.[Telephone2] as [Telefones.Residencial.Numero],
    t1.[AreaCodeFax] as [Telefones.Fax.DDD],
    t1.[Fax] as [Telefones.Fax.Numero],
    t1.[WebSiteUrl] as [WebSite],
    t1.[IsCustomer] as [Cliente.Ativo],
    t2.[BusinessDeniedDate] as [Cliente.BloqueioComercial.BloqueadoEm],
    t2.[IsBusinessDenied] as [Cliente.BloqueioComercial.PossuiBloqueio],
    t2.[PackingDeniedDate] as [Cliente.BloqueioExpedicao.BloqueadoEm],
    t2.[IsPackingDenied] as [Cliente.BloqueioExpedicao.PossuiBloqueio],
    t2.[FinancialDeniedDate] as [Cliente.BloqueioFaturamento.BloqueadoEm],
    t2.[IsFinancialDenied] as [Cliente.BloqueioFaturamento.PossuiBloqueio],
    t2.[PaymentTermID] as [Cliente.CondicaoPagamento.ID],
    r5.[Code] as [Cliente.CondicaoPagamento.Codigo],
    r5.[Name] as [Cliente.CondicaoPagamento.Nome],
    t2.[BusinessUnitID] as [Cliente.Filial.ID],
    r6.[Code] as [Cliente.Filial.Codigo],
    r6.[Name] as [Cliente.Filial.Nome],
    t2.[UserName] as [Cliente.NomeUsuario],
    t2.[DiscountRate] as [Cliente.PercentualDesconto],
    t2.[DiscountRate1] as [Cliente.PercentualDesconto1],
    t2.[DiscountRate2] as [Cliente.PercentualDesconto2],
    t2.[DiscountRate3] as [Cliente.PercentualDesconto3],
    t2.[DiscountRate4] as [Cliente.PercentualDesconto4],
    t2.[NoCredit] as [Cliente.SemCredito],
    t2.[Password] as [Cliente.Senha],
    t2.[PriceTableID] as [Cliente.TabelaPreco.ID],
    r7.[Code] as [Cliente.TabelaPreco.Codigo],
    r7.[Name] as [Cliente.TabelaPreco.Nome],
    t2.[ShipperID] as [Cliente.Transportadora.ID],
    r8.[Code] as [Cliente.Transportadora.Codigo],
    r8.[Name] as [Cliente.Transportadora.Nome],
    t2.[CustomerTypeID] as [Cliente.TipoCliente.ID],
    r9.[Code] as [Cliente.TipoCliente.Codigo],
    r9.[Name] as [Cliente.TipoCliente.Nome],
    t2.[CreditLimit] as [Cliente.ValorLimiteCredito],
    t2.[SellerID] as [Cliente.Vendedor.ID],
    r10.[Code] as [Cliente.Vendedor.Codigo],
    r10.[Name] as [Cliente.Vendedor.Nome],
    t1.[IsSupplier] as [Fornecedor.Ativo],
    t3.[IsBusinessDenied] as [Fornecedor.BloqueioComercial.PossuiBloqueio],
    t3.[BusinessDeniedDate] as [Fornecedor.BloqueioComercial.BloqueadoEm],
    t1.[IsSeller] as [Vendedor.Ativo],
    t4.[BusinessUnitID] as [Vendedor.Filial.Empresa.ID],
    r11.[Code] as [Vendedor.Filial.Empresa.Codigo],
    r11.[Name] as [Vendedor.Filial.Empresa.Nome],
    r12.[StoreCode] as [Vendedor.Filial.CodigoLoja],
    t4.[CommissionRate] as [Vendedor.PercentualComissao],
    t4.[Password] as [Vendedor.Senha],
    t4.[HasManagerCredentials] as [Vendedor.PossuiAcessoGerencial],
    t4.[IsStoreCashier] as [Vendedor.IndicaCaixa],
    t4.[IsManager] as [Vendedor.IndicaGerente],
    o.[ClassID] as [Classe.ID],
    r13.[Name] as [Classe.Nome],
    r13.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r14.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r14.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r15.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r16.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r16.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r17.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r18.[Name] as [UltimoAcompanhamento.Status.Nome],
    r18.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Contact] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessPartnerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[BusinessPartnerID]
    left join [Address] r3 on r3.[ID] = t1.[BillToID]
    left join [Address] r4 on r4.[ID] = t1.[ShipToID]
    left join [Customer] t2 on t2.[ID] = o.[ID]
    left join [Object] r5 on r5.[ID] = t2.[PaymentTermID]
    left join [Object] r6 on r6.[ID] = t2.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t2.[PriceTableID]
    left join [Object] r8 on r8.[ID] = t2.[ShipperID]
    left join [Object] r9 on r9.[ID] = t2.[CustomerTypeID]
    left join [Object] r10 on r10.[ID] = t2.[SellerID]
    left join [Supplier] t3 on t3.[ID] = o.[ID]
    left join [Seller] t4 on t4.[ID] = o.[ID]
    left join [Object] r11 on r11.[ID] = t4.[BusinessUnitID]
    left join [BusinessUnit] r12 on r12.[ID] = t4.[BusinessUnitID]
    left join [Class] r13 on r13.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r14 on r14.[ID] = ua.[OwningID]
    left join [User] r15 on r15.[ID] = ua.[OwningID]
    left join [Object] r16 on r16.[ID] = r15.[DepartmentID]
    left join [Object] r17 on r17.[ID] = ua.[FromID]
    left join [Status] r18 on r18.[ID] = ua.[StatusID]
GO

create view [CContendoConsultaDinamica] as
select
    t0.[ID] as [ID],
    t0.[ConsultaDinamica.ID] as [ConsultaDinamica.ID],
    r1.[Titulo] as [ConsultaDinamica.Titulo],
    r1.[View] as [ConsultaDinamica.View],
    cast(null as uniqueidentifier) as [ConsultaDinamica.Rota.ID],
    r1.[Rota.Codigo] as [ConsultaDinamica.Rota.Codigo],
    t0.[Expressao] as [Expressao],
    t0.[OperadorComparativo] as [OperadorComparativo],
    t0.[Valor1] as [Valor1],
    t0.[Valor2] as [Valor2],
    cast(null as int) as [Sequencia]
  from [ContendoConsultaDinamica] t0
    left join [ConsultaDinamica] r1 on r1.[ID] = t0.[ConsultaDinamica.ID]
GO

create view [CDemanda] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Demanda] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CEmpresa] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[Category] as [Categoria],
    t1.[FederalIdentity] as [CNPJ],
    t1.[ContactID] as [ContatoPrincipal.ID],
    r1.[Code] as [ContatoPrincipal.Codigo],
    r1.[Name] as [ContatoPrincipal.Nome],
    t2.[InvoiceSerieNfceID] as [Filial.SerieNFCE.ID],
    r2.[Code] as [Filial.SerieNFCE.Codigo],
    r2.[Name] as [Filial.SerieNFCE.Nome],
    t2.[InvoiceSerieNfeID] as [Filial.SerieNFE.ID],
    r3.[Code] as [Filial.SerieNFE.Codigo],
    r3.[Name] as [Filial.SerieNFE.Nome],
    t2.[TaxOperationID] as [NaturezaOperacaoVenda.ID],
    r4.[Code] as [NaturezaOperacaoVenda.Codigo],
    r4.[Name] as [NaturezaOperacaoVenda.Nome],
    t1.[Email] as [Email],
    t1.[EmailFinanceiro] as [EmailFinanceiro],
    t1.[BillToID] as [EnderecoCobranca.ID],
    r5.[TypeCode] as [EnderecoCobranca.Tipo],
    r5.[Name] as [EnderecoCobranca.Nome],
    r5.[Line1] as [EnderecoCobranca.Linha1],
    r5.[Line2] as [EnderecoCobranca.Linha2],
    r5.[Line3] as [EnderecoCobranca.Linha3],
    r5.[Region] as [EnderecoCobranca.Bairro],
    r5.[PostalCode] as [EnderecoCobranca.CEP],
    r5.[City] as [EnderecoCobranca.Cidade.Nome],
    r5.[CityFederalCode] as [EnderecoCobranca.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoCobranca.Estado.Nome],
    r5.[State] as [EnderecoCobranca.Estado.Sigla],
    r5.[StateFederalCode] as [EnderecoCobranca.Estado.CodigoIBGE],
    r5.[Latitude] as [EnderecoCobranca.Latitude],
    r5.[Longitude] as [EnderecoCobranca.Longitude],
    r5.[Country] as [EnderecoCobranca.Pais],
    t1.[ShipToID] as [EnderecoEntrega.ID],
    r6.[TypeCode] as [EnderecoEntrega.Tipo],
    r6.[Name] as [EnderecoEntrega.Nome],
    r6.[Line1] as [EnderecoEntrega.Linha1],
    r6.[Line2] as [EnderecoEntrega.Linha2],
    r6.[Line3] as [EnderecoEntrega.Linha3],
    r6.[Region] as [EnderecoEntrega.Bairro],
    r6.[PostalCode] as [EnderecoEntrega.CEP],
    r6.[City] as [EnderecoEntrega.Cidade.Nome],
    r6.[CityFederalCode] as [EnderecoEntrega.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoEntrega.Estado.Nome],
    r6.[State] as [EnderecoEntrega.Estado.Sigla],
    r6.[StateFederalCode] as [EnderecoEntrega.Estado.CodigoIBGE],
    r6.[Latitude] as [EnderecoEntrega.Latitude],
    r6.[Longitude] as [EnderecoEntrega.Longitude],
    r6.[Country] as [EnderecoEntrega.Pais],
    t1.[RegionalIdentity] as [InscricaoEstadual],
    t1.[IsCustomer] as [IndicaCliente],
    t1.[IsBusinessUnit] as [IndicaFilial],
    t1.[IsSupplier] as [IndicaFornecedor],
    t1.[IsSeller] as [IndicaRepresentante],
    t1.[IsShipper] as [IndicaTransportadora],
    t1.[BrandID] as [Marca.ID],
    r7.[Code] as [Marca.Codigo],
    r7.[Name] as [Marca.Nome],
    cast(null as bit) as [IndicaMatriz],
    t1.[IsContact] as [IndicaContato],
    t1.[BackofficeID] as [Matriz.ID],
    r8.[Code] as [Matriz.Codigo],
    r8.[Name] as [Matriz.Nome],
    r8.[Active] as [Matriz.Ativo],
    t1.[NumberOfEmployeesCode] as [NumeroEmpregados],
    t1.[FullName] as [RazaoSocial],
    t1.[RevenueCode] as [ReceitaAnual],
    t1.[Sector] as [Setor],
    t1.[AreaCode1] as [Telefones.Telefone.DDD],
    t1.[Telephone1] as [Telefones.Telefone.Numero],
    t1.[AreaCode2] as [Telefones.Telefone2.DDD],
    t1.[Telephone2] as [Telefones.Telefone2.Numero],
    t1.[AreaCode3] as [Telefones.Telefone3.DDD],
    t1.[Telephone3] as [Telefones.Telefone3.Numero],
    t1.[AreaCodeFax] as [Telefones.Fax.DDD],
    t1.[Fax] as [Telefones.Fax.Numero],
    t1.[OwnershipCode] as [TipoPropriedade],
    t1.[WebSiteUrl] as [WebSite],
    t1.[TaxGroupOfPartnerID] as [Fisco.GrupoFiscalEmpresa.ID],
    r9.[Codigo] as [Fisco.GrupoFiscalEmpresa.Codigo],
    r9.[Nome] as [Fisco.GrupoFiscalEmpresa.Nome],
    t1.[TaxCompositionGroupID] as [Fisco.GrupoComposicaoImposto.ID],
    r10.[Code] as [Fisco.GrupoComposicaoImposto.Codigo],
    r10.[Name] as [Fisco.GrupoComposicaoImposto.Nome],
    t1.[Fisco.CRT] as [Fisco.CRT],
    t1.[IsCustomer] as [Cliente.Ativo],
    t3.[BusinessDeniedDate] as [Cliente.BloqueioComercial.BloqueadoEm],
    t3.[IsBusinessDenied] as [Cliente.BloqueioComercial.PossuiBloqueio],
    t3.[PackingDeniedDate] as [Cliente.BloqueioExpedicao.BloqueadoEm],
    t3.[IsPackingDenied] as [Cliente.BloqueioExpedicao.PossuiBloqueio],
    t3.[FinancialDeniedDate] as [Cliente.BloqueioFaturamento.BloqueadoEm],
    t3.[IsFinancialDenied] as [Cliente.BloqueioFaturamento.PossuiBloqueio],
    t3.[PaymentTermID] as [Cliente.CondicaoPagamento.ID],
    r11.[Code] as [Cliente.CondicaoPagamento.Codigo],
    r11.[Name] as [Cliente.CondicaoPagamento.Nome],
    t3.[UserName] as [Cliente.NomeUsuario],
    t3.[DiscountRate] as [Cliente.PercentualDesconto],
    t3.[DiscountRate1] as [Cliente.PercentualDesconto1],
    t3.[DiscountRate2] as [Cliente.PercentualDesconto2],
    t3.[DiscountRate3] as [Cliente.PercentualDesconto3],
    t3.[DiscountRate4] as [Cliente.PercentualDesconto4],
    t3.[NoCredit] as [Cliente.SemCredito],
    t3.[Password] as [Cliente.Senha],
    t3.[PriceTableID] as [Cliente.TabelaPreco.ID],
    r12.[Code] as [Cliente.TabelaPreco.Codigo],
    r12.[Name] as [Cliente.TabelaPreco.Nome],
    t3.[ShipperID] as [Cliente.Transportadora.ID],
    r13.[Code] as [Cliente.Transportadora.Codigo],
    r13.[Name] as [Cliente.Transportadora.Nome],
    t3.[CustomerTypeID] as [Cliente.TipoCliente.ID],
    r14.[Code] as [Cliente.TipoCliente.Codigo],
    r14.[Name] as [Cliente.TipoCliente.Nome],
    t3.[CreditLimit] as [Cliente.ValorLimiteCredito],
    cast(null as uniqueidentifier) as [Cliente.Representante.ID],
    cast(null as nvarchar(max)) as [Cliente.Representante.Codigo],
    cast(null as nvarchar(max)) as [Cliente.Representante.Nome],
    t1.[IsSupplier] as [Fornecedor.Ativo],
    t4.[IsBusinessDenied] as [Fornecedor.BloqueioComercial.PossuiBloqueio],
    t4.[BusinessDeniedDate] as [Fornecedor.BloqueioComercial.BloqueadoEm],
    t1.[IsSeller] as [Representante.Ativo],
    cast(null as uniqueidentifier) as [Representante.Gerente.ID],
    cast(null as nvarchar(max)) as [Representante.Gerente.Codigo],
    cast(null as nvarchar(max)) as [Representante.Gerente.Nome],
    t5.[CommissionRate] as [Representante.PercentualComissao],
    t5.[ManagerRate] as [Representante.PercentualComissaoGerente],
    t5.[Password] as [Representante.Senha],
    t1.[IsShipper] as [Transportadora.Ativa],
    t6.[UrlTracking] as [Transportadora.UrlTracking],
    t1.[IsBusinessUnit] as [Filial.Ativa],
    t2.[AllowNegativeStock] as [Filial.PermiteEstoqueNegativo],
    t2.[IsStore] as [Filial.IndicaLoja],
    t2.[IsAutonomousStore] as [Filial.IndicaLojaAutonoma],
    t2.[StoreCode] as [Filial.CodigoLoja],
    cast(null as int) as [Filial.NivelAvaliacao],
    t2.[SalePresetID] as [Filial.OperacaoVenda.ID],
    r15.[Code] as [Filial.OperacaoVenda.Codigo],
    r15.[Name] as [Filial.OperacaoVenda.Nome],
    t2.[SEFAZ.TokenID] as [SEFAZ.TokenID],
    t2.[SEFAZ.ChaveToken] as [SEFAZ.ChaveToken],
    t2.[SEFAZ.DadosCartaoUF] as [SEFAZ.DadosCartaoUF],
    t2.[SEFAZ.CPFContabil] as [SEFAZ.CPFContabil],
    t2.[SEFAZ.CNPJContabil] as [SEFAZ.CNPJContabil],
    t2.[Migrate.ChaveCliente] as [Filial.Migrate.ChaveCliente],
    t2.[Migrate.InfoAdicional] as [Filial.Migrate.InfoAdicional],
    t2.[Migrate.TipoAmbiente] as [Filial.Migrate.TipoAmbiente],
    t2.[Migrate.Ativo] as [Filial.Migrate.Ativo],
    cast(null as nvarchar(max)) as [Migrate.InfoAdicional],
    cast(null as nvarchar(max)) as [Migrate.ChaveCliente],
    cast(null as nvarchar(max)) as [Migrate.TipoAmbiente],
    cast(null as nvarchar(max)) as [Migrate.Ativo],
    cast(null as nvarchar(max)) as [estado.sigla],
    o.[ClassID] as [Classe.ID],
    r16.[Name] as [Classe.Nome],
    r16.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r17.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r17.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r18.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r19.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r19.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r20.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r21.[Name] as [UltimoAcompanhamento.Status.Nome],
    r21.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [BusinessPartner] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[ContactID]
    left join [BusinessUnit] t2 on t2.[ID] = o.[ID]
    left join [Object] r2 on r2.[ID] = t2.[InvoiceSerieNfceID]
    left join [Object] r3 on r3.[ID] = t2.[InvoiceSerieNfeID]
    left join [Object] r4 on r4.[ID] = t2.[TaxOperationID]
    left join [Address] r5 on r5.[ID] = t1.[BillToID]
    left join [Address] r6 on r6.[ID] = t1.[ShipToID]
    left join [Object] r7 on r7.[ID] = t1.[BrandID]
    left join [Object] r8 on r8.[ID] = t1.[BackofficeID]
    left join [taxgroupofpartner] r9 on r9.[ID] = t1.[TaxGroupOfPartnerID]
    left join [Object] r10 on r10.[ID] = t1.[TaxCompositionGroupID]
    left join [Customer] t3 on t3.[ID] = o.[ID]
    left join [Object] r11 on r11.[ID] = t3.[PaymentTermID]
    left join [Object] r12 on r12.[ID] = t3.[PriceTableID]
    left join [Object] r13 on r13.[ID] = t3.[ShipperID]
    left join [Object] r14 on r14.[ID] = t3.[CustomerTypeID]
    left join [Supplier] t4 on t4.[ID] = o.[ID]
    left join [Seller] t5 on t5.[ID] = o.[ID]
    left join [Shipper] t6 on t6.[ID] = o.[ID]
    left join [Object] r15 on r15.[ID] = t2.[SalePresetID]
    left join [Class] r16 on r16.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r17 on r17.[ID] = ua.[OwningID]
    left join [User] r18 on r18.[ID] = ua.[OwningID]
    left join [Object] r19 on r19.[ID] = r18.[DepartmentID]
    left join [Object] r20 on r20.[ID] = ua.[FromID]
    left join [Status] r21 on r21.[ID] = ua.[StatusID]
GO

create view [CEndereco] as
select
    t0.[ID] as [ID],
    t0.[TypeCode] as [Tipo],
    t0.[Name] as [Nome],
    t0.[Line1] as [Linha1],
    t0.[Line2] as [Linha2],
    t0.[Line3] as [Linha3],
    t0.[Region] as [Bairro],
    t0.[PostalCode] as [CEP],
    t0.[City] as [Cidade.Nome],
    t0.[CityFederalCode] as [Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [Estado.Nome],
    t0.[State] as [Estado.Sigla],
    t0.[StateFederalCode] as [Estado.CodigoIBGE],
    t0.[Latitude] as [Latitude],
    t0.[Longitude] as [Longitude],
    t0.[Country] as [Pais],
    t0.[ContactID] as [Contato.ID],
    t0.[BusinessPartnerID] as [Empresa.ID]
  from [Address] t0
GO

create view [CEntrada] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    r1.[Code] as [Destinatario.Empresa.Codigo],
    t1.[BusinessUnitDestinationID] as [Destinatario.Empresa.ID],
    r1.[Name] as [Destinatario.Empresa.Nome],
    r2.[FederalIdentity] as [Destinatario.Empresa.CNPJ],
    cast(null as nvarchar(max)) as [Destinatario.CodigoLoja],
    t1.[BusinessPartnerOriginID] as [Emitente.ID],
    r3.[Name] as [Emitente.Nome],
    r3.[Code] as [Emitente.Codigo],
    r4.[FederalIdentity] as [Emitente.CNPJ],
    t1.[ConsumerID] as [Consumidor.ID],
    r5.[Code] as [Consumidor.Codigo],
    r5.[Name] as [Consumidor.Nome],
    r6.[FederalIdentity] as [Consumidor.CPF],
    t1.[TaxOperationID] as [NaturezaOperacao.ID],
    r7.[Code] as [NaturezaOperacao.Codigo],
    r7.[Name] as [NaturezaOperacao.Nome],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r8.[Name] as [CondicaoPagamento.Nome],
    r8.[Code] as [CondicaoPagamento.Codigo],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r9.[Code] as [TabelaPreco.Codigo],
    r9.[Name] as [TabelaPreco.Nome],
    t1.[StatusMovimentacao] as [Status],
    t1.[IndicaTransferencia] as [IndicaTransferencia],
    t1.[Date] as [Emissao],
    t1.[BillToID] as [EnderecoCobranca.ID],
    r10.[TypeCode] as [EnderecoCobranca.Tipo],
    r10.[Name] as [EnderecoCobranca.Nome],
    r10.[Line1] as [EnderecoCobranca.Linha1],
    r10.[Line2] as [EnderecoCobranca.Linha2],
    r10.[Line3] as [EnderecoCobranca.Linha3],
    r10.[Region] as [EnderecoCobranca.Bairro],
    r10.[City] as [EnderecoCobranca.Cidade.Nome],
    r10.[CityFederalCode] as [EnderecoCobranca.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoCobranca.Estado.Nome],
    r10.[StateFederalCode] as [EnderecoCobranca.Estado.CodigoIBGE],
    r10.[PostalCode] as [EnderecoCobranca.Cep],
    r10.[Country] as [EnderecoCobranca.Pais],
    t1.[ShipToID] as [EnderecoEntrega.ID],
    r11.[TypeCode] as [EnderecoEntrega.Tipo],
    r11.[Name] as [EnderecoEntrega.Nome],
    r11.[Line1] as [EnderecoEntrega.Linha1],
    r11.[Line2] as [EnderecoEntrega.Linha2],
    r11.[Line3] as [EnderecoEntrega.Linha3],
    r11.[Region] as [EnderecoEntrega.Bairro],
    r11.[City] as [EnderecoEntrega.Cidade.Nome],
    r11.[CityFederalCode] as [EnderecoEntrega.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoEntrega.Estado.Nome],
    r11.[StateFederalCode] as [EnderecoEntrega.Estado.CodigoIBGE],
    r11.[PostalCode] as [EnderecoEntrega.Cep],
    r11.[Country] as [EnderecoEntrega.Pais],
    t1.[Notes] as [Notas],
    t1.[TotalQtty] as [Quantidade],
    t1.[DiscountRate] as [PercentualDesconto],
    t1.[Subtotal] as [ValorSubtotal],
    t1.[TotalCharges] as [ValorAcrescimo],
    t1.[TotalDiscount] as [ValorDesconto],
    t1.[Total] as [ValorTotal],
    t1.[InvoiceCode] as [SugestaoNotaFiscal.Codigo],
    t1.[InvoiceSerieCode] as [SugestaoNotaFiscal.CodigoSerie],
    t1.[InvoiceSerieModelNumber] as [SugestaoNotaFiscal.NumeroModeloFiscal],
    t1.[InvoiceeDocKey] as [SugestaoNotaFiscal.ChaveAcesso],
    t1.[FreightTypeCode] as [SugestaoNotaFiscal.TipoFrete],
    t1.[VolumeBrand] as [SugestaoNotaFiscal.Volume.Marca],
    t1.[VolumeQuantity] as [SugestaoNotaFiscal.Volume.Quantidade],
    t1.[VolumeKind] as [SugestaoNotaFiscal.Volume.Tipo],
    t1.[GrossWeight] as [SugestaoNotaFiscal.Peso.Bruto],
    t1.[NetWeight] as [SugestaoNotaFiscal.Peso.Liquido],
    t1.[ShipperID] as [SugestaoNotaFiscal.Transportadora.Empresa.ID],
    r12.[Code] as [SugestaoNotaFiscal.Transportadora.Empresa.Codigo],
    r12.[Name] as [SugestaoNotaFiscal.Transportadora.Empresa.Nome],
    r13.[FederalIdentity] as [SugestaoNotaFiscal.Transportadora.Empresa.CNPJ],
    t1.[Responsavel] as [Responsavel],
    t1.[StockIOID] as [Romaneio.id],
    r14.[Code] as [Romaneio.Codigo],
    t1.[InvoiceID] as [NotaFiscal.ID],
    r15.[Code] as [NotaFiscal.Codigo],
    r16.[InvoiceSerieCode] as [NotaFiscal.Serie.Codigo],
    cast(null as nvarchar(max)) as [NotaFiscal.Serie.Especie.NumeroModeloFiscal],
    r16.[eDocKey] as [NotaFiscal.Sefaz.Chave],
    t1.[SaleInvoiceCode] as [SaidaReferenciada.Codigo],
    cast(null as nvarchar(max)) as [SaidaReferenciada.Serie.Codigo],
    t1.[IndicaDevolucao] as [IndicaDevolucao],
    t1.[IndicaFinanceiro] as [IndicaFinanceiro],
    t1.[MovementTypeID] as [TipoEntradaSaida.ID],
    r17.[Code] as [TipoEntradaSaida.Codigo],
    r17.[Name] as [TipoEntradaSaida.Nome],
    o.[Name] as [Nome],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    cast(null as nvarchar(max)) as [NotaFiscal.Chave],
    cast(null as nvarchar(max)) as [FilialDestino.Empresa.Codigo],
    cast(null as nvarchar(max)) as [FilialDestino.Empresa.Nome],
    cast(null as nvarchar(max)) as [FilialDestino.Empresa.CNPJ],
    o.[Description] as [Descricao],
    o.[ClassID] as [Classe.ID],
    r18.[Name] as [Classe.Nome],
    r18.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r19.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r19.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r20.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r21.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r21.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r22.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r23.[Name] as [UltimoAcompanhamento.Status.Nome],
    r23.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [PurchaseInvoice] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessUnitDestinationID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[BusinessUnitDestinationID]
    left join [Object] r3 on r3.[ID] = t1.[BusinessPartnerOriginID]
    left join [BusinessPartner] r4 on r4.[ID] = t1.[BusinessPartnerOriginID]
    left join [Object] r5 on r5.[ID] = t1.[ConsumerID]
    left join [Contact] r6 on r6.[ID] = t1.[ConsumerID]
    left join [Object] r7 on r7.[ID] = t1.[TaxOperationID]
    left join [Object] r8 on r8.[ID] = t1.[PaymentTermID]
    left join [Object] r9 on r9.[ID] = t1.[PriceTableID]
    left join [Address] r10 on r10.[ID] = t1.[BillToID]
    left join [Address] r11 on r11.[ID] = t1.[ShipToID]
    left join [Object] r12 on r12.[ID] = t1.[ShipperID]
    left join [BusinessPartner] r13 on r13.[ID] = t1.[ShipperID]
    left join [Object] r14 on r14.[ID] = t1.[StockIOID]
    left join [Object] r15 on r15.[ID] = t1.[InvoiceID]
    left join [Invoice] r16 on r16.[ID] = t1.[InvoiceID]
    left join [Object] r17 on r17.[ID] = t1.[MovementTypeID]
    left join [Class] r18 on r18.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r19 on r19.[ID] = ua.[OwningID]
    left join [User] r20 on r20.[ID] = ua.[OwningID]
    left join [Object] r21 on r21.[ID] = r20.[DepartmentID]
    left join [Object] r22 on r22.[ID] = ua.[FromID]
    left join [Status] r23 on r23.[ID] = ua.[StatusID]
GO

create view [CEstado] as
select
    t0.[ID] as [ID],
    cast(null as nvarchar(max)) as [Nome],
    cast(null as nvarchar(max)) as [Sigla],
    cast(null as nvarchar(max)) as [CodigoIBGE],
    t0.[AreaID] as [Regiao.ID],
    r1.[Name] as [Regiao.Nome]
  from [State] t0
    left join [Object] r1 on r1.[ID] = t0.[AreaID]
GO

create view [CEstoque] as
select
    t0.[ID] as [ID],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    t0.[ProductID] as [Produto.ID],
    r2.[Code] as [Produto.Codigo],
    r2.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r3.[Code] as [Variante.Codigo],
    r3.[Name] as [Variante.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[LastIn] as [UltimaEntrada.Emissao],
    t0.[LastOut] as [UltimaSaida.Emissao],
    r4.[StoreCode] as [Filial.CodigoLoja],
    r5.[FederalIdentity] as [Filial.Empresa.CNPJ],
    r6.[TypeOfProductID] as [Produto.Tipo.ID],
    r7.[Code] as [Produto.Tipo.Codigo],
    r7.[Name] as [Produto.Tipo.Nome],
    r6.[CollectionOfProductID] as [Produto.Colecao.ID],
    r8.[Code] as [Produto.Colecao.Codigo],
    r8.[Name] as [Produto.Colecao.Nome],
    r6.[MainGroupOfProductID] as [Produto.Grupo.ID],
    r9.[Code] as [Produto.Grupo.Codigo],
    r9.[Name] as [Produto.Grupo.Nome],
    r6.[SubgroupOfProductID] as [Produto.Subgrupo.ID],
    r10.[Code] as [Produto.Subgrupo.Codigo],
    r10.[Name] as [Produto.Subgrupo.Nome],
    r6.[LineOfProductID] as [Produto.Linha.ID],
    r11.[Code] as [Produto.Linha.Codigo],
    r11.[Name] as [Produto.Linha.Nome],
    r6.[BrandID] as [Produto.Marca.ID],
    r12.[Code] as [Produto.Marca.Codigo],
    r12.[Name] as [Produto.Marca.Nome],
    r6.[GridOfProductID] as [Produto.Grade.ID],
    r13.[Code] as [Produto.Grade.Codigo],
    r13.[Name] as [Produto.Grade.Nome]
  from [Stock] t0
    left join [Object] r1 on r1.[ID] = t0.[BusinessUnitID]
    left join [Object] r2 on r2.[ID] = t0.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = t0.[ProductVariantID]
    left join [BusinessUnit] r4 on r4.[ID] = t0.[BusinessUnitID]
    left join [BusinessPartner] r5 on r5.[ID] = t0.[BusinessUnitID]
    left join [Product] r6 on r6.[ID] = t0.[ProductID]
    left join [Object] r7 on r7.[ID] = r6.[TypeOfProductID]
    left join [Object] r8 on r8.[ID] = r6.[CollectionOfProductID]
    left join [Object] r9 on r9.[ID] = r6.[MainGroupOfProductID]
    left join [Object] r10 on r10.[ID] = r6.[SubgroupOfProductID]
    left join [Object] r11 on r11.[ID] = r6.[LineOfProductID]
    left join [Object] r12 on r12.[ID] = r6.[BrandID]
    left join [Object] r13 on r13.[ID] = r6.[GridOfProductID]
GO

create view [CEventoServicoAssincrono] as
select
    t0.[ID] as [ID],
    t0.[AsyncServiceID] as [ServicoAssincrono.ID],
    r1.[Code] as [ServicoAssincrono.Codigo],
    r1.[Name] as [ServicoAssincrono.Nome],
    t0.[CreatedOn] as [CriadoEm],
    t0.[Exception] as [Excecao],
    t0.[Message] as [Mensagem],
    t0.[StatusCode] as [Status],
    t0.[Startedon] as [InicioEm],
    t0.[FinishedOn] as [TerminoEm],
    t0.[ProcessedRecords] as [RegistrosProcessados],
    t0.[UnprocessedRecords] as [RegistrosNaoProcessados]
  from [AsyncServiceEvent] t0
    left join [AsyncService] r1 on r1.[ID] = t0.[AsyncServiceID]
GO

create view [CEventoServicoIntegracao] as
select
    t0.[ID] as [ID],
    t0.[IntegrationServiceId] as [ServicoIntegracao.ID],
    r1.[Code] as [ServicoIntegracao.Codigo],
    r1.[Name] as [ServicoIntegracao.Nome],
    t0.[CreatedOn] as [CriadoEm],
    t0.[Exception] as [Excecao],
    t0.[Message] as [Mensagem],
    t0.[StatusCode] as [Status],
    t0.[Startedon] as [InicioEm],
    t0.[FinishedOn] as [TerminoEm],
    t0.[ProcessedRecords] as [RegistrosProcessados],
    t0.[UnprocessedRecords] as [RegistrosNaoProcessados],
    t0.[QueuedRecords] as [RegistrosPendentes]
  from [IntegrationServiceEvent] t0
    left join [IntegrationService] r1 on r1.[ID] = t0.[IntegrationServiceId]
GO

create view [CExpressaoConsultaDinamica] as
select
    t0.[ID] as [ID],
    t0.[ConsultaDinamica.ID] as [ConsultaDinamica.ID],
    r1.[Titulo] as [ConsultaDinamica.Titulo],
    r1.[View] as [ConsultaDinamica.View],
    cast(null as uniqueidentifier) as [ConsultaDinamica.Rota.ID],
    r1.[Rota.Codigo] as [ConsultaDinamica.Rota.Codigo],
    t0.[Rotulo] as [Rotulo],
    t0.[Expressao] as [Valor],
    t0.[Tipo] as [Tipo],
    t0.[Sequencia] as [Sequencia]
  from [ExpressaoConsultaDinamica] t0
    left join [ConsultaDinamica] r1 on r1.[ID] = t0.[ConsultaDinamica.ID]
GO

create view [CFabricacao] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[SupplierID] as [Fornecedor.Empresa.ID],
    r2.[Code] as [Fornecedor.Empresa.Codigo],
    r2.[Name] as [Fornecedor.Empresa.Nome],
    t0.[Code] as [ReferenciaFabricante]
  from [ProductManufacturer] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[SupplierID]
GO

create view [CFaturaPagar] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    t1.[SupplierID] as [Fornecedor.Empresa.ID],
    r1.[Code] as [Fornecedor.Empresa.Codigo],
    r1.[Name] as [Fornecedor.Empresa.Nome],
    r2.[FederalIdentity] as [Fornecedor.Empresa.CNPJ],
    t1.[SupplierID] as [Fornecedor.Contato.ID],
    r1.[Code] as [Fornecedor.Contato.Codigo],
    r1.[Name] as [Fornecedor.Contato.Nome],
    r3.[FederalIdentity] as [Fornecedor.Contato.CPF],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[IndexID] as [Indice.ID],
    r7.[Code] as [Indice.Codigo],
    r7.[Name] as [Indice.Nome],
    t1.[InterestOnArrears] as [JurosMoraDia],
    t1.[Fine] as [MultaPorAtraso],
    t1.[BillCount] as [NumeroParcelas],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    cast(null as nvarchar(max)) as [Fatura.ID],
    cast(null as nvarchar(max)) as [Origem.Codigo],
    cast(null as nvarchar(max)) as [Origem.Nome],
    cast(null as nvarchar(max)) as [IndiceMonetario.ID],
    cast(null as nvarchar(max)) as [IndiceMonetario.Codigo],
    cast(null as nvarchar(max)) as [IndiceMonetario.Nome],
    o.[ClassID] as [Classe.ID],
    r8.[Name] as [Classe.Nome],
    r8.[Title] as [Classe.Titulo],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r9.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r9.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r10.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r11.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r11.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r12.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r13.[Name] as [UltimoAcompanhamento.Status.Nome],
    r13.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [APInvoice] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[SupplierID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[SupplierID]
    left join [Contact] r3 on r3.[ID] = t1.[SupplierID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t1.[IndexID]
    left join [Class] r8 on r8.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r9 on r9.[ID] = ua.[OwningID]
    left join [User] r10 on r10.[ID] = ua.[OwningID]
    left join [Object] r11 on r11.[ID] = r10.[DepartmentID]
    left join [Object] r12 on r12.[ID] = ua.[FromID]
    left join [Status] r13 on r13.[ID] = ua.[StatusID]
GO

create view [CFaturaReceber] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    t1.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    r2.[FederalIdentity] as [Cliente.Empresa.CNPJ],
    t1.[CustomerID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r3.[FederalIdentity] as [Cliente.Contato.CPF],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[DateOfIssue] as [Emissao],
    t1.[IndexID] as [Indice.ID],
    r7.[Code] as [Indice.Codigo],
    r7.[Name] as [Indice.Nome],
    t1.[InterestOnArrears] as [JurosMoraDia],
    t1.[Fine] as [MultaPorAtraso],
    t1.[BillCount] as [NumeroParcelas],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    cast(null as nvarchar(max)) as [Fatura.ID],
    cast(null as nvarchar(max)) as [Origem.Codigo],
    cast(null as nvarchar(max)) as [Origem.Nome],
    cast(null as nvarchar(max)) as [IndiceMonetario.ID],
    cast(null as nvarchar(max)) as [IndiceMonetario.Codigo],
    cast(null as nvarchar(max)) as [IndiceMonetario.Nome],
    o.[ClassID] as [Classe.ID],
    r8.[Name] as [Classe.Nome],
    r8.[Title] as [Classe.Titulo],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r9.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r9.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r10.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r11.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r11.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r12.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r13.[Name] as [UltimoAcompanhamento.Status.Nome],
    r13.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ARInvoice] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[CustomerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[CustomerID]
    left join [Contact] r3 on r3.[ID] = t1.[CustomerID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t1.[IndexID]
    left join [Class] r8 on r8.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r9 on r9.[ID] = ua.[OwningID]
    left join [User] r10 on r10.[ID] = ua.[OwningID]
    left join [Object] r11 on r11.[ID] = r10.[DepartmentID]
    left join [Object] r12 on r12.[ID] = ua.[FromID]
    left join [Status] r13 on r13.[ID] = ua.[StatusID]
GO

create view [CFeedbackConsumidor] as
select
    t0.[ID] as [ID],
    t0.[CustomerID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r2.[FederalIdentity] as [Cliente.Contato.CPF],
    cast(null as int) as [Cliente.NivelAvaliacao],
    t0.[SellerID] as [Vendedor.Contato.ID],
    r3.[Code] as [Vendedor.Contato.Codigo],
    r3.[Name] as [Vendedor.Contato.Nome],
    r4.[FederalIdentity] as [Vendedor.Contato.CPF],
    cast(null as int) as [Vendedor.NivelAvaliacao],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r5.[Code] as [Filial.Empresa.Codigo],
    r5.[Name] as [Filial.Empresa.Nome],
    r6.[FederalIdentity] as [Filial.Empresa.CNPJ],
    cast(null as int) as [Filial.NivelAvaliacao],
    t0.[CRMCampaignID] as [CampanhaCRM.ID],
    r7.[Code] as [CampanhaCRM.Codigo],
    r7.[Name] as [CampanhaCRM.Nome],
    r7.[Rate] as [CampanhaCRM.NivelAvaliacao],
    t0.[ProductID] as [Produto.ID],
    r8.[Code] as [Produto.Codigo],
    r8.[Name] as [Produto.Nome],
    r8.[Rate] as [Produto.NivelAvaliacao],
    t0.[Comment] as [Comentario],
    t0.[CreatedOn] as [CriadoEm]
  from [ConsumerFeedback] t0
    left join [Object] r1 on r1.[ID] = t0.[CustomerID]
    left join [Contact] r2 on r2.[ID] = t0.[CustomerID]
    left join [Object] r3 on r3.[ID] = t0.[SellerID]
    left join [Contact] r4 on r4.[ID] = t0.[SellerID]
    left join [Object] r5 on r5.[ID] = t0.[BusinessUnitID]
    left join [BusinessPartner] r6 on r6.[ID] = t0.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = t0.[CRMCampaignID]
    left join [Object] r8 on r8.[ID] = t0.[ProductID]
GO

create view [CGrade] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[GridOfProductTypeID] as [Tipo.ID],
    r1.[Code] as [Tipo.Codigo],
    r1.[Name] as [Tipo.Nome],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [GridOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[GridOfProductTypeID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CGrupo] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [GroupOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CGrupoComposicaoImposto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    cast(null as nvarchar(max)) as [criterios.grupocomposicaoimposto.ID],
    cast(null as nvarchar(max)) as [fisco.grupocomposicaoimposto.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TaxCompositionGroup] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CGrupoFiscalEmpresa] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo]
  from [taxgroupofpartner] t0
GO

create view [CGrupoFiscalOperacao] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo],
    t0.[GerarFinanceiro] as [GerarFinanceiro],
    t0.[TipoMovimentacao] as [TipoMovimentacao],
    t0.[IndicadorOperacao] as [IndicadorOperacao]
  from [taxoperationtype] t0
GO

create view [CGrupoFiscalProduto] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo]
  from [taxgroupofproduct] t0
GO

create view [CGrupoFiscalProdutoFilial] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[TaxGroupOfProductID] as [GrupoFiscalProduto.ID],
    r2.[Codigo] as [GrupoFiscalProduto.Codigo],
    r2.[Nome] as [GrupoFiscalProduto.Nome],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r3.[Code] as [Filial.Empresa.Codigo],
    r3.[Name] as [Filial.Empresa.Nome],
    r4.[StoreCode] as [Filial.CodigoLoja]
  from [TaxGroupOfProductBusinessUnit] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [taxgroupofproduct] r2 on r2.[ID] = t0.[TaxGroupOfProductID]
    left join [Object] r3 on r3.[ID] = t0.[BusinessUnitID]
    left join [BusinessUnit] r4 on r4.[ID] = t0.[BusinessUnitID]
GO

create view [CGrupoProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[GroupOfProductID] as [Grupo.ID],
    r2.[Code] as [Grupo.Codigo],
    r2.[Name] as [Grupo.Nome]
  from [ProductGroup] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[GroupOfProductID]
GO

create view [CGrupoUsuario] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[PictureID] as [Imagem.ID],
    r1.[Url] as [Imagem.Url],
    t1.[LeaderID] as [Lider.ID],
    r2.[Code] as [Lider.Codigo],
    r2.[Name] as [Lider.Nome],
    t1.[CostCenterID] as [CentroCusto.ID],
    r3.[Code] as [CentroCusto.Codigo],
    r3.[Name] as [CentroCusto.Nome],
    t1.[Email] as [Email],
    o.[ClassID] as [Classe.ID],
    r4.[Name] as [Classe.Nome],
    r4.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r6.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r7.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r7.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r8.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r9.[Name] as [UltimoAcompanhamento.Status.Nome],
    r9.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Group] t1 on t1.[ID] = o.[ID]
    left join [File] r1 on r1.[ID] = o.[PictureID]
    left join [Object] r2 on r2.[ID] = t1.[LeaderID]
    left join [Object] r3 on r3.[ID] = t1.[CostCenterID]
    left join [Class] r4 on r4.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r5 on r5.[ID] = ua.[OwningID]
    left join [User] r6 on r6.[ID] = ua.[OwningID]
    left join [Object] r7 on r7.[ID] = r6.[DepartmentID]
    left join [Object] r8 on r8.[ID] = ua.[FromID]
    left join [Status] r9 on r9.[ID] = ua.[StatusID]
GO

create view [CImposto] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo],
    t0.[AliquotaPadrao] as [AliquotaPadrao],
    t0.[AliquotaFixa] as [AliquotaFixa],
    t0.[Incidencia] as [Incidencia],
    t0.[TributarNaEntrada] as [TributarNaEntrada],
    t0.[TributarNaSaida] as [TributarNaSaida],
    t0.[TributarNaLoja] as [TributarNaLoja],
    t0.[AgregarAposDescontos] as [AgregarAposDescontos],
    t0.[AgregarAposEncargos] as [AgregarAposEncargos],
    t0.[ValorMinimoArrecadacao] as [ValorMinimoArrecadacao]
  from [tax] t0
GO

create view [CImpostoItemNotaFiscal] as
select
    t0.[ID] as [ID],
    t0.[InvoiceItemID] as [Item.ID],
    t0.[TaxSituationCode] as [SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [SituacaoTributaria.Nome],
    cast(null as uniqueidentifier) as [SituacaoTributaria.ID],
    t0.[Rate] as [Aliquota],
    t0.[AmountBase] as [BaseCalculo],
    t0.[RateBase] as [AliquotaBase],
    t0.[RateReduction] as [PercentualReducaoAliquota],
    t0.[Amount] as [Valor],
    t0.[TaxID] as [Imposto.ID],
    r1.[Codigo] as [Imposto.Codigo],
    r1.[Nome] as [Imposto.Nome],
    t0.[IncidenceCode] as [Incidencia],
    t0.[AddAfterDiscounts] as [AgregarAposDescontos],
    t0.[AddAfterCharges] as [AgregarAposEncargos]
  from [InvoiceTax] t0
    left join [tax] r1 on r1.[ID] = t0.[TaxID]
GO

create view [CIndiceMonetario] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Index] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CINVENTARIO] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    r2.[FederalIdentity] as [Filial.Empresa.CNPJ],
    t1.[TotalQtty] as [Quantidade],
    t1.[Date] as [Emissao],
    t1.[AllProducts] as [IndicaTodosProdutos],
    t1.[IsAdjusted] as [IndicaAjustado],
    t1.[Checked] as [IndicaEncerrado],
    t1.[DateofAdjustment] as [AjustadoEm],
    t1.[StockAdjustInID] as [RomaneioAjusteEntrada.ID],
    r3.[Code] as [RomaneioAjusteEntrada.Codigo],
    r3.[Name] as [RomaneioAjusteEntrada.Nome],
    t1.[StockAdjustOutID] as [RomaneioAjusteSaida.ID],
    r4.[Code] as [RomaneioAjusteSaida.Codigo],
    r4.[Name] as [RomaneioAjusteSaida.Nome],
    t1.[LocalName] as [Local],
    t1.[DepartmentName] as [Departamento],
    t1.[ResponsibleName] as [Responsavel],
    r5.[StoreCode] as [Filial.CodigoLoja],
    o.[ClassID] as [Classe.ID],
    r6.[Name] as [Classe.Nome],
    r6.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r7.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r7.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r8.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r9.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r9.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r10.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r11.[Name] as [UltimoAcompanhamento.Status.Nome],
    r11.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Inventory] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[BusinessUnitID]
    left join [Object] r3 on r3.[ID] = t1.[StockAdjustInID]
    left join [Object] r4 on r4.[ID] = t1.[StockAdjustOutID]
    left join [BusinessUnit] r5 on r5.[ID] = t1.[BusinessUnitID]
    left join [Class] r6 on r6.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r7 on r7.[ID] = ua.[OwningID]
    left join [User] r8 on r8.[ID] = ua.[OwningID]
    left join [Object] r9 on r9.[ID] = r8.[DepartmentID]
    left join [Object] r10 on r10.[ID] = ua.[FromID]
    left join [Status] r11 on r11.[ID] = ua.[StatusID]
GO

create view [CItemAjusteInventario] as
select
    t0.[ID] as [ID],
    t0.[Inventario.ID] as [Inventario.ID],
    r1.[Code] as [Inventario.Codigo],
    r1.[Name] as [Inventario.Nome],
    r2.[BusinessUnitID] as [Inventario.Filial.Empresa.ID],
    r3.[Code] as [Inventario.Filial.Empresa.Codigo],
    r3.[Name] as [Inventario.Filial.Empresa.Nome],
    r4.[FederalIdentity] as [Inventario.Filial.Empresa.CNPJ],
    r5.[StoreCode] as [Inventario.Filial.CodigoLoja],
    r2.[Date] as [Inventario.Emissao],
    t0.[Produto.ID] as [Produto.ID],
    r6.[Code] as [Produto.Codigo],
    r6.[Name] as [Produto.Nome],
    r6.[Rate] as [Produto.NivelAvaliacao],
    t0.[Variante.ID] as [Variante.ID],
    r7.[Code] as [Variante.Codigo],
    r7.[Name] as [Variante.Nome],
    t0.[Quantidades.Contagem] as [Quantidades.Contagem],
    t0.[Quantidades.EstoqueNaData] as [Quantidades.EstoqueNaData],
    t0.[Quantidades.Ajuste] as [Quantidades.Ajuste]
  from [ItemAjusteInventario] t0
    left join [Object] r1 on r1.[ID] = t0.[Inventario.ID]
    left join [Inventory] r2 on r2.[ID] = t0.[Inventario.ID]
    left join [Object] r3 on r3.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[BusinessUnitID]
    left join [BusinessUnit] r5 on r5.[ID] = r2.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = t0.[Produto.ID]
    left join [ProductVariant] r7 on r7.[ID] = t0.[Variante.ID]
GO

create view [CItemComposicaoImposto] as
select
    t0.[ID] as [ID],
    t0.[TaxCompositionID] as [ComposicaoImposto.ID],
    r1.[Code] as [ComposicaoImposto.Codigo],
    r1.[Name] as [ComposicaoImposto.Nome],
    t0.[TaxID] as [Imposto.ID],
    r2.[Codigo] as [Imposto.Codigo],
    r2.[Nome] as [Imposto.Nome],
    cast(null as uniqueidentifier) as [SituacaoTributaria.ID],
    t0.[TaxSituationCode] as [SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [SituacaoTributaria.Nome],
    t0.[BaseReduction] as [PercentualReducaoBase],
    t0.[CodigoBeneficiario] as [CodigoBeneficiario],
    t0.[Rate] as [Aliquota],
    t0.[LegalNotes] as [TextoLegal],
    t0.[IncidenceCode] as [Incidencia],
    t0.[AddAfterDiscounts] as [AgregarAposDescontos],
    t0.[AddAfterCharges] as [AgregarAposEncargos],
    t0.[RateReduction] as [PercentualReducaoAliquota]
  from [TaxCompositionItem] t0
    left join [Object] r1 on r1.[ID] = t0.[TaxCompositionID]
    left join [tax] r2 on r2.[ID] = t0.[TaxID]
GO

create view [CItemConferenciaPedidoAbastecimento] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    r1.[PictureID] as [Produto.Imagem.ID],
    r2.[Url] as [Produto.Imagem.Url],
    t0.[SupplyOrderID] as [PedidoAbastecimento.ID],
    r3.[Code] as [PedidoAbastecimento.Codigo],
    r3.[Name] as [PedidoAbastecimento.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[CancelledQtty] as [QuantidadeCancelada],
    t0.[OriginalQtty] as [QuantidadeOriginal],
    t0.[IsChecked] as [Conferido],
    t0.[CheckedOn] as [DataConferido],
    cast(null as int) as [Sequencia]
  from [SupplyOrderCheckItem] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [File] r2 on r2.[ID] = r1.[PictureID]
    left join [Object] r3 on r3.[ID] = t0.[SupplyOrderID]
GO

create view [CItemConsumo] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[UnitID] as [Unidade.ID],
    r1.[Code] as [Unidade.Codigo],
    r1.[Name] as [Unidade.Nome],
    cast(null as nvarchar(max)) as [Fisco.NCM.ID],
    t1.[TaxClassificationCode] as [Fisco.NCM.Codigo],
    cast(null as nvarchar(max)) as [Fisco.NCM.Nome],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.ID],
    t1.[TaxOriginCode] as [Fisco.OrigemTributo.Codigo],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.Nome],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.ID],
    t1.[TaxSituationCode] as [Fisco.SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.Nome],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.ID],
    t1.[TaxSubstitutionCode] as [Fisco.SubstituicaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.Nome],
    t1.[TaxGroupOfProductID] as [Fisco.GrupoFiscalProduto.ID],
    r2.[Code] as [Fisco.GrupoFiscalProduto.Codigo],
    r2.[Name] as [Fisco.GrupoFiscalProduto.Nome],
    t1.[TaxCompositionGroupID] as [Fisco.GrupoComposicaoImposto.ID],
    r3.[Code] as [Fisco.GrupoComposicaoImposto.Codigo],
    r3.[Name] as [Fisco.GrupoComposicaoImposto.Nome],
    o.[ClassID] as [Classe.ID],
    r4.[Name] as [Classe.Nome],
    r4.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r6.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r7.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r7.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r8.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r9.[Name] as [UltimoAcompanhamento.Status.Nome],
    r9.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ConsumptionItem] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[UnitID]
    left join [Object] r2 on r2.[ID] = t1.[TaxGroupOfProductID]
    left join [Object] r3 on r3.[ID] = t1.[TaxCompositionGroupID]
    left join [Class] r4 on r4.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r5 on r5.[ID] = ua.[OwningID]
    left join [User] r6 on r6.[ID] = ua.[OwningID]
    left join [Object] r7 on r7.[ID] = r6.[DepartmentID]
    left join [Object] r8 on r8.[ID] = ua.[FromID]
    left join [Status] r9 on r9.[ID] = ua.[StatusID]
GO

create view [CItemEntrada] as
select
    t0.[ID] as [ID],
    t0.[PurchaseInvoiceID] as [Entrada.ID],
    r1.[Code] as [Entrada.Codigo],
    t0.[Sequence] as [Sequencial],
    t0.[ProductID] as [Produto.ID],
    r2.[Code] as [Produto.Codigo],
    r2.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r3.[Code] as [Variante.Codigo],
    r3.[Name] as [Variante.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[DiscountRate] as [PercentualDesconto],
    t0.[UnitPrice1] as [PrecoUnitario1],
    t0.[UnitPrice2] as [PrecoUnitario2],
    t0.[UnitPrice3] as [PrecoUnitario3],
    t0.[UnitPrice4] as [PrecoUnitario4],
    t0.[NetPrice1] as [PrecoLiquido1],
    t0.[NetPrice2] as [PrecoLiquido2],
    t0.[NetPrice3] as [PrecoLiquido3],
    t0.[NetPrice4] as [PrecoLiquido4],
    t0.[UnitDiscount1] as [DescontoUnitario1],
    t0.[UnitDiscount2] as [DescontoUnitario2],
    t0.[UnitDiscount3] as [DescontoUnitario3],
    t0.[UnitDiscount4] as [DescontoUnitario4],
    t0.[Amount] as [ValorTotal],
    t0.[PurchaseOrderItemID] as [ItemPedidoCompra.ID],
    r4.[PurchaseOrderID] as [ItemPedidoCompra.PedidoCompra.ID],
    r5.[Code] as [ItemPedidoCompra.PedidoCompra.Codigo],
    cast(null as nvarchar(max)) as [Entrada.Status],
    r6.[BusinessPartnerOriginID] as [Entrada.Emitente.ID],
    r7.[Code] as [Entrada.Emitente.Codigo],
    r7.[Name] as [Entrada.Emitente.Nome],
    cast(null as nvarchar(max)) as [Entrada.Emitente.CNPJ],
    cast(null as nvarchar(max)) as [Entrada.Destinatario.CodigoLoja],
    r6.[BusinessUnitDestinationID] as [Entrada.Destinatario.Empresa.ID],
    r8.[Code] as [Entrada.Destinatario.Empresa.Codigo],
    r8.[Name] as [Entrada.Destinatario.Empresa.Nome],
    cast(null as nvarchar(max)) as [Entrada.Destinatario.Empresa.CNPJ]
  from [PurchaseInvoiceItem] t0
    left join [Object] r1 on r1.[ID] = t0.[PurchaseInvoiceID]
    left join [Object] r2 on r2.[ID] = t0.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = t0.[ProductVariantID]
    left join [PurchaseOrderItem] r4 on r4.[ID] = t0.[PurchaseOrderItemID]
    left join [Object] r5 on r5.[ID] = r4.[PurchaseOrderID]
    left join [PurchaseInvoice] r6 on r6.[ID] = t0.[PurchaseInvoiceID]
    left join [Object] r7 on r7.[ID] = r6.[BusinessPartnerOriginID]
    left join [Object] r8 on r8.[ID] = r6.[BusinessUnitDestinationID]
GO

create view [CItemInventario] as
select
    t0.[ID] as [ID],
    t0.[InventoryID] as [Inventario.ID],
    r1.[Code] as [Inventario.Codigo],
    r1.[Name] as [Inventario.Nome],
    r2.[BusinessUnitID] as [Inventario.Filial.Empresa.ID],
    r3.[Code] as [Inventario.Filial.Empresa.Codigo],
    r3.[Name] as [Inventario.Filial.Empresa.Nome],
    r4.[FederalIdentity] as [Inventario.Filial.Empresa.CNPJ],
    r5.[StoreCode] as [Inventario.Filial.CodigoLoja],
    r2.[Date] as [Inventario.Emissao],
    t0.[Sequence] as [Sequencia],
    t0.[ProductID] as [Produto.ID],
    r6.[Code] as [Produto.Codigo],
    r6.[Name] as [Produto.Nome],
    r6.[Rate] as [Produto.NivelAvaliacao],
    t0.[Qtty] as [Quantidade],
    t0.[ProductVariantID] as [Variante.ID],
    r7.[Code] as [Variante.Codigo],
    r7.[Name] as [Variante.Nome]
  from [InventoryItem] t0
    left join [Object] r1 on r1.[ID] = t0.[InventoryID]
    left join [Inventory] r2 on r2.[ID] = t0.[InventoryID]
    left join [Object] r3 on r3.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[BusinessUnitID]
    left join [BusinessUnit] r5 on r5.[ID] = r2.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = t0.[ProductID]
    left join [ProductVariant] r7 on r7.[ID] = t0.[ProductVariantID]
GO

create view [CItemNotaFiscal] as
select
    t0.[InvoiceID] as [NotaFiscal.ID],
    r1.[Code] as [NotaFiscal.Codigo],
    r2.[InvoiceSerieCode] as [NotaFiscal.Serie.Codigo],
    r3.[Code] as [NotaFiscal.Emitente.Codigo],
    r2.[BusinessPartnerOriginID] as [NotaFiscal.Emitente.ID],
    r4.[StoreCode] as [NotaFiscal.Emitente.Filial.CodigoLoja],
    t0.[ID] as [ID],
    t0.[Sequence] as [Sequencia],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[ReplaceClassificationIBSCBSCode] as [ClassificacaoTributariaIBSCBS],
    t0.[ReplaceTaxSituationIBSCBSCode] as [SituacaoTributariaIBSCBS],
    t0.[ProductVariantCode] as [Variante.Codigo],
    t0.[GridOfProductItemCode] as [Posicao.Codigo],
    t0.[Reference] as [Referencia],
    t0.[Quantity] as [Quantidade],
    t0.[UnitPrice] as [PrecoUnitario],
    t0.[UnitDiscount] as [DescontoUnitario],
    t0.[NetPrice] as [PrecoLiquido],
    t0.[Amount] as [ValorTotal],
    t0.[Unit] as [Unidade.Nome],
    t0.[TaxCodeOperationCode] as [CFOP],
    cast(null as uniqueidentifier) as [Fisco.NCM.ID],
    t0.[TaxClassificationCode] as [Fisco.NCM.Codigo],
    cast(null as nvarchar(max)) as [Fisco.NCM.Nome],
    cast(null as uniqueidentifier) as [Fisco.OrigemTributo.ID],
    t0.[TaxOriginCode] as [Fisco.OrigemTributo.Codigo],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.Nome],
    cast(null as uniqueidentifier) as [Fisco.SituacaoTributaria.ID],
    t0.[TaxSituationCode] as [Fisco.SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.Nome],
    cast(null as uniqueidentifier) as [Fisco.SubstituicaoTributaria.ID],
    t0.[TaxSubstitutionCode] as [Fisco.SubstituicaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.Nome],
    t0.[TaxGroupOfProductID] as [Fisco.GrupoFiscalProduto.ID],
    r5.[Codigo] as [Fisco.GrupoFiscalProduto.Codigo],
    r5.[Nome] as [Fisco.GrupoFiscalProduto.Nome],
    t0.[TaxCompositionID] as [ComposicaoImposto.ID],
    r6.[Code] as [ComposicaoImposto.Codigo],
    r6.[Name] as [ComposicaoImposto.Nome],
    t0.[IBPTAmount] as [IBPT.Valor],
    t0.[IBPTFederalTax] as [IBPT.AliquotaNacional],
    t0.[IBPTStateTax] as [IBPT.AliquotaEstadual],
    t0.[IBPTMunicipalTax] as [IBPT.AliquotaMunicipal],
    t0.[Notes] as [Notas],
    t0.[GTIN] as [GTIN],
    cast(null as nvarchar(max)) as [NotaFiscal.Serie.ID],
    cast(null as nvarchar(max)) as [NotaFiscal.Serie.Nome],
    cast(null as datetime) as [Vencimento]
  from [InvoiceItem] t0
    left join [Object] r1 on r1.[ID] = t0.[InvoiceID]
    left join [Invoice] r2 on r2.[ID] = t0.[InvoiceID]
    left join [Object] r3 on r3.[ID] = r2.[BusinessPartnerOriginID]
    left join [BusinessUnit] r4 on r4.[ID] = r2.[BusinessPartnerOriginID]
    left join [taxgroupofproduct] r5 on r5.[ID] = t0.[TaxGroupOfProductID]
    left join [Object] r6 on r6.[ID] = t0.[TaxCompositionID]
GO

create view [CItemPedidoAbastecimento] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    r1.[PictureID] as [Produto.Imagem.ID],
    r2.[Url] as [Produto.Imagem.Url],
    cast(null as float) as [SaldoLoja],
    cast(null as float) as [SaldoOrigem],
    t0.[SupplyOrderID] as [PedidoAbastecimento.ID],
    r3.[Code] as [PedidoAbastecimento.Codigo],
    r3.[Name] as [PedidoAbastecimento.Nome],
    t0.[qtty] as [Quantidade],
    cast(null as float) as [PlanoReposicaoItem.EstoqueCritico],
    cast(null as float) as [PlanoReposicaoItem.EstoqueIdeal],
    cast(null as int) as [Sequencia]
  from [SupplyOrderItem] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [File] r2 on r2.[ID] = r1.[PictureID]
    left join [Object] r3 on r3.[ID] = t0.[SupplyOrderID]
GO

create view [CItemPedidoCompra] as
select
    t0.[ID] as [ID],
    t0.[Sequence] as [Sequencia],
    t0.[PurchaseOrderID] as [PedidoCompra.ID],
    r1.[Code] as [PedidoCompra.Codigo],
    r2.[BusinessPartnerOriginID] as [PedidoCompra.Fornecedor.Empresa.ID],
    r3.[Code] as [PedidoCompra.Fornecedor.Empresa.Codigo],
    r3.[Name] as [PedidoCompra.Fornecedor.Empresa.Nome],
    r4.[FederalIdentity] as [PedidoCompra.Fornecedor.Empresa.CNPJ],
    r5.[StoreCode] as [PedidoCompra.Filial.CodigoLoja],
    r2.[BusinessUnitDestinationID] as [PedidoCompra.Filial.Empresa.ID],
    r6.[Code] as [PedidoCompra.Filial.Empresa.Codigo],
    r6.[Name] as [PedidoCompra.Filial.Empresa.Nome],
    r7.[FederalIdentity] as [PedidoCompra.Filial.Empresa.CNPJ],
    cast(null as datetime) as [PedidoCompra.Emissao],
    r2.[TypeCode] as [PedidoCompra.Status],
    t0.[ProductID] as [Produto.ID],
    r8.[Code] as [Produto.Codigo],
    r8.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r9.[Code] as [Variante.Codigo],
    r9.[Name] as [Variante.Nome],
    t0.[DeliveringQtty] as [Quantidade.Entregar],
    t0.[DeliveredQtty] as [Quantidade.Entregue],
    t0.[CancelledQtty] as [Quantidade.Cancelada],
    t0.[Qtty] as [Quantidade.Total],
    t0.[UnitCost] + t0.[UnitDiscount] as [PrecoUnitario],
    t0.[UnitCost] as [PrecoLiquido],
    t0.[UnitDiscount] as [DescontoUnitario],
    cast((t0.[UnitCost] + t0.[UnitDiscount]) * t0.[Qtty] as decimal(18,4)) as [ValorSubtotal],
    cast(null as decimal(18,4)) as [ValorDesconto],
    t0.[Amount] as [ValorTotal],
    cast(null as datetime) as [PeriodoEntrega.Data],
    cast(null as datetime) as [PeriodoEntrega.Limite],
    r10.[TypeOfProductID] as [Produto.Tipo.ID],
    r11.[Code] as [Produto.Tipo.Codigo],
    r11.[Name] as [Produto.Tipo.Nome],
    r10.[CollectionOfProductID] as [Produto.Colecao.ID],
    r12.[Code] as [Produto.Colecao.Codigo],
    r12.[Name] as [Produto.Colecao.Nome],
    r10.[MainGroupOfProductID] as [Produto.Grupo.ID],
    r13.[Code] as [Produto.Grupo.Codigo],
    r13.[Name] as [Produto.Grupo.Nome],
    r10.[SubgroupOfProductID] as [Produto.Subgrupo.ID],
    r14.[Code] as [Produto.Subgrupo.Codigo],
    r14.[Name] as [Produto.Subgrupo.Nome],
    r10.[LineOfProductID] as [Produto.Linha.ID],
    r15.[Code] as [Produto.Linha.Codigo],
    r15.[Name] as [Produto.Linha.Nome],
    r10.[BrandID] as [Produto.Marca.ID],
    r16.[Code] as [Produto.Marca.Codigo],
    r16.[Name] as [Produto.Marca.Nome]
  from [PurchaseOrderItem] t0
    left join [Object] r1 on r1.[ID] = t0.[PurchaseOrderID]
    left join [PurchaseOrder] r2 on r2.[ID] = t0.[PurchaseOrderID]
    left join [Object] r3 on r3.[ID] = r2.[BusinessPartnerOriginID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[BusinessPartnerOriginID]
    left join [BusinessUnit] r5 on r5.[ID] = r2.[BusinessUnitDestinationID]
    left join [Object] r6 on r6.[ID] = r2.[BusinessUnitDestinationID]
    left join [BusinessPartner] r7 on r7.[ID] = r2.[BusinessUnitDestinationID]
    left join [Object] r8 on r8.[ID] = t0.[ProductID]
    left join [ProductVariant] r9 on r9.[ID] = t0.[ProductVariantID]
    left join [Product] r10 on r10.[ID] = t0.[ProductID]
    left join [Object] r11 on r11.[ID] = r10.[TypeOfProductID]
    left join [Object] r12 on r12.[ID] = r10.[CollectionOfProductID]
    left join [Object] r13 on r13.[ID] = r10.[MainGroupOfProductID]
    left join [Object] r14 on r14.[ID] = r10.[SubgroupOfProductID]
    left join [Object] r15 on r15.[ID] = r10.[LineOfProductID]
    left join [Object] r16 on r16.[ID] = r10.[BrandID]
GO

create view [CItemPedidoVarejo] as
select
    t0.[ID] as [ID],
    t0.[RetailOrderID] as [PedidoVarejo.ID],
    r1.[Code] as [PedidoVarejo.Codigo],
    r2.[DateOfIssue] as [PedidoVarejo.Emissao],
    t0.[Sequence] as [Sequencia],
    t0.[SKUID] as [SKU.ID],
    r3.[ProductID] as [SKU.Produto.ID],
    r4.[Code] as [SKU.Produto.Codigo],
    r4.[Name] as [SKU.Produto.Nome],
    r5.[LineOfProductID] as [SKU.Produto.Linha.ID],
    r6.[Code] as [SKU.Produto.Linha.Codigo],
    r6.[Name] as [SKU.Produto.Linha.Nome],
    r5.[TypeOfProductID] as [SKU.Produto.Tipo.ID],
    r7.[Code] as [SKU.Produto.Tipo.Codigo],
    r7.[Name] as [SKU.Produto.Tipo.Nome],
    r5.[CollectionOfProductID] as [SKU.Produto.Colecao.ID],
    r8.[Code] as [SKU.Produto.Colecao.Codigo],
    r8.[Name] as [SKU.Produto.Colecao.Nome],
    r5.[MainGroupOfProductID] as [SKU.Produto.Grupo.ID],
    r9.[Code] as [SKU.Produto.Grupo.Codigo],
    r9.[Name] as [SKU.Produto.Grupo.Nome],
    r5.[SubgroupOfProductID] as [SKU.Produto.Subgrupo.ID],
    r10.[Code] as [SKU.Produto.Subgrupo.Codigo],
    r10.[Name] as [SKU.Produto.Subgrupo.Nome],
    r5.[BrandID] as [SKU.Produto.Marca.ID],
    r11.[Code] as [SKU.Produto.Marca.Codigo],
    r11.[Name] as [SKU.Produto.Marca.Nome],
    r3.[ProductVariantID] as [SKU.Variante.ID],
    r12.[Code] as [SKU.Variante.Codigo],
    r12.[Name] as [SKU.Variante.Nome],
    r3.[GridOfProductItemID] as [SKU.Posicao.ID],
    r13.[Code] as [SKU.Posicao.Codigo],
    r13.[Name] as [SKU.Posicao.Nome],
    t0.[UnitPrice] as [PrecoUnitario],
    t0.[NetPrice] as [PrecoLiquido],
    t0.[DiscountRate] as [PercentualDesconto],
    t0.[Qtty] as [Quantidade],
    t0.[UnitDiscount] as [DescontoUnitario],
    t0.[Amount] as [ValorTotal],
    t0.[UnitCost] as [CustoUnitario],
    t0.[SellerID] as [Vendedor.Contato.ID],
    r14.[Code] as [Vendedor.Contato.Codigo],
    r14.[Name] as [Vendedor.Contato.Nome],
    t0.[CommissionRate] as [PercentualComissao],
    t0.[IsCancelled] as [IndicaCancelado],
    t0.[IsChanged] as [IndicaTroca],
    t0.[BarCode] as [CodigoBarra],
    r2.[BusinessUnitID] as [PedidoVarejo.Filial.Empresa.ID],
    r15.[StoreCode] as [PedidoVarejo.Filial.CodigoLoja],
    r2.[FinishedOn] as [PedidoVarejo.TerminoEm]
  from [RetailOrderItem] t0
    left join [Object] r1 on r1.[ID] = t0.[RetailOrderID]
    left join [RetailOrder] r2 on r2.[ID] = t0.[RetailOrderID]
    left join [SKU] r3 on r3.[ID] = t0.[SKUID]
    left join [Object] r4 on r4.[ID] = r3.[ProductID]
    left join [Product] r5 on r5.[ID] = r3.[ProductID]
    left join [Object] r6 on r6.[ID] = r5.[LineOfProductID]
    left join [Object] r7 on r7.[ID] = r5.[TypeOfProductID]
    left join [Object] r8 on r8.[ID] = r5.[CollectionOfProductID]
    left join [Object] r9 on r9.[ID] = r5.[MainGroupOfProductID]
    left join [Object] r10 on r10.[ID] = r5.[SubgroupOfProductID]
    left join [Object] r11 on r11.[ID] = r5.[BrandID]
    left join [ProductVariant] r12 on r12.[ID] = r3.[ProductVariantID]
    left join [GridOfProductItem] r13 on r13.[ID] = r3.[GridOfProductItemID]
    left join [Object] r14 on r14.[ID] = t0.[SellerID]
    left join [BusinessUnit] r15 on r15.[ID] = r2.[BusinessUnitID]
GO

create view [CItemPlanoAbastecimento] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    r2.[MainGroupOfProductID] as [Produto.Grupo.ID],
    r3.[Code] as [Produto.Grupo.Codigo],
    r3.[Name] as [Produto.Grupo.Nome],
    r1.[PictureID] as [Produto.Imagem.ID],
    r4.[Url] as [Produto.Imagem.Url],
    t0.[SupplyPlanID] as [PlanoAbastecimento.ID],
    r5.[Code] as [PlanoAbastecimento.Codigo],
    r5.[Name] as [PlanoAbastecimento.Nome],
    (select sum(s.[Qtty]) from [Stock] s join [SupplyPlan] p on p.[BusinessUnitId] = s.[BusinessUnitID] where p.[ID] = t0.[SupplyPlanID] and s.[ProductID] = t0.[ProductID]) as [SaldoLoja],
    t0.[CriticalStock] as [EstoqueCritico],
    t0.[IdealStock] as [EstoqueIdeal],
    cast(null as int) as [Sequencia]
  from [SupplyPlanItem] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Product] r2 on r2.[ID] = t0.[ProductID]
    left join [Object] r3 on r3.[ID] = r2.[MainGroupOfProductID]
    left join [File] r4 on r4.[ID] = r1.[PictureID]
    left join [Object] r5 on r5.[ID] = t0.[SupplyPlanID]
GO

create view [CItemRomaneio] as
select
    t0.[ID] as [ID],
    t0.[StockIOID] as [Romaneio.ID],
    r1.[Code] as [Romaneio.Codigo],
    r1.[Name] as [Romaneio.Nome],
    t0.[ProductID] as [Produto.ID],
    r2.[Code] as [Produto.Codigo],
    r2.[Name] as [Produto.Nome],
    r2.[Rate] as [Produto.NivelAvaliacao],
    t0.[ProductVariantID] as [Variante.ID],
    r3.[Code] as [Variante.Codigo],
    r3.[Name] as [Variante.Nome],
    t0.[Sequence] as [Sequencial],
    t0.[Qtty] as [Quantidade],
    r4.[TypeCode] as [Romaneio.Tipo],
    r4.[StatusCode] as [Romaneio.Status],
    r5.[StoreCode] as [Romaneio.Filial.CodigoLoja],
    r4.[BusinessUnitID] as [Romaneio.Filial.Empresa.ID],
    r6.[Code] as [Romaneio.Filial.Empresa.Codigo],
    r6.[Name] as [Romaneio.Filial.Empresa.Nome],
    cast(null as nvarchar(max)) as [Romaneio.Filial.Empresa.CNPJ]
  from [StockIOItem] t0
    left join [Object] r1 on r1.[ID] = t0.[StockIOID]
    left join [Object] r2 on r2.[ID] = t0.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = t0.[ProductVariantID]
    left join [StockIO] r4 on r4.[ID] = t0.[StockIOID]
    left join [BusinessUnit] r5 on r5.[ID] = r4.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = r4.[BusinessUnitID]
GO

create view [CItemSaida] as
select
    t0.[ID] as [ID],
    t0.[SaleInvoiceID] as [Saida.ID],
    r1.[Code] as [Saida.Codigo],
    t0.[Sequence] as [Sequencial],
    t0.[ProductID] as [Produto.ID],
    r2.[Code] as [Produto.Codigo],
    r2.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r3.[Code] as [Variante.Codigo],
    r3.[Name] as [Variante.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[DiscountRate] as [PercentualDesconto],
    t0.[UnitPrice1] as [PrecoUnitario1],
    t0.[UnitPrice2] as [PrecoUnitario2],
    t0.[UnitPrice3] as [PrecoUnitario3],
    t0.[UnitPrice4] as [PrecoUnitario4],
    t0.[NetPrice1] as [PrecoLiquido1],
    t0.[NetPrice2] as [PrecoLiquido2],
    t0.[NetPrice3] as [PrecoLiquido3],
    t0.[NetPrice4] as [PrecoLiquido4],
    t0.[UnitDiscount1] as [DescontoUnitario1],
    t0.[UnitDiscount2] as [DescontoUnitario2],
    t0.[UnitDiscount3] as [DescontoUnitario3],
    t0.[UnitDiscount4] as [DescontoUnitario4],
    t0.[Amount] as [ValorTotal],
    t0.[OrderItemID] as [ItemPedidoAtacado.ID],
    cast(null as uniqueidentifier) as [ItemPedidoAtacado.PedidoAtacado.ID],
    cast(null as nvarchar(max)) as [ItemPedidoAtacado.PedidoAtacado.Codigo],
    r4.[StatusMovimentacao] as [Saida.Status],
    cast(null as nvarchar(max)) as [Saida.Emitente.CodigoLoja],
    r4.[BusinessUnitOriginID] as [Saida.Emitente.Empresa.ID],
    r5.[Code] as [Saida.Emitente.Empresa.Codigo],
    r5.[Name] as [Saida.Emitente.Empresa.Nome],
    cast(null as nvarchar(max)) as [Saida.Emitente.Empresa.CNPJ]
  from [SaleInvoiceItem] t0
    left join [Object] r1 on r1.[ID] = t0.[SaleInvoiceID]
    left join [Object] r2 on r2.[ID] = t0.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = t0.[ProductVariantID]
    left join [SaleInvoice] r4 on r4.[ID] = t0.[SaleInvoiceID]
    left join [Object] r5 on r5.[ID] = r4.[BusinessUnitOriginID]
GO

create view [CItemVendaVarejo] as
select
    t0.[ID] as [ID],
    t0.[RetailTicketID] as [VendaVarejo.ID],
    r1.[Code] as [VendaVarejo.Codigo],
    r3.[StoreCode] as [VendaVarejo.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [VendaVarejo.Filial.Empresa.ID],
    r4.[Code] as [VendaVarejo.Filial.Empresa.Codigo],
    r4.[Name] as [VendaVarejo.Filial.Empresa.Nome],
    r5.[FederalIdentity] as [VendaVarejo.Filial.Empresa.CNPJ],
    r2.[DateOfIssue] as [VendaVarejo.Emissao],
    r2.[FinishedOn] as [VendaVarejo.TerminoEm],
    r2.[StatusCode] as [VendaVarejo.Status],
    coalesce(r2.[Total] / nullif(r2.[Subtotal], 0), 1) as [VendaVarejo.CoeficienteDesconto],
    t0.[Sequence] as [Sequencia],
    t0.[SKUID] as [SKU.ID],
    r6.[ProductID] as [SKU.Produto.ID],
    r7.[Code] as [SKU.Produto.Codigo],
    r7.[Name] as [SKU.Produto.Nome],
    r8.[LineOfProductID] as [SKU.Produto.Linha.ID],
    r9.[Code] as [SKU.Produto.Linha.Codigo],
    r9.[Name] as [SKU.Produto.Linha.Nome],
    r8.[TypeOfProductID] as [SKU.Produto.Tipo.ID],
    r10.[Code] as [SKU.Produto.Tipo.Codigo],
    r10.[Name] as [SKU.Produto.Tipo.Nome],
    r8.[CollectionOfProductID] as [SKU.Produto.Colecao.ID],
    r11.[Code] as [SKU.Produto.Colecao.Codigo],
    r11.[Name] as [SKU.Produto.Colecao.Nome],
    r8.[MainGroupOfProductID] as [SKU.Produto.Grupo.ID],
    r12.[Code] as [SKU.Produto.Grupo.Codigo],
    r12.[Name] as [SKU.Produto.Grupo.Nome],
    r8.[SubgroupOfProductID] as [SKU.Produto.Subgrupo.ID],
    r13.[Code] as [SKU.Produto.Subgrupo.Codigo],
    r13.[Name] as [SKU.Produto.Subgrupo.Nome],
    r8.[BrandID] as [SKU.Produto.Marca.ID],
    r14.[Code] as [SKU.Produto.Marca.Codigo],
    r14.[Name] as [SKU.Produto.Marca.Nome],
    r6.[ProductVariantID] as [SKU.Variante.ID],
    r15.[Code] as [SKU.Variante.Codigo],
    r15.[Name] as [SKU.Variante.Nome],
    r6.[GridOfProductItemID] as [SKU.Posicao.ID],
    r16.[Code] as [SKU.Posicao.Codigo],
    r16.[Name] as [SKU.Posicao.Nome],
    t0.[UnitPrice] as [PrecoUnitario],
    t0.[NetPrice] as [PrecoLiquido],
    t0.[DiscountRate] as [PercentualDesconto],
    t0.[Qtty] as [Quantidade],
    t0.[UnitDiscount] as [DescontoUnitario],
    t0.[Amount] as [ValorTotal],
    t0.[UnitCost] as [CustoUnitario],
    t0.[SellerID] as [Vendedor.Contato.ID],
    r17.[Code] as [Vendedor.Contato.Codigo],
    r17.[Name] as [Vendedor.Contato.Nome],
    t0.[CommissionRate] as [PercentualComissao],
    t0.[IsCancelled] as [IndicaCancelado],
    t0.[IsChanged] as [IndicaTroca],
    t0.[BarCode] as [CodigoBarra],
    t0.[IsReturned] as [IndicaItemDevolvido],
    t0.[ChangedKeyReferenced] as [Troca.ChaveReferenciada],
    t0.[ChangedReason] as [Troca.Motivo],
    t0.[ChangedInvoiceID] as [Troca.NotaFiscalDevolucao.ID],
    r18.[Code] as [Troca.NotaFiscalDevolucao.Codigo],
    r19.[InvoiceSerieCode] as [Troca.NotaFiscalDevolucao.Serie.Codigo],
    r19.[ModelNumber] as [Troca.NotaFiscalDevolucao.NumeroModeloFiscal],
    t0.[ChangedRetailTicketCode] as [Troca.VendaVarejoReferenciada.Codigo]
  from [RetailTicketItem] t0
    left join [Object] r1 on r1.[ID] = t0.[RetailTicketID]
    left join [RetailTicket] r2 on r2.[ID] = t0.[RetailTicketID]
    left join [BusinessUnit] r3 on r3.[ID] = r2.[BusinessUnitID]
    left join [Object] r4 on r4.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r5 on r5.[ID] = r2.[BusinessUnitID]
    left join [SKU] r6 on r6.[ID] = t0.[SKUID]
    left join [Object] r7 on r7.[ID] = r6.[ProductID]
    left join [Product] r8 on r8.[ID] = r6.[ProductID]
    left join [Object] r9 on r9.[ID] = r8.[LineOfProductID]
    left join [Object] r10 on r10.[ID] = r8.[TypeOfProductID]
    left join [Object] r11 on r11.[ID] = r8.[CollectionOfProductID]
    left join [Object] r12 on r12.[ID] = r8.[MainGroupOfProductID]
    left join [Object] r13 on r13.[ID] = r8.[SubgroupOfProductID]
    left join [Object] r14 on r14.[ID] = r8.[BrandID]
    left join [ProductVariant] r15 on r15.[ID] = r6.[ProductVariantID]
    left join [GridOfProductItem] r16 on r16.[ID] = r6.[GridOfProductItemID]
    left join [Object] r17 on r17.[ID] = t0.[SellerID]
    left join [Object] r18 on r18.[ID] = t0.[ChangedInvoiceID]
    left join [Invoice] r19 on r19.[ID] = t0.[ChangedInvoiceID]
GO

create view [CLancamentoCaixa] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    r2.[FederalIdentity] as [Filial.Empresa.CNPJ],
    r3.[StoreCode] as [Filial.CodigoLoja],
    t0.[CashRegisterID] as [Terminal.ID],
    r4.[Code] as [Terminal.Codigo],
    r4.[IP] as [Terminal.IP],
    t0.[Date] as [Emissao],
    t0.[EntryOn] as [LancadoEm],
    t0.[History] as [Historico],
    t0.[CashRegisterEntryTypeID] as [TipoLancamentoCaixa.ID],
    r5.[Code] as [TipoLancamentoCaixa.Codigo],
    r5.[Name] as [TipoLancamentoCaixa.Nome],
    r6.[TypeCode] as [TipoLancamentoCaixa.TipoMovimentacao],
    t0.[Amount] as [Valor],
    t0.[Period] as [PeriodoFechamento],
    t0.[SellerID] as [OperadorCaixa.Contato.ID],
    r7.[Code] as [OperadorCaixa.Contato.Codigo],
    r7.[Name] as [OperadorCaixa.Contato.Nome],
    t0.[CancelledAmount] as [Cancelamento.Valor],
    t0.[CancelledReason] as [Cancelamento.Motivo],
    t0.[CancelledOn] as [Cancelamento.Em],
    t0.[CashRegisterEntryTypeID] as [Tipo.ID],
    r5.[Code] as [Tipo.Codigo],
    r5.[Name] as [Tipo.Nome]
  from [CashRegisterEntry] t0
    left join [Object] r1 on r1.[ID] = t0.[BusinessUnitID]
    left join [BusinessPartner] r2 on r2.[ID] = t0.[BusinessUnitID]
    left join [BusinessUnit] r3 on r3.[ID] = t0.[BusinessUnitID]
    left join [cashregister] r4 on r4.[ID] = t0.[CashRegisterID]
    left join [Object] r5 on r5.[ID] = t0.[CashRegisterEntryTypeID]
    left join [CashRegisterEntryType] r6 on r6.[ID] = t0.[CashRegisterEntryTypeID]
    left join [Object] r7 on r7.[ID] = t0.[SellerID]
GO

create view [CLinha] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [LineOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CLiquidacaoCartaoPagar] as
select
    t0.[ID] as [ID],
    t0.[PaidDue] as [Data],
    t0.[Amount] as [Valor],
    t0.[TypeCode] as [Tipo],
    t0.[APCardDueID] as [Parcela.ID],
    r1.[Code] as [Parcela.Codigo],
    r2.[DueDate] as [Parcela.Vencimento],
    r2.[OriginalDueDate] as [Parcela.VencimentoOriginal],
    r2.[APCardID] as [Parcela.Cartao.ID],
    r3.[Code] as [Parcela.Cartao.Codigo],
    r4.[DateOfIssue] as [Parcela.Cartao.Emissao],
    cast(null as uniqueidentifier) as [Cliente.Empresa.ID],
    cast(null as nvarchar(max)) as [Cliente.Empresa.Codigo],
    cast(null as nvarchar(max)) as [Cliente.Empresa.Nome],
    cast(null as nvarchar(max)) as [Cliente.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Cliente.Contato.ID],
    cast(null as nvarchar(max)) as [Cliente.Contato.Codigo],
    cast(null as nvarchar(max)) as [Cliente.Contato.Nome],
    cast(null as nvarchar(max)) as [Cliente.Contato.CPF],
    r5.[StoreCode] as [Filial.CodigoLoja],
    r4.[BusinessUnitID] as [Filial.Empresa.ID],
    r6.[Code] as [Filial.Empresa.Codigo],
    r6.[Name] as [Filial.Empresa.Nome],
    r7.[FederalIdentity] as [Filial.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Parcela.Categoria.ID],
    cast(null as nvarchar(max)) as [Parcela.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Parcela.Categoria.Nome],
    r2.[FinancialCategoryID] as [Parcela.Subcategoria.ID],
    r8.[Code] as [Parcela.Subcategoria.Codigo],
    r8.[Name] as [Parcela.Subcategoria.Nome],
    r9.[IndicadorDRE] as [Parcela.Subcategoria.IndicadorDRE],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r10.[Code] as [ContaLiquidacao.Codigo],
    r10.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r11.[Code] as [MovimentacaoConta.Codigo],
    r11.[Date] as [MovimentacaoConta.Data],
    r11.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t0.[Notes] as [Observacoes],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[CreatedOn] as [CriadoEm],
    cast(null as nvarchar(max)) as [Cheque.ID],
    cast(null as nvarchar(max)) as [Titulo.ID]
  from [APCardPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[APCardDueID]
    left join [APCardDue] r2 on r2.[ID] = t0.[APCardDueID]
    left join [Object] r3 on r3.[ID] = r2.[APCardID]
    left join [APCard] r4 on r4.[ID] = r2.[APCardID]
    left join [BusinessUnit] r5 on r5.[ID] = r4.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = r4.[BusinessUnitID]
    left join [BusinessPartner] r7 on r7.[ID] = r4.[BusinessUnitID]
    left join [Object] r8 on r8.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r9 on r9.[ID] = r2.[FinancialCategoryID]
    left join [Object] r10 on r10.[ID] = t0.[AccountID]
    left join [AccountTransaction] r11 on r11.[ID] = t0.[AccountTransactionID]
GO

create view [CLiquidacaoCartaoReceber] as
select
    t0.[ID] as [ID],
    t0.[PaidDue] as [Data],
    t0.[Amount] as [Valor],
    t0.[TypeCode] as [Tipo],
    t0.[ARCardDueID] as [Parcela.ID],
    r1.[Code] as [Parcela.Codigo],
    r2.[DueDate] as [Parcela.Vencimento],
    r2.[OriginalDueDate] as [Parcela.VencimentoOriginal],
    r2.[ARCardID] as [Parcela.Cartao.ID],
    r3.[Code] as [Parcela.Cartao.Codigo],
    r4.[DateOfIssue] as [Parcela.Cartao.Emissao],
    r4.[CustomerID] as [Parcela.Cartao.Cliente.Empresa.ID],
    r5.[Code] as [Parcela.Cartao.Cliente.Empresa.Codigo],
    r5.[Name] as [Parcela.Cartao.Cliente.Empresa.Nome],
    r6.[FederalIdentity] as [Parcela.Cartao.Cliente.Empresa.CNPJ],
    r4.[CustomerID] as [Parcela.Cartao.Cliente.Contato.ID],
    r5.[Code] as [Parcela.Cartao.Cliente.Contato.Codigo],
    r5.[Name] as [Parcela.Cartao.Cliente.Contato.Nome],
    r7.[FederalIdentity] as [Parcela.Cartao.Cliente.Contato.CPF],
    r8.[StoreCode] as [Parcela.Cartao.Filial.CodigoLoja],
    r4.[BusinessUnitID] as [Parcela.Cartao.Filial.Empresa.ID],
    r9.[Code] as [Parcela.Cartao.Filial.Empresa.Codigo],
    r9.[Name] as [Parcela.Cartao.Filial.Empresa.Nome],
    r10.[FederalIdentity] as [Parcela.Cartao.Filial.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Parcela.Categoria.ID],
    cast(null as nvarchar(max)) as [Parcela.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Parcela.Categoria.Nome],
    r2.[FinancialCategoryID] as [Parcela.Subcategoria.ID],
    r11.[Code] as [Parcela.Subcategoria.Codigo],
    r11.[Name] as [Parcela.Subcategoria.Nome],
    r12.[IndicadorDRE] as [Parcela.Subcategoria.IndicadorDRE],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r13.[Code] as [ContaLiquidacao.Codigo],
    r13.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r14.[Code] as [MovimentacaoConta.Codigo],
    r14.[Date] as [MovimentacaoConta.Data],
    r14.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t0.[Notes] as [Observacoes],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[CreatedOn] as [CriadoEm],
    cast(null as nvarchar(max)) as [Cheque.ID],
    cast(null as nvarchar(max)) as [Titulo.ID]
  from [ARCardPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[ARCardDueID]
    left join [ARCardDue] r2 on r2.[ID] = t0.[ARCardDueID]
    left join [Object] r3 on r3.[ID] = r2.[ARCardID]
    left join [ARCard] r4 on r4.[ID] = r2.[ARCardID]
    left join [Object] r5 on r5.[ID] = r4.[CustomerID]
    left join [BusinessPartner] r6 on r6.[ID] = r4.[CustomerID]
    left join [Contact] r7 on r7.[ID] = r4.[CustomerID]
    left join [BusinessUnit] r8 on r8.[ID] = r4.[BusinessUnitID]
    left join [Object] r9 on r9.[ID] = r4.[BusinessUnitID]
    left join [BusinessPartner] r10 on r10.[ID] = r4.[BusinessUnitID]
    left join [Object] r11 on r11.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r12 on r12.[ID] = r2.[FinancialCategoryID]
    left join [Object] r13 on r13.[ID] = t0.[AccountID]
    left join [AccountTransaction] r14 on r14.[ID] = t0.[AccountTransactionID]
GO

create view [CLiquidacaoChequePagar] as
select
    t0.[ID] as [ID],
    r1.[Code] as [Cheque.Codigo],
    r1.[Active] as [Cheque.Ativo],
    r2.[SellerID] as [Cheque.Fornecedor.Empresa.ID],
    r3.[Code] as [Cheque.Fornecedor.Empresa.Codigo],
    r3.[Name] as [Cheque.Fornecedor.Empresa.Nome],
    r4.[FederalIdentity] as [Cheque.Fornecedor.Empresa.CNPJ],
    r2.[SellerID] as [Cheque.Fornecedor.Contato.ID],
    r3.[Code] as [Cheque.Fornecedor.Contato.Codigo],
    r3.[Name] as [Cheque.Fornecedor.Contato.Nome],
    r5.[FederalIdentity] as [Cheque.Fornecedor.Contato.CPF],
    cast(null as uniqueidentifier) as [Categoria.ID],
    cast(null as nvarchar(max)) as [Categoria.Codigo],
    cast(null as nvarchar(max)) as [Categoria.Nome],
    r2.[FinancialCategoryID] as [Cheque.Subcategoria.ID],
    r6.[Code] as [Cheque.Subcategoria.Codigo],
    r6.[Name] as [Cheque.Subcategoria.Nome],
    r7.[IndicadorDRE] as [Cheque.Subcategoria.IndicadorDRE],
    r2.[DateOfIssue] as [Cheque.Emissao],
    r2.[DueDate] as [Cheque.Vencimento],
    r2.[OriginalDueDate] as [Cheque.VencimentoOriginal],
    r2.[Amount] as [Cheque.ValorOriginal],
    r2.[Outstanding] as [Cheque.ValorEmAberto],
    r2.[PaidAmount] as [Cheque.ValorLiquidado],
    r2.[RebateAmount] as [Cheque.ValorAbatido],
    r2.[Payee] as [Cheque.Favorecido],
    r2.[BankID] as [Cheque.Banco.ID],
    r8.[Code] as [Cheque.Banco.Codigo],
    r8.[Name] as [Cheque.Banco.Nome],
    r2.[AgencyCode] as [Cheque.Agencia],
    r2.[AccountCode] as [Cheque.ContaCorrente],
    r2.[CMC7] as [Cheque.CMC7],
    r2.[IsCrossed] as [Cheque.IndicaCruzado],
    t0.[Date] as [Data],
    t0.[Amount] as [Valor],
    t0.[TypeCode] as [Tipo],
    t0.[BouncedCode] as [AlineaDevolucao],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r9.[Code] as [ContaLiquidacao.Codigo],
    r9.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r10.[Code] as [MovimentacaoConta.Codigo],
    r10.[Date] as [MovimentacaoConta.Data],
    r10.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t0.[Notes] as [Observacoes],
    t0.[CreatedByID] as [CriadoPor],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedByID] as [ModificadoPor],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[APCheckID] as [Cheque.ID],
    cast(null as nvarchar(max)) as [Cheque.Categoria.ID],
    cast(null as nvarchar(max)) as [Cheque.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Cheque.Categoria.Nome],
    r2.[CostCenterSplittingID] as [Cheque.RateioCentroCusto.ID],
    r11.[Code] as [Cheque.RateioCentroCusto.Codigo],
    r11.[Name] as [Cheque.RateioCentroCusto.Nome]
  from [APCheckPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[APCheckID]
    left join [APCheck] r2 on r2.[ID] = t0.[APCheckID]
    left join [Object] r3 on r3.[ID] = r2.[SellerID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[SellerID]
    left join [Contact] r5 on r5.[ID] = r2.[SellerID]
    left join [Object] r6 on r6.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r7 on r7.[ID] = r2.[FinancialCategoryID]
    left join [Object] r8 on r8.[ID] = r2.[BankID]
    left join [Object] r9 on r9.[ID] = t0.[AccountID]
    left join [AccountTransaction] r10 on r10.[ID] = t0.[AccountTransactionID]
    left join [Object] r11 on r11.[ID] = r2.[CostCenterSplittingID]
GO

create view [CLiquidacaoChequeReceber] as
select
    t0.[ID] as [ID],
    t0.[ARCheckID] as [Cheque.ID],
    r1.[Code] as [Cheque.Codigo],
    r1.[Active] as [Cheque.Ativo],
    r2.[CustomerID] as [Cheque.Cliente.Empresa.ID],
    r3.[Code] as [Cheque.Cliente.Empresa.Codigo],
    r3.[Name] as [Cheque.Cliente.Empresa.Nome],
    r4.[FederalIdentity] as [Cheque.Cliente.Empresa.CNPJ],
    r2.[CustomerID] as [Cheque.Cliente.Contato.ID],
    r3.[Code] as [Cheque.Cliente.Contato.Codigo],
    r3.[Name] as [Cheque.Cliente.Contato.Nome],
    r5.[FederalIdentity] as [Cheque.Cliente.Contato.CPF],
    r2.[BusinessUnitID] as [Cheque.Filial.Empresa.ID],
    r6.[Code] as [Cheque.Filial.Empresa.Codigo],
    r6.[Name] as [Cheque.Filial.Empresa.Nome],
    r7.[FederalIdentity] as [Cheque.Filial.Empresa.CNPJ],
    r8.[StoreCode] as [Cheque.Filial.CodigoLoja],
    r2.[Number] as [Cheque.Numero],
    r1.[Name] as [Cheque.Nome],
    cast(null as uniqueidentifier) as [Cheque.Categoria.ID],
    cast(null as nvarchar(max)) as [Cheque.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Cheque.Categoria.Nome],
    r2.[FinancialCategoryID] as [Cheque.Subcategoria.ID],
    r9.[Code] as [Cheque.Subcategoria.Codigo],
    r9.[Name] as [Cheque.Subcategoria.Nome],
    r10.[IndicadorDRE] as [Cheque.Subcategoria.IndicadorDRE],
    r2.[AccountID] as [Cheque.ContaAnalitica.ID],
    r11.[Code] as [Cheque.ContaAnalitica.Codigo],
    r11.[Name] as [Cheque.ContaAnalitica.Nome],
    r2.[CostCenterSplittingID] as [Cheque.RateioCentroCusto.ID],
    r12.[Code] as [Cheque.RateioCentroCusto.Codigo],
    r12.[Name] as [Cheque.RateioCentroCusto.Nome],
    r2.[DateOfIssue] as [Cheque.Emissao],
    r2.[DueDate] as [Cheque.Vencimento],
    r2.[OriginalDueDate] as [Cheque.VencimentoOriginal],
    r2.[Amount] as [Cheque.ValorOriginal],
    r2.[Outstanding] as [Cheque.ValorEmAberto],
    r2.[PaidAmount] as [Cheque.ValorLiquidado],
    r2.[RebateAmount] as [Cheque.ValorAbatido],
    r2.[Payee] as [Cheque.Favorecido],
    cast(null as uniqueidentifier) as [Cheque.Banco.ID],
    r2.[BankCode] as [Cheque.Banco.Codigo],
    cast(null as nvarchar(max)) as [Cheque.Banco.Nome],
    r2.[AgencyCode] as [Cheque.Agencia],
    r2.[AccountCode] as [Cheque.ContaCorrente],
    r2.[CMC7] as [Cheque.CMC7],
    r2.[IsCrossed] as [Cheque.IndicaCruzado],
    t0.[Date] as [Data],
    t0.[Amount] as [Valor],
    t0.[TypeCode] as [Tipo],
    t0.[BouncedCode] as [AlineaDevolucao],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r13.[Code] as [ContaLiquidacao.Codigo],
    r13.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r14.[Code] as [MovimentacaoConta.Codigo],
    r14.[Date] as [MovimentacaoConta.Data],
    r14.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t0.[Notes] as [Observacoes],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm]
  from [ARCheckPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[ARCheckID]
    left join [ARCheck] r2 on r2.[ID] = t0.[ARCheckID]
    left join [Object] r3 on r3.[ID] = r2.[CustomerID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[CustomerID]
    left join [Contact] r5 on r5.[ID] = r2.[CustomerID]
    left join [Object] r6 on r6.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r7 on r7.[ID] = r2.[BusinessUnitID]
    left join [BusinessUnit] r8 on r8.[ID] = r2.[BusinessUnitID]
    left join [Object] r9 on r9.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r10 on r10.[ID] = r2.[FinancialCategoryID]
    left join [Object] r11 on r11.[ID] = r2.[AccountID]
    left join [Object] r12 on r12.[ID] = r2.[CostCenterSplittingID]
    left join [Object] r13 on r13.[ID] = t0.[AccountID]
    left join [AccountTransaction] r14 on r14.[ID] = t0.[AccountTransactionID]
GO

create view [CLiquidacaoTituloPagar] as
select
    t0.[ID] as [ID],
    t0.[APBillID] as [Titulo.ID],
    r1.[Code] as [Titulo.Codigo],
    r1.[Name] as [Titulo.Nome],
    r2.[DueDate] as [Titulo.Vencimento],
    r2.[OriginalDueDate] as [Titulo.VencimentoOriginal],
    r2.[AccrualMonthID] as [Titulo.Competencia.ID],
    r3.[Codigo] as [Titulo.Competencia.Codigo],
    r3.[Nome] as [Titulo.Competencia.Nome],
    r3.[Inicio] as [Titulo.Competencia.Inicio],
    r3.[Termino] as [Titulo.Competencia.Termino],
    cast(null as uniqueidentifier) as [Titulo.Categoria.ID],
    cast(null as nvarchar(max)) as [Titulo.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Titulo.Categoria.Nome],
    r2.[FinancialCategoryID] as [Titulo.Subcategoria.ID],
    r4.[Code] as [Titulo.Subcategoria.Codigo],
    r4.[Name] as [Titulo.Subcategoria.Nome],
    r5.[IndicadorDRE] as [Titulo.Subcategoria.IndicadorDRE],
    r2.[APInvoiceID] as [Titulo.Fatura.ID],
    r6.[DateOfIssue] as [Titulo.Fatura.Emissao],
    r6.[InterestOnArrears] as [Titulo.Fatura.JurosMoraDia],
    r6.[Fine] as [Titulo.Fatura.MultaPorAtraso],
    r6.[SupplierID] as [Titulo.Fatura.Fornecedor.Empresa.ID],
    r7.[Code] as [Titulo.Fatura.Fornecedor.Empresa.Codigo],
    r7.[Name] as [Titulo.Fatura.Fornecedor.Empresa.Nome],
    r8.[FederalIdentity] as [Titulo.Fatura.Fornecedor.Empresa.CNPJ],
    r6.[SupplierID] as [Titulo.Fatura.Fornecedor.Contato.ID],
    r7.[Code] as [Titulo.Fatura.Fornecedor.Contato.Codigo],
    r7.[Name] as [Titulo.Fatura.Fornecedor.Contato.Nome],
    r9.[FederalIdentity] as [Titulo.Fatura.Fornecedor.Contato.CPF],
    r10.[StoreCode] as [Titulo.Fatura.Filial.CodigoLoja],
    r6.[BusinessUnitID] as [Titulo.Fatura.Filial.Empresa.ID],
    r11.[Code] as [Titulo.Fatura.Filial.Empresa.Codigo],
    r11.[Name] as [Titulo.Fatura.Filial.Empresa.Nome],
    r12.[FederalIdentity] as [Titulo.Fatura.Filial.Empresa.CNPJ],
    t0.[PaidDue] as [Data],
    t0.[TypeCode] as [Tipo],
    t0.[Amount] as [Valor],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r13.[Code] as [ContaLiquidacao.Codigo],
    r13.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r14.[Code] as [MovimentacaoConta.Codigo],
    r14.[Date] as [MovimentacaoConta.Data],
    r14.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    cast(null as bit) as [IndicaAbatimento],
    t0.[Batch] as [Lote],
    t0.[Notes] as [Observacoes],
    r15.[Code] as [Titulo.Fatura.Codigo],
    r15.[Name] as [Titulo.Fatura.Nome]
  from [APBillPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[APBillID]
    left join [APBill] r2 on r2.[ID] = t0.[APBillID]
    left join [Period] r3 on r3.[ID] = r2.[AccrualMonthID]
    left join [Object] r4 on r4.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r5 on r5.[ID] = r2.[FinancialCategoryID]
    left join [APInvoice] r6 on r6.[ID] = r2.[APInvoiceID]
    left join [Object] r7 on r7.[ID] = r6.[SupplierID]
    left join [BusinessPartner] r8 on r8.[ID] = r6.[SupplierID]
    left join [Contact] r9 on r9.[ID] = r6.[SupplierID]
    left join [BusinessUnit] r10 on r10.[ID] = r6.[BusinessUnitID]
    left join [Object] r11 on r11.[ID] = r6.[BusinessUnitID]
    left join [BusinessPartner] r12 on r12.[ID] = r6.[BusinessUnitID]
    left join [Object] r13 on r13.[ID] = t0.[AccountID]
    left join [AccountTransaction] r14 on r14.[ID] = t0.[AccountTransactionID]
    left join [Object] r15 on r15.[ID] = r2.[APInvoiceID]
GO

create view [CLiquidacaoTituloReceber] as
select
    t0.[ID] as [ID],
    t0.[ARBillID] as [Titulo.ID],
    r1.[Code] as [Titulo.Codigo],
    r1.[Name] as [Titulo.Nome],
    r2.[DueDate] as [Titulo.Vencimento],
    r2.[OriginalDueDate] as [Titulo.VencimentoOriginal],
    r2.[AccrualMonthID] as [Titulo.Competencia.ID],
    r3.[Codigo] as [Titulo.Competencia.Codigo],
    r3.[Nome] as [Titulo.Competencia.Nome],
    r3.[Inicio] as [Titulo.Competencia.Inicio],
    r3.[Termino] as [Titulo.Competencia.Termino],
    cast(null as uniqueidentifier) as [Titulo.Categoria.ID],
    cast(null as nvarchar(max)) as [Titulo.Categoria.Codigo],
    cast(null as nvarchar(max)) as [Titulo.Categoria.Nome],
    r2.[FinancialCategoryID] as [Titulo.Subcategoria.ID],
    r4.[Code] as [Titulo.Subcategoria.Codigo],
    r4.[Name] as [Titulo.Subcategoria.Nome],
    r5.[IndicadorDRE] as [Titulo.Subcategoria.IndicadorDRE],
    r2.[ARInvoiceID] as [Titulo.Fatura.ID],
    r6.[DateOfIssue] as [Titulo.Fatura.Emissao],
    r6.[InterestOnArrears] as [Titulo.Fatura.JurosMoraDia],
    r6.[Fine] as [Titulo.Fatura.MultaPorAtraso],
    r6.[CustomerID] as [Titulo.Fatura.Cliente.Empresa.ID],
    r7.[Code] as [Titulo.Fatura.Cliente.Empresa.Codigo],
    r7.[Name] as [Titulo.Fatura.Cliente.Empresa.Nome],
    r8.[FederalIdentity] as [Titulo.Fatura.Cliente.Empresa.CNPJ],
    r6.[CustomerID] as [Titulo.Fatura.Cliente.Contato.ID],
    r7.[Code] as [Titulo.Fatura.Cliente.Contato.Codigo],
    r7.[Name] as [Titulo.Fatura.Cliente.Contato.Nome],
    r9.[FederalIdentity] as [Titulo.Fatura.Cliente.Contato.CPF],
    r10.[StoreCode] as [Titulo.Fatura.Filial.CodigoLoja],
    r6.[BusinessUnitID] as [Titulo.Fatura.Filial.Empresa.ID],
    r11.[Code] as [Titulo.Fatura.Filial.Empresa.Codigo],
    r11.[Name] as [Titulo.Fatura.Filial.Empresa.Nome],
    r12.[FederalIdentity] as [Titulo.Fatura.Filial.Empresa.CNPJ],
    t0.[PaidDue] as [Data],
    t0.[TypeCode] as [Tipo],
    t0.[Amount] as [Valor],
    t0.[AccountID] as [ContaLiquidacao.ID],
    r13.[Code] as [ContaLiquidacao.Codigo],
    r13.[Name] as [ContaLiquidacao.Nome],
    t0.[AccountTransactionID] as [MovimentacaoConta.ID],
    r14.[Code] as [MovimentacaoConta.Codigo],
    r14.[Date] as [MovimentacaoConta.Data],
    r14.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    cast(null as bit) as [IndicaAbatimento],
    t0.[Batch] as [Lote],
    t0.[Notes] as [Observacoes],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Empresa.ID],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Empresa.Codigo],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Empresa.Nome],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Empresa.CNPJ],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Contato.ID],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Contato.Codigo],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Contato.Nome],
    cast(null as nvarchar(max)) as [Fatura.Cliente.Contato.CPF],
    cast(null as nvarchar(max)) as [Fatura.Filial.CodigoLoja],
    cast(null as nvarchar(max)) as [Fatura.Filial.Empresa.ID],
    cast(null as nvarchar(max)) as [Fatura.Filial.Empresa.Codigo],
    cast(null as nvarchar(max)) as [Fatura.Filial.Empresa.Nome],
    cast(null as nvarchar(max)) as [Filial.Empresa.CNPJ],
    r15.[Code] as [Titulo.Fatura.Codigo],
    r15.[Name] as [Titulo.Fatura.Nome]
  from [ARBillPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[ARBillID]
    left join [ARBill] r2 on r2.[ID] = t0.[ARBillID]
    left join [Period] r3 on r3.[ID] = r2.[AccrualMonthID]
    left join [Object] r4 on r4.[ID] = r2.[FinancialCategoryID]
    left join [FinancialCategory] r5 on r5.[ID] = r2.[FinancialCategoryID]
    left join [ARInvoice] r6 on r6.[ID] = r2.[ARInvoiceID]
    left join [Object] r7 on r7.[ID] = r6.[CustomerID]
    left join [BusinessPartner] r8 on r8.[ID] = r6.[CustomerID]
    left join [Contact] r9 on r9.[ID] = r6.[CustomerID]
    left join [BusinessUnit] r10 on r10.[ID] = r6.[BusinessUnitID]
    left join [Object] r11 on r11.[ID] = r6.[BusinessUnitID]
    left join [BusinessPartner] r12 on r12.[ID] = r6.[BusinessUnitID]
    left join [Object] r13 on r13.[ID] = t0.[AccountID]
    left join [AccountTransaction] r14 on r14.[ID] = t0.[AccountTransactionID]
    left join [Object] r15 on r15.[ID] = r2.[ARInvoiceID]
GO

create view [CLog] as
select
    t0.[ID] as [ID],
    t0.[Event] as [Evento],
    t0.[Data] as [Dado],
    t0.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    r2.[FederalIdentity] as [Cliente.Empresa.CNPJ],
    t0.[CreatedByID] as [CriadoPor.ID],
    r3.[Code] as [CriadoPor.Codigo],
    r3.[Name] as [CriadoPor.Nome],
    t0.[GetOn] as [CriadoEm],
    cast(null as nvarchar(max)) as [Cliente.Nome],
    cast(null as nvarchar(max)) as [Cliente.ID],
    cast(null as nvarchar(max)) as [Cliente.Codigo]
  from [Log] t0
    left join [Object] r1 on r1.[ID] = t0.[CustomerID]
    left join [BusinessPartner] r2 on r2.[ID] = t0.[CustomerID]
    left join [Object] r3 on r3.[ID] = t0.[CreatedByID]
GO

create view [CLook] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[PictureID] as [Imagem.ID],
    r1.[Url] as [Imagem.Url],
    t1.[LookbookID] as [Lookbook.ID],
    r2.[Code] as [Lookbook.Codigo],
    r2.[Name] as [Lookbook.Nome],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Look] t1 on t1.[ID] = o.[ID]
    left join [File] r1 on r1.[ID] = o.[PictureID]
    left join [Object] r2 on r2.[ID] = t1.[LookbookID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CLookProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    r1.[PictureID] as [Produto.Imagem.ID],
    cast(null as nvarchar(max)) as [Produto.Imagem.Codigo],
    cast(null as nvarchar(max)) as [Produto.Imagem.Nome],
    cast(null as nvarchar(max)) as [Produto.Imagem.Url],
    t0.[LookID] as [Look.ID],
    r2.[Code] as [Look.Codigo],
    r2.[Name] as [Look.Nome],
    r2.[PictureID] as [Look.Imagem.ID],
    cast(null as nvarchar(max)) as [Look.Imagem.Codigo],
    cast(null as nvarchar(max)) as [Look.Imagem.Nome],
    cast(null as nvarchar(max)) as [Look.Imagem.Url]
  from [LookProduct] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[LookID]
GO

create view [CLookbook] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[BrandID] as [Marca.ID],
    r1.[Code] as [Marca.Codigo],
    r1.[Name] as [Marca.Nome],
    t1.[CollectionID] as [Colecao.ID],
    r2.[Code] as [Colecao.Codigo],
    r2.[Name] as [Colecao.Nome],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Lookbook] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BrandID]
    left join [Object] r2 on r2.[ID] = t1.[CollectionID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CMarca] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Brand] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CMidiaProduto] as
select
    t0.[ID] as [ID],
    t0.[Sequence] as [Sequencia],
    t0.[TypeCode] as [Tipo],
    t0.[Title] as [Titulo],
    t0.[Active] as [Ativa],
    t0.[MainMedia] as [IndicaPrincipal],
    t0.[MediaHtml] as [HtmlEmbutido],
    t0.[Url] as [Url],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r2.[Code] as [Variante.Codigo],
    r2.[Name] as [Variante.Nome],
    t0.[MediaID] as [Arquivo.ID],
    r3.[Code] as [Arquivo.Codigo],
    r3.[Name] as [Arquivo.Nome],
    cast(null as nvarchar(max)) as [Arquivo.Url],
    cast(null as nvarchar(max)) as [Exibir.AFV],
    t0.[AllowedToB2B] as [Exibir.B2B],
    t0.[AllowedToB2C] as [Exibir.B2C],
    cast(null as nvarchar(max)) as [Exibir.Catalogo],
    cast(null as nvarchar(max)) as [Exibir.Franquia],
    cast(null as nvarchar(max)) as [Exibir.Loja]
  from [ProductMedia] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[ProductVariantID]
    left join [Object] r3 on r3.[ID] = t0.[MediaID]
GO

create view [CModeloProcesso] as
select
    t0.[ID] as [ID],
    t0.[Sequencia] as [Sequencia],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Classe.ID] as [Classe.ID],
    t0.[Classe.Nome] as [Classe.Nome],
    t0.[Classe.Titulo] as [Classe.Titulo],
    t0.[ProcessoPai.ID] as [ProcessoPai.ID],
    t0.[ProcessoPai.Sequencia] as [ProcessoPai.Sequencia],
    t0.[ProcessoPai.Nome] as [ProcessoPai.Nome],
    t0.[ProcessoPredecessor.ID] as [ProcessoPredecessor.ID],
    t0.[ProcessoPredecessor.Sequencia] as [ProcessoPredecessor.Sequencia],
    t0.[ProcessoPredecessor.Nome] as [ProcessoPredecessor.Nome],
    t0.[Grupo] as [Grupo],
    t0.[Ativo] as [Ativo],
    t0.[Tarefa.Nome] as [Tarefa.Nome],
    t0.[Tarefa.Corpo] as [Tarefa.Corpo],
    t0.[Tarefa.Empresa.ID] as [Tarefa.Empresa.ID],
    t0.[Tarefa.Empresa.Codigo] as [Tarefa.Empresa.Codigo],
    t0.[Tarefa.Empresa.Nome] as [Tarefa.Empresa.Nome],
    t0.[Tarefa.Categoria.ID] as [Tarefa.Categoria.ID],
    t0.[Tarefa.Categoria.Codigo] as [Tarefa.Categoria.Codigo],
    t0.[Tarefa.Categoria.Nome] as [Tarefa.Categoria.Nome],
    t0.[Tarefa.Previsao.InicioEm] as [Tarefa.Previsao.InicioEm],
    t0.[Tarefa.Previsao.TerminoEm] as [Tarefa.Previsao.TerminoEm],
    t0.[Tarefa.Previsao.Duracao] as [Tarefa.Previsao.Duracao],
    t0.[Tarefa.HorasPrevistas] as [Tarefa.HorasPrevistas],
    t0.[Tarefa.Solicitante.ID] as [Tarefa.Solicitante.ID],
    t0.[Tarefa.Solicitante.Codigo] as [Tarefa.Solicitante.Codigo],
    t0.[Tarefa.Solicitante.Nome] as [Tarefa.Solicitante.Nome],
    t0.[Tarefa.Responsavel.ID] as [Tarefa.Responsavel.ID],
    t0.[Tarefa.Responsavel.Codigo] as [Tarefa.Responsavel.Codigo],
    t0.[Tarefa.Responsavel.Nome] as [Tarefa.Responsavel.Nome],
    t0.[Tarefa.Projeto.ID] as [Tarefa.Projeto.ID],
    t0.[Tarefa.Projeto.Codigo] as [Tarefa.Projeto.Codigo],
    t0.[Tarefa.Projeto.Nome] as [Tarefa.Projeto.Nome]
  from [ProcessModel] t0
GO

create view [CMovimentacaoConta] as
select
    t0.[ID] as [ID],
    t0.[AccountID] as [ContaContabil.ID],
    r1.[Code] as [ContaContabil.Codigo],
    r1.[Name] as [ContaContabil.Nome],
    t0.[Code] as [Codigo],
    t0.[History] as [Historico],
    t0.[Date] as [Data],
    t0.[Debit] as [Debito],
    t0.[Credit] as [Credito],
    t0.[CreatedOn] as [CriadoEm],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[IsAutomatic] as [IndicaAutomatico],
    t0.[IsReconciled] as [IndicaConciliado],
    t0.[OriginID] as [Origem.ID],
    r2.[Code] as [Origem.Codigo],
    r2.[Name] as [Origem.Nome],
    r2.[ClassID] as [Origem.Classe.ID]
  from [AccountTransaction] t0
    left join [Object] r1 on r1.[ID] = t0.[AccountID]
    left join [Object] r2 on r2.[ID] = t0.[OriginID]
GO

create view [CNCM] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[Description] as [Descricao],
    t0.[Active] as [Ativo],
    t0.[Rate] as [AliquotaIPI]
  from [TaxClassification] t0
GO

create view [CNaturezaOperacao] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    t1.[TaxOperationTypeID] as [GrupoFiscalOperacao.ID],
    r1.[Codigo] as [GrupoFiscalOperacao.Codigo],
    r1.[Nome] as [GrupoFiscalOperacao.Nome],
    r1.[TipoMovimentacao] as [GrupoFiscalOperacao.TipoMovimentacao],
    r1.[IndicadorOperacao] as [GrupoFiscalOperacao.IndicadorOperacao],
    t1.[MarketCode] as [Mercado],
    t1.[SelfReferenceCode] as [Loja.CodigoAutoReferencia],
    t1.[InState] as [Loja.IndicaDentroEstado],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TaxOperation] t1 on t1.[ID] = o.[ID]
    left join [taxoperationtype] r1 on r1.[ID] = t1.[TaxOperationTypeID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CNavegacao] as
select
    t0.[ID] as [ID],
    cast(null as uniqueidentifier) as [Rota.ID],
    t0.[Rota.Codigo] as [Rota.Codigo],
    cast(null as nvarchar(max)) as [Rota.Url],
    cast(null as nvarchar(max)) as [Rota.UrlTemplate],
    cast(null as nvarchar(max)) as [Rota.Controlador],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[MaterialIcon] as [MaterialIcon],
    t0.[Modulo] as [Modulo],
    t0.[ModuloPrincipal] as [ModuloPrincipal],
    t0.[SequenciaEstruturada] as [SequenciaEstruturada],
    t0.[Tipo] as [Tipo],
    t0.[Grupo] as [Grupo],
    t0.[Ativo] as [Ativo]
  from [Navegacao] t0
GO

create view [CNotaFiscal] as
select
    t1.[ID] as [ID],
    (select o.[Code] from [Object] o where o.[ID] = t1.[ID]) as [Codigo],
    (select top 1 sr.[ID] from (select so.[ID], so.[Code], so.[Name], ko.[Code] as [EspecieCodigo], ko.[Name] as [EspecieNome], ks.[ModelNumber]
                 from [InvoiceSerie] s
                   join [Object] so on so.[ID] = s.[ID]
                   join [KindSerie] ks on ks.[ID] = s.[KindSerieID]
                   join [Object] ko on ko.[ID] = ks.[ID]) sr where sr.[Code] = t1.[InvoiceSerieCode] and sr.[ModelNumber] = t1.[ModelNumber]) as [Serie.ID],
    t1.[InvoiceSerieCode] as [Serie.Codigo],
    (select top 1 sr.[Name] from (select so.[ID], so.[Code], so.[Name], ko.[Code] as [EspecieCodigo], ko.[Name] as [EspecieNome], ks.[ModelNumber]
                 from [InvoiceSerie] s
                   join [Object] so on so.[ID] = s.[ID]
                   join [KindSerie] ks on ks.[ID] = s.[KindSerieID]
                   join [Object] ko on ko.[ID] = ks.[ID]) sr where sr.[Code] = t1.[InvoiceSerieCode] and sr.[ModelNumber] = t1.[ModelNumber]) as [Serie.Nome],
    (select top 1 sr.[EspecieCodigo] from (select so.[ID], so.[Code], so.[Name], ko.[Code] as [EspecieCodigo], ko.[Name] as [EspecieNome], ks.[ModelNumber]
                 from [InvoiceSerie] s
                   join [Object] so on so.[ID] = s.[ID]
                   join [KindSerie] ks on ks.[ID] = s.[KindSerieID]
                   join [Object] ko on ko.[ID] = ks.[ID]) sr where sr.[Code] = t1.[InvoiceSerieCode] and sr.[ModelNumber] = t1.[ModelNumber]) as [Serie.Especie.Codigo],
    (select top 1 sr.[EspecieNome] from (select so.[ID], so.[Code], so.[Name], ko.[Code] as [EspecieCodigo], ko.[Name] as [EspecieNome], ks.[ModelNumber]
                 from [InvoiceSerie] s
                   join [Object] so on so.[ID] = s.[ID]
                   join [KindSerie] ks on ks.[ID] = s.[KindSerieID]
                   join [Object] ko on ko.[ID] = ks.[ID]) sr where sr.[Code] = t1.[InvoiceSerieCode] and sr.[ModelNumber] = t1.[ModelNumber]) as [Serie.Especie.Nome],
    (select top 1 sr.[ModelNumber] from (select so.[ID], so.[Code], so.[Name], ko.[Code] as [EspecieCodigo], ko.[Name] as [EspecieNome], ks.[ModelNumber]
                 from [InvoiceSerie] s
                   join [Object] so on so.[ID] = s.[ID]
                   join [KindSerie] ks on ks.[ID] = s.[KindSerieID]
                   join [Object] ko on ko.[ID] = ks.[ID]) sr where sr.[Code] = t1.[InvoiceSerieCode] and sr.[ModelNumber] = t1.[ModelNumber]) as [Serie.Especie.NumeroModeloFiscal],
    t1.[BusinessPartnerOriginID] as [Emitente.ID],
    (select r1.[Code] from [Object] r1 where r1.[ID] = t1.[BusinessPartnerOriginID]) as [Emitente.Codigo],
    (select r1.[Name] from [Object] r1 where r1.[ID] = t1.[BusinessPartnerOriginID]) as [Emitente.Nome],
    (select r2.[FederalIdentity] from [BusinessPartner] r2 where r2.[ID] = t1.[BusinessPartnerOriginID]) as [Emitente.CNPJ],
    (select r2.[RegionalIdentity] from [BusinessPartner] r2 where r2.[ID] = t1.[BusinessPartnerOriginID]) as [Emitente.InscricaoEstadual],
    (select r3.[StoreCode] from [BusinessUnit] r3 where r3.[ID] = t1.[BusinessPartnerOriginID]) as [Emitente.Filial.CodigoLoja],
    (select r4.[Line1] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Linha1],
    (select r4.[Line2] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Linha2],
    (select r4.[Line3] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Linha3],
    (select r4.[Region] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Bairro],
    (select r4.[PostalCode] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Cep],
    (select r4.[CityFederalCode] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Cidade.CodigoIBGE],
    (select r4.[City] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Cidade.Nome],
    (select r4.[StateFederalCode] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Estado.CodigoIBGE],
    (select r4.[State] from [BusinessPartner] r2, [Address] r4 where r2.[ID] = t1.[BusinessPartnerOriginID] and r4.[ID] = r2.[BillToID]) as [Emitente.EnderecoCobranca.Estado.Sigla],
    t1.[BusinessPartnerDestinationID] as [Destinatario.ID],
    (select r5.[Code] from [Object] r5 where r5.[ID] = t1.[BusinessPartnerDestinationID]) as [Destinatario.Codigo],
    (select r5.[Name] from [Object] r5 where r5.[ID] = t1.[BusinessPartnerDestinationID]) as [Destinatario.Nome],
    (select r6.[FederalIdentity] from [BusinessPartner] r6 where r6.[ID] = t1.[BusinessPartnerDestinationID]) as [Destinatario.CNPJ],
    (select r6.[RegionalIdentity] from [BusinessPartner] r6 where r6.[ID] = t1.[BusinessPartnerDestinationID]) as [Destinatario.InscricaoEstadual],
    (select r7.[StoreCode] from [BusinessUnit] r7 where r7.[ID] = t1.[BusinessPartnerDestinationID]) as [Destinatario.Filial.CodigoLoja],
    (select r8.[Line1] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Linha1],
    (select r8.[Line2] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Linha2],
    (select r8.[Line3] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Linha3],
    (select r8.[Region] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Bairro],
    (select r8.[PostalCode] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Cep],
    (select r8.[CityFederalCode] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Cidade.CodigoIBGE],
    (select r8.[City] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Cidade.Nome],
    (select r8.[StateFederalCode] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Estado.CodigoIBGE],
    (select r8.[State] from [BusinessPartner] r6, [Address] r8 where r6.[ID] = t1.[BusinessPartnerDestinationID] and r8.[ID] = r6.[BillToID]) as [Destinatario.EnderecoCobranca.Estado.Sigla],
    t1.[CustomerID] as [Consumidor.ID],
    (select r9.[Code] from [Object] r9 where r9.[ID] = t1.[CustomerID]) as [Consumidor.Codigo],
    (select r9.[Name] from [Object] r9 where r9.[ID] = t1.[CustomerID]) as [Consumidor.Nome],
    (select r10.[FederalIdentity] from [Contact] r10 where r10.[ID] = t1.[CustomerID]) as [Consumidor.CPF],
    (select r10.[DocumentIdentity] from [Contact] r10 where r10.[ID] = t1.[CustomerID]) as [Consumidor.RG],
    (select r10.[Email] from [Contact] r10 where r10.[ID] = t1.[CustomerID]) as [Consumidor.Email],
    (select r11.[Line1] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Linha1],
    (select r11.[Line2] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Linha2],
    (select r11.[Line3] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Linha3],
    (select r11.[Region] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Bairro],
    (select r11.[PostalCode] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Cep],
    (select r11.[CityFederalCode] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Cidade.CodigoIBGE],
    (select r11.[City] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Cidade.Nome],
    (select r11.[StateFederalCode] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Estado.CodigoIBGE],
    (select r11.[State] from [Contact] r10, [Address] r11 where r10.[ID] = t1.[CustomerID] and r11.[ID] = r10.[BillToID]) as [Consumidor.EnderecoCobranca.Estado.Sigla],
    t1.[ShipperID] as [Transportadora.Empresa.ID],
    (select r12.[Code] from [Object] r12 where r12.[ID] = t1.[ShipperID]) as [Transportadora.Empresa.Codigo],
    (select r12.[Name] from [Object] r12 where r12.[ID] = t1.[ShipperID]) as [Transportadora.Empresa.Nome],
    (select r13.[FederalIdentity] from [BusinessPartner] r13 where r13.[ID] = t1.[ShipperID]) as [Transportadora.Empresa.CNPJ],
    (select r14.[Line1] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Linha1],
    (select r14.[Line2] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Linha2],
    (select r14.[Line3] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Linha3],
    (select r14.[Region] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Bairro],
    (select r14.[PostalCode] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Cep],
    (select r14.[CityFederalCode] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Cidade.CodigoIBGE],
    (select r14.[City] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Cidade.Nome],
    (select r14.[StateFederalCode] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Estado.CodigoIBGE],
    (select r14.[State] from [BusinessPartner] r13, [Address] r14 where r13.[ID] = t1.[ShipperID] and r14.[ID] = r13.[BillToID]) as [Transportadora.EnderecoCobranca.Estado.Sigla],
    t1.[CPF] as [CPF],
    t1.[DateOfIssue] as [Emissao],
    t1.[MovementDate] as [DataMovimentacao],
    t1.[CancellationDate] as [DataCancelamento],
    t1.[TaxOperationTypeID] as [GrupoFiscalOperacao.ID],
    (select r15.[Codigo] from [taxoperationtype] r15 where r15.[ID] = t1.[TaxOperationTypeID]) as [GrupoFiscalOperacao.Codigo],
    (select r15.[Nome] from [taxoperationtype] r15 where r15.[ID] = t1.[TaxOperationTypeID]) as [GrupoFiscalOperacao.Nome],
    (select r15.[TipoMovimentacao] from [taxoperationtype] r15 where r15.[ID] = t1.[TaxOperationTypeID]) as [GrupoFiscalOperacao.TipoMovimentacao],
    (select r15.[IndicadorOperacao] from [taxoperationtype] r15 where r15.[ID] = t1.[TaxOperationTypeID]) as [GrupoFiscalOperacao.IndicadorOperacao],
    t1.[TaxOperationID] as [NaturezaOperacao.ID],
    (select r16.[Code] from [Object] r16 where r16.[ID] = t1.[TaxOperationID]) as [NaturezaOperacao.Codigo],
    (select r16.[Name] from [Object] r16 where r16.[ID] = t1.[TaxOperationID]) as [NaturezaOperacao.Nome],
    t1.[IOTypeCode] as [TipoMovimentacao],
    t1.[ModelNumber] as [NumeroModeloFiscal],
    t1.[OriginCode] as [Origem],
    t1.[FreightTypeCode] as [TipoFrete],
    t1.[ItensAmount] as [ValorItens],
    t1.[FreightAmount] as [ValorFrete],
    t1.[InsuranceAmount] as [ValorSeguro],
    t1.[DiscountAmount] as [ValorDesconto],
    t1.[ChargeAmount] as [ValorEncargo],
    t1.[Amount] as [ValorTotal],
    t1.[Quantity] as [quantidade],
    t1.[IBPTAmount] as [IBPT.Valor],
    t1.[IBPTFederalAmount] as [IBPT.ValorNacional],
    t1.[IBPTStateAmount] as [IBPT.ValorEstadual],
    t1.[IBPTMunicipalAmount] as [IBPT.ValorMunicipal],
    t1.[Notes] as [Notas],
    t1.[ComplementaryInfo] as [InformacaoComplementar],
    t1.[IsCancelled] as [IndicaCancelada],
    t1.[IsConsumer] as [IndicaConsumidor],
    t1.[IsPrinted] as [IndicaImpressa],
    t1.[IsDraft] as [IndicaPreNota],
    t1.[VolumeQuantity] as [Volume.Quantidade],
    t1.[VolumeKind] as [Volume.Tipo],
    t1.[VolumeBrand] as [Volume.Marca],
    t1.[GrossWeight] as [Peso.Bruto],
    t1.[NetWeight] as [Peso.Liquido],
    t1.[eDocIssuanceTypeCode] as [Sefaz.TipoEmissao],
    t1.[eDocStatusCode] as [Sefaz.Status],
    t1.[eDocEmail] as [Sefaz.Email],
    t1.[eDocKey] as [Sefaz.Chave],
    t1.[eDocQRCode] as [Sefaz.QRCode],
    t1.[eDocPdfID] as [Sefaz.PDF.ID],
    (select r17.[Url] from [File] r17 where r17.[ID] = t1.[eDocPdfID]) as [Sefaz.PDF.Url],
    t1.[eDocAuthorizationTicket] as [Sefaz.ProtocoloAutorizacao],
    t1.[eDocAuthorizationDate] as [Sefaz.DataAutorizacao],
    t1.[eDocTypeCode] as [Sefaz.Finalidade],
    t1.[eDocIsStoredInCloud] as [Sefaz.IndicaArmazenadoNaNuvem],
    cast(case when t1.[eDocXmlContentBase64] is not null and t1.[eDocAuthorizationTicket] is not null then 1 else 0 end as bit) as [Sefaz.PossuiXmlAutorizacao],
    cast(case when t1.[eDocXmlCancelContentBase64] is not null and t1.[eDocCancellationTicket] is not null then 1 else 0 end as bit) as [Sefaz.PossuiXmlCancelamento],
    cast(case when t1.[Sefaz.Inutilizacao.XMLBase64] is not null and t1.[Sefaz.Inutilizacao.Protocolo] is not null then 1 else 0 end as bit) as [Sefaz.PossuiXmlInutilizacao],
    t1.[eDocCancellationKey] as [Sefaz.Cancelamento.Chave],
    t1.[eDocCancellationTicket] as [Sefaz.Cancelamento.Protocolo],
    t1.[eDocCancellationDate] as [Sefaz.Cancelamento.DataAutorizacao],
    t1.[eDocCancellationReason] as [Sefaz.Cancelamento.Motivo],
    t1.[eDocCancelationIsStoredInCloud] as [Sefaz.Cancelamento.IndicaArmazenadoNaNuvem],
    t1.[Sefaz.Inutilizacao.Data] as [Sefaz.Inutilizacao.Data],
    t1.[Sefaz.Inutilizacao.Motivo] as [Sefaz.Inutilizacao.Motivo],
    t1.[Sefaz.Inutilizacao.Protocolo] as [Sefaz.Inutilizacao.Protocolo],
    (select o.[Active] from [Object] o where o.[ID] = t1.[ID]) as [Ativo],
    (select o.[CreatedOn] from [Object] o where o.[ID] = t1.[ID]) as [CriadoEm],
    (select o.[CreatedByID] from [Object] o where o.[ID] = t1.[ID]) as [CriadoPor.ID],
    (select o.[ModifiedOn] from [Object] o where o.[ID] = t1.[ID]) as [ModificadoEm],
    (select o.[ModifiedByID] from [Object] o where o.[ID] = t1.[ID]) as [ModificadoPor.ID],
    (select o.[ExternalKey] from [Object] o where o.[ID] = t1.[ID]) as [ChaveExterna],
    t1.[SATEquipmentNumber] as [SAT.NumeroEquipamento],
    t1.[SATErrorQtty] as [SAT.QuantidadeFalhas],
    t1.[Sefaz.Inutilizacao.XMLBase64] as [Sefaz.Inutilizacao.XMLBase64],
    cast(null as nvarchar(max)) as [Venda.NotaFiscal.ID],
    (select o.[Name] from [Object] o where o.[ID] = t1.[ID]) as [Nome],
    (select o.[Description] from [Object] o where o.[ID] = t1.[ID]) as [Descricao],
    (select o.[ClassID] from [Object] o where o.[ID] = t1.[ID]) as [Classe.ID],
    (select r18.[Name] from [Object] o, [Class] r18 where o.[ID] = t1.[ID] and r18.[ID] = o.[ClassID]) as [Classe.Nome],
    (select r18.[Title] from [Object] o, [Class] r18 where o.[ID] = t1.[ID] and r18.[ID] = o.[ClassID]) as [Classe.Titulo],
    (select o.[IsRestrict] from [Object] o where o.[ID] = t1.[ID]) as [IndicaRestrito],
    (select o.[PictureID] from [Object] o where o.[ID] = t1.[ID]) as [Imagem.ID],
    (select o.[Rate] from [Object] o where o.[ID] = t1.[ID]) as [NivelAvaliacao],
    (select ua.[OwningID] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.Responsavel.ID],
    (select r19.[Code] from [Object] o, [FollowUp] ua, [Object] r19 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r19.[ID] = ua.[OwningID]) as [UltimoAcompanhamento.Responsavel.Codigo],
    (select r19.[Name] from [Object] o, [FollowUp] ua, [Object] r19 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r19.[ID] = ua.[OwningID]) as [UltimoAcompanhamento.Responsavel.Nome],
    (select r20.[DepartmentID] from [Object] o, [FollowUp] ua, [User] r20 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r20.[ID] = ua.[OwningID]) as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    (select r21.[Code] from [Object] o, [FollowUp] ua, [User] r20, [Object] r21 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r20.[ID] = ua.[OwningID] and r21.[ID] = r20.[DepartmentID]) as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    (select r21.[Name] from [Object] o, [FollowUp] ua, [User] r20, [Object] r21 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r20.[ID] = ua.[OwningID] and r21.[ID] = r20.[DepartmentID]) as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    (select r22.[Name] from [Object] o, [FollowUp] ua, [Object] r22 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r22.[ID] = ua.[FromID]) as [UltimoAcompanhamento.De.Nome],
    (select ua.[StatusID] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.Status.ID],
    (select r23.[Name] from [Object] o, [FollowUp] ua, [Status] r23 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r23.[ID] = ua.[StatusID]) as [UltimoAcompanhamento.Status.Nome],
    (select r23.[MasterStatus] from [Object] o, [FollowUp] ua, [Status] r23 where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID]) and r23.[ID] = ua.[StatusID]) as [UltimoAcompanhamento.Status.StatusMestre],
    (select ua.[Priority] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.Prioridade],
    (select ua.[StartOn] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.Previsao.InicioEm],
    (select ua.[FinishOn] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.Previsao.TerminoEm],
    (select ua.[IsComplete] from [Object] o, [FollowUp] ua where o.[ID] = t1.[ID] and ua.[ObjectID] = o.[ID] and ua.[Sequence] = (select max(f.[Sequence]) from [FollowUp] f where f.[ObjectID] = o.[ID])) as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Invoice] t1
GO

create view [COperacaoVenda] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[StartsOn] as [InicioEm],
    t1.[FinishesOn] as [TerminoEm],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r1.[Code] as [TabelaPreco.Codigo],
    r1.[Name] as [TabelaPreco.Nome],
    t1.[CanChangeDiscount] as [Permitir.AlterarDesconto],
    t1.[CanChangePrice] as [Permitir.AlterarPreco],
    t1.[CanChangePriceTable] as [Permitir.AlterarTabelaPreco],
    t1.[CanRegisterCustomer] as [Permitir.CadastrarCliente],
    t1.[AllowMixedPayment] as [Permitir.FormaMista],
    t1.[DiscountRate] as [Desconto.PercentualPadrao],
    t1.[LimitDiscount] as [Desconto.LimiteVendedor],
    t1.[ItemLimitDiscount] as [Desconto.LimiteVendedorItem],
    t1.[ManagerLimitDiscount] as [Desconto.LimiteGerente],
    t1.[ManagerItemLimitDiscount] as [Desconto.LimiteGerenteItem],
    cast(null as nvarchar(max)) as [Atacado.TipoPedidoAtacado.ID],
    cast(null as nvarchar(max)) as [Atacado.TipoPedidoAtacado.Codigo],
    cast(null as nvarchar(max)) as [Atacado.TipoPedidoAtacado.Nome],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [SalePreset] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[PriceTableID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [COrdemConsultaDinamica] as
select
    t0.[ID] as [ID],
    t0.[ConsultaDinamica.ID] as [ConsultaDinamica.ID],
    r1.[Titulo] as [ConsultaDinamica.Titulo],
    r1.[View] as [ConsultaDinamica.View],
    cast(null as uniqueidentifier) as [ConsultaDinamica.Rota.ID],
    r1.[Rota.Codigo] as [ConsultaDinamica.Rota.Codigo],
    t0.[Expressao] as [Expressao],
    t0.[Sequencia] as [Sequencia]
  from [OrdemConsultaDinamica] t0
    left join [ConsultaDinamica] r1 on r1.[ID] = t0.[ConsultaDinamica.ID]
GO

create view [COrigemFaturaPagar] as
select
    t0.[ID] as [ID],
    t0.[APInvoiceID] as [Fatura.ID],
    r1.[Code] as [Fatura.Codigo],
    r1.[Name] as [Fatura.Nome],
    t0.[ObjectID] as [Origem.ID],
    r2.[Code] as [Origem.Codigo],
    r2.[Name] as [Origem.Nome]
  from [APInvoiceOrigin] t0
    left join [Object] r1 on r1.[ID] = t0.[APInvoiceID]
    left join [Object] r2 on r2.[ID] = t0.[ObjectID]
GO

create view [COrigemFaturaReceber] as
select
    t0.[ID] as [ID],
    t0.[ARInvoiceID] as [Fatura.ID],
    r1.[Code] as [Fatura.Codigo],
    t0.[ObjectID] as [Origem.ID],
    r2.[Code] as [Origem.Codigo],
    r2.[Name] as [Origem.Nome]
  from [ARInvoiceOrigin] t0
    left join [Object] r1 on r1.[ID] = t0.[ARInvoiceID]
    left join [Object] r2 on r2.[ID] = t0.[ObjectID]
GO

create view [COrigemTributo] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo]
  from [TaxOrigin] t0
GO

create view [CPagamentoPedidoVarejo] as
select
    t0.[ID] as [ID],
    t0.[RetailOrderID] as [PedidoVarejo.ID],
    r1.[Code] as [PedidoVarejo.Codigo],
    r3.[StoreCode] as [PedidoVarejo.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [PedidoVarejo.Filial.Empresa.ID],
    r2.[DateOfIssue] as [PedidoVarejo.Emissao],
    r2.[FinishedOn] as [PedidoVarejo.TerminoEm],
    r2.[StatusCode] as [PedidoVarejo.Status],
    t0.[DueDate] as [Vencimento],
    t0.[Sequence] as [Parcela],
    t0.[TypeCode] as [Tipo],
    t0.[Amount] as [Valor],
    t0.[CardBrandID] as [Cartao.BandeiraCartao.ID],
    r4.[Code] as [Cartao.BandeiraCartao.Codigo],
    r4.[Name] as [Cartao.BandeiraCartao.Nome],
    t0.[AuthorizationNumber] as [Cartao.Autorizacao],
    cast(null as nvarchar(max)) as [Cartao.Numero],
    t0.[Installment] as [Cartao.NumeroParcelas],
    t0.[BankCode] as [Cheque.Banco],
    t0.[AgencyCode] as [Cheque.Agencia],
    t0.[BankAccountCode] as [Cheque.ContaCorrente],
    cast(null as nvarchar(max)) as [Cheque.Numero],
    cast(null as nvarchar(max)) as [Cheque.CMC7],
    cast(null as nvarchar(max)) as [Titulo.Numero],
    cast(null as bit) as [Confirmado]
  from [RetailOrderPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[RetailOrderID]
    left join [RetailOrder] r2 on r2.[ID] = t0.[RetailOrderID]
    left join [BusinessUnit] r3 on r3.[ID] = r2.[BusinessUnitID]
    left join [Object] r4 on r4.[ID] = t0.[CardBrandID]
GO

create view [CPagamentoVendaVarejo] as
select
    t0.[ID] as [ID],
    t0.[RetailTicketID] as [VendaVarejo.ID],
    r1.[Code] as [VendaVarejo.Codigo],
    r3.[StoreCode] as [VendaVarejo.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [VendaVarejo.Filial.Empresa.ID],
    r4.[Code] as [VendaVarejo.Filial.Empresa.Codigo],
    r4.[Name] as [VendaVarejo.Filial.Empresa.Nome],
    r5.[FederalIdentity] as [VendaVarejo.Filial.Empresa.CNPJ],
    r2.[DateOfIssue] as [VendaVarejo.Emissao],
    r2.[FinishedOn] as [VendaVarejo.TerminoEm],
    r2.[StatusCode] as [VendaVarejo.Status],
    t0.[DueDate] as [Vencimento],
    t0.[Sequence] as [Parcela],
    t0.[TypeCode] as [Tipo],
    t0.[Amount] as [Valor],
    t0.[CardBrandID] as [Cartao.BandeiraCartao.ID],
    r6.[Code] as [Cartao.BandeiraCartao.Codigo],
    r6.[Name] as [Cartao.BandeiraCartao.Nome],
    t0.[AuthorizationNumber] as [Cartao.Autorizacao],
    cast(null as nvarchar(max)) as [Cartao.Numero],
    t0.[Installment] as [Cartao.NumeroParcelas],
    t0.[BankCode] as [Cheque.Banco],
    t0.[AgencyCode] as [Cheque.Agencia],
    t0.[BankAccountCode] as [Cheque.ContaCorrente],
    cast(null as nvarchar(max)) as [Cheque.Numero],
    cast(null as nvarchar(max)) as [Cheque.CMC7],
    cast(null as nvarchar(max)) as [Titulo.Numero],
    cast(null as bit) as [Confirmado],
    t0.[IndicaFinanceiroGerado] as [IndicaFinanceiroGerado],
    cast(null as nvarchar(max)) as [VendaVarejo.Vendedor.ID],
    r7.[Code] as [VendaVarejo.Terminal.Codigo],
    r2.[InvoiceID] as [Venda.NotaFiscal.ID],
    cast(null as uniqueidentifier) as [TEF.ID]
  from [RetailTicketPayment] t0
    left join [Object] r1 on r1.[ID] = t0.[RetailTicketID]
    left join [RetailTicket] r2 on r2.[ID] = t0.[RetailTicketID]
    left join [BusinessUnit] r3 on r3.[ID] = r2.[BusinessUnitID]
    left join [Object] r4 on r4.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r5 on r5.[ID] = r2.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = t0.[CardBrandID]
    left join [Object] r7 on r7.[ID] = r2.[CashRegisterID]
GO

create view [CParametro] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[Value] as [Valor],
    t0.[Description] as [Descricao],
    t0.[SystemType] as [Tipo],
    t0.[CreatedByID] as [CriadoPor.ID],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedByID] as [ModificadoPor.ID],
    t0.[ModifiedOn] as [ModificadoEm]
  from [Parameter] t0
GO

create view [CParametroLoja] as
select
    t0.[ID] as [ID],
    t0.[Value] as [Valor],
    t0.[BusinessUnitID] as [Filial.ID],
    r2.[StoreCode] as [Filial.CodigoLoja],
    t0.[ParameterID] as [Parametro.ID],
    r1.[Code] as [Parametro.Codigo],
    r1.[Name] as [Parametro.Nome],
    r1.[Value] as [Parametro.Valor],
    r1.[Description] as [Parametro.Descricao],
    r1.[SystemType] as [Parametro.Tipo],
    r1.[CreatedByID] as [Parametro.CriadoPor.ID],
    r1.[CreatedOn] as [Parametro.CriadoEm],
    r1.[ModifiedByID] as [Parametro.ModificadoPor.ID],
    r1.[ModifiedOn] as [Parametro.ModificadoEm],
    r1.[Code] as [Codigo],
    r1.[Name] as [Nome],
    r1.[Description] as [Descricao],
    r1.[SystemType] as [Tipo]
  from [ParameterBusinessUnit] t0
    left join [Parameter] r1 on r1.[ID] = t0.[ParameterID]
    left join [BusinessUnit] r2 on r2.[ID] = t0.[BusinessUnitID]
GO

create view [CParcelaCartaoPagar] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[APCardID] as [Cartao.ID],
    r1.[Code] as [Cartao.Codigo],
    r1.[Active] as [Cartao.Ativo],
    r2.[SupplierID] as [Cartao.Fornecedor.Empresa.ID],
    r3.[Code] as [Cartao.Fornecedor.Empresa.Codigo],
    r3.[Name] as [Cartao.Fornecedor.Empresa.Nome],
    r4.[FederalIdentity] as [Cartao.Fornecedor.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Cartao.Fornecedor.Contato.ID],
    cast(null as nvarchar(max)) as [Cartao.Fornecedor.Contato.Codigo],
    cast(null as nvarchar(max)) as [Cartao.Fornecedor.Contato.Nome],
    cast(null as nvarchar(max)) as [Cartao.Fornecedor.Contato.CPF],
    r5.[StoreCode] as [Cartao.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [Cartao.Filial.Empresa.ID],
    r6.[Code] as [Cartao.Filial.Empresa.Codigo],
    r6.[Name] as [Cartao.Filial.Empresa.Nome],
    r7.[FederalIdentity] as [Cartao.Filial.Empresa.CNPJ],
    r2.[DateOfIssue] as [Cartao.Emissao],
    r2.[Amount] as [Cartao.ValorOriginal],
    r2.[Outstanding] as [Cartao.ValorEmAberto],
    r2.[PaidAmount] as [Cartao.ValorLiquidado],
    r2.[RebateAmount] as [Cartao.ValorAbatido],
    r2.[Installment] as [Cartao.NumeroParcelas],
    r2.[PartialCardNumber] as [Cartao.NumeroCartaoParcial],
    r2.[AuthorizationCode] as [Cartao.CodigoAutorizacao],
    r2.[GatewayTransactionCode] as [Cartao.CodigoTrancacao],
    r2.[CardBrandID] as [Cartao.Bandeira.ID],
    r8.[Code] as [Cartao.Bandeira.Codigo],
    r8.[Name] as [Cartao.Bandeira.Nome],
    r2.[OriginID] as [Cartao.Origem.ID],
    r9.[Code] as [Cartao.Origem.Codigo],
    r9.[Name] as [Cartao.Origem.Nome],
    r10.[ParentID] as [Categoria.ID],
    r11.[Code] as [Categoria.Codigo],
    r11.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r12.[Code] as [Subcategoria.Codigo],
    r12.[Name] as [Subcategoria.Nome],
    r10.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r13.[Code] as [RateioCentroCusto.Codigo],
    r13.[Name] as [RateioCentroCusto.Nome],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r14.[Code] as [MovimentacaoConta.Codigo],
    r14.[Date] as [MovimentacaoConta.Data],
    r14.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t1.[AccountID] as [ContaAnalitica.ID],
    r15.[Code] as [ContaAnalitica.Codigo],
    r15.[Name] as [ContaAnalitica.Nome],
    t1.[IsReconciled] as [IndicaConciliado],
    cast(null as nvarchar(max)) as [Cartao.Fornecedor.Contato.CNPJ],
    o.[ClassID] as [Classe.ID],
    r16.[Name] as [Classe.Nome],
    r16.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r17.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r17.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r18.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r19.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r19.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r20.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r21.[Name] as [UltimoAcompanhamento.Status.Nome],
    r21.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [APCardDue] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[APCardID]
    left join [APCard] r2 on r2.[ID] = t1.[APCardID]
    left join [Object] r3 on r3.[ID] = r2.[SupplierID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[SupplierID]
    left join [BusinessUnit] r5 on r5.[ID] = r2.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r7 on r7.[ID] = r2.[BusinessUnitID]
    left join [Object] r8 on r8.[ID] = r2.[CardBrandID]
    left join [Object] r9 on r9.[ID] = r2.[OriginID]
    left join [FinancialCategory] r10 on r10.[ID] = t1.[FinancialCategoryID]
    left join [Object] r11 on r11.[ID] = r10.[ParentID]
    left join [Object] r12 on r12.[ID] = t1.[FinancialCategoryID]
    left join [Object] r13 on r13.[ID] = t1.[CostCenterSplittingID]
    left join [AccountTransaction] r14 on r14.[ID] = t1.[AccountTransactionID]
    left join [Object] r15 on r15.[ID] = t1.[AccountID]
    left join [Class] r16 on r16.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r17 on r17.[ID] = ua.[OwningID]
    left join [User] r18 on r18.[ID] = ua.[OwningID]
    left join [Object] r19 on r19.[ID] = r18.[DepartmentID]
    left join [Object] r20 on r20.[ID] = ua.[FromID]
    left join [Status] r21 on r21.[ID] = ua.[StatusID]
GO

create view [CParcelaCartaoReceber] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    t1.[InstallmentCode] as [Parcela],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[ARCardID] as [Cartao.ID],
    r1.[Code] as [Cartao.Codigo],
    r1.[Active] as [Cartao.Ativo],
    t2.[CustomerID] as [Cartao.Cliente.Empresa.ID],
    r2.[Code] as [Cartao.Cliente.Empresa.Codigo],
    r2.[Name] as [Cartao.Cliente.Empresa.Nome],
    r3.[FederalIdentity] as [Cartao.Cliente.Empresa.CNPJ],
    t2.[CustomerID] as [Cartao.Cliente.Contato.ID],
    r2.[Code] as [Cartao.Cliente.Contato.Codigo],
    r2.[Name] as [Cartao.Cliente.Contato.Nome],
    r4.[FederalIdentity] as [Cartao.Cliente.Contato.CPF],
    r5.[StoreCode] as [Cartao.Filial.CodigoLoja],
    t2.[BusinessUnitID] as [Cartao.Filial.Empresa.ID],
    r6.[Code] as [Cartao.Filial.Empresa.Codigo],
    r6.[Name] as [Cartao.Filial.Empresa.Nome],
    r7.[FederalIdentity] as [Cartao.Filial.Empresa.CNPJ],
    t2.[DateOfIssue] as [Cartao.Emissao],
    t2.[TaxRate] as [Cartao.PercentualTaxa],
    t2.[Amount] as [Cartao.ValorOriginal],
    t2.[Outstanding] as [Cartao.ValorEmAberto],
    t2.[PaidAmount] as [Cartao.ValorLiquidado],
    r8.[RebateAmount] as [Cartao.ValorAbatido],
    t2.[Installment] as [Cartao.NumeroParcelas],
    t2.[PartialCardNumber] as [Cartao.NumeroCartaoParcial],
    t2.[AuthorizationCode] as [Cartao.CodigoAutorizacao],
    t2.[GatewayTransactionCode] as [Cartao.CodigoTrancacao],
    t2.[CardBrandID] as [Cartao.Bandeira.ID],
    r9.[Code] as [Cartao.Bandeira.Codigo],
    r9.[Name] as [Cartao.Bandeira.Nome],
    t2.[OriginID] as [Cartao.Origem.ID],
    r10.[Code] as [Cartao.Origem.Codigo],
    r10.[Name] as [Cartao.Origem.Nome],
    r11.[ParentID] as [Categoria.ID],
    r12.[Code] as [Categoria.Codigo],
    r12.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r13.[Code] as [Subcategoria.Codigo],
    r13.[Name] as [Subcategoria.Nome],
    r11.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r14.[Code] as [RateioCentroCusto.Codigo],
    r14.[Name] as [RateioCentroCusto.Nome],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    t1.[TaxAmount] as [ValorTaxa],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r15.[Code] as [MovimentacaoConta.Codigo],
    r15.[Date] as [MovimentacaoConta.Data],
    r15.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    t1.[AccountID] as [ContaAnalitica.ID],
    r16.[Code] as [ContaAnalitica.Codigo],
    r16.[Name] as [ContaAnalitica.Nome],
    t1.[IsReconciled] as [IndicaConciliado],
    o.[ClassID] as [Classe.ID],
    r17.[Name] as [Classe.Nome],
    r17.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r18.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r18.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r19.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r20.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r20.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r21.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r22.[Name] as [UltimoAcompanhamento.Status.Nome],
    r22.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ARCardDue] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[ARCardID]
    left join [ARCard] t2 on t2.[ID] = t1.[ARCardID]
    left join [Object] r2 on r2.[ID] = t2.[CustomerID]
    left join [BusinessPartner] r3 on r3.[ID] = t2.[CustomerID]
    left join [Contact] r4 on r4.[ID] = t2.[CustomerID]
    left join [BusinessUnit] r5 on r5.[ID] = t2.[BusinessUnitID]
    left join [Object] r6 on r6.[ID] = t2.[BusinessUnitID]
    left join [BusinessPartner] r7 on r7.[ID] = t2.[BusinessUnitID]
    left join [ARCard] r8 on r8.[ID] = t1.[ARCardID]
    left join [Object] r9 on r9.[ID] = t2.[CardBrandID]
    left join [Object] r10 on r10.[ID] = t2.[OriginID]
    left join [FinancialCategory] r11 on r11.[ID] = t1.[FinancialCategoryID]
    left join [Object] r12 on r12.[ID] = r11.[ParentID]
    left join [Object] r13 on r13.[ID] = t1.[FinancialCategoryID]
    left join [Object] r14 on r14.[ID] = t1.[CostCenterSplittingID]
    left join [AccountTransaction] r15 on r15.[ID] = t1.[AccountTransactionID]
    left join [Object] r16 on r16.[ID] = t1.[AccountID]
    left join [Class] r17 on r17.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r18 on r18.[ID] = ua.[OwningID]
    left join [User] r19 on r19.[ID] = ua.[OwningID]
    left join [Object] r20 on r20.[ID] = r19.[DepartmentID]
    left join [Object] r21 on r21.[ID] = ua.[FromID]
    left join [Status] r22 on r22.[ID] = ua.[StatusID]
GO

create view [CParcelaPagamento] as
select
    t0.[ID] as [ID],
    t0.[PaymentTermID] as [CondicaoPagamento.ID],
    r1.[Code] as [CondicaoPagamento.Codigo],
    r1.[Name] as [CondicaoPagamento.Nome],
    t0.[CardBrandID] as [BandeiraCartao.ID],
    r2.[Code] as [BandeiraCartao.Codigo],
    r2.[Name] as [BandeiraCartao.Nome],
    t0.[Code] as [Codigo],
    t0.[ParcialRate] as [Percentual],
    t0.[TermInDays] as [PrazoEmDias],
    t0.[TypeCode] as [TipoPagamento]
  from [PaymentMethod] t0
    left join [Object] r1 on r1.[ID] = t0.[PaymentTermID]
    left join [Object] r2 on r2.[ID] = t0.[CardBrandID]
GO

create view [CParcelamentoBandeiraCartao] as
select
    t0.[ID] as [ID],
    t0.[CardBrandID] as [BandeiraCartao.ID],
    r1.[Code] as [BandeiraCartao.Codigo],
    r1.[Name] as [BandeiraCartao.Nome],
    t0.[Installment] as [NumeroParcelas],
    t0.[MinimumAmountValue] as [ValorMinimoParcela],
    t0.[TaxRate] as [PercentualTaxa]
  from [CardSettings] t0
    left join [Object] r1 on r1.[ID] = t0.[CardBrandID]
GO

create view [CPedidoAbastecimento] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    t1.[SupplyDate] as [DataAbastecimento],
    t1.[Status] as [Status],
    t1.[EndDate] as [DataConclusao],
    cast(null as float) as [QuantidadeProdutos],
    cast(null as float) as [QuantidadeConferida],
    cast(null as float) as [TotalConferencia],
    cast(null as uniqueidentifier) as [Conferente.ID],
    cast(null as nvarchar(max)) as [Conferente.Codigo],
    cast(null as nvarchar(max)) as [Conferente.Nome],
    t1.[SupplyPlanID] as [PlanoAbastecimento.ID],
    r1.[Code] as [PlanoAbastecimento.Codigo],
    r1.[Name] as [PlanoAbastecimento.Nome],
    t1.[BusinessUnitId] as [Filial.Empresa.ID],
    r2.[Code] as [Filial.Empresa.Codigo],
    r2.[Name] as [Filial.Empresa.Nome],
    r3.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitOriginID] as [FilialOrigem.Empresa.ID],
    r4.[Code] as [FilialOrigem.Empresa.Codigo],
    r4.[Name] as [FilialOrigem.Empresa.Nome],
    cast(null as nvarchar(max)) as [FilialOrigem.CodigoLoja],
    cast(null as nvarchar(max)) as [Produto.ID],
    cast(null as nvarchar(max)) as [Fabricacao.ReferenciaFabricante],
    cast(null as nvarchar(max)) as [Composicao.Nome],
    cast(null as nvarchar(max)) as [Marca.ID],
    cast(null as nvarchar(max)) as [Marca.Codigo],
    cast(null as nvarchar(max)) as [Marca.Nome],
    cast(null as nvarchar(max)) as [Colecao.ID],
    cast(null as nvarchar(max)) as [Colecao.Codigo],
    cast(null as nvarchar(max)) as [Colecao.Nome],
    cast(null as nvarchar(max)) as [IndicaCadastroSimplificado],
    cast(null as nvarchar(max)) as [Tipo.ID],
    cast(null as nvarchar(max)) as [Tipo.Codigo],
    cast(null as nvarchar(max)) as [Tipo.Nome],
    cast(null as nvarchar(max)) as [Grupo.ID],
    cast(null as nvarchar(max)) as [Grupo.Codigo],
    cast(null as nvarchar(max)) as [Grupo.Nome],
    cast(null as nvarchar(max)) as [Subgrupo.ID],
    cast(null as nvarchar(max)) as [Subgrupo.Codigo],
    cast(null as nvarchar(max)) as [Subgrupo.Nome],
    cast(null as nvarchar(max)) as [Linha.ID],
    cast(null as nvarchar(max)) as [Linha.Codigo],
    cast(null as nvarchar(max)) as [Linha.Nome],
    cast(null as nvarchar(max)) as [Grade.ID],
    cast(null as nvarchar(max)) as [Grade.Codigo],
    cast(null as nvarchar(max)) as [Grade.Nome],
    cast(null as nvarchar(max)) as [Composicao.ID],
    cast(null as nvarchar(max)) as [Composicao.Codigo],
    cast(null as nvarchar(max)) as [Fabricacao.Fornecedor.Empresa.Nome],
    cast(null as nvarchar(max)) as [Genero],
    cast(null as nvarchar(max)) as [CanalVenda.Loja],
    cast(null as nvarchar(max)) as [CanalVenda.Franquia],
    cast(null as nvarchar(max)) as [CanalVenda.LojaVirtual],
    cast(null as nvarchar(max)) as [CanalVenda.AFV],
    cast(null as nvarchar(max)) as [CanalVenda.B2B],
    cast(null as nvarchar(max)) as [Unidade.ID],
    cast(null as nvarchar(max)) as [Unidade.Codigo],
    cast(null as nvarchar(max)) as [Unidade.Nome],
    cast(null as nvarchar(max)) as [Fisco.NCM.ID],
    cast(null as nvarchar(max)) as [Fisco.NCM.Codigo],
    cast(null as nvarchar(max)) as [Fisco.NCM.Nome],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.ID],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.Codigo],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.Nome],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.ID],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.Nome],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.ID],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.Nome],
    cast(null as nvarchar(max)) as [Fisco.GrupoFiscalProduto.ID],
    cast(null as nvarchar(max)) as [Fisco.GrupoFiscalProduto.Codigo],
    cast(null as nvarchar(max)) as [Fisco.GrupoFiscalProduto.Nome],
    cast(null as nvarchar(max)) as [Fisco.GrupoComposicaoImposto.ID],
    cast(null as nvarchar(max)) as [Fisco.GrupoComposicaoImposto.Codigo],
    cast(null as nvarchar(max)) as [Fisco.GrupoComposicaoImposto.Nome],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r5.[Name] as [Classe.Nome],
    r5.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r7.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r8.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r8.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r9.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r10.[Name] as [UltimoAcompanhamento.Status.Nome],
    r10.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [SupplyOrder] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[SupplyPlanID]
    left join [Object] r2 on r2.[ID] = t1.[BusinessUnitId]
    left join [BusinessUnit] r3 on r3.[ID] = t1.[BusinessUnitId]
    left join [Object] r4 on r4.[ID] = t1.[BusinessUnitOriginID]
    left join [Class] r5 on r5.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r6 on r6.[ID] = ua.[OwningID]
    left join [User] r7 on r7.[ID] = ua.[OwningID]
    left join [Object] r8 on r8.[ID] = r7.[DepartmentID]
    left join [Object] r9 on r9.[ID] = ua.[FromID]
    left join [Status] r10 on r10.[ID] = ua.[StatusID]
GO

create view [CPedidoAtacado] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[ExternalCode] as [CodigoExterno],
    t1.[CustomerOrderCode] as [CodigoOrdemCompra],
    t1.[CustomerID] as [Cliente.Empresa.ID],
    r1.[Code] as [Cliente.Empresa.Codigo],
    r1.[Name] as [Cliente.Empresa.Nome],
    r2.[FederalIdentity] as [Cliente.Empresa.CNPJ],
    cast(null as uniqueidentifier) as [Cliente.Contato.ID],
    cast(null as nvarchar(max)) as [Cliente.Contato.Codigo],
    cast(null as nvarchar(max)) as [Cliente.Contato.Nome],
    cast(null as nvarchar(max)) as [Cliente.Contato.CPF],
    t1.[SellerID] as [Representante.Empresa.ID],
    r3.[Code] as [Representante.Empresa.Codigo],
    r3.[Name] as [Representante.Empresa.Nome],
    r4.[FederalIdentity] as [Representante.Empresa.CNPJ],
    t1.[ManagerID] as [Gerente.Empresa.ID],
    r5.[Code] as [Gerente.Empresa.Codigo],
    r5.[Name] as [Gerente.Empresa.Nome],
    r6.[FederalIdentity] as [Gerente.Empresa.CNPJ],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r7.[Code] as [Filial.Empresa.Codigo],
    r7.[Name] as [Filial.Empresa.Nome],
    r8.[FederalIdentity] as [Filial.Empresa.CNPJ],
    r9.[StoreCode] as [Filial.CodigoLoja],
    t1.[SalePresetID] as [OperacaoVenda.ID],
    r10.[Code] as [OperacaoVenda.Codigo],
    r10.[Name] as [OperacaoVenda.Nome],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r11.[Code] as [CondicaoPagamento.Codigo],
    r11.[Name] as [CondicaoPagamento.Nome],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r12.[Code] as [TabelaPreco.Codigo],
    r12.[Name] as [TabelaPreco.Nome],
    t1.[TaxOperationID] as [NaturezaOperacao.ID],
    r13.[Code] as [NaturezaOperacao.Codigo],
    r13.[Name] as [NaturezaOperacao.Nome],
    t1.[ShipperID] as [Transportadora.Empresa.ID],
    r14.[Code] as [Transportadora.Empresa.Codigo],
    r14.[Name] as [Transportadora.Empresa.Nome],
    t1.[CollectionOfProductID] as [Colecao.ID],
    r15.[Code] as [Colecao.Codigo],
    r15.[Name] as [Colecao.Nome],
    t1.[OrderTypeID] as [Tipo.ID],
    r16.[Code] as [Tipo.Codigo],
    r16.[Name] as [Tipo.Nome],
    r17.[TypeCode] as [Tipo.Indicador],
    t1.[MasterOrder] as [PedidoMaster.ID],
    r18.[Code] as [PedidoMaster.Codigo],
    t1.[CommercialDiscount] as [Desconto.PercentualComercial],
    t1.[PaymentTermsDiscount] as [Desconto.PercentualCondicaoPagamento],
    t1.[TotalItemDiscount] as [Desconto.PercentualTotalItens],
    t1.[DiscountType] as [Desconto.TipoDescontoProgressivo],
    t1.[Discount5] as [Desconto.PercentualProgressivo],
    t1.[Discount1] as [Desconto.PercentualProgressivo1],
    t1.[Discount2] as [Desconto.PercentualProgressivo2],
    t1.[Discount3] as [Desconto.PercentualProgressivo3],
    t1.[Discount4] as [Desconto.PercentualProgressivo4],
    t1.[StartDate] as [Emissao.Inicio],
    t1.[FinishDate] as [Emissao.Termino],
    t1.[DeliveryDate] as [Entrega.Data],
    t1.[DeliveryLimit] as [Entrega.Limite],
    cast(null as int) as [Frete],
    t1.[ItemCount] as [NumeroItens],
    t1.[Notes] as [Notas],
    t1.[SellerCommission] as [PercentualComissao],
    t1.[EmployeeCommission] as [PercentualComissaoAssistente],
    t1.[ManagerCommission] as [PercentualComissaoGerente],
    t1.[TotalQtty] as [Quantidade.Total],
    t1.[DeliveringQtty] as [Quantidade.Entregar],
    t1.[DeliveredQtty] as [Quantidade.Entregue],
    t1.[CancelledQtty] as [Quantidade.Cancelada],
    t1.[DeliveringAmount] as [Valor.Entregar],
    t1.[DeliveredAmount] as [Valor.Entregue],
    t1.[CancelledAmount] as [Valor.Cancelado],
    t1.[Subtotal] as [Valor.Subtotal],
    cast(null as decimal(18,4)) as [Valor.Total],
    t1.[TaxAmount] as [ValorIPI],
    t1.[StatusCode] as [Status],
    o.[ClassID] as [Classe.ID],
    r19.[Name] as [Classe.Nome],
    r19.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r20.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r20.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r21.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r22.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r22.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r23.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r24.[Name] as [UltimoAcompanhamento.Status.Nome],
    r24.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Order] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[CustomerID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[CustomerID]
    left join [Object] r3 on r3.[ID] = t1.[SellerID]
    left join [BusinessPartner] r4 on r4.[ID] = t1.[SellerID]
    left join [Object] r5 on r5.[ID] = t1.[ManagerID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[ManagerID]
    left join [Object] r7 on r7.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r8 on r8.[ID] = t1.[BusinessUnitID]
    left join [BusinessUnit] r9 on r9.[ID] = t1.[BusinessUnitID]
    left join [Object] r10 on r10.[ID] = t1.[SalePresetID]
    left join [Object] r11 on r11.[ID] = t1.[PaymentTermID]
    left join [Object] r12 on r12.[ID] = t1.[PriceTableID]
    left join [Object] r13 on r13.[ID] = t1.[TaxOperationID]
    left join [Object] r14 on r14.[ID] = t1.[ShipperID]
    left join [Object] r15 on r15.[ID] = t1.[CollectionOfProductID]
    left join [Object] r16 on r16.[ID] = t1.[OrderTypeID]
    left join [OrderType] r17 on r17.[ID] = t1.[OrderTypeID]
    left join [Object] r18 on r18.[ID] = t1.[MasterOrder]
    left join [Class] r19 on r19.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r20 on r20.[ID] = ua.[OwningID]
    left join [User] r21 on r21.[ID] = ua.[OwningID]
    left join [Object] r22 on r22.[ID] = r21.[DepartmentID]
    left join [Object] r23 on r23.[ID] = ua.[FromID]
    left join [Status] r24 on r24.[ID] = ua.[StatusID]
GO

create view [CPedidoCompra] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[TaxOperationID] as [NaturezaOperacao.ID],
    r1.[Code] as [NaturezaOperacao.Codigo],
    r1.[Name] as [NaturezaOperacao.Nome],
    t1.[BusinessPartnerOriginID] as [Fornecedor.Empresa.ID],
    r2.[Name] as [Fornecedor.Empresa.Nome],
    r2.[Code] as [Fornecedor.Empresa.Codigo],
    r3.[FederalIdentity] as [Fornecedor.Empresa.CNPJ],
    t1.[BusinessUnitDestinationID] as [Filial.Empresa.ID],
    r4.[Code] as [Filial.Empresa.Codigo],
    r4.[Name] as [Filial.Empresa.Nome],
    r5.[FederalIdentity] as [Filial.Empresa.CNPJ],
    r6.[StoreCode] as [Filial.CodigoLoja],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r7.[Name] as [CondicaoPagamento.Nome],
    r7.[Code] as [CondicaoPagamento.Codigo],
    t1.[TypeCode] as [Status],
    t1.[DeliveringQtty] as [Quantidade.Entregar],
    t1.[DeliveredQtty] as [Quantidade.Entregue],
    cast(null as float) as [Quantidade.Cancelada],
    t1.[TotalQtty] as [Quantidade.Total],
    t1.[Total] as [Valor.Total],
    t1.[DeliveredAmount] as [Valor.Entregue],
    t1.[DeliveringAmount] as [Valor.Entregar],
    t1.[CancelledAmount] as [Valor.Cancelado],
    t1.[TotalCharges] as [Valor.Acrescimo],
    t1.[TotalDiscount] as [Valor.Desconto],
    t1.[Subtotal] as [Valor.Subtotal],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r8.[Code] as [TabelaPreco.Codigo],
    r8.[Name] as [TabelaPreco.Nome],
    t1.[IndicaDevolucao] as [IndicaDevolucao],
    cast(null as nvarchar(max)) as [Responsavel],
    t1.[NOTES] as [Notas],
    t1.[DiscountRate] as [PercentualDesconto],
    cast(null as nvarchar(max)) as [Frete],
    cast(null as nvarchar(max)) as [Empresa.ID],
    cast(null as nvarchar(max)) as [Empresa.Codigo],
    cast(null as nvarchar(max)) as [Empresa.Nome],
    cast(null as nvarchar(max)) as [Emissao],
    r9.[Name] as [Classe.Nome],
    r9.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r10.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r10.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r11.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r12.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r12.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r13.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r14.[Name] as [UltimoAcompanhamento.Status.Nome],
    r14.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [PurchaseOrder] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[TaxOperationID]
    left join [Object] r2 on r2.[ID] = t1.[BusinessPartnerOriginID]
    left join [BusinessPartner] r3 on r3.[ID] = t1.[BusinessPartnerOriginID]
    left join [Object] r4 on r4.[ID] = t1.[BusinessUnitDestinationID]
    left join [BusinessPartner] r5 on r5.[ID] = t1.[BusinessUnitDestinationID]
    left join [BusinessUnit] r6 on r6.[ID] = t1.[BusinessUnitDestinationID]
    left join [Object] r7 on r7.[ID] = t1.[PaymentTermID]
    left join [Object] r8 on r8.[ID] = t1.[PriceTableID]
    left join [Class] r9 on r9.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r10 on r10.[ID] = ua.[OwningID]
    left join [User] r11 on r11.[ID] = ua.[OwningID]
    left join [Object] r12 on r12.[ID] = r11.[DepartmentID]
    left join [Object] r13 on r13.[ID] = ua.[FromID]
    left join [Status] r14 on r14.[ID] = ua.[StatusID]
GO

create view [CPedidoVarejo] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    t1.[Period] as [periodofechamento],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[CustomerID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r2.[FederalIdentity] as [Cliente.Contato.CPF],
    t1.[CPF] as [CPF],
    r3.[StoreCode] as [Filial.CodigoLoja],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r4.[Code] as [Filial.Empresa.Codigo],
    r4.[Name] as [Filial.Empresa.Nome],
    t1.[OperatorID] as [OperadorCaixa.Contato.ID],
    r5.[Code] as [OperadorCaixa.Contato.Codigo],
    r5.[Name] as [OperadorCaixa.Contato.Nome],
    t1.[SellerID] as [Vendedor.Contato.ID],
    r6.[Code] as [Vendedor.Contato.Codigo],
    r6.[Name] as [Vendedor.Contato.Nome],
    t1.[ManagerID] as [Gerente.Contato.ID],
    r7.[Code] as [Gerente.Contato.Codigo],
    r7.[Name] as [Gerente.Contato.Nome],
    t1.[SalePresetID] as [OperacaoVenda.ID],
    r8.[Code] as [OperacaoVenda.Codigo],
    r8.[Name] as [OperacaoVenda.Nome],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r9.[Code] as [TabelaPreco.Codigo],
    r9.[Name] as [TabelaPreco.Nome],
    t1.[CashRegisterID] as [Terminal.ID],
    r10.[Code] as [Terminal.Codigo],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r11.[Code] as [CondicaoPagamento.Codigo],
    r11.[Name] as [CondicaoPagamento.Nome],
    t1.[ShipperID] as [Transportadora.Empresa.ID],
    r12.[Code] as [Transportadora.Empresa.Codigo],
    r12.[Name] as [Transportadora.Empresa.Nome],
    t1.[RetailTicketID] as [VendaVarejo.ID],
    r13.[Code] as [VendaVarejo.Codigo],
    t1.[TrackingCode] as [CodigoTracking],
    t1.[DateOfIssue] as [Emissao],
    t1.[StartedOn] as [InicioEm],
    t1.[FinishedOn] as [TerminoEm],
    t1.[CardMessage] as [MensagemCartaoPresente],
    t1.[DiscountRate] as [PercentualDesconto],
    t1.[CancelledQtty] as [QuantidadeCancelada],
    t1.[ChangeQtty] as [QuantidadeTroca],
    t1.[TotalQtty] as [QuantidadeVenda],
    t1.[StatusCode] as [Status],
    t1.[TypeCode] as [Tipo],
    t1.[TotalDiscount] as [ValorDesconto],
    t1.[PaymentTermDiscount] as [ValorDescontoCondicaoPagamento],
    t1.[TotalFreight] as [ValorFrete],
    t1.[PaidAmount] as [ValorPago],
    t1.[Discharged] as [ValorResgatado],
    t1.[Subtotal] as [ValorSubtotal],
    t1.[Total] as [ValorTotal],
    t1.[ChangeAmount] as [ValorTroca],
    t1.[TotalAddedOn] as [ValorAcrescimo],
    cast(null as bit) as [IndicaNumeracaoAutomatica],
    o.[ClassID] as [Classe.ID],
    r14.[Name] as [Classe.Nome],
    r14.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r15.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r15.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r16.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r17.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r17.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r18.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r19.[Name] as [UltimoAcompanhamento.Status.Nome],
    r19.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [RetailOrder] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[CustomerID]
    left join [Contact] r2 on r2.[ID] = t1.[CustomerID]
    left join [BusinessUnit] r3 on r3.[ID] = t1.[BusinessUnitID]
    left join [Object] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[OperatorID]
    left join [Object] r6 on r6.[ID] = t1.[SellerID]
    left join [Object] r7 on r7.[ID] = t1.[ManagerID]
    left join [Object] r8 on r8.[ID] = t1.[SalePresetID]
    left join [Object] r9 on r9.[ID] = t1.[PriceTableID]
    left join [cashregister] r10 on r10.[ID] = t1.[CashRegisterID]
    left join [Object] r11 on r11.[ID] = t1.[PaymentTermID]
    left join [Object] r12 on r12.[ID] = t1.[ShipperID]
    left join [Object] r13 on r13.[ID] = t1.[RetailTicketID]
    left join [Class] r14 on r14.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r15 on r15.[ID] = ua.[OwningID]
    left join [User] r16 on r16.[ID] = ua.[OwningID]
    left join [Object] r17 on r17.[ID] = r16.[DepartmentID]
    left join [Object] r18 on r18.[ID] = ua.[FromID]
    left join [Status] r19 on r19.[ID] = ua.[StatusID]
GO

create view [CPermissao] as
select
    t0.[ID] as [ID],
    t0.[GroupID] as [GrupoUsuario.ID],
    r1.[Name] as [GrupoUsuario.Nome],
    r1.[Code] as [GrupoUsuario.Codigo],
    t0.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    cast(null as nvarchar(max)) as [Classe.Descricao],
    t0.[CanList] as [Permite.Listar],
    t0.[CanOpen] as [Permite.Abrir],
    t0.[CanCreate] as [Permite.Criar],
    t0.[CanModify] as [Permite.Modificar],
    t0.[CanDelete] as [Permite.Remover],
    t0.[Permite.AcessoEspecial] as [Permite.AcessoEspecial],
    r3.[Email] as [GrupoUsuario.Email]
  from [Permission] t0
    left join [Object] r1 on r1.[ID] = t0.[GroupID]
    left join [Class] r2 on r2.[ID] = t0.[ClassID]
    left join [Group] r3 on r3.[ID] = t0.[GroupID]
GO

create view [CPlanoAbastecimento] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    cast(null as float) as [QuantidadeProdutos],
    t1.[BusinessUnitId] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    r2.[StoreCode] as [Filial.CodigoLoja],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [SupplyPlan] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessUnitId]
    left join [BusinessUnit] r2 on r2.[ID] = t1.[BusinessUnitId]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CPlanoImpressaoEtiqueta] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Active] as [ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[Qtty] as [Quantidade],
    o.[Description] as [Descricao],
    t1.[ImpressoraID] as [Impressora.ID],
    r1.[Nome] as [Impressora.Nome],
    t1.[Status] as [Status],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [LabelPrintPlan] t1 on t1.[ID] = o.[ID]
    left join [Impressoras] r1 on r1.[ID] = t1.[ImpressoraID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CPosicao] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[GridOfProductID] as [Grade.ID],
    r1.[Code] as [Grade.Codigo],
    r1.[Name] as [Grade.Nome],
    t0.[Active] as [Ativa]
  from [GridOfProductItem] t0
    left join [Object] r1 on r1.[ID] = t0.[GridOfProductID]
GO

create view [CPosicaoAjusteInventario] as
select
    t0.[ID] as [ID],
    t0.[CriadoEm] as [CriadoEm],
    t0.[CriadoPor.ID] as [CriadoPor.ID],
    t0.[ItemAjusteInventario.ID] as [ItemAjusteInventario.ID],
    r1.[Inventario.ID] as [ItemAjusteInventario.Inventario.ID],
    r2.[Code] as [ItemAjusteInventario.Inventario.Codigo],
    r2.[Name] as [ItemAjusteInventario.Inventario.Nome],
    r3.[Date] as [ItemAjusteInventario.Inventario.Emissao],
    r3.[BusinessUnitID] as [ItemAjusteInventario.Inventario.Filial.Empresa.ID],
    r1.[Produto.ID] as [ItemAjusteInventario.Produto.ID],
    r4.[Code] as [ItemAjusteInventario.Produto.Codigo],
    r4.[Name] as [ItemAjusteInventario.Produto.Nome],
    t0.[SKU.ID] as [SKU.ID],
    r5.[GridOfProductItemID] as [SKU.Posicao.ID],
    r6.[Code] as [SKU.Posicao.Codigo],
    r6.[Name] as [SKU.Posicao.Nome],
    r6.[Active] as [SKU.Posicao.Ativo],
    t0.[Quantidades.Contagem] as [Quantidades.Contagem],
    t0.[Quantidades.EstoqueNaData] as [Quantidades.EstoqueNaData],
    t0.[Quantidades.Ajuste] as [Quantidades.Ajuste]
  from [PosicaoAjusteInventario] t0
    left join [ItemAjusteInventario] r1 on r1.[ID] = t0.[ItemAjusteInventario.ID]
    left join [Object] r2 on r2.[ID] = r1.[Inventario.ID]
    left join [Inventory] r3 on r3.[ID] = r1.[Inventario.ID]
    left join [Object] r4 on r4.[ID] = r1.[Produto.ID]
    left join [SKU] r5 on r5.[ID] = t0.[SKU.ID]
    left join [GridOfProductItem] r6 on r6.[ID] = r5.[GridOfProductItemID]
GO

create view [CPosicaoEntrada] as
select
    t0.[ID] as [ID],
    t0.[PurchaseInvoiceItemID] as [Item.ID],
    r1.[Sequence] as [Item.Sequencial],
    r1.[PurchaseInvoiceID] as [Item.Entrada.ID],
    r2.[Code] as [Item.Entrada.Codigo],
    r3.[BusinessPartnerOriginID] as [Item.Entrada.Emitente.ID],
    r3.[BusinessUnitDestinationID] as [Item.Entrada.Destinatario.Empresa.ID],
    r4.[ProductID] as [SKU.Produto.ID],
    r5.[Code] as [SKU.Produto.Codigo],
    r5.[Name] as [SKU.Produto.Nome],
    r4.[ProductVariantID] as [SKU.Variante.ID],
    r6.[Code] as [SKU.Variante.Codigo],
    r6.[Name] as [SKU.Variante.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[SKUID] as [SKU.ID],
    r4.[GridOfProductItemID] as [SKU.Posicao.ID],
    r7.[Code] as [SKU.Posicao.Codigo],
    r7.[Name] as [SKU.Posicao.Nome],
    cast(null as nvarchar(max)) as [Item.Entrada.Status]
  from [PurchaseInvoiceSku] t0
    left join [PurchaseInvoiceItem] r1 on r1.[ID] = t0.[PurchaseInvoiceItemID]
    left join [Object] r2 on r2.[ID] = r1.[PurchaseInvoiceID]
    left join [PurchaseInvoice] r3 on r3.[ID] = r1.[PurchaseInvoiceID]
    left join [SKU] r4 on r4.[ID] = t0.[SKUID]
    left join [Object] r5 on r5.[ID] = r4.[ProductID]
    left join [ProductVariant] r6 on r6.[ID] = r4.[ProductVariantID]
    left join [GridOfProductItem] r7 on r7.[ID] = r4.[GridOfProductItemID]
GO

create view [CPosicaoEstoque] as
select
    t0.[ID] as [ID],
    t0.[StockID] as [Estoque.ID],
    r1.[BusinessUnitID] as [Estoque.Filial.Empresa.ID],
    r2.[Code] as [Estoque.Filial.Empresa.Codigo],
    r2.[Name] as [Estoque.Filial.Empresa.Nome],
    r3.[FederalIdentity] as [Estoque.Filial.Empresa.CNPJ],
    r4.[StoreCode] as [Estoque.Filial.CodigoLoja],
    r5.[ProductID] as [SKU.Produto.ID],
    r6.[Code] as [SKU.Produto.Codigo],
    r6.[Name] as [SKU.Produto.Nome],
    r5.[ProductVariantID] as [SKU.Variante.ID],
    r7.[Code] as [SKU.Variante.Codigo],
    r7.[Name] as [SKU.Variante.Nome],
    t0.[SKUID] as [SKU.ID],
    r5.[GridOfProductItemID] as [SKU.Posicao.ID],
    r8.[Code] as [SKU.Posicao.Codigo],
    r8.[Name] as [SKU.Posicao.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedOn] as [ModificadoEm],
    r9.[TypeOfProductID] as [SKU.Produto.Tipo.ID],
    r10.[Code] as [SKU.Produto.Tipo.Codigo],
    r10.[Name] as [SKU.Produto.Tipo.Nome],
    r9.[CollectionOfProductID] as [SKU.Produto.Colecao.ID],
    r11.[Code] as [SKU.Produto.Colecao.Codigo],
    r11.[Name] as [SKU.Produto.Colecao.Nome],
    r9.[MainGroupOfProductID] as [SKU.Produto.Grupo.ID],
    r12.[Code] as [SKU.Produto.Grupo.Codigo],
    r12.[Name] as [SKU.Produto.Grupo.Nome],
    r9.[SubgroupOfProductID] as [SKU.Produto.Subgrupo.ID],
    r13.[Code] as [SKU.Produto.Subgrupo.Codigo],
    r13.[Name] as [SKU.Produto.Subgrupo.Nome],
    r9.[LineOfProductID] as [SKU.Produto.Linha.ID],
    r14.[Code] as [SKU.Produto.Linha.Codigo],
    r14.[Name] as [SKU.Produto.Linha.Nome],
    r9.[BrandID] as [SKU.Produto.Marca.ID],
    r15.[Code] as [SKU.Produto.Marca.Codigo],
    r15.[Name] as [SKU.Produto.Marca.Nome],
    r9.[GridOfProductID] as [SKU.Produto.Grade.ID],
    r16.[Code] as [SKU.Produto.Grade.Codigo],
    r16.[Name] as [SKU.Produto.Grade.Nome]
  from [StockSKU] t0
    left join [Stock] r1 on r1.[ID] = t0.[StockID]
    left join [Object] r2 on r2.[ID] = r1.[BusinessUnitID]
    left join [BusinessPartner] r3 on r3.[ID] = r1.[BusinessUnitID]
    left join [BusinessUnit] r4 on r4.[ID] = r1.[BusinessUnitID]
    left join [SKU] r5 on r5.[ID] = t0.[SKUID]
    left join [Object] r6 on r6.[ID] = r5.[ProductID]
    left join [ProductVariant] r7 on r7.[ID] = r5.[ProductVariantID]
    left join [GridOfProductItem] r8 on r8.[ID] = r5.[GridOfProductItemID]
    left join [Product] r9 on r9.[ID] = r5.[ProductID]
    left join [Object] r10 on r10.[ID] = r9.[TypeOfProductID]
    left join [Object] r11 on r11.[ID] = r9.[CollectionOfProductID]
    left join [Object] r12 on r12.[ID] = r9.[MainGroupOfProductID]
    left join [Object] r13 on r13.[ID] = r9.[SubgroupOfProductID]
    left join [Object] r14 on r14.[ID] = r9.[LineOfProductID]
    left join [Object] r15 on r15.[ID] = r9.[BrandID]
    left join [Object] r16 on r16.[ID] = r9.[GridOfProductID]
GO

create view [CPosicaoInventario] as
select
    t0.[ID] as [ID],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[InventoryItemID] as [ItemInventario.ID],
    r1.[InventoryID] as [ItemInventario.Inventario.ID],
    r2.[Code] as [ItemInventario.Inventario.Codigo],
    r2.[Name] as [ItemInventario.Inventario.Nome],
    r3.[Date] as [ItemInventario.Inventario.Emissao],
    r3.[BusinessUnitID] as [ItemInventario.Inventario.Filial.Empresa.ID],
    r1.[Sequence] as [ItemInventario.Sequencia],
    r1.[ProductID] as [ItemInventario.Produto.ID],
    r4.[Code] as [ItemInventario.Produto.Codigo],
    r4.[Name] as [ItemInventario.Produto.Nome],
    t0.[SKUID] as [SKU.ID],
    r5.[GridOfProductItemID] as [SKU.Posicao.ID],
    r6.[Code] as [SKU.Posicao.Codigo],
    r6.[Name] as [SKU.Posicao.Nome],
    r6.[Active] as [SKU.Posicao.Ativo],
    t0.[Qtty] as [Quantidade],
    t0.[BarCode] as [CodigoBarra]
  from [InventorySKU] t0
    left join [InventoryItem] r1 on r1.[ID] = t0.[InventoryItemID]
    left join [Object] r2 on r2.[ID] = r1.[InventoryID]
    left join [Inventory] r3 on r3.[ID] = r1.[InventoryID]
    left join [Object] r4 on r4.[ID] = r1.[ProductID]
    left join [SKU] r5 on r5.[ID] = t0.[SKUID]
    left join [GridOfProductItem] r6 on r6.[ID] = r5.[GridOfProductItemID]
GO

create view [CPosicaoItemPedidoCompra] as
select
    t0.[ID] as [ID],
    t0.[PurchaseOrderItemID] as [Item.ID],
    r1.[Sequence] as [Item.Sequencia],
    r1.[PurchaseOrderID] as [Item.PedidoCompra.ID],
    r2.[Code] as [Item.PedidoCompra.Codigo],
    cast(null as datetime) as [Item.PedidoCompra.Emissao],
    r3.[TypeCode] as [Item.PedidoCompra.Status],
    r3.[BusinessPartnerOriginID] as [Item.PedidoCompra.Fornecedor.Empresa.ID],
    r4.[Code] as [Item.PedidoCompra.Fornecedor.Empresa.Codigo],
    r4.[Name] as [Item.PedidoCompra.Fornecedor.Empresa.Nome],
    r5.[FederalIdentity] as [Item.PedidoCompra.Fornecedor.Empresa.CNPJ],
    r3.[BusinessUnitDestinationID] as [Item.PedidoCompra.Filial.Empresa.ID],
    r6.[Code] as [Item.PedidoCompra.Filial.Empresa.Codigo],
    r6.[Name] as [Item.PedidoCompra.Filial.Empresa.Nome],
    r7.[FederalIdentity] as [Item.PedidoCompra.Filial.Empresa.CNPJ],
    r8.[StoreCode] as [Item.PedidoCompra.Filial.CodigoLoja],
    t0.[SKUID] as [SKU.ID],
    r9.[ProductID] as [SKU.Produto.ID],
    r10.[Code] as [SKU.Produto.Codigo],
    r10.[Name] as [SKU.Produto.Nome],
    r9.[ProductVariantID] as [SKU.Variante.ID],
    r11.[Code] as [SKU.Variante.cODIGO],
    r11.[Name] as [SKU.Variante.Nome],
    r9.[GridOfProductItemID] as [SKU.Posicao.ID],
    r12.[Code] as [SKU.Posicao.Codigo],
    r12.[Name] as [SKU.Posicao.Nome],
    t0.[DeliveringQtty] as [Quantidade.Entregar],
    t0.[DeliveredQtty] as [Quantidade.Entregue],
    t0.[CancelledQtty] as [Quantidade.Cancelada],
    t0.[Qtty] as [Quantidade.Total],
    r13.[TypeOfProductID] as [SKU.Produto.Tipo.ID],
    r14.[Code] as [SKU.Produto.Tipo.Codigo],
    r14.[Name] as [SKU.Produto.Tipo.Nome],
    r13.[CollectionOfProductID] as [SKU.Produto.Colecao.ID],
    r15.[Code] as [SKU.Produto.Colecao.Codigo],
    r15.[Name] as [SKU.Produto.Colecao.Nome],
    r13.[MainGroupOfProductID] as [SKU.Produto.Grupo.ID],
    r16.[Code] as [SKU.Produto.Grupo.Codigo],
    r16.[Name] as [SKU.Produto.Grupo.Nome],
    r13.[SubgroupOfProductID] as [SKU.Produto.Subgrupo.ID],
    r17.[Code] as [SKU.Produto.Subgrupo.Codigo],
    r17.[Name] as [SKU.Produto.Subgrupo.Nome],
    r13.[LineOfProductID] as [SKU.Produto.Linha.ID],
    r18.[Code] as [SKU.Produto.Linha.Codigo],
    r18.[Name] as [SKU.Produto.Linha.Nome],
    r13.[BrandID] as [SKU.Produto.Marca.ID],
    r19.[Code] as [SKU.Produto.Marca.Codigo],
    r19.[Name] as [SKU.Produto.Marca.Nome]
  from [PurchaseOrderSKU] t0
    left join [PurchaseOrderItem] r1 on r1.[ID] = t0.[PurchaseOrderItemID]
    left join [Object] r2 on r2.[ID] = r1.[PurchaseOrderID]
    left join [PurchaseOrder] r3 on r3.[ID] = r1.[PurchaseOrderID]
    left join [Object] r4 on r4.[ID] = r3.[BusinessPartnerOriginID]
    left join [BusinessPartner] r5 on r5.[ID] = r3.[BusinessPartnerOriginID]
    left join [Object] r6 on r6.[ID] = r3.[BusinessUnitDestinationID]
    left join [BusinessPartner] r7 on r7.[ID] = r3.[BusinessUnitDestinationID]
    left join [BusinessUnit] r8 on r8.[ID] = r3.[BusinessUnitDestinationID]
    left join [SKU] r9 on r9.[ID] = t0.[SKUID]
    left join [Object] r10 on r10.[ID] = r9.[ProductID]
    left join [ProductVariant] r11 on r11.[ID] = r9.[ProductVariantID]
    left join [GridOfProductItem] r12 on r12.[ID] = r9.[GridOfProductItemID]
    left join [Product] r13 on r13.[ID] = r9.[ProductID]
    left join [Object] r14 on r14.[ID] = r13.[TypeOfProductID]
    left join [Object] r15 on r15.[ID] = r13.[CollectionOfProductID]
    left join [Object] r16 on r16.[ID] = r13.[MainGroupOfProductID]
    left join [Object] r17 on r17.[ID] = r13.[SubgroupOfProductID]
    left join [Object] r18 on r18.[ID] = r13.[LineOfProductID]
    left join [Object] r19 on r19.[ID] = r13.[BrandID]
GO

create view [CTransitoPosicao] as
select
    t0.[ID] as [ID],
    t0.[Qtty] as [Quantidade],
    t0.[SKUID] as [SKU.ID],
    r1.[GridOfProductItemID] as [SKU.Posicao.ID],
    r2.[Code] as [SKU.Posicao.Codigo],
    r2.[Name] as [SKU.Posicao.Nome],
    r1.[ProductID] as [SKU.Produto.ID],
    r3.[Code] as [SKU.Produto.Codigo],
    r3.[Name] as [SKU.Produto.Nome],
    r1.[ProductVariantID] as [SKU.Variante.ID],
    r4.[Code] as [SKU.Variante.cODIGO],
    r4.[Name] as [SKU.Variante.Nome],
    t0.[TransitStoreItemID] as [Transito.Item.ID]
  from [TransitStoreSKU] t0
    left join [SKU] r1 on r1.[ID] = t0.[SKUID]
    left join [GridOfProductItem] r2 on r2.[ID] = r1.[GridOfProductItemID]
    left join [Object] r3 on r3.[ID] = r1.[ProductID]
    left join [ProductVariant] r4 on r4.[ID] = r1.[ProductVariantID]
GO

create view [CPosicaoRomaneio] as
select
    t0.[ID] as [ID],
    r1.[StockIOID] as [ItemRomaneio.Romaneio.ID],
    r2.[Code] as [ItemRomaneio.Romaneio.Codigo],
    r2.[Name] as [ItemRomaneio.Romaneio.Nome],
    r1.[ProductID] as [ItemRomaneio.Produto.ID],
    r3.[Code] as [ItemRomaneio.Produto.Codigo],
    r3.[Name] as [ItemRomaneio.Produto.Nome],
    r1.[ProductVariantID] as [ItemRomaneio.Variante.ID],
    r4.[Code] as [ItemRomaneio.Variante.Codigo],
    r4.[Name] as [ItemRomaneio.Variante.Nome],
    t0.[SKUID] as [SKU.ID],
    r5.[GridOfProductItemID] as [SKU.Posicao.ID],
    r6.[Code] as [SKU.Posicao.Codigo],
    r6.[Name] as [SKU.Posicao.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[CreatedOn] as [CriadoEm],
    t0.[ModifiedOn] as [ModificadoEm],
    t0.[StockIOItemID] as [ItemRomaneio.ID]
  from [StockIOSKU] t0
    left join [StockIOItem] r1 on r1.[ID] = t0.[StockIOItemID]
    left join [Object] r2 on r2.[ID] = r1.[StockIOID]
    left join [Object] r3 on r3.[ID] = r1.[ProductID]
    left join [ProductVariant] r4 on r4.[ID] = r1.[ProductVariantID]
    left join [SKU] r5 on r5.[ID] = t0.[SKUID]
    left join [GridOfProductItem] r6 on r6.[ID] = r5.[GridOfProductItemID]
GO

create view [CPosicaoSaida] as
select
    t0.[ID] as [ID],
    t0.[SaleInvoiceItemID] as [Item.ID],
    r1.[Sequence] as [Item.Sequencial],
    r1.[SaleInvoiceID] as [Item.Saida.ID],
    r2.[Code] as [Item.Saida.Codigo],
    r3.[BusinessUnitOriginID] as [Item.Saida.Emitente.Empresa.ID],
    r3.[BusinessPartnerDestinationID] as [Item.Saida.Destinatario.ID],
    r4.[ProductID] as [SKU.Produto.ID],
    r5.[Code] as [SKU.Produto.Codigo],
    r5.[Name] as [SKU.Produto.Nome],
    r4.[ProductVariantID] as [SKU.Variante.ID],
    r6.[Code] as [SKU.Variante.Codigo],
    r6.[Name] as [SKU.Variante.Nome],
    t0.[Qtty] as [Quantidade],
    t0.[SKUID] as [SKU.ID],
    r4.[GridOfProductItemID] as [SKU.Posicao.ID],
    r7.[Code] as [SKU.Posicao.Codigo],
    r7.[Name] as [SKU.Posicao.Nome],
    r3.[StatusMovimentacao] as [Item.Saida.Status]
  from [SaleInvoiceSKU] t0
    left join [SaleInvoiceItem] r1 on r1.[ID] = t0.[SaleInvoiceItemID]
    left join [Object] r2 on r2.[ID] = r1.[SaleInvoiceID]
    left join [SaleInvoice] r3 on r3.[ID] = r1.[SaleInvoiceID]
    left join [SKU] r4 on r4.[ID] = t0.[SKUID]
    left join [Object] r5 on r5.[ID] = r4.[ProductID]
    left join [ProductVariant] r6 on r6.[ID] = r4.[ProductVariantID]
    left join [GridOfProductItem] r7 on r7.[ID] = r4.[GridOfProductItemID]
GO

create view [CPrecoProduto] as
select
    t0.[ID] as [ID],
    t0.[PriceTableID] as [TabelaPreco.ID],
    r1.[Code] as [TabelaPreco.Codigo],
    r1.[Name] as [TabelaPreco.Nome],
    t0.[ProductID] as [Produto.ID],
    r2.[Code] as [Produto.Codigo],
    r2.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r3.[Code] as [Variante.Codigo],
    r3.[Name] as [Variante.Nome],
    t0.[Price1] as [Preco1],
    t0.[Price2] as [Preco2],
    t0.[Price3] as [Preco3],
    t0.[Price4] as [Preco4],
    t0.[LimitDiscount] as [Promocao.LimiteDesconto],
    t0.[Discount] as [Promocao.PercentualDesconto],
    t0.[StartedOn] as [Promocao.Periodo.Inicio],
    t0.[FinishedOn] as [Promocao.Periodo.Termino]
  from [ProductPrice] t0
    left join [Object] r1 on r1.[ID] = t0.[PriceTableID]
    left join [Object] r2 on r2.[ID] = t0.[ProductID]
    left join [ProductVariant] r3 on r3.[ID] = t0.[ProductVariantID]
GO

create view [CPrecoServico] as
select
    t0.[ID] as [ID],
    t0.[PriceTableID] as [TabelaPreco.ID],
    r1.[Code] as [TabelaPreco.Codigo],
    r1.[Name] as [TabelaPreco.Nome],
    t0.[ServiceID] as [Servico.ID],
    r2.[Code] as [Servico.Codigo],
    r2.[Name] as [Servico.Nome],
    t0.[Price1] as [Preco]
  from [ServicePrice] t0
    left join [Object] r1 on r1.[ID] = t0.[PriceTableID]
    left join [Object] r2 on r2.[ID] = t0.[ServiceID]
GO

create view [CProduto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[Rate] as [NivelAvaliacao],
    t1.[IsSimplified] as [IndicaCadastroSimplificado],
    o.[PictureID] as [Imagem.ID],
    r1.[Url] as [Imagem.Url],
    t1.[TypeOfProductID] as [Tipo.ID],
    r2.[Code] as [Tipo.Codigo],
    r2.[Name] as [Tipo.Nome],
    t1.[Anniversary] as [CadastradoEm],
    t1.[AllowedToSFA] as [CanalVenda.AFV],
    t1.[AllowedToB2B] as [CanalVenda.B2B],
    t1.[AllowedToB2C] as [CanalVenda.LojaVirtual],
    cast(null as bit) as [CanalVenda.Catalogo],
    t1.[AllowedToFranchising] as [CanalVenda.Franquia],
    t1.[AllowedToStore] as [CanalVenda.Loja],
    t1.[CollectionOfProductID] as [Colecao.ID],
    r3.[Code] as [Colecao.Codigo],
    r3.[Name] as [Colecao.Nome],
    t1.[CompositionOfProductID] as [Composicao.ID],
    r4.[Code] as [Composicao.Codigo],
    r4.[Name] as [Composicao.Nome],
    t1.[Height] as [ProdutoDimensao.Altura],
    t1.[Length] as [ProdutoDimensao.Comprimento],
    t1.[Width] as [ProdutoDimensao.Largura],
    t1.[ProductManufacturerID] as [Fabricacao.ID],
    r5.[SupplierID] as [Fabricacao.Fornecedor.Empresa.ID],
    r6.[Code] as [Fabricacao.Fornecedor.Empresa.Codigo],
    r6.[Name] as [Fabricacao.Fornecedor.Empresa.Nome],
    cast(null as int) as [Fabricacao.Fornecedor.NivelAvaliacao],
    t1.[ManufacturerProductCode] as [Fabricacao.ReferenciaFabricante],
    t1.[FashionLevel] as [Fator.Fashion],
    t1.[QualityLevel] as [Fator.Qualidade],
    t1.[PriceLevel] as [Fator.Preco],
    cast(null as uniqueidentifier) as [Fisco.NCM.ID],
    t1.[TaxClassificationCode] as [Fisco.NCM.Codigo],
    t1.[TaxDescription] as [Fisco.Descricao],
    cast(null as nvarchar(max)) as [Fisco.NCM.Nome],
    t1.[TaxGroupOfProductID] as [Fisco.GrupoFiscalProduto.ID],
    r7.[Codigo] as [Fisco.GrupoFiscalProduto.Codigo],
    r7.[Nome] as [Fisco.GrupoFiscalProduto.Nome],
    t1.[TaxCompositionGroupID] as [Fisco.GrupoComposicaoImposto.ID],
    r8.[Code] as [Fisco.GrupoComposicaoImposto.Codigo],
    r8.[Name] as [Fisco.GrupoComposicaoImposto.Nome],
    cast(null as uniqueidentifier) as [Fisco.OrigemTributo.ID],
    t1.[TaxOriginCode] as [Fisco.OrigemTributo.Codigo],
    cast(null as nvarchar(max)) as [Fisco.OrigemTributo.Nome],
    cast(null as uniqueidentifier) as [Fisco.SituacaoTributaria.ID],
    t1.[TaxSituationCode] as [Fisco.SituacaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SituacaoTributaria.Nome],
    cast(null as uniqueidentifier) as [Fisco.SubstituicaoTributaria.ID],
    t1.[TaxSubstitutionCode] as [Fisco.SubstituicaoTributaria.Codigo],
    cast(null as nvarchar(max)) as [Fisco.SubstituicaoTributaria.Nome],
    t1.[GenderCode] as [Genero],
    t1.[GridOfProductID] as [Grade.ID],
    r9.[Code] as [Grade.Codigo],
    r9.[Name] as [Grade.Nome],
    t1.[MainGroupOfProductID] as [Grupo.ID],
    r10.[Code] as [Grupo.Codigo],
    r10.[Name] as [Grupo.Nome],
    t1.[SubgroupOfProductID] as [Subgrupo.ID],
    r11.[Code] as [Subgrupo.Codigo],
    r11.[Name] as [Subgrupo.Nome],
    t1.[LineOfProductID] as [Linha.ID],
    r12.[Code] as [Linha.Codigo],
    r12.[Name] as [Linha.Nome],
    t1.[BrandID] as [Marca.ID],
    r13.[Code] as [Marca.Codigo],
    r13.[Name] as [Marca.Nome],
    t1.[Warranty] as [Notas.Garantia],
    t1.[Notes] as [Notas.Gerais],
    t1.[TechnicalDetails] as [Notas.Tecnicas],
    t1.[HasPack] as [Pack.PossuiPack],
    t1.[GrossWeight] as [Peso.Bruto],
    t1.[NetWeight] as [Peso.Liquido],
    cast(null as bit) as [PossuiSKU],
    t1.[StatusCode] as [Status],
    t1.[SeasonableCode] as [Temporada],
    t1.[UnitID] as [Unidade.ID],
    r14.[Code] as [Unidade.Codigo],
    r14.[Name] as [Unidade.Nome],
    t1.[PriceVariationCode] as [VariacaoPreco],
    t1.[CostVariationCode] as [VariacaoCusto],
    t1.[Cost1] as [Custo1],
    t1.[Cost2] as [Custo2],
    t1.[Cost3] as [Custo3],
    t1.[Cost4] as [Custo4],
    t1.[PricePositionMap] as [MapaPrecoPosicao],
    o.[ClassID] as [Classe.ID],
    r15.[Name] as [Classe.Nome],
    r15.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r16.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r16.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r17.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r18.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r18.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r19.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r20.[Name] as [UltimoAcompanhamento.Status.Nome],
    r20.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Product] t1 on t1.[ID] = o.[ID]
    left join [File] r1 on r1.[ID] = o.[PictureID]
    left join [Object] r2 on r2.[ID] = t1.[TypeOfProductID]
    left join [Object] r3 on r3.[ID] = t1.[CollectionOfProductID]
    left join [Object] r4 on r4.[ID] = t1.[CompositionOfProductID]
    left join [ProductManufacturer] r5 on r5.[ID] = t1.[ProductManufacturerID]
    left join [Object] r6 on r6.[ID] = r5.[SupplierID]
    left join [taxgroupofproduct] r7 on r7.[ID] = t1.[TaxGroupOfProductID]
    left join [Object] r8 on r8.[ID] = t1.[TaxCompositionGroupID]
    left join [Object] r9 on r9.[ID] = t1.[GridOfProductID]
    left join [Object] r10 on r10.[ID] = t1.[MainGroupOfProductID]
    left join [Object] r11 on r11.[ID] = t1.[SubgroupOfProductID]
    left join [Object] r12 on r12.[ID] = t1.[LineOfProductID]
    left join [Object] r13 on r13.[ID] = t1.[BrandID]
    left join [Object] r14 on r14.[ID] = t1.[UnitID]
    left join [Class] r15 on r15.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r16 on r16.[ID] = ua.[OwningID]
    left join [User] r17 on r17.[ID] = ua.[OwningID]
    left join [Object] r18 on r18.[ID] = r17.[DepartmentID]
    left join [Object] r19 on r19.[ID] = ua.[FromID]
    left join [Status] r20 on r20.[ID] = ua.[StatusID]
GO

create view [CProjeto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Projeto] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CQuadro] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Quadro] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CRateioCentroCusto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    cast(null as nvarchar(max)) as [RateioCentroCusto.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CostCenterSplitting] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CRomaneio] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    t1.[StatusCode] as [Status],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r2.[Code] as [TabelaPreco.Codigo],
    t1.[MovementTypeID] as [TipoEntradaSaida.ID],
    r3.[Code] as [TipoEntradaSaida.Codigo],
    t1.[Date] as [Emissao],
    t1.[TypeCode] as [Tipo],
    t1.[TotalQtty] as [Quantidade],
    t1.[OriginCode] as [CodigoOrigem],
    o.[ClassID] as [Classe.ID],
    r4.[Name] as [Classe.Nome],
    r4.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r6.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r7.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r7.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r8.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r9.[Name] as [UltimoAcompanhamento.Status.Nome],
    r9.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [StockIO] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessUnitID]
    left join [Object] r2 on r2.[ID] = t1.[PriceTableID]
    left join [Object] r3 on r3.[ID] = t1.[MovementTypeID]
    left join [Class] r4 on r4.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r5 on r5.[ID] = ua.[OwningID]
    left join [User] r6 on r6.[ID] = ua.[OwningID]
    left join [Object] r7 on r7.[ID] = r6.[DepartmentID]
    left join [Object] r8 on r8.[ID] = ua.[FromID]
    left join [Status] r9 on r9.[ID] = ua.[StatusID]
GO

create view [CRota] as
select
    t0.[Codigo] as [Codigo],
    t0.[Url] as [Url],
    t0.[UrlTemplate] as [UrlTemplate],
    t0.[Controlador] as [Controlador],
    t0.[ID] as [ID]
  from [Rota] t0
GO

create view [CSKU] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r2.[Code] as [Variante.Codigo],
    r2.[Name] as [Variante.Nome],
    t0.[GridOfProductItemID] as [Posicao.ID],
    r3.[Code] as [Posicao.Codigo],
    r3.[Name] as [Posicao.Nome],
    r3.[Active] as [Posicao.Ativa]
  from [SKU] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [ProductVariant] r2 on r2.[ID] = t0.[ProductVariantID]
    left join [GridOfProductItem] r3 on r3.[ID] = t0.[GridOfProductItemID]
GO

create view [CSaida] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    t1.[BusinessUnitOriginID] as [Emitente.Empresa.ID],
    r1.[Code] as [Emitente.Empresa.Codigo],
    r1.[Name] as [Emitente.Empresa.Nome],
    r2.[FederalIdentity] as [Emitente.Empresa.CNPJ],
    cast(null as nvarchar(max)) as [Emitente.CodigoLoja],
    t1.[BusinessPartnerDestinationID] as [Destinatario.ID],
    r3.[Code] as [Destinatario.Codigo],
    r3.[Name] as [Destinatario.Nome],
    r4.[FederalIdentity] as [Destinatario.CNPJ],
    cast(null as uniqueidentifier) as [Consumidor.ID],
    cast(null as nvarchar(max)) as [Consumidor.Codigo],
    cast(null as nvarchar(max)) as [Consumidor.Nome],
    cast(null as nvarchar(max)) as [Consumidor.CPF],
    t1.[IndicaConsumidor] as [IndicaConsumidor],
    t1.[TaxOperationID] as [NaturezaOperacao.ID],
    r5.[Code] as [NaturezaOperacao.Codigo],
    r5.[Name] as [NaturezaOperacao.Nome],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r6.[Code] as [TabelaPreco.Codigo],
    r6.[Name] as [TabelaPreco.Nome],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r7.[Name] as [CondicaoPagamento.Nome],
    r7.[Code] as [CondicaoPagamento.Codigo],
    t1.[StatusMovimentacao] as [Status],
    t1.[Date] as [Emissao],
    t1.[BillToID] as [EnderecoCobranca.ID],
    r8.[TypeCode] as [EnderecoCobranca.Tipo],
    r8.[Name] as [EnderecoCobranca.Nome],
    r8.[Line1] as [EnderecoCobranca.Linha1],
    r8.[Line2] as [EnderecoCobranca.Linha2],
    r8.[Line3] as [EnderecoCobranca.Linha3],
    r8.[Region] as [EnderecoCobranca.Bairro],
    r8.[City] as [EnderecoCobranca.Cidade.Nome],
    r8.[CityFederalCode] as [EnderecoCobranca.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoCobranca.Estado.Nome],
    r8.[StateFederalCode] as [EnderecoCobranca.Estado.CodigoIBGE],
    r8.[PostalCode] as [EnderecoCobranca.Cep],
    r8.[Country] as [EnderecoCobranca.Pais],
    t1.[ShipToID] as [EnderecoEntrega.ID],
    r9.[TypeCode] as [EnderecoEntrega.Tipo],
    r9.[Name] as [EnderecoEntrega.Nome],
    r9.[Line1] as [EnderecoEntrega.Linha1],
    r9.[Line2] as [EnderecoEntrega.Linha2],
    r9.[Line3] as [EnderecoEntrega.Linha3],
    r9.[Region] as [EnderecoEntrega.Bairro],
    r9.[City] as [EnderecoEntrega.Cidade.Nome],
    r9.[CityFederalCode] as [EnderecoEntrega.Cidade.CodigoIBGE],
    cast(null as nvarchar(max)) as [EnderecoEntrega.Estado.Nome],
    r9.[StateFederalCode] as [EnderecoEntrega.Estado.CodigoIBGE],
    r9.[PostalCode] as [EnderecoEntrega.Cep],
    r9.[Country] as [EnderecoEntrega.Pais],
    t1.[Notes] as [Notas],
    t1.[TotalQtty] as [Quantidade],
    t1.[DiscountRate] as [PercentualDesconto],
    t1.[Subtotal] as [ValorSubtotal],
    t1.[TotalCharges] as [ValorAcrescimo],
    t1.[TotalDiscount] as [ValorDesconto],
    t1.[Total] as [ValorTotal],
    t1.[ManagerID] as [Gerente.Empresa.ID],
    r10.[Code] as [Gerente.Empresa.Codigo],
    r10.[Name] as [Gerente.Empresa.Nome],
    r11.[FederalIdentity] as [Gerente.Empresa.CNPJ],
    t1.[CommissionRate] as [PercentualComissao],
    t1.[SellerID] as [Representante.Empresa.ID],
    r12.[Code] as [Representante.Empresa.Codigo],
    r12.[Name] as [Representante.Empresa.Nome],
    r13.[FederalIdentity] as [Representante.Empresa.CNPJ],
    t1.[ManagerRate] as [PercentualComissaoGerente],
    t1.[InvoiceCode] as [SugestaoNotaFiscal.Codigo],
    t1.[InvoiceSerieCode] as [SugestaoNotaFiscal.CodigoSerie],
    t1.[InvoiceSerieModelNumber] as [SugestaoNotaFiscal.NumeroModeloFiscal],
    t1.[InvoiceeDocKey] as [SugestaoNotaFiscal.ChaveAcesso],
    t1.[FreightTypeCode] as [SugestaoNotaFiscal.TipoFrete],
    t1.[FreightAmount] as [SugestaoNotaFiscal.ValorFrete],
    t1.[VolumeBrand] as [SugestaoNotaFiscal.Volume.Marca],
    t1.[VolumeQuantity] as [SugestaoNotaFiscal.Volume.Quantidade],
    t1.[VolumeKind] as [SugestaoNotaFiscal.Volume.Tipo],
    t1.[GrossWeight] as [SugestaoNotaFiscal.Peso.Bruto],
    t1.[NetWeight] as [SugestaoNotaFiscal.Peso.Liquido],
    t1.[ShipperID] as [SugestaoNotaFiscal.Transportadora.Empresa.ID],
    r14.[Code] as [SugestaoNotaFiscal.Transportadora.Empresa.Codigo],
    r14.[Name] as [SugestaoNotaFiscal.Transportadora.Empresa.Nome],
    r15.[FederalIdentity] as [SugestaoNotaFiscal.Transportadora.Empresa.CNPJ],
    t1.[SugestaoNotaFiscal.InformacaoAdicional] as [SugestaoNotaFiscal.InformacaoAdicional],
    t1.[SugestaoNotaFiscal.Sefaz.TipoEmissao] as [SugestaoNotaFiscal.Sefaz.TipoEmissao],
    t1.[Responsavel] as [Responsavel],
    t1.[StockIOID] as [Romaneio.ID],
    r16.[Code] as [Romaneio.Codigo],
    r17.[StatusCode] as [Romaneio.Status],
    t1.[InvoiceID] as [NotaFiscal.ID],
    r18.[Code] as [NotaFiscal.Codigo],
    r19.[Code] as [NotaFiscal.Serie.Codigo],
    r21.[ModelNumber] as [NotaFiscal.Serie.Especie.NumeroModeloFiscal],
    r22.[IsDraft] as [NotaFiscal.IndicaPreNota],
    cast(null as bit) as [NotaFiscal.Sefaz.PossuiXmlAutorizacao],
    cast(null as bit) as [NotaFiscal.Sefaz.PossuiXmlCancelamento],
    cast(null as bit) as [NotaFiscal.Sefaz.PossuiXmlInutilizacao],
    r22.[eDocStatusCode] as [NotaFiscal.Sefaz.Status],
    r22.[eDocKey] as [NotaFiscal.Sefaz.Chave],
    r22.[eDocAuthorizationTicket] as [NotaFiscal.Sefaz.ProtocoloAutorizacao],
    r22.[eDocPdfID] as [NotaFiscal.Sefaz.PDF.ID],
    t1.[IndicaDevolucao] as [IndicaDevolucao],
    t1.[IndicaTransferencia] as [IndicaTransferencia],
    t1.[Presence] as [IndicaPresencial],
    t1.[MovementTypeID] as [TipoEntradaSaida.ID],
    r23.[Code] as [TipoEntradaSaida.Codigo],
    r23.[Name] as [TipoEntradaSaida.Nome],
    o.[Name] as [Nome],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    cast(null as nvarchar(max)) as [Emitente.Nome],
    cast(null as nvarchar(max)) as [Emitente.Codigo],
    cast(null as nvarchar(max)) as [Emitente.CNPJ],
    cast(null as nvarchar(max)) as [Destinatario.Empresa.CNPJ],
    cast(null as nvarchar(max)) as [Destinatario.Empresa.Codigo],
    cast(null as nvarchar(max)) as [Destinatario.Empresa.Nome],
    o.[Description] as [Descricao],
    o.[ClassID] as [Classe.ID],
    r24.[Name] as [Classe.Nome],
    r24.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r25.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r25.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r26.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r27.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r27.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r28.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r29.[Name] as [UltimoAcompanhamento.Status.Nome],
    r29.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [SaleInvoice] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[BusinessUnitOriginID]
    left join [BusinessPartner] r2 on r2.[ID] = t1.[BusinessUnitOriginID]
    left join [Object] r3 on r3.[ID] = t1.[BusinessPartnerDestinationID]
    left join [BusinessPartner] r4 on r4.[ID] = t1.[BusinessPartnerDestinationID]
    left join [Object] r5 on r5.[ID] = t1.[TaxOperationID]
    left join [Object] r6 on r6.[ID] = t1.[PriceTableID]
    left join [Object] r7 on r7.[ID] = t1.[PaymentTermID]
    left join [Address] r8 on r8.[ID] = t1.[BillToID]
    left join [Address] r9 on r9.[ID] = t1.[ShipToID]
    left join [Object] r10 on r10.[ID] = t1.[ManagerID]
    left join [BusinessPartner] r11 on r11.[ID] = t1.[ManagerID]
    left join [Object] r12 on r12.[ID] = t1.[SellerID]
    left join [BusinessPartner] r13 on r13.[ID] = t1.[SellerID]
    left join [Object] r14 on r14.[ID] = t1.[ShipperID]
    left join [BusinessPartner] r15 on r15.[ID] = t1.[ShipperID]
    left join [Object] r16 on r16.[ID] = t1.[StockIOID]
    left join [StockIO] r17 on r17.[ID] = t1.[StockIOID]
    left join [Object] r18 on r18.[ID] = t1.[InvoiceID]
    left join [Object] r19 on r19.[ID] = t1.[InvoiceSerieID]
    left join [InvoiceSerie] r20 on r20.[ID] = t1.[InvoiceSerieID]
    left join [KindSerie] r21 on r21.[ID] = r20.[KindSerieID]
    left join [Invoice] r22 on r22.[ID] = t1.[InvoiceID]
    left join [Object] r23 on r23.[ID] = t1.[MovementTypeID]
    left join [Class] r24 on r24.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r25 on r25.[ID] = ua.[OwningID]
    left join [User] r26 on r26.[ID] = ua.[OwningID]
    left join [Object] r27 on r27.[ID] = r26.[DepartmentID]
    left join [Object] r28 on r28.[ID] = ua.[FromID]
    left join [Status] r29 on r29.[ID] = ua.[StatusID]
GO

create view [CSerieNF] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[KindSerieID] as [Especie.ID],
    r1.[Code] as [Especie.Codigo],
    r1.[Name] as [Especie.Nome],
    r2.[ModelNumber] as [Especie.NumeroModeloFiscal],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [InvoiceSerie] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[KindSerieID]
    left join [KindSerie] r2 on r2.[ID] = t1.[KindSerieID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CServico] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Service] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CServicoAssincrono] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[Description] as [Descricao],
    t0.[AssemblyName] as [NomeAssembly],
    t0.[CreatedOn] as [CriadoEm],
    t0.[Active] as [Ativo],
    r1.[Message] as [UltimoEvento.Mensagem],
    t0.[LastEventID] as [UltimoEvento.ID],
    r1.[CreatedOn] as [UltimoEvento.CriadoEm],
    r1.[StatusCode] as [UltimoEvento.Status],
    t0.[ExecutionFrequenceCode] as [Execucao.Frequencia],
    t0.[ExecutionIntervalHour] as [Execucao.Intervalo.Hora],
    t0.[ExecutionIntervalMinute] as [Execucao.Intervalo.Minuto],
    t0.[ExecutionErrorIntervalHour] as [Execucao.Erro.Intervalo.Hora],
    t0.[ExecutionErrorIntervalMinute] as [Execucao.Erro.Intervalo.Minuto],
    t0.[ExecutionDailyTimes] as [Execucao.Diaria.Horarios]
  from [AsyncService] t0
    left join [AsyncServiceEvent] r1 on r1.[ID] = t0.[LastEventID]
GO

create view [CServicoIntegracao] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[Description] as [Descricao],
    t0.[CreatedOn] as [CriadoEm],
    t0.[Active] as [Ativo],
    t0.[DirectionCode] as [Direcao],
    t0.[DestinationEndPointID] as [EndPointDestino.ID],
    r2.[AccessKey] as [EndPointDestino.ChaveAcesso],
    r2.[SecretKey] as [EndPointDestino.ChaveSecreta],
    r2.[Address] as [EndPointDestino.EnderecoAcesso],
    t0.[SourceEndPointID] as [EndPointOrigem.ID],
    r3.[AccessKey] as [EndPointOrigem.ChaveAcesso],
    r3.[SecretKey] as [EndPointOrigem.ChaveSecreta],
    r3.[Address] as [EndPointOrigem.EnderecoAcesso],
    t0.[BatchID] as [BatchID],
    t0.[JobID] as [JobID],
    r1.[Message] as [UltimoEvento.Mensagem],
    t0.[IntegrationServiceEventId] as [UltimoEvento.ID],
    r1.[CreatedOn] as [UltimoEvento.CriadoEm],
    r1.[StatusCode] as [UltimoEvento.Status],
    t0.[ExecutionFrequenceCode] as [Execucao.Frequencia],
    t0.[ExecutionIntervalHour] as [Execucao.Intervalo.Hora],
    t0.[ExecutionIntervalMinute] as [Execucao.Intervalo.Minuto],
    t0.[ExecutionErrorIntervalHour] as [Execucao.Erro.Intervalo.Hora],
    t0.[ExecutionErrorIntervalMinute] as [Execucao.Erro.Intervalo.Minuto],
    t0.[ExecutionDailyTimes] as [Execucao.Diaria.Horarios],
    t0.[OriginCode] as [Origem.Codigo],
    t0.[OriginTypeCode] as [Origem.Tipo],
    t0.[OriginPackageRows] as [Origem.RegistrosPacote]
  from [IntegrationService] t0
    left join [IntegrationServiceEvent] r1 on r1.[ID] = t0.[IntegrationServiceEventId]
    left join [IntegrationEndPoint] r2 on r2.[ID] = t0.[DestinationEndPointID]
    left join [IntegrationEndPoint] r3 on r3.[ID] = t0.[SourceEndPointID]
GO

create view [CSimilaridadeProduto] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[ProductSimilarID] as [Similar.ID],
    r2.[Code] as [Similar.Codigo],
    r2.[Name] as [Similar.Nome],
    r2.[PictureID] as [Similar.Imagem.ID],
    r3.[Code] as [Similar.Imagem.Codigo],
    r3.[Name] as [Similar.Imagem.Nome],
    r4.[Url] as [Similar.Imagem.Url]
  from [ProductSimilar] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Object] r2 on r2.[ID] = t0.[ProductSimilarID]
    left join [Object] r3 on r3.[ID] = r2.[PictureID]
    left join [File] r4 on r4.[ID] = r2.[PictureID]
GO

create view [CSituacaoTributaria] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo],
    t0.[Imposto.ID] as [Imposto.ID],
    t0.[Imposto.Codigo] as [Imposto.Codigo],
    t0.[Imposto.Nome] as [Imposto.Nome]
  from [tax] t0
GO

create view [CSubstituicaoTributaria] as
select
    t0.[ID] as [ID],
    t0.[Codigo] as [Codigo],
    t0.[Nome] as [Nome],
    t0.[Descricao] as [Descricao],
    t0.[Ativo] as [Ativo]
  from [tax] t0
GO

create view [CTabelaPreco] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[StartsOn] as [Periodo.Inicio],
    t1.[FinishesOn] as [Periodo.Termino],
    t1.[PriceTableBaseID] as [TabelaOrigem.ID],
    r1.[Code] as [TabelaOrigem.Codigo],
    r1.[Name] as [TabelaOrigem.Nome],
    t1.[AllowedToStore] as [CanalVenda.Loja],
    t1.[AllowedToFranchising] as [CanalVenda.Franquia],
    t1.[AllowedToSFA] as [CanalVenda.AFV],
    t1.[AllowedToB2B] as [CanalVenda.B2B],
    t1.[AllowedToB2C] as [CanalVenda.Catalogo],
    t1.[RateOverPriceTableBase] as [PercentualSobreTabelaOrigem],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [PriceTable] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[PriceTableBaseID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CTarefa] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[Text] as [Corpo],
    t1.[HoursPlaned] as [HorasPrevistas],
    t1.[TaskCategoryID] as [Categoria.ID],
    r1.[Code] as [Categoria.Codigo],
    r1.[Name] as [Categoria.Nome],
    t1.[ContactID] as [Contato.ID],
    r2.[Code] as [Contato.Codigo],
    r2.[Name] as [Contato.Nome],
    t1.[Chamado.ID] as [Chamado.ID],
    r3.[Code] as [Chamado.Codigo],
    r3.[Name] as [Chamado.Nome],
    t1.[Demanda.ID] as [Demanda.ID],
    r4.[Code] as [Demanda.Codigo],
    r4.[Name] as [Demanda.Nome],
    cast(null as int) as [Demanda.Cor],
    t1.[BusinessPartnerID] as [Empresa.ID],
    r5.[Code] as [Empresa.Codigo],
    r5.[Name] as [Empresa.Nome],
    r6.[FederalIdentity] as [Empresa.CNPJ],
    t1.[ContractObjectID] as [ObjetoContrato.ID],
    cast(null as uniqueidentifier) as [ObjetoContrato.Contrato.ID],
    cast(null as nvarchar(max)) as [ObjetoContrato.Contrato.Codigo],
    cast(null as nvarchar(max)) as [ObjetoContrato.Contrato.Nome],
    cast(null as uniqueidentifier) as [ObjetoContrato.Objeto.ID],
    cast(null as nvarchar(max)) as [ObjetoContrato.Objeto.Codigo],
    cast(null as nvarchar(max)) as [ObjetoContrato.Objeto.Nome],
    t1.[ObjectID] as [ObjetoRelacionado.ID],
    r7.[Code] as [ObjetoRelacionado.Codigo],
    r7.[Name] as [ObjetoRelacionado.Nome],
    r7.[ClassID] as [ObjetoRelacionado.Classe.ID],
    r8.[Name] as [ObjetoRelacionado.Classe.Nome],
    t1.[PredecessorID] as [Predecessora.ID],
    r9.[Code] as [Predecessora.Codigo],
    r9.[Name] as [Predecessora.Nome],
    t1.[ProjectID] as [Projeto.ID],
    r10.[Code] as [Projeto.Codigo],
    r10.[Name] as [Projeto.Nome],
    t1.[RequesterID] as [Solicitante.ID],
    r11.[Code] as [Solicitante.Codigo],
    r11.[Name] as [Solicitante.Nome],
    t1.[ParentID] as [TarefaPai.ID],
    r12.[Code] as [TarefaPai.Codigo],
    r12.[Name] as [TarefaPai.Nome],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r13.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r13.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r14.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r15.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r15.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r16.[Name] as [UltimoAcompanhamento.Status.Nome],
    r16.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome],
    r17.[Name] as [UltimoAcompanhamento.De.Nome],
    o.[Active] as [Ativo],
    r18.[Name] as [Classe.Nome],
    r18.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao]
  from [Object] o
    join [Task] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[TaskCategoryID]
    left join [Object] r2 on r2.[ID] = t1.[ContactID]
    left join [Object] r3 on r3.[ID] = t1.[Chamado.ID]
    left join [Object] r4 on r4.[ID] = t1.[Demanda.ID]
    left join [Object] r5 on r5.[ID] = t1.[BusinessPartnerID]
    left join [BusinessPartner] r6 on r6.[ID] = t1.[BusinessPartnerID]
    left join [Object] r7 on r7.[ID] = t1.[ObjectID]
    left join [Class] r8 on r8.[ID] = r7.[ClassID]
    left join [Object] r9 on r9.[ID] = t1.[PredecessorID]
    left join [Object] r10 on r10.[ID] = t1.[ProjectID]
    left join [Object] r11 on r11.[ID] = t1.[RequesterID]
    left join [Object] r12 on r12.[ID] = t1.[ParentID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r13 on r13.[ID] = ua.[OwningID]
    left join [User] r14 on r14.[ID] = ua.[OwningID]
    left join [Object] r15 on r15.[ID] = r14.[DepartmentID]
    left join [Status] r16 on r16.[ID] = ua.[StatusID]
    left join [Object] r17 on r17.[ID] = ua.[FromID]
    left join [Class] r18 on r18.[ID] = o.[ClassID]
GO

create view [CTerminal] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Nickname] as [Apelido],
    t0.[IP] as [IP],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r1.[Code] as [Filial.Empresa.Codigo],
    r1.[Name] as [Filial.Empresa.Nome],
    r2.[StoreCode] as [Filial.CodigoLoja],
    t0.[IsCustomerTerminal] as [IndicaTerminalConsultaCliente],
    t0.[IsProductTerminal] as [IndicaTerminalConsultaProduto],
    t0.[IsPresaleTerminal] as [IndicaTerminalPreVenda]
  from [cashregister] t0
    left join [Object] r1 on r1.[ID] = t0.[BusinessUnitID]
    left join [BusinessUnit] r2 on r2.[ID] = t0.[BusinessUnitID]
GO

create view [CTipoCliente] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[TaxGroupOfPartnerID] as [GrupoFiscal.ID],
    r1.[Codigo] as [GrupoFiscal.Codigo],
    r1.[Nome] as [GrupoFiscal.Nome],
    t1.[TypeCode] as [Mercado],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CustomerType] t1 on t1.[ID] = o.[ID]
    left join [taxgroupofpartner] r1 on r1.[ID] = t1.[TaxGroupOfPartnerID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [COperacaoVendaTipoClientePermitido] as
select
    t0.[ID] as [ID],
    t0.[SalePresetID] as [OperacaoVenda.ID],
    r1.[Code] as [OperacaoVenda.Codigo],
    r1.[Name] as [OperacaoVenda.Nome],
    t0.[CustomerTypeID] as [TipoCliente.ID],
    r2.[Code] as [TipoCliente.Codigo],
    r2.[Name] as [TipoCliente.Nome],
    t0.[DiscountRate] as [PercentualDesconto]
  from [SalePresetCustomerTypeAllowed] t0
    left join [Object] r1 on r1.[ID] = t0.[SalePresetID]
    left join [Object] r2 on r2.[ID] = t0.[CustomerTypeID]
GO

create view [COperacaoVendaFilialPermitida] as
select
    t0.[ID] as [ID],
    t0.[SalePresetID] as [OperacaoVenda.ID],
    r1.[Code] as [OperacaoVenda.Codigo],
    r1.[Name] as [OperacaoVenda.Nome],
    t0.[BusinessUnitID] as [Filial.Empresa.ID],
    r2.[Code] as [Filial.Empresa.Codigo],
    r2.[Name] as [Filial.Empresa.Nome],
    r3.[FederalIdentity] as [Filial.Empresa.CNPJ],
    r4.[StoreCode] as [Filial.CodigoLoja],
    t0.[DiscountRate] as [PercentualDesconto]
  from [SalePresetBusinessUnitAllowed] t0
    left join [Object] r1 on r1.[ID] = t0.[SalePresetID]
    left join [Object] r2 on r2.[ID] = t0.[BusinessUnitID]
    left join [BusinessPartner] r3 on r3.[ID] = t0.[BusinessUnitID]
    left join [BusinessUnit] r4 on r4.[ID] = t0.[BusinessUnitID]
GO

create view [CEspecieSerie] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[ModelNumber] as [NumeroModeloFiscal],
    o.[ExternalKey] as [ChaveExterna],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [KindSerie] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTipoEntradaSaida] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    r1.[Code] as [NaturezaOperacaoEstadual.Codigo],
    t1.[statetaxoperationid] as [NaturezaOperacaoEstadual.ID],
    r1.[Name] as [NaturezaOperacaoEstadual.Nome],
    r2.[Code] as [NaturezaOperacaoInterEstadual.Codigo],
    t1.[InterstateTaxOperationID] as [NaturezaOperacaoInterEstadual.ID],
    r2.[Name] as [NaturezaOperacaoInterEstadual.Nome],
    t1.[Indicator] as [Indicador],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [MovementType] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[statetaxoperationid]
    left join [Object] r2 on r2.[ID] = t1.[InterstateTaxOperationID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CTipoGrade] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [GridOfProductType] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTIPOLANCAMENTOCAIXA] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[TypeCode] as [TipoMovimentacao],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [CashRegisterEntryType] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTipoPedidoAtacado] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    t1.[TypeCode] as [Indicador],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    o.[ExternalKey] as [ChaveExterna],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [OrderType] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTipoProduto] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TypeOfProduct] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTipoVariante] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [VariantType] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CTituloPagar] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    t1.[APInvoiceID] as [Fatura.ID],
    r1.[Code] as [Fatura.Codigo],
    r1.[Name] as [Fatura.Nome],
    r2.[SupplierID] as [Fatura.Fornecedor.Empresa.ID],
    r3.[Code] as [Fatura.Fornecedor.Empresa.Codigo],
    r3.[Name] as [Fatura.Fornecedor.Empresa.Nome],
    r4.[FederalIdentity] as [Fatura.Fornecedor.Empresa.CNPJ],
    r2.[SupplierID] as [Fatura.Fornecedor.Contato.ID],
    r3.[Code] as [Fatura.Fornecedor.Contato.Codigo],
    r3.[Name] as [Fatura.Fornecedor.Contato.Nome],
    r5.[FederalIdentity] as [Fatura.Fornecedor.Contato.CPF],
    r6.[StoreCode] as [Fatura.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [Fatura.Filial.Empresa.ID],
    r7.[Code] as [Fatura.Filial.Empresa.Codigo],
    r7.[Name] as [Fatura.Filial.Empresa.Nome],
    r8.[FederalIdentity] as [Fatura.Filial.Empresa.CNPJ],
    r2.[DateOfIssue] as [Fatura.Emissao],
    r2.[IndexID] as [Fatura.Indice.ID],
    r9.[Code] as [Fatura.Indice.Codigo],
    r9.[Name] as [Fatura.Indice.Nome],
    r2.[BillCount] as [Fatura.NumeroParcelas],
    r2.[InterestOnArrears] as [Fatura.JurosMoraDia],
    r2.[Fine] as [Fatura.MultaPorAtraso],
    r2.[Amount] as [Fatura.ValorOriginal],
    r2.[Outstanding] as [Fatura.ValorEmAberto],
    r2.[PaidAmount] as [Fatura.ValorLiquidado],
    r2.[RebateAmount] as [Fatura.ValorAbatido],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[AccrualMonthID] as [Competencia.ID],
    r10.[Codigo] as [Competencia.Codigo],
    r10.[Nome] as [Competencia.Nome],
    r10.[Inicio] as [Competencia.Inicio],
    r10.[Termino] as [Competencia.Termino],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    cast(null as decimal(18,4)) as [ValorMultaEmAberto],
    cast(null as decimal(18,4)) as [ValorJurosEmAberto],
    t1.[Outstanding] as [ValorAtualizado],
    cast(null as int) as [DiasEmAtraso],
    r11.[ParentID] as [Categoria.ID],
    r12.[Code] as [Categoria.Codigo],
    r12.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r13.[Code] as [Subcategoria.Codigo],
    r13.[Name] as [Subcategoria.Nome],
    r11.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[AccountID] as [ContaAnalitica.ID],
    r14.[Code] as [ContaAnalitica.Codigo],
    r14.[Name] as [ContaAnalitica.Nome],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r15.[Code] as [RateioCentroCusto.Codigo],
    r15.[Name] as [RateioCentroCusto.Nome],
    t1.[InvoiceNumber] as [NumeroNotaFiscal],
    t1.[InvoiceUrl] as [UrlNotaFiscal],
    t1.[IsReconciled] as [IndicaConciliado],
    t1.[IsForecast] as [IndicaProvisao],
    t1.[BankSlipNumber] as [Boleto.CodigoBancario],
    t1.[BankBarCode] as [Boleto.CodigoBarras],
    t1.[BankPortfolioID] as [Boleto.Carteira.ID],
    r16.[Code] as [Boleto.Carteira.Codigo],
    r16.[BankID] as [Boleto.Carteira.Banco.ID],
    r17.[Code] as [Boleto.Carteira.Banco.Codigo],
    r17.[Name] as [Boleto.Carteira.Banco.Nome],
    r16.[AccountID] as [Boleto.Carteira.ContaCorrente.ID],
    r18.[Code] as [Boleto.Carteira.ContaCorrente.Codigo],
    r18.[Name] as [Boleto.Carteira.ContaCorrente.Nome],
    r19.[BankAccountCode] as [Boleto.Carteira.ContaCorrente.ContaCorrente],
    r16.[TransferorCode] as [Boleto.Carteira.Cedente.Codigo],
    r16.[TransferorName] as [Boleto.Carteira.Cedente.Nome],
    r16.[TransferorLocation] as [Boleto.Carteira.Cedente.Endereco],
    r16.[Kind] as [Boleto.Carteira.Cedente.Especie],
    r16.[Acceptance] as [Boleto.Carteira.Cedente.Aceite],
    r16.[TermInDays] as [Boleto.Carteira.Cedente.Prazo],
    r16.[BillInstruction] as [Boleto.Carteira.Cedente.InstrucaoBancaria],
    r16.[Active] as [Boleto.Carteira.Cedente.Ativo],
    r16.[InputCharge] as [Boleto.Carteira.Tarifa.Entrada],
    r16.[OutputCharge] as [Boleto.Carteira.Tarifa.Baixa],
    r16.[SettlementCharge] as [Boleto.Carteira.Tarifa.Liquidacao],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r20.[Code] as [MovimentacaoConta.Codigo],
    r20.[Date] as [MovimentacaoConta.Data],
    r20.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    cast(null as nvarchar(max)) as [Origem.Codigo],
    cast(null as nvarchar(max)) as [Origem.Nome],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.ID],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.Codigo],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.Nome],
    cast(null as nvarchar(max)) as [NumeroParcelas],
    cast(null as nvarchar(max)) as [JurosMoraDia],
    cast(null as nvarchar(max)) as [MultaPorAtraso],
    o.[ClassID] as [Classe.ID],
    r21.[Name] as [Classe.Nome],
    r21.[Title] as [Classe.Titulo],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r22.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r22.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r23.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r24.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r24.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r25.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r26.[Name] as [UltimoAcompanhamento.Status.Nome],
    r26.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [APBill] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[APInvoiceID]
    left join [APInvoice] r2 on r2.[ID] = t1.[APInvoiceID]
    left join [Object] r3 on r3.[ID] = r2.[SupplierID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[SupplierID]
    left join [Contact] r5 on r5.[ID] = r2.[SupplierID]
    left join [BusinessUnit] r6 on r6.[ID] = r2.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r8 on r8.[ID] = r2.[BusinessUnitID]
    left join [Object] r9 on r9.[ID] = r2.[IndexID]
    left join [Period] r10 on r10.[ID] = t1.[AccrualMonthID]
    left join [FinancialCategory] r11 on r11.[ID] = t1.[FinancialCategoryID]
    left join [Object] r12 on r12.[ID] = r11.[ParentID]
    left join [Object] r13 on r13.[ID] = t1.[FinancialCategoryID]
    left join [Object] r14 on r14.[ID] = t1.[AccountID]
    left join [Object] r15 on r15.[ID] = t1.[CostCenterSplittingID]
    left join [BankPortfolio] r16 on r16.[ID] = t1.[BankPortfolioID]
    left join [Object] r17 on r17.[ID] = r16.[BankID]
    left join [Object] r18 on r18.[ID] = r16.[AccountID]
    left join [Account] r19 on r19.[ID] = r16.[AccountID]
    left join [AccountTransaction] r20 on r20.[ID] = t1.[AccountTransactionID]
    left join [Class] r21 on r21.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r22 on r22.[ID] = ua.[OwningID]
    left join [User] r23 on r23.[ID] = ua.[OwningID]
    left join [Object] r24 on r24.[ID] = r23.[DepartmentID]
    left join [Object] r25 on r25.[ID] = ua.[FromID]
    left join [Status] r26 on r26.[ID] = ua.[StatusID]
GO

create view [CTituloReceber] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[ARInvoiceID] as [Fatura.ID],
    r1.[Code] as [Fatura.Codigo],
    r1.[Name] as [Fatura.Nome],
    r2.[CustomerID] as [Fatura.Cliente.Empresa.ID],
    r3.[Code] as [Fatura.Cliente.Empresa.Codigo],
    r3.[Name] as [Fatura.Cliente.Empresa.Nome],
    r4.[FederalIdentity] as [Fatura.Cliente.Empresa.CNPJ],
    r2.[CustomerID] as [Fatura.Cliente.Contato.ID],
    r3.[Code] as [Fatura.Cliente.Contato.Codigo],
    r3.[Name] as [Fatura.Cliente.Contato.Nome],
    r5.[FederalIdentity] as [Fatura.Cliente.Contato.CPF],
    r6.[StoreCode] as [Fatura.Filial.CodigoLoja],
    r2.[BusinessUnitID] as [Fatura.Filial.Empresa.ID],
    r7.[Code] as [Fatura.Filial.Empresa.Codigo],
    r7.[Name] as [Fatura.Filial.Empresa.Nome],
    r8.[FederalIdentity] as [Fatura.Filial.Empresa.CNPJ],
    r2.[DateOfIssue] as [Fatura.Emissao],
    r2.[IndexID] as [Fatura.Indice.ID],
    r9.[Code] as [Fatura.Indice.Codigo],
    r9.[Name] as [Fatura.Indice.Nome],
    r2.[BillCount] as [Fatura.NumeroParcelas],
    r2.[InterestOnArrears] as [Fatura.JurosMoraDia],
    r2.[Fine] as [Fatura.MultaPorAtraso],
    r2.[Amount] as [Fatura.ValorOriginal],
    r2.[Outstanding] as [Fatura.ValorEmAberto],
    r2.[PaidAmount] as [Fatura.ValorLiquidado],
    r2.[RebateAmount] as [Fatura.ValorAbatido],
    t1.[DueDate] as [Vencimento],
    t1.[OriginalDueDate] as [VencimentoOriginal],
    t1.[AccrualMonthID] as [Competencia.ID],
    r10.[Codigo] as [Competencia.Codigo],
    r10.[Nome] as [Competencia.Nome],
    r10.[Inicio] as [Competencia.Inicio],
    r10.[Termino] as [Competencia.Termino],
    t1.[Amount] as [ValorOriginal],
    t1.[Outstanding] as [ValorEmAberto],
    t1.[PaidAmount] as [ValorLiquidado],
    t1.[RebateAmount] as [ValorAbatido],
    cast(null as decimal(18,4)) as [ValorMultaEmAberto],
    cast(null as decimal(18,4)) as [ValorJurosEmAberto],
    t1.[Outstanding] as [ValorAtualizado],
    cast(null as int) as [DiasEmAtraso],
    r11.[ParentID] as [Categoria.ID],
    r12.[Code] as [Categoria.Codigo],
    r12.[Name] as [Categoria.Nome],
    t1.[FinancialCategoryID] as [Subcategoria.ID],
    r13.[Code] as [Subcategoria.Codigo],
    r13.[Name] as [Subcategoria.Nome],
    r11.[IndicadorDRE] as [Subcategoria.IndicadorDRE],
    t1.[AccountID] as [ContaAnalitica.ID],
    r14.[Code] as [ContaAnalitica.Codigo],
    r14.[Name] as [ContaAnalitica.Nome],
    t1.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r15.[Code] as [RateioCentroCusto.Codigo],
    r15.[Name] as [RateioCentroCusto.Nome],
    t1.[InvoiceNumber] as [NumeroNotaFiscal],
    t1.[InvoiceUrl] as [UrlNotaFiscal],
    t1.[IsReconciled] as [IndicaConciliado],
    t1.[IsForecast] as [IndicaProvisao],
    t1.[BankSlipNumber] as [Boleto.CodigoBancario],
    t1.[BankBarCode] as [Boleto.CodigoBarras],
    t1.[BankPortfolioID] as [Boleto.Carteira.ID],
    r16.[Code] as [Boleto.Carteira.Codigo],
    r16.[BankID] as [Boleto.Carteira.Banco.ID],
    r17.[Code] as [Boleto.Carteira.Banco.Codigo],
    r17.[Name] as [Boleto.Carteira.Banco.Nome],
    r16.[AccountID] as [Boleto.Carteira.ContaCorrente.ID],
    r18.[Code] as [Boleto.Carteira.ContaCorrente.Codigo],
    r18.[Name] as [Boleto.Carteira.ContaCorrente.Nome],
    r19.[BankAccountCode] as [Boleto.Carteira.ContaCorrente.ContaCorrente],
    r16.[TransferorCode] as [Boleto.Carteira.Cedente.Codigo],
    r16.[TransferorName] as [Boleto.Carteira.Cedente.Nome],
    r16.[TransferorLocation] as [Boleto.Carteira.Cedente.Endereco],
    r16.[Kind] as [Boleto.Carteira.Cedente.Especie],
    r16.[Acceptance] as [Boleto.Carteira.Cedente.Aceite],
    r16.[TermInDays] as [Boleto.Carteira.Cedente.Prazo],
    r16.[BillInstruction] as [Boleto.Carteira.Cedente.InstrucaoBancaria],
    r16.[Active] as [Boleto.Carteira.Cedente.Ativo],
    r16.[InputCharge] as [Boleto.Carteira.Tarifa.Entrada],
    r16.[OutputCharge] as [Boleto.Carteira.Tarifa.Baixa],
    r16.[SettlementCharge] as [Boleto.Carteira.Tarifa.Liquidacao],
    t1.[AccountTransactionID] as [MovimentacaoConta.ID],
    r20.[Code] as [MovimentacaoConta.Codigo],
    r20.[Date] as [MovimentacaoConta.Data],
    r20.[IsReconciled] as [MovimentacaoConta.IndicaConciliado],
    cast(null as nvarchar(max)) as [Origem.Codigo],
    cast(null as nvarchar(max)) as [Origem.Nome],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.ID],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.Codigo],
    cast(null as nvarchar(max)) as [Fatura.IndiceMonetario.Nome],
    cast(null as nvarchar(max)) as [Emissao],
    cast(null as nvarchar(max)) as [NumeroParcelas],
    cast(null as nvarchar(max)) as [JurosMoraDia],
    cast(null as nvarchar(max)) as [MultaPorAtraso],
    o.[ClassID] as [Classe.ID],
    r21.[Name] as [Classe.Nome],
    r21.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r22.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r22.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r23.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r24.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r24.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r25.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r26.[Name] as [UltimoAcompanhamento.Status.Nome],
    r26.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [ARBill] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[ARInvoiceID]
    left join [ARInvoice] r2 on r2.[ID] = t1.[ARInvoiceID]
    left join [Object] r3 on r3.[ID] = r2.[CustomerID]
    left join [BusinessPartner] r4 on r4.[ID] = r2.[CustomerID]
    left join [Contact] r5 on r5.[ID] = r2.[CustomerID]
    left join [BusinessUnit] r6 on r6.[ID] = r2.[BusinessUnitID]
    left join [Object] r7 on r7.[ID] = r2.[BusinessUnitID]
    left join [BusinessPartner] r8 on r8.[ID] = r2.[BusinessUnitID]
    left join [Object] r9 on r9.[ID] = r2.[IndexID]
    left join [Period] r10 on r10.[ID] = t1.[AccrualMonthID]
    left join [FinancialCategory] r11 on r11.[ID] = t1.[FinancialCategoryID]
    left join [Object] r12 on r12.[ID] = r11.[ParentID]
    left join [Object] r13 on r13.[ID] = t1.[FinancialCategoryID]
    left join [Object] r14 on r14.[ID] = t1.[AccountID]
    left join [Object] r15 on r15.[ID] = t1.[CostCenterSplittingID]
    left join [BankPortfolio] r16 on r16.[ID] = t1.[BankPortfolioID]
    left join [Object] r17 on r17.[ID] = r16.[BankID]
    left join [Object] r18 on r18.[ID] = r16.[AccountID]
    left join [Account] r19 on r19.[ID] = r16.[AccountID]
    left join [AccountTransaction] r20 on r20.[ID] = t1.[AccountTransactionID]
    left join [Class] r21 on r21.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r22 on r22.[ID] = ua.[OwningID]
    left join [User] r23 on r23.[ID] = ua.[OwningID]
    left join [Object] r24 on r24.[ID] = r23.[DepartmentID]
    left join [Object] r25 on r25.[ID] = ua.[FromID]
    left join [Status] r26 on r26.[ID] = ua.[StatusID]
GO

create view [CTransito] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    t1.[TotalQtty] as [Quantidade],
    r1.[Name] as [Emitente.Nome],
    r1.[Code] as [Emitente.Codigo],
    t1.[OriginBusinessUnitID] as [Emitente.ID],
    cast(null as datetime) as [Emissao],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r2.[Code] as [TabelaPreco.Codigo],
    r3.[Code] as [Destinatario.Empresa.Codigo],
    t1.[BusinessUnitID] as [Destinatario.Empresa.ID],
    r3.[Name] as [Destinatario.Empresa.Nome],
    t1.[TotalAmount] as [ValorTotal],
    cast(null as nvarchar(max)) as [NotaFiscal.ID],
    t1.[InvoiceCode] as [NotaFiscal.Codigo],
    cast(null as nvarchar(max)) as [NotaFiscal.Chave],
    r4.[FederalIdentity] as [Emitente.Empresa.CNPJ],
    r1.[Code] as [Emitente.Empresa.Codigo],
    r1.[Name] as [Emitente.Empresa.Nome],
    cast(null as nvarchar(max)) as [Destinatario.Nome],
    cast(null as nvarchar(max)) as [Destinatario.Codigo],
    cast(null as nvarchar(max)) as [Destinatario.CNPJ],
    r2.[Name] as [TabelaPreco.Nome],
    o.[ClassID] as [Classe.ID],
    r5.[Name] as [Classe.Nome],
    r5.[Title] as [Classe.Titulo],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r7.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r8.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r8.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r9.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r10.[Name] as [UltimoAcompanhamento.Status.Nome],
    r10.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [TransitStore] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[OriginBusinessUnitID]
    left join [Object] r2 on r2.[ID] = t1.[PriceTableID]
    left join [Object] r3 on r3.[ID] = t1.[BusinessUnitID]
    left join [BusinessPartner] r4 on r4.[ID] = t1.[OriginBusinessUnitID]
    left join [Class] r5 on r5.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r6 on r6.[ID] = ua.[OwningID]
    left join [User] r7 on r7.[ID] = ua.[OwningID]
    left join [Object] r8 on r8.[ID] = r7.[DepartmentID]
    left join [Object] r9 on r9.[ID] = ua.[FromID]
    left join [Status] r10 on r10.[ID] = ua.[StatusID]
GO

create view [CItemTransito] as
select
    t0.[ID] as [ID],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r1.[Name] as [Produto.Nome],
    t0.[ProductVariantID] as [Variante.ID],
    r2.[Code] as [Variante.Codigo],
    r2.[Name] as [Variante.Nome],
    t0.[TransitStoreID] as [Transito.ID],
    t0.[Quantity] as [Quantidade],
    t0.[Amount] as [ValorTotal],
    r3.[Code] as [Transito.Codigo]
  from [TransitStoreItem] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [ProductVariant] r2 on r2.[ID] = t0.[ProductVariantID]
    left join [Object] r3 on r3.[ID] = t0.[TransitStoreID]
GO

create view [CUnidade] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    t1.[CodigoSEFAZ] as [CodigoSEFAZ],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ClassID] as [Classe.ID],
    r1.[Name] as [Classe.Nome],
    r1.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r2.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r2.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r3.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r5.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r6.[Name] as [UltimoAcompanhamento.Status.Nome],
    r6.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Unit] t1 on t1.[ID] = o.[ID]
    left join [Class] r1 on r1.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r2 on r2.[ID] = ua.[OwningID]
    left join [User] r3 on r3.[ID] = ua.[OwningID]
    left join [Object] r4 on r4.[ID] = r3.[DepartmentID]
    left join [Object] r5 on r5.[ID] = ua.[FromID]
    left join [Status] r6 on r6.[ID] = ua.[StatusID]
GO

create view [CUsuario] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[PictureID] as [Imagem.ID],
    r1.[Url] as [Imagem.Url],
    t1.[DepartmentID] as [Departamento.ID],
    r2.[Code] as [Departamento.Codigo],
    r2.[Name] as [Departamento.Nome],
    t1.[Email] as [Email],
    t1.[TypeCode] as [Perfil],
    t1.[ChangePasswordNextLogon] as [MudancaSenha.ObrigatoriaProximoLogon],
    t1.[Token] as [MudancaSenha.Token.Codigo],
    t1.[TokenExpiry] as [MudancaSenha.Token.Expiracao],
    o.[ClassID] as [Classe.ID],
    r3.[Name] as [Classe.Nome],
    r3.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r4.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r4.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r5.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r6.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r6.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r7.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r8.[Name] as [UltimoAcompanhamento.Status.Nome],
    r8.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [User] t1 on t1.[ID] = o.[ID]
    left join [File] r1 on r1.[ID] = o.[PictureID]
    left join [Object] r2 on r2.[ID] = t1.[DepartmentID]
    left join [Class] r3 on r3.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r4 on r4.[ID] = ua.[OwningID]
    left join [User] r5 on r5.[ID] = ua.[OwningID]
    left join [Object] r6 on r6.[ID] = r5.[DepartmentID]
    left join [Object] r7 on r7.[ID] = ua.[FromID]
    left join [Status] r8 on r8.[ID] = ua.[StatusID]
GO

create view [CMembro] as
select
    t0.[ID] as [ID],
    t0.[UserID] as [Usuario.ID],
    r1.[Code] as [Usuario.Codigo],
    r1.[Name] as [Usuario.Nome],
    r2.[Email] as [Usuario.Email],
    t0.[GroupID] as [GrupoUsuario.ID],
    r3.[Code] as [GrupoUsuario.Codigo],
    r3.[Name] as [GrupoUsuario.Nome],
    r4.[Email] as [GrupoUsuario.Email]
  from [Member] t0
    left join [Object] r1 on r1.[ID] = t0.[UserID]
    left join [User] r2 on r2.[ID] = t0.[UserID]
    left join [Object] r3 on r3.[ID] = t0.[GroupID]
    left join [Group] r4 on r4.[ID] = t0.[GroupID]
GO

create view [CValorIndiceMonetario] as
select
    t0.[ID] as [ID],
    t0.[IndexID] as [IndiceMonetario.ID],
    r1.[Code] as [IndiceMonetario.Codigo],
    r1.[Name] as [IndiceMonetario.Nome],
    t0.[Date] as [Data],
    t0.[Value] as [Valor]
  from [IndexRate] t0
    left join [Object] r1 on r1.[ID] = t0.[IndexID]
GO

create view [CVariante] as
select
    t0.[ID] as [ID],
    t0.[Code] as [Codigo],
    t0.[Name] as [Nome],
    t0.[StartOn] as [PeriodoVendas.Inicio],
    t0.[FinishOn] as [PeriodoVendas.Termino],
    t0.[Active] as [Ativa],
    t0.[ProductID] as [Produto.ID],
    r1.[Code] as [Produto.Codigo],
    r2.[GridOfProductID] as [Produto.Grade.ID],
    r3.[Name] as [Produto.Grade.Nome],
    r3.[Code] as [Produto.Grade.Code],
    t0.[VariantID] as [VarianteBasica.ID],
    r4.[Code] as [VarianteBasica.Codigo],
    r4.[Name] as [VarianteBasica.Nome],
    t0.[Cost1] as [Custo1],
    t0.[Cost2] as [Custo2],
    t0.[Cost3] as [Custo3],
    t0.[Cost4] as [Custo4],
    r1.[Name] as [Produto.Nome]
  from [ProductVariant] t0
    left join [Object] r1 on r1.[ID] = t0.[ProductID]
    left join [Product] r2 on r2.[ID] = t0.[ProductID]
    left join [Object] r3 on r3.[ID] = r2.[GridOfProductID]
    left join [Object] r4 on r4.[ID] = t0.[VariantID]
GO

create view [CVarianteBasica] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    t1.[VariantTypeID] as [Tipo.ID],
    r1.[Code] as [Tipo.Codigo],
    r1.[Name] as [Tipo.Nome],
    o.[ClassID] as [Classe.ID],
    r2.[Name] as [Classe.Nome],
    r2.[Title] as [Classe.Titulo],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r3.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r3.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r4.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r5.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r5.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r6.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r7.[Name] as [UltimoAcompanhamento.Status.Nome],
    r7.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [Variant] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[VariantTypeID]
    left join [Class] r2 on r2.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r3 on r3.[ID] = ua.[OwningID]
    left join [User] r4 on r4.[ID] = ua.[OwningID]
    left join [Object] r5 on r5.[ID] = r4.[DepartmentID]
    left join [Object] r6 on r6.[ID] = ua.[FromID]
    left join [Status] r7 on r7.[ID] = ua.[StatusID]
GO

create view [CVendaVarejo] as
select
    o.[ID] as [ID],
    o.[Code] as [Codigo],
    o.[Name] as [Nome],
    o.[Description] as [Descricao],
    o.[Active] as [Ativo],
    o.[CreatedOn] as [CriadoEm],
    o.[CreatedByID] as [CriadoPor.ID],
    o.[ModifiedOn] as [ModificadoEm],
    o.[ModifiedByID] as [ModificadoPor.ID],
    o.[ExternalKey] as [ChaveExterna],
    o.[IsRestrict] as [IndicaRestrito],
    cast(null as uniqueidentifier) as [Romaneio.ID],
    t1.[Period] as [periodofechamento],
    t1.[ContactID] as [Cliente.Contato.ID],
    r1.[Code] as [Cliente.Contato.Codigo],
    r1.[Name] as [Cliente.Contato.Nome],
    r2.[FederalIdentity] as [Cliente.Contato.CPF],
    t1.[CPF] as [CPF],
    t1.[BusinessUnitID] as [Filial.Empresa.ID],
    r3.[Code] as [Filial.Empresa.Codigo],
    r3.[Name] as [Filial.Empresa.Nome],
    r4.[StoreCode] as [Filial.CodigoLoja],
    r4.[IsStore] as [Filial.IndicaLoja],
    t1.[OperatorID] as [OperadorCaixa.Contato.ID],
    r5.[Code] as [OperadorCaixa.Contato.Codigo],
    r5.[Name] as [OperadorCaixa.Contato.Nome],
    t1.[SellerID] as [Vendedor.Contato.ID],
    r6.[Code] as [Vendedor.Contato.Codigo],
    r6.[Name] as [Vendedor.Contato.Nome],
    cast(null as uniqueidentifier) as [Gerente.Contato.ID],
    cast(null as nvarchar(max)) as [Gerente.Contato.Codigo],
    cast(null as nvarchar(max)) as [Gerente.Contato.Nome],
    t1.[SalePresetID] as [OperacaoVenda.ID],
    r7.[Code] as [OperacaoVenda.Codigo],
    r7.[Name] as [OperacaoVenda.Nome],
    t1.[PriceTableID] as [TabelaPreco.ID],
    r8.[Code] as [TabelaPreco.Codigo],
    r8.[Name] as [TabelaPreco.Nome],
    t1.[CashRegisterID] as [Terminal.ID],
    r9.[Code] as [Terminal.Codigo],
    t1.[PaymentTermID] as [CondicaoPagamento.ID],
    r10.[Code] as [CondicaoPagamento.Codigo],
    r10.[Name] as [CondicaoPagamento.Nome],
    t1.[ShipperID] as [Transportadora.Empresa.ID],
    r11.[Code] as [Transportadora.Empresa.Codigo],
    r11.[Name] as [Transportadora.Empresa.Nome],
    t1.[DateOfIssue] as [Emissao],
    t1.[StartedOn] as [InicioEm],
    t1.[FinishedOn] as [TerminoEm],
    t1.[DiscountRate] as [PercentualDesconto],
    t1.[CommissionRate] as [PercentualComissao],
    t1.[CancelledQtty] as [QuantidadeCancelada],
    t1.[ChangeQtty] as [QuantidadeTroca],
    t1.[TotalQtty] as [QuantidadeVenda],
    t1.[StatusCode] as [Status],
    t1.[TotalDiscount] as [ValorDesconto],
    t1.[PaymentTermDiscount] as [ValorDescontoCondicaoPagamento],
    t1.[PaidAmount] as [ValorPago],
    t1.[Discharged] as [ValorResgatado],
    t1.[Subtotal] as [ValorSubtotal],
    t1.[Total] as [ValorTotal],
    t1.[ChangeAmount] as [ValorTroca],
    t1.[TotalFreight] as [ValorFrete],
    t1.[TrackingCode] as [CodigoTracking],
    t1.[CardMessage] as [MensagemCartaoPresente],
    cast(null as uniqueidentifier) as [PedidoVarejo.ID],
    cast(null as nvarchar(max)) as [PedidoVarejo.Codigo],
    t1.[ShipToID] as [EnderecoEntrega.ID],
    t1.[BillToID] as [EnderecoCobranca.ID],
    t1.[InvoiceID] as [NotaFiscal.ID],
    r12.[eDocKey] as [NotaFiscal.Sefaz.Chave],
    r12.[eDocAuthorizationDate] as [notafiscal.sefaz.DataAutorizacao],
    r12.[eDocAuthorizationTicket] as [notafiscal.sefaz.ProtocoloAutorizacao],
    r12.[eDocStatusCode] as [notafiscal.sefaz.Status],
    r13.[Code] as [NotaFiscal.Codigo],
    cast(null as uniqueidentifier) as [NotaFiscal.Serie.ID],
    r12.[InvoiceSerieCode] as [NotaFiscal.Serie.Codigo],
    cast(null as nvarchar(max)) as [NotaFiscal.Serie.Nome],
    cast(null as uniqueidentifier) as [NotaFiscal.Serie.Especie.ID],
    cast(null as nvarchar(max)) as [NotaFiscal.Serie.Especie.NumeroModeloFiscal],
    t1.[IsautoNumber] as [IndicaNumeracaoAutomatica],
    t1.[Notes] as [Observacao],
    cast(null as nvarchar(max)) as [VendaVarejo.ID],
    o.[ClassID] as [Classe.ID],
    r14.[Name] as [Classe.Nome],
    r14.[Title] as [Classe.Titulo],
    o.[PictureID] as [Imagem.ID],
    o.[Rate] as [NivelAvaliacao],
    ua.[OwningID] as [UltimoAcompanhamento.Responsavel.ID],
    r15.[Code] as [UltimoAcompanhamento.Responsavel.Codigo],
    r15.[Name] as [UltimoAcompanhamento.Responsavel.Nome],
    r16.[DepartmentID] as [UltimoAcompanhamento.Responsavel.Departamento.ID],
    r17.[Code] as [UltimoAcompanhamento.Responsavel.Departamento.Codigo],
    r17.[Name] as [UltimoAcompanhamento.Responsavel.Departamento.Nome],
    r18.[Name] as [UltimoAcompanhamento.De.Nome],
    ua.[StatusID] as [UltimoAcompanhamento.Status.ID],
    r19.[Name] as [UltimoAcompanhamento.Status.Nome],
    r19.[MasterStatus] as [UltimoAcompanhamento.Status.StatusMestre],
    ua.[Priority] as [UltimoAcompanhamento.Prioridade],
    ua.[StartOn] as [UltimoAcompanhamento.Previsao.InicioEm],
    ua.[FinishOn] as [UltimoAcompanhamento.Previsao.TerminoEm],
    ua.[IsComplete] as [UltimoAcompanhamento.IndicaConcluido],
    cast(null as uniqueidentifier) as [ModeloProcesso.ID],
    cast(null as int) as [ModeloProcesso.Sequencia],
    cast(null as nvarchar(max)) as [ModeloProcesso.Nome]
  from [Object] o
    join [RetailTicket] t1 on t1.[ID] = o.[ID]
    left join [Object] r1 on r1.[ID] = t1.[ContactID]
    left join [Contact] r2 on r2.[ID] = t1.[ContactID]
    left join [Object] r3 on r3.[ID] = t1.[BusinessUnitID]
    left join [BusinessUnit] r4 on r4.[ID] = t1.[BusinessUnitID]
    left join [Object] r5 on r5.[ID] = t1.[OperatorID]
    left join [Object] r6 on r6.[ID] = t1.[SellerID]
    left join [Object] r7 on r7.[ID] = t1.[SalePresetID]
    left join [Object] r8 on r8.[ID] = t1.[PriceTableID]
    left join [cashregister] r9 on r9.[ID] = t1.[CashRegisterID]
    left join [Object] r10 on r10.[ID] = t1.[PaymentTermID]
    left join [Object] r11 on r11.[ID] = t1.[ShipperID]
    left join [Invoice] r12 on r12.[ID] = t1.[InvoiceID]
    left join [Object] r13 on r13.[ID] = t1.[InvoiceID]
    left join [Class] r14 on r14.[ID] = o.[ClassID]
    left join (select f.[ObjectID], max(f.[Sequence]) as [Sequence] from [FollowUp] f group by f.[ObjectID]) um on um.[ObjectID] = o.[ID]
    left join [FollowUp] ua on ua.[ObjectID] = o.[ID] and ua.[Sequence] = um.[Sequence]
    left join [Object] r15 on r15.[ID] = ua.[OwningID]
    left join [User] r16 on r16.[ID] = ua.[OwningID]
    left join [Object] r17 on r17.[ID] = r16.[DepartmentID]
    left join [Object] r18 on r18.[ID] = ua.[FromID]
    left join [Status] r19 on r19.[ID] = ua.[StatusID]
GO

create view [CClasse] as
select
    a.[ID] as [ID],
    a.[Name] as [Nome],
    a.[Title] as [Titulo],
    cast(null as nvarchar(max)) as [MascaraCodigo],
    a.[Sequence] as [UltimaSequencia]
  from [Class] a
GO

create view [CCoreSync] as
select
    a.[ID] as [ID],
    a.[ActionCode] as [Acao],
    a.[StatusCode] as [Status],
    a.[ClassID] as [Classe.ID],
    a.[ObjectID] as [Objeto.ID],
    o.[Code] as [Objeto.Codigo],
    o.[Name] as [Objeto.Nome],
    a.[OriginTypeCode] as [Origem.Tipo],
    a.[OriginCode] as [Origem.Codigo],
    a.[LoggedOn] as [CriadoEm]
  from [CoreSync] a
    left join [Object] o on o.[ID] = a.[ObjectID]
GO

create view [CCoreSyncDestination] as
select
    a.[ID] as [ID],
    a.[ActionCode] as [Acao],
    a.[StatusCode] as [Status],
    a.[ClassID] as [Classe.ID],
    a.[ObjectID] as [Objeto.ID],
    o.[Code] as [Objeto.Codigo],
    o.[Name] as [Objeto.Nome],
    a.[OriginTypeCode] as [Origem.Tipo],
    a.[OriginCode] as [Origem.Codigo],
    a.[LoggedOn] as [CriadoEm],
    a.[DestinationTypeCode] as [Destino.Tipo],
    a.[DestinationCode] as [Destino.Codigo]
  from [CoreSyncDestination] a
    left join [Object] o on o.[ID] = a.[ObjectID]
GO

create view [CSaldoAbastecimento] as
select
    a.[ProductID] as [productid],
    a.[BusinessUnitID] as [businessunitid],
    sum(a.[Qtty]) as [saldo]
  from [Stock] a
  group by a.[ProductID], a.[BusinessUnitID]
GO

create view [CFilial] as
select
    o.[ID] as [Empresa.ID],
    o.[Code] as [Empresa.Codigo],
    o.[Name] as [Empresa.Nome],
    b.[Active] as [Ativa],
    b.[IsStore] as [IndicaLoja],
    b.[StoreCode] as [CodigoLoja]
  from [BusinessUnit] b
    join [Object] o on o.[ID] = b.[ID]
GO

create view [CUnidadeSEFAZ] as
select a.[Code] as [Codigo]
  from [SefazUnit] a
GO

create view [ccidade] as
select
    a.[IBGECode] as [codigoibge],
    a.[Name] as [nome],
    a.[StateCode] as [estado.sigla]
  from [City] a
GO

create view [CItemRateioCentroCusto] as
select
    a.[ID] as [ID],
    a.[CostCenterSplittingID] as [RateioCentroCusto.ID],
    r.[Code] as [RateioCentroCusto.Codigo],
    r.[Name] as [RateioCentroCusto.Nome],
    a.[CostCenterID] as [CentroCusto.ID],
    c.[Code] as [CentroCusto.Codigo],
    c.[Name] as [CentroCusto.Nome],
    a.[Rate] as [PercentualRateio]
  from [CostCenterSplittingItem] a
    left join [Object] r on r.[ID] = a.[CostCenterSplittingID]
    left join [Object] c on c.[ID] = a.[CostCenterID]
GO
