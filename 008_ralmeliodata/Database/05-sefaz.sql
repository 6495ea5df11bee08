-- NF-e (issue 7): CNotaFiscal as 02-views.sql makes it, with what the fiscal path reads filled in:
-- the series and its species (NumeroModeloFiscal, which Migrate.ValidateFiscal requires) joined by the
-- invoice's series code and model, its movement type ([TipoMovimentacao], the tpNF sent), whether the authorization, cancellation and voiding XML are
-- stored (DownloadAllXml lists those); and CPagamentoVendaVarejo with the sale's invoice
-- ([Venda.NotaFiscal.ID], which NotaFiscal.GetPagamentos filters on) and [TEF.ID].
-- CNotaFiscal reads its one table, [Invoice], and takes the rest through subqueries, so that it is
-- updatable as data.NotaFiscal.SavePDF updates it ([Sefaz.PDF.ID]) on the SQL Server stand-in too.
-- Applied after 02-05; to be merged into 02-views.sql.
drop view [CNotaFiscal]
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

drop view [CPagamentoVendaVarejo]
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
