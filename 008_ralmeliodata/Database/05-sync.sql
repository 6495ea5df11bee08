-- ralmelio database: the integration batch of a local run
-- T-SQL (SQL Server). Batches are separated by lines holding only GO.

-- Store L1, the one the batch below serves: a branch (company) that is a store with store code L1,
-- so that dbo.GenerateLogs hands the core's changes to it.
insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn]) values ('8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B10', '507985C6-C3E7-4473-9BE7-C5D65AB5F854', N'L1', N'Loja L1', N'', '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0002', getdate(), '1', '0', '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0002', getdate());
insert into [BusinessPartner] ([ID], [FullName], [IsBusinessUnit]) values ('8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B10', N'Loja L1', '1');
insert into [BusinessUnit] ([ID], [StoreCode], [IsStore], [Active]) values ('8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B10', N'L1', '1', '1');

-- The batch ralmelio.bsynccore.exe runs with its App.config (BatchId 3b5e7a1c-...): brands from the
-- core API (https://127.0.0.1:8443) to the store API (https://127.0.0.1:8444) for store L1
-- (MarcaJob), and the store's sales back to the core (VendaVarejoJob), every 5 minutes, both
-- signed in as the seeded administrator.
insert into [IntegrationEndPoint] ([ID], [Address], [AccessKey], [SecretKey]) values ('8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B01', N'https://127.0.0.1:8443', N'admin', N'admin');
insert into [IntegrationEndPoint] ([ID], [Address], [AccessKey], [SecretKey]) values ('8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B02', N'https://127.0.0.1:8444', N'admin', N'admin');
insert into [IntegrationService] ([ID], [Code], [Name], [CreatedOn], [Active], [SourceEndPointID], [DestinationEndPointID], [JobID], [BatchID], [OriginCode], [OriginTypeCode], [DirectionCode], [ExecutionDailyTimes], [ExecutionIntervalHour], [ExecutionIntervalMinute], [ExecutionErrorIntervalHour], [ExecutionErrorIntervalMinute], [OriginPackageRows])
values ('5F0C7D3B-6A2E-4B19-8E4D-2C3B4A5D6E01', N'MARCA-L1', N'Marcas para a loja L1', getdate(), 1, '8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B01', '8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B02', '951BF413-8921-4EDB-8EC5-2E3E7AC252C7', '3B5E7A1C-2D4F-4E8A-9C6B-1A2B3C4D5E6F', N'L1', 0, 2, N'', 0, 5, 0, 5, 100);
insert into [IntegrationService] ([ID], [Code], [Name], [CreatedOn], [Active], [SourceEndPointID], [DestinationEndPointID], [JobID], [BatchID], [OriginCode], [OriginTypeCode], [DirectionCode], [ExecutionDailyTimes], [ExecutionIntervalHour], [ExecutionIntervalMinute], [ExecutionErrorIntervalHour], [ExecutionErrorIntervalMinute], [OriginPackageRows])
values ('5F0C7D3B-6A2E-4B19-8E4D-2C3B4A5D6E02', N'VENDA-L1', N'Vendas da loja L1', getdate(), 1, '8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B02', '8C1E2F4A-0B6D-4C3E-9A57-1D2E3F4A5B01', 'D97FD4E0-8F5C-4090-8D5E-35E0BCD8D128', '3B5E7A1C-2D4F-4E8A-9C6B-1A2B3C4D5E6F', N'L1', 0, 3, N'', 0, 5, 0, 5, 100);
GO
