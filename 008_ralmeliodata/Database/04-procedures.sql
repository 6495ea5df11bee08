-- ralmelio database: stored procedures
-- T-SQL (SQL Server). Batches are separated by lines holding only GO.

-- Security.GetPermiteClasse: what the user's groups may do on a class (the OR of their permissions).
create procedure dbo.GetPermiteClasse @usuarioID uniqueidentifier, @id uniqueidentifier
as
begin
    select
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[CanList] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Listar],
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[CanOpen] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Abrir],
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[CanCreate] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Criar],
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[CanModify] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Modificar],
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[CanDelete] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Remover],
        case when exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = @id
                                  and p.[Permite.AcessoEspecial] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.AcessoEspecial]
end
GO

-- Security.GetPermiteObjeto: what the user may do on one object: everything on what the user
-- created, otherwise what the user's groups may do on the object's class.
create procedure dbo.GetPermiteObjeto @usuarioID uniqueidentifier, @id uniqueidentifier
as
begin
    select
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[CanList] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Listar],
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[CanOpen] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Abrir],
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[CanCreate] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Criar],
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[CanModify] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Modificar],
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[CanDelete] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Remover],
        case when exists(select null from [Object] c where c.[ID] = @id and c.[CreatedByID] = @usuarioID)
                  or exists(select null
                                 from [Member] m
                                   join [Permission] p on p.[GroupID] = m.[GroupID]
                                where m.[UserID] = @usuarioID
                                  and p.[ClassID] = (select o.[ClassID] from [Object] o where o.[ID] = @id)
                                  and p.[Permite.AcessoEspecial] = '1')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.AcessoEspecial]
end
GO

-- Security.GetPermiteRota: members of the administrators group may do everything on any route;
-- other users may list and open a route registered in [Rota] (by code, url or url template).
create procedure dbo.GetPermiteRota @usuarioID uniqueidentifier, @rota nvarchar(max)
as
begin
    select
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
               or exists(select null from [Rota] r where r.[Codigo] = @rota or r.[Url] = @rota or r.[UrlTemplate] = @rota)
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Listar],
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
               or exists(select null from [Rota] r where r.[Codigo] = @rota or r.[Url] = @rota or r.[UrlTemplate] = @rota)
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Abrir],
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Criar],
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Modificar],
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.Remover],
        case when exists(select null from [Member] m where m.[UserID] = @usuarioID and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
             then cast(1 as bit) else cast(0 as bit) end as [Permite.AcessoEspecial]
end
GO

-- GrupoUsuario.Save runs this after writing a group's permissions. dbo.GetItem reads [Permission]
-- and [Member] as they stand, so there is no derived list to rebuild: it only reports the number
-- of listing permissions now in force.
create procedure dbo.UpdatePerformanceCanList
as
begin
    select count(0) as [CanList] from [Permission] where [CanList] = '1'
end
GO

-- Romaneio.AdjustEstoque and the retail sale: recompute [Stock] for the branch, products and
-- variants a stock movement ([StockIO], items in [StockIOItem]) touches, from every movement of
-- that branch: entries (TypeCode 0) add, exits (TypeCode 1) subtract; and likewise [StockSKU], the
-- stock per size (SKU) of each of those [Stock] rows, from the movements' sizes ([StockIOSKU]).
create procedure dbo.AdjustEstoqueRomaneio @id uniqueidentifier
as
begin
    delete from [StockSKU]
     where [StockID] in (select s.[ID]
                           from [Stock] s
                             join [StockIO] a on a.[BusinessUnitID] = s.[BusinessUnitID]
                             join [StockIOItem] b on b.[StockIOID] = a.[ID]
                          where a.[ID] = @id
                            and s.[ProductID] = b.[ProductID]
                            and coalesce(s.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(b.[ProductVariantID], '00000000-0000-0000-0000-000000000000'))

    delete from [Stock]
     where exists(select null
                    from [StockIO] a
                      join [StockIOItem] b on b.[StockIOID] = a.[ID]
                   where a.[ID] = @id
                     and [Stock].[BusinessUnitID] = a.[BusinessUnitID]
                     and [Stock].[ProductID] = b.[ProductID]
                     and coalesce([Stock].[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(b.[ProductVariantID], '00000000-0000-0000-0000-000000000000'))

    insert into [Stock] ([ID], [BusinessUnitID], [ProductID], [ProductVariantID], [Qtty], [LastIn], [LastOut])
    select newid(), a.[BusinessUnitID], b.[ProductID], b.[ProductVariantID],
           sum(case when a.[TypeCode] = 1 then -b.[Qtty] else b.[Qtty] end),
           max(case when a.[TypeCode] = 1 then null else a.[Date] end),
           max(case when a.[TypeCode] = 1 then a.[Date] else null end)
      from [StockIO] a
        join [StockIOItem] b on b.[StockIOID] = a.[ID]
     where exists(select null
                    from [StockIO] x
                      join [StockIOItem] y on y.[StockIOID] = x.[ID]
                   where x.[ID] = @id
                     and x.[BusinessUnitID] = a.[BusinessUnitID]
                     and y.[ProductID] = b.[ProductID]
                     and coalesce(y.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(b.[ProductVariantID], '00000000-0000-0000-0000-000000000000'))
     group by a.[BusinessUnitID], b.[ProductID], b.[ProductVariantID]

    insert into [StockSKU] ([ID], [StockID], [SKUID], [Qtty], [CreatedOn], [ModifiedOn])
    select newid(), s.[ID], c.[SKUID], sum(case when a.[TypeCode] = 1 then -c.[Qtty] else c.[Qtty] end), getdate(), getdate()
      from [Stock] s
        join [StockIO] a on a.[BusinessUnitID] = s.[BusinessUnitID]
        join [StockIOItem] b on b.[StockIOID] = a.[ID]
        join [StockIOSKU] c on c.[StockIOItemID] = b.[ID]
     where b.[ProductID] = s.[ProductID]
       and coalesce(b.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(s.[ProductVariantID], '00000000-0000-0000-0000-000000000000')
       and exists(select null
                    from [StockIO] x
                      join [StockIOItem] y on y.[StockIOID] = x.[ID]
                   where x.[ID] = @id
                     and x.[BusinessUnitID] = s.[BusinessUnitID]
                     and y.[ProductID] = s.[ProductID]
                     and coalesce(y.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(s.[ProductVariantID], '00000000-0000-0000-0000-000000000000'))
     group by s.[ID], c.[SKUID]
end
GO

-- NotaFiscal.GetNumeroNotaFiscalSaida: the next number for an outbound invoice (IOTypeCode 1) of
-- an issuer and series: one more than the highest number already used, 1 for the first.
create procedure dbo.GetNumeroNotaFiscalSaida @empresaID uniqueidentifier, @serieID uniqueidentifier
as
begin
    select dbo.GetProximoNumeroNotaFiscal(@empresaID, (select [Code] from [Object] where [ID] = @serieID)) as [Numero]
end
GO

-- NotaFiscal.ReenviarNota, run by ReenviarEmissaoSefaz before an invoice is sent again: the
-- invoices of an issuer (by its code) under a number and series go back to Não enviada
-- (eDocStatusCode 1) without their stored XML, key and protocol, so that the XML is made again from
-- the invoice as it stands. Authorized, cancelled and voided invoices (5, 49, 59) stay as they are.
create procedure dbo.ReenviarNotaFiscalCore @codigo nvarchar(60), @serie nvarchar(20), @emitente nvarchar(60), @usuarioID uniqueidentifier = null
as
begin
    update [Invoice]
       set [eDocStatusCode] = 1, [eDocXmlContentBase64] = null, [eDocKey] = null, [eDocAuthorizationTicket] = null, [eDocAuthorizationDate] = null
     where [ID] in (select a.[ID]
                      from [Invoice] a
                        join [Object] o on o.[ID] = a.[ID]
                        join [Object] e on e.[ID] = a.[BusinessPartnerOriginID]
                     where o.[Code] = @codigo
                       and a.[InvoiceSerieCode] = @serie
                       and e.[Code] = @emitente)
       and coalesce([eDocStatusCode], 1) not in (5, 49, 59)
end
GO

-- NotaFiscal.ConvertNotaFiscalEmissaoNFCe, run by ReenviarEmissaoSefaz for a pre-invoice (a code
-- with PN): the invoice takes the next number of its issuer and series (nine digits, one more than
-- the highest number among the issuer's outbound invoices of that series) and is no longer a draft,
-- so that it is sent under that number.
create procedure dbo.ConvertNotaFiscalEmissaoNFCe @id uniqueidentifier, @usuarioID uniqueidentifier = null
as
begin
    declare @emitente uniqueidentifier, @serie nvarchar(20)
    select @emitente = [BusinessPartnerOriginID], @serie = [InvoiceSerieCode] from [Invoice] where [ID] = @id
    update [Object]
       set [Code] = right('000000000' + cast(dbo.GetProximoNumeroNotaFiscal(@emitente, @serie) as varchar(9)), 9), [ModifiedByID] = coalesce(@usuarioID, [ModifiedByID]), [ModifiedOn] = getdate()
     where [ID] = @id
    update [Invoice] set [IsDraft] = '0' where [ID] = @id
end
GO
-- Entrada.GenerateRomaneio: the stock movement (romaneio, class StockIO) of a purchase invoice:
-- an entry (TypeCode 0) into the destination branch with the invoice's items and SKUs, linked
-- back through [PurchaseInvoice].[StockIOID]; the branch's stock is then recomputed. An invoice
-- that already has its movement keeps it.
create procedure dbo.GenerateRomaneioEntradaCore @id uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    if exists(select null from [PurchaseInvoice] where [ID] = @id and [StockIOID] is not null)
        return
    set @romaneio = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @romaneio, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [PriceTableID], [OriginTypeCode], [MovementTypeID], [StatusCode], [BusinessUnitID], [OriginCode])
    select @romaneio, coalesce(a.[Date], getdate()), a.[TotalQtty], a.[Total], 0, a.[PriceTableID], 0, a.[MovementTypeID], 0, a.[BusinessUnitDestinationID], o.[Code]
      from [PurchaseInvoice] a
        join [Object] o on o.[ID] = a.[ID]
     where a.[ID] = @id

    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [ProductVariantID], [Sequence], [Qtty], [UnitValue], [Total])
    select b.[ID], @romaneio, b.[ProductID], b.[ProductVariantID], b.[Sequence], b.[Qtty], b.[NetPrice1], b.[Amount]
      from [PurchaseInvoiceItem] b
     where b.[PurchaseInvoiceID] = @id

    insert into [StockIOSKU] ([ID], [StockIOItemID], [SKUID], [Qtty], [CreatedOn], [ModifiedOn])
    select c.[ID], c.[PurchaseInvoiceItemID], c.[SKUID], c.[Qtty], getdate(), getdate()
      from [PurchaseInvoiceSku] c
        join [PurchaseInvoiceItem] b on b.[ID] = c.[PurchaseInvoiceItemID]
     where b.[PurchaseInvoiceID] = @id

    update [PurchaseInvoice] set [StockIOID] = @romaneio where [ID] = @id

    exec dbo.AdjustEstoqueRomaneio @romaneio
end
GO

-- Saida.GenerateRomaneio: the same for a sale invoice: an exit (TypeCode 1) from the origin branch.
create procedure dbo.GenerateRomaneioSaidaCore @id uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    if exists(select null from [SaleInvoice] where [ID] = @id and [StockIOID] is not null)
        return
    set @romaneio = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @romaneio, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [PriceTableID], [OriginTypeCode], [MovementTypeID], [StatusCode], [BusinessUnitID], [OriginCode])
    select @romaneio, coalesce(a.[Date], getdate()), a.[TotalQtty], a.[Total], 1, a.[PriceTableID], 2, a.[MovementTypeID], 0, a.[BusinessUnitOriginID], o.[Code]
      from [SaleInvoice] a
        join [Object] o on o.[ID] = a.[ID]
     where a.[ID] = @id

    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [ProductVariantID], [Sequence], [Qtty], [UnitValue], [Total])
    select b.[ID], @romaneio, b.[ProductID], b.[ProductVariantID], b.[Sequence], b.[Qtty], b.[NetPrice1], b.[Amount]
      from [SaleInvoiceItem] b
     where b.[SaleInvoiceID] = @id

    insert into [StockIOSKU] ([ID], [StockIOItemID], [SKUID], [Qtty], [CreatedOn], [ModifiedOn])
    select c.[ID], c.[SaleInvoiceItemID], c.[SKUID], c.[Qtty], getdate(), getdate()
      from [SaleInvoiceSKU] c
        join [SaleInvoiceItem] b on b.[ID] = c.[SaleInvoiceItemID]
     where b.[SaleInvoiceID] = @id

    update [SaleInvoice] set [StockIOID] = @romaneio where [ID] = @id

    exec dbo.AdjustEstoqueRomaneio @romaneio
end
GO

-- Entrada.Cancel: the purchase invoice becomes cancelled (EntradaStatus.Cancelado = 1); its stock
-- movement is emptied as Romaneio.CancelRomaneio does and the branch's stock recomputed.
create procedure dbo.CancelEntradaCore @id uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    select @romaneio = [StockIOID] from [PurchaseInvoice] where [ID] = @id
    update [PurchaseInvoice] set [StatusMovimentacao] = 1 where [ID] = @id
    if @romaneio is not null
    begin
        update [StockIOSKU] set [Qtty] = 0
         where [StockIOItemID] in (select b.[ID] from [StockIOItem] b where b.[StockIOID] = @romaneio)
        update [StockIOItem] set [Qtty] = 0, [Total] = 0 where [StockIOID] = @romaneio
        update [StockIO] set [Date] = getdate(), [TotalQtty] = 0, [Total] = 0 where [ID] = @romaneio
        exec dbo.AdjustEstoqueRomaneio @romaneio
    end
end
GO

-- Saida.Cancel: the sale invoice's stock movement is emptied and the branch's stock recomputed.
create procedure dbo.CancelSaidaCore @id uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    select @romaneio = [StockIOID] from [SaleInvoice] where [ID] = @id
    if @romaneio is not null
    begin
        update [StockIOSKU] set [Qtty] = 0
         where [StockIOItemID] in (select b.[ID] from [StockIOItem] b where b.[StockIOID] = @romaneio)
        update [StockIOItem] set [Qtty] = 0, [Total] = 0 where [StockIOID] = @romaneio
        update [StockIO] set [Date] = getdate(), [TotalQtty] = 0, [Total] = 0 where [ID] = @romaneio
        exec dbo.AdjustEstoqueRomaneio @romaneio
    end
end
GO
-- LogController.GenerateLogProc and the sync tests (MockCoreSync): hands the changes logged in
-- [CoreSync] that are still pending (StatusCode 0) to every store (BusinessUnit.IsStore) as
-- [CoreSyncDestination] rows (destination type 0, Loja, with the store code), except to the store
-- the change came from, and marks them handed out (StatusCode 1).
create procedure dbo.GenerateLogs
as
begin
    insert into [CoreSyncDestination] ([ID], [ClassID], [ObjectID], [ActionCode], [StatusCode], [LoggedOn], [OriginTypeCode], [OriginCode], [DestinationTypeCode], [DestinationCode])
    select newid(), a.[ClassID], a.[ObjectID], a.[ActionCode], 0, a.[LoggedOn], a.[OriginTypeCode], a.[OriginCode], 0, b.[StoreCode]
      from [CoreSync] a
        join [BusinessUnit] b on b.[IsStore] = '1'
     where a.[StatusCode] = 0
       and b.[StoreCode] is not null
       and not (a.[OriginTypeCode] = 0 and a.[OriginCode] = b.[StoreCode])
       and not exists(select null
                        from [CoreSyncDestination] d
                       where d.[ObjectID] = a.[ObjectID]
                         and d.[ClassID] = a.[ClassID]
                         and d.[ActionCode] = a.[ActionCode]
                         and d.[DestinationCode] = b.[StoreCode]
                         and d.[StatusCode] = 0)

    update [CoreSync] set [StatusCode] = 1 where [StatusCode] = 0
end
GO
-- Inventario.GenerateRomaneioAjusteInventario: the stock adjustment of a counted inventory. First
-- the adjustment is written, per product and variant ([ItemAjusteInventario]) and per size
-- ([PosicaoAjusteInventario]): the branch's stock at the inventory's date (its movements up to that
-- date), the quantity counted ([InventoryItem], [InventorySKU]) and the difference; the products
-- counted, or with [AllProducts] also those in stock and not counted. Then the positive adjustments
-- ([Quantidades.Ajuste]) become an entry movement and the negative ones an exit movement in the
-- inventory's branch ([Inventory].[StockAdjustInID], [StockAdjustOutID]), with the sizes: a
-- product's sizes go in the movement of its net adjustment (the entry when that is nil), signed so
-- that each size gets its difference; the inventory is marked adjusted and the branch's stock
-- recomputed.
create procedure dbo.GenerateRomaneioAjusteInventario @id uniqueidentifier
as
begin
    declare @entrada uniqueidentifier
    declare @saida uniqueidentifier
    if exists(select null from [Inventory] where [ID] = @id and [IsAdjusted] = '1')
        return
    set @entrada = newid()
    set @saida = newid()

    delete from [PosicaoAjusteInventario]
     where [ItemAjusteInventario.ID] in (select [ID] from [ItemAjusteInventario] where [Inventario.ID] = @id)
    delete from [ItemAjusteInventario] where [Inventario.ID] = @id

    insert into [ItemAjusteInventario] ([ID], [Inventario.ID], [Produto.ID], [Variante.ID], [Quantidades.EstoqueNaData], [Quantidades.Contagem], [Quantidades.Ajuste])
    select newid(), @id, q.[ProductID], q.[ProductVariantID], cast(sum(q.[Estoque]) as int), cast(sum(q.[Contagem]) as int), cast(sum(q.[Contagem]) - sum(q.[Estoque]) as int)
      from (select b.[ProductID], b.[ProductVariantID], case when a.[TypeCode] = 1 then -b.[Qtty] else b.[Qtty] end as [Estoque], 0 as [Contagem]
              from [Inventory] i
                join [StockIO] a on a.[BusinessUnitID] = i.[BusinessUnitID]
                join [StockIOItem] b on b.[StockIOID] = a.[ID]
             where i.[ID] = @id
               and a.[Date] <= i.[Date]
               and (i.[AllProducts] = '1'
                    or exists(select null
                                from [InventoryItem] c
                               where c.[InventoryID] = @id
                                 and c.[ProductID] = b.[ProductID]
                                 and coalesce(c.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(b.[ProductVariantID], '00000000-0000-0000-0000-000000000000')))
            union all
            select c.[ProductID], c.[ProductVariantID], 0, c.[Qtty]
              from [InventoryItem] c
             where c.[InventoryID] = @id) q
     group by q.[ProductID], q.[ProductVariantID]

    insert into [PosicaoAjusteInventario] ([ID], [ItemAjusteInventario.ID], [SKU.ID], [Quantidades.EstoqueNaData], [Quantidades.Contagem], [Quantidades.Ajuste], [CriadoPor.ID], [CriadoEm])
    select newid(), t.[ID], q.[SKUID], cast(sum(q.[Estoque]) as int), cast(sum(q.[Contagem]) as int), cast(sum(q.[Contagem]) - sum(q.[Estoque]) as int),
           (select [ModifiedByID] from [Object] where [ID] = @id), getdate()
      from (select k.[SKUID], case when a.[TypeCode] = 1 then -k.[Qtty] else k.[Qtty] end as [Estoque], 0 as [Contagem]
              from [Inventory] i
                join [StockIO] a on a.[BusinessUnitID] = i.[BusinessUnitID]
                join [StockIOItem] b on b.[StockIOID] = a.[ID]
                join [StockIOSKU] k on k.[StockIOItemID] = b.[ID]
             where i.[ID] = @id
               and a.[Date] <= i.[Date]
            union all
            select k.[SKUID], 0, k.[Qtty]
              from [InventorySKU] k
                join [InventoryItem] c on c.[ID] = k.[InventoryItemID]
             where c.[InventoryID] = @id) q
        join [SKU] u on u.[ID] = q.[SKUID]
        join [ItemAjusteInventario] t on t.[Inventario.ID] = @id
                                     and t.[Produto.ID] = u.[ProductID]
                                     and coalesce(t.[Variante.ID], '00000000-0000-0000-0000-000000000000') = coalesce(u.[ProductVariantID], '00000000-0000-0000-0000-000000000000')
     group by t.[ID], q.[SKUID]

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @entrada, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id
    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @saida, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [OriginTypeCode], [StatusCode], [BusinessUnitID], [OriginCode])
    select @entrada, getdate(),
           (select coalesce(sum(b.[Quantidades.Ajuste]), 0) from [ItemAjusteInventario] b where b.[Inventario.ID] = @id and b.[Quantidades.Ajuste] > 0),
           0, 0, 0, 0, a.[BusinessUnitID], o.[Code]
      from [Inventory] a
        join [Object] o on o.[ID] = a.[ID]
     where a.[ID] = @id
    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [OriginTypeCode], [StatusCode], [BusinessUnitID], [OriginCode])
    select @saida, getdate(),
           (select coalesce(sum(-b.[Quantidades.Ajuste]), 0) from [ItemAjusteInventario] b where b.[Inventario.ID] = @id and b.[Quantidades.Ajuste] < 0),
           0, 1, 0, 0, a.[BusinessUnitID], o.[Code]
      from [Inventory] a
        join [Object] o on o.[ID] = a.[ID]
     where a.[ID] = @id

    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [ProductVariantID], [Qtty], [Total])
    select newid(), @entrada, b.[Produto.ID], b.[Variante.ID], b.[Quantidades.Ajuste], 0
      from [ItemAjusteInventario] b
     where b.[Inventario.ID] = @id
       and (b.[Quantidades.Ajuste] > 0
            or (b.[Quantidades.Ajuste] = 0 and exists(select null from [PosicaoAjusteInventario] p where p.[ItemAjusteInventario.ID] = b.[ID] and p.[Quantidades.Ajuste] <> 0)))
    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [ProductVariantID], [Qtty], [Total])
    select newid(), @saida, b.[Produto.ID], b.[Variante.ID], -b.[Quantidades.Ajuste], 0
      from [ItemAjusteInventario] b
     where b.[Inventario.ID] = @id
       and b.[Quantidades.Ajuste] < 0

    insert into [StockIOSKU] ([ID], [StockIOItemID], [SKUID], [Qtty], [CreatedOn], [ModifiedOn])
    select newid(), c.[ID], p.[SKU.ID], case when c.[StockIOID] = @saida then -p.[Quantidades.Ajuste] else p.[Quantidades.Ajuste] end, getdate(), getdate()
      from [PosicaoAjusteInventario] p
        join [ItemAjusteInventario] b on b.[ID] = p.[ItemAjusteInventario.ID]
        join [StockIOItem] c on c.[StockIOID] in (@entrada, @saida)
                            and c.[ProductID] = b.[Produto.ID]
                            and coalesce(c.[ProductVariantID], '00000000-0000-0000-0000-000000000000') = coalesce(b.[Variante.ID], '00000000-0000-0000-0000-000000000000')
     where b.[Inventario.ID] = @id
       and p.[Quantidades.Ajuste] <> 0

    update [Inventory]
       set [StockAdjustInID] = @entrada, [StockAdjustOutID] = @saida, [IsAdjusted] = '1', [DateofAdjustment] = getdate()
     where [ID] = @id

    exec dbo.AdjustEstoqueRomaneio @entrada
    exec dbo.AdjustEstoqueRomaneio @saida
end
GO

-- Financeiro.GetAllDRE (accrual regime): the result by financial category and subcategory and by
-- month of a year, in the layout of Financeiro.GetDREPagar: receivables (titles by competence,
-- cheques and card installments by issue) add, payables subtract; only what dbo.GetItem lets the
-- user see, of one company when @empresaID is given.
create procedure dbo.GetAllDRECompetencia @credentials uniqueidentifier, @ano int, @empresaID uniqueidentifier
as
begin
    select coalesce(x.[Categoria], 'Nenhuma') as [Categoria],
           coalesce(x.[SubCategoria], 'Nenhuma') as [SubCategoria],
           sum(case when x.[Mes] = 1 then x.[Valor] else 0 end) as [Janeiro],
           sum(case when x.[Mes] = 2 then x.[Valor] else 0 end) as [Fevereiro],
           sum(case when x.[Mes] = 3 then x.[Valor] else 0 end) as [Marco],
           sum(case when x.[Mes] = 4 then x.[Valor] else 0 end) as [Abril],
           sum(case when x.[Mes] = 5 then x.[Valor] else 0 end) as [Maio],
           sum(case when x.[Mes] = 6 then x.[Valor] else 0 end) as [Junho],
           sum(case when x.[Mes] = 7 then x.[Valor] else 0 end) as [Julho],
           sum(case when x.[Mes] = 8 then x.[Valor] else 0 end) as [Agosto],
           sum(case when x.[Mes] = 9 then x.[Valor] else 0 end) as [Setembro],
           sum(case when x.[Mes] = 10 then x.[Valor] else 0 end) as [Outubro],
           sum(case when x.[Mes] = 11 then x.[Valor] else 0 end) as [Novembro],
           sum(case when x.[Mes] = 12 then x.[Valor] else 0 end) as [Dezembro],
           sum(x.[Valor]) as [Total]
      from (
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Competencia.Inicio]) as [Mes], a.[ValorOriginal] as [Valor]
          from [CTituloReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Competencia.Inicio]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Emissao]) as [Mes], a.[ValorOriginal] as [Valor]
          from [CChequeReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Emissao]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Cartao.Emissao]) as [Mes], a.[ValorOriginal] as [Valor]
          from [CParcelaCartaoReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Cartao.Emissao]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Competencia.Inicio]) as [Mes], -a.[ValorOriginal] as [Valor]
          from [CTituloPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Competencia.Inicio]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Emissao]) as [Mes], -a.[ValorOriginal] as [Valor]
          from [CChequePagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Emissao]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Cartao.Emissao]) as [Mes], -a.[ValorOriginal] as [Valor]
          from [CParcelaCartaoPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Cartao.Emissao]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
      ) x
     group by coalesce(x.[Categoria], 'Nenhuma'), coalesce(x.[SubCategoria], 'Nenhuma')
     order by 1, 2
end
GO

-- Financeiro.GetAllDRE (cash regime): the same layout with the amounts settled
-- ([ValorLiquidado]) by month of due date.
create procedure dbo.GetAllDRECaixa @credentials uniqueidentifier, @ano int, @empresaID uniqueidentifier
as
begin
    select coalesce(x.[Categoria], 'Nenhuma') as [Categoria],
           coalesce(x.[SubCategoria], 'Nenhuma') as [SubCategoria],
           sum(case when x.[Mes] = 1 then x.[Valor] else 0 end) as [Janeiro],
           sum(case when x.[Mes] = 2 then x.[Valor] else 0 end) as [Fevereiro],
           sum(case when x.[Mes] = 3 then x.[Valor] else 0 end) as [Marco],
           sum(case when x.[Mes] = 4 then x.[Valor] else 0 end) as [Abril],
           sum(case when x.[Mes] = 5 then x.[Valor] else 0 end) as [Maio],
           sum(case when x.[Mes] = 6 then x.[Valor] else 0 end) as [Junho],
           sum(case when x.[Mes] = 7 then x.[Valor] else 0 end) as [Julho],
           sum(case when x.[Mes] = 8 then x.[Valor] else 0 end) as [Agosto],
           sum(case when x.[Mes] = 9 then x.[Valor] else 0 end) as [Setembro],
           sum(case when x.[Mes] = 10 then x.[Valor] else 0 end) as [Outubro],
           sum(case when x.[Mes] = 11 then x.[Valor] else 0 end) as [Novembro],
           sum(case when x.[Mes] = 12 then x.[Valor] else 0 end) as [Dezembro],
           sum(x.[Valor]) as [Total]
      from (
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorLiquidado] as [Valor]
          from [CTituloReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorLiquidado] as [Valor]
          from [CChequeReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorLiquidado] as [Valor]
          from [CParcelaCartaoReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorLiquidado] as [Valor]
          from [CTituloPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorLiquidado] as [Valor]
          from [CChequePagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorLiquidado] as [Valor]
          from [CParcelaCartaoPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
      ) x
     group by coalesce(x.[Categoria], 'Nenhuma'), coalesce(x.[SubCategoria], 'Nenhuma')
     order by 1, 2
end
GO

-- Financeiro.GetAllFluxoCaixa: the cash flow of a year in the same layout: the open amounts
-- ([ValorEmAberto]) by month of due date, receivables in, payables out.
create procedure dbo.GetAllFluxoCaixa @credentials uniqueidentifier, @ano int, @empresaID uniqueidentifier
as
begin
    select coalesce(x.[Categoria], 'Nenhuma') as [Categoria],
           coalesce(x.[SubCategoria], 'Nenhuma') as [SubCategoria],
           sum(case when x.[Mes] = 1 then x.[Valor] else 0 end) as [Janeiro],
           sum(case when x.[Mes] = 2 then x.[Valor] else 0 end) as [Fevereiro],
           sum(case when x.[Mes] = 3 then x.[Valor] else 0 end) as [Marco],
           sum(case when x.[Mes] = 4 then x.[Valor] else 0 end) as [Abril],
           sum(case when x.[Mes] = 5 then x.[Valor] else 0 end) as [Maio],
           sum(case when x.[Mes] = 6 then x.[Valor] else 0 end) as [Junho],
           sum(case when x.[Mes] = 7 then x.[Valor] else 0 end) as [Julho],
           sum(case when x.[Mes] = 8 then x.[Valor] else 0 end) as [Agosto],
           sum(case when x.[Mes] = 9 then x.[Valor] else 0 end) as [Setembro],
           sum(case when x.[Mes] = 10 then x.[Valor] else 0 end) as [Outubro],
           sum(case when x.[Mes] = 11 then x.[Valor] else 0 end) as [Novembro],
           sum(case when x.[Mes] = 12 then x.[Valor] else 0 end) as [Dezembro],
           sum(x.[Valor]) as [Total]
      from (
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorEmAberto] as [Valor]
          from [CTituloReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorEmAberto] as [Valor]
          from [CChequeReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], a.[ValorEmAberto] as [Valor]
          from [CParcelaCartaoReceber] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorEmAberto] as [Valor]
          from [CTituloPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Fatura.Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorEmAberto] as [Valor]
          from [CChequePagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Filial.Empresa.ID] = @empresaID)
        union all
        select a.[Categoria.Nome] as [Categoria], a.[Subcategoria.Nome] as [SubCategoria], month(a.[Vencimento]) as [Mes], -a.[ValorEmAberto] as [Valor]
          from [CParcelaCartaoPagar] a
            join dbo.GetItem(@credentials) i on i.[ID] = a.[ID]
         where year(a.[Vencimento]) = @ano
           and (@empresaID is null or a.[Cartao.Filial.Empresa.ID] = @empresaID)
      ) x
     group by coalesce(x.[Categoria], 'Nenhuma'), coalesce(x.[SubCategoria], 'Nenhuma')
     order by 1, 2
end
GO
-- PedidoAbastecimento.GenerateConferencia: the check list of a supply order: one
-- [SupplyOrderCheckItem] per ordered product with the ordered quantity, not yet checked. An order
-- that already has its list keeps it.
create procedure dbo.GenerateConferenciaAbastecimento @id uniqueidentifier
as
begin
    if exists(select null from [SupplyOrderCheckItem] where [SupplyOrderID] = @id)
        return
    insert into [SupplyOrderCheckItem] ([ID], [ProductID], [SupplyOrderID], [Qtty], [CancelledQtty], [OriginalQtty], [IsChecked], [CheckedOn])
    select newid(), b.[ProductID], @id, sum(b.[qtty]), 0, sum(b.[qtty]), '0', null
      from [SupplyOrderItem] b
     where b.[SupplyOrderID] = @id
     group by b.[ProductID]
end
GO

-- PedidoAbastecimento.GenerateRomaneio: the transfer out of the origin branch of a supply order: an
-- exit movement (TypeCode 1, origin type 1, Transferencia) with the ordered quantities, known by
-- the order's code; the origin branch's stock is then recomputed. Made once per order.
create procedure dbo.GenerateRomaneioPedidoAbastecimentoCore @id uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    declare @codigo nvarchar(max)
    select @codigo = [Code] from [Object] where [ID] = @id
    if exists(select null
                from [StockIO] s
                  join [SupplyOrder] a on a.[BusinessUnitOriginID] = s.[BusinessUnitID]
               where a.[ID] = @id and s.[OriginCode] = @codigo and s.[TypeCode] = 1 and s.[OriginTypeCode] = 1)
        return
    set @romaneio = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @romaneio, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [OriginTypeCode], [StatusCode], [BusinessUnitID], [OriginCode])
    select @romaneio, getdate(), (select coalesce(sum(b.[qtty]), 0) from [SupplyOrderItem] b where b.[SupplyOrderID] = @id),
           0, 1, 1, 0, a.[BusinessUnitOriginID], @codigo
      from [SupplyOrder] a
     where a.[ID] = @id

    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [Qtty], [Total])
    select newid(), @romaneio, b.[ProductID], sum(b.[qtty]), 0
      from [SupplyOrderItem] b
     where b.[SupplyOrderID] = @id
     group by b.[ProductID]

    exec dbo.AdjustEstoqueRomaneio @romaneio
end
GO

-- PedidoAbastecimento.GenerateRomaneioConferencia: the transfer into the destination branch of a
-- supply order: an entry movement (TypeCode 0, origin type 1) with the checked quantities of its
-- check list, recorded as the user given; the order's checked total is kept in
-- [SupplyOrder].[CheckedQtty] and the destination's stock recomputed. Made once per order.
create procedure dbo.GenerateRomaneioConferenciaAbastecimentoCore @id uniqueidentifier, @usuario uniqueidentifier
as
begin
    declare @romaneio uniqueidentifier
    declare @codigo nvarchar(max)
    select @codigo = [Code] from [Object] where [ID] = @id
    if exists(select null
                from [StockIO] s
                  join [SupplyOrder] a on a.[BusinessUnitId] = s.[BusinessUnitID]
               where a.[ID] = @id and s.[OriginCode] = @codigo and s.[TypeCode] = 0 and s.[OriginTypeCode] = 1)
        return
    set @romaneio = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @romaneio, '344B119A-919D-4226-B2C9-E696CFD43771', o.[Code], o.[Name], '', @usuario, getdate(), '1', '0', @usuario, getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [StockIO] ([ID], [Date], [TotalQtty], [Total], [TypeCode], [OriginTypeCode], [StatusCode], [BusinessUnitID], [OriginCode])
    select @romaneio, getdate(),
           (select coalesce(sum(c.[Qtty]), 0) from [SupplyOrderCheckItem] c where c.[SupplyOrderID] = @id and c.[IsChecked] = '1'),
           0, 0, 1, 0, a.[BusinessUnitId], @codigo
      from [SupplyOrder] a
     where a.[ID] = @id

    insert into [StockIOItem] ([ID], [StockIOID], [ProductID], [Qtty], [Total])
    select newid(), @romaneio, c.[ProductID], sum(c.[Qtty]), 0
      from [SupplyOrderCheckItem] c
     where c.[SupplyOrderID] = @id
       and c.[IsChecked] = '1'
     group by c.[ProductID]

    update [SupplyOrder]
       set [CheckedQtty] = (select coalesce(sum(c.[Qtty]), 0) from [SupplyOrderCheckItem] c where c.[SupplyOrderID] = @id and c.[IsChecked] = '1')
     where [ID] = @id

    exec dbo.AdjustEstoqueRomaneio @romaneio
end
GO

-- A pre-invoice made again by the Generate*NotaFiscal* procedures below: its taxes, items, invoice
-- and object rows are removed.
create procedure dbo.DeletePreNotaFiscal @nota uniqueidentifier
as
begin
    delete from [InvoiceTax] where [InvoiceItemID] in (select b.[ID] from [InvoiceItem] b where b.[InvoiceID] = @nota)
    delete from [InvoiceItem] where [InvoiceID] = @nota
    delete from [Invoice] where [ID] = @nota
    delete from [Object] where [ID] = @nota
end
GO

-- Saida.GenerateNotaFiscal / GerarNotaFiscalSaida: the pre-invoice ([Invoice], class Invoice) of a
-- sale invoice (stock-out): an outbound invoice (IOTypeCode 1, origin Saída = 3) from the origin
-- branch to the destination, numbered 'PN#' + the stock-out's code until a number is assigned
-- (IsDraft, eDocStatusCode Não enviada = 1), with series, freight and volumes from the stock-out's
-- invoice suggestion and one [InvoiceItem] per item; linked back through [SaleInvoice].[InvoiceID].
-- A pre-invoice still linked is made again from the current items and totals; an invoice that is
-- no longer a draft is kept.
create procedure dbo.GenerateNotaFiscalSaidaCore @id uniqueidentifier
as
begin
    declare @nota uniqueidentifier
    select @nota = [InvoiceID] from [SaleInvoice] where [ID] = @id
    if @nota is not null
    begin
        if exists(select null from [Invoice] where [ID] = @nota and coalesce([IsDraft], '0') = '0')
            return
        exec dbo.DeletePreNotaFiscal @nota
    end
    if @nota is null
        set @nota = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @nota, 'F02587B8-9BDD-4488-83DA-C02572D74981', 'PN#' + o.[Code], o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [Invoice] ([ID], [InvoiceSerieCode], [ModelNumber], [BusinessPartnerOriginID], [BusinessPartnerDestinationID], [ShipperID], [IOTypeCode],
                           [TaxOperationTypeID], [TaxOperationID], [DateOfIssue], [MovementDate], [OriginCode], [FreightTypeCode], [VolumeQuantity], [VolumeKind],
                           [VolumeBrand], [GrossWeight], [NetWeight], [ItensAmount], [FreightAmount], [InsuranceAmount], [DiscountAmount], [ChargeAmount], [Amount],
                           [Quantity], [Notes], [ComplementaryInfo], [IsPrinted], [IsCancelled], [IsConsumer], [IsDraft], [eDocIssuanceTypeCode], [eDocStatusCode])
    select @nota, coalesce(a.[InvoiceSerieCode], s.[Code]), coalesce(a.[InvoiceSerieModelNumber], k.[ModelNumber]), a.[BusinessUnitOriginID], a.[BusinessPartnerDestinationID], a.[ShipperID], 1,
           n.[TaxOperationTypeID], a.[TaxOperationID], getdate(), coalesce(a.[Date], getdate()), 3, a.[FreightTypeCode], a.[VolumeQuantity], a.[VolumeKind],
           a.[VolumeBrand], a.[GrossWeight], a.[NetWeight], a.[Subtotal], a.[FreightAmount], 0, a.[TotalDiscount], a.[TotalCharges], a.[Total],
           a.[TotalQtty], a.[Notes], a.[SugestaoNotaFiscal.InformacaoAdicional], '0', '0', coalesce(a.[IndicaConsumidor], '0'), '1', a.[SugestaoNotaFiscal.Sefaz.TipoEmissao], 1
      from [SaleInvoice] a
        left join [Object] s on s.[ID] = a.[InvoiceSerieID]
        left join [InvoiceSerie] r on r.[ID] = a.[InvoiceSerieID]
        left join [KindSerie] k on k.[ID] = r.[KindSerieID]
        left join [TaxOperation] n on n.[ID] = a.[TaxOperationID]
     where a.[ID] = @id

    insert into [InvoiceItem] ([ID], [InvoiceID], [ProductVariantCode], [Code], [Name], [Quantity], [UnitPrice], [UnitDiscount], [NetPrice], [Amount],
                               [Unit], [Reference], [Sequence], [TaxClassificationCode], [TaxOriginCode])
    select newid(), @nota, v.[Code], p.[Code], p.[Name], b.[Qtty], b.[UnitPrice1], b.[UnitDiscount1], b.[NetPrice1], b.[Amount],
           u.[Name], p.[Code], b.[Sequence], d.[TaxClassificationCode], d.[OriginCode]
      from [SaleInvoiceItem] b
        left join [Object] p on p.[ID] = b.[ProductID]
        left join [Product] d on d.[ID] = b.[ProductID]
        left join [Object] u on u.[ID] = d.[UnitID]
        left join [ProductVariant] v on v.[ID] = b.[ProductVariantID]
     where b.[SaleInvoiceID] = @id

    update [SaleInvoice] set [InvoiceID] = @nota where [ID] = @id
end
GO

-- Entrada.GenerateNotaFiscal: the same for a purchase invoice (stock-in): an inbound invoice
-- (IOTypeCode 0, origin Entrada = 5) from the supplier to the destination branch, under the
-- supplier's number, series and key when the entry has them (otherwise a pre-invoice numbered
-- 'PN#' + the entry's code), linked back through [PurchaseInvoice].[InvoiceID].
create procedure dbo.GenerateNotaFiscalEntradaCore @id uniqueidentifier
as
begin
    declare @nota uniqueidentifier
    select @nota = [InvoiceID] from [PurchaseInvoice] where [ID] = @id
    if @nota is not null
    begin
        if exists(select null from [Invoice] where [ID] = @nota and coalesce([IsDraft], '0') = '0')
            return
        exec dbo.DeletePreNotaFiscal @nota
    end
    if @nota is null
        set @nota = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @nota, 'F02587B8-9BDD-4488-83DA-C02572D74981', coalesce(nullif(a.[InvoiceCode], ''), 'PN#' + o.[Code]), o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
        join [PurchaseInvoice] a on a.[ID] = o.[ID]
     where o.[ID] = @id

    insert into [Invoice] ([ID], [InvoiceSerieCode], [ModelNumber], [BusinessPartnerOriginID], [BusinessPartnerDestinationID], [CustomerID], [ShipperID], [IOTypeCode],
                           [TaxOperationTypeID], [TaxOperationID], [DateOfIssue], [MovementDate], [OriginCode], [FreightTypeCode], [VolumeQuantity], [VolumeKind],
                           [VolumeBrand], [GrossWeight], [NetWeight], [ItensAmount], [FreightAmount], [InsuranceAmount], [DiscountAmount], [ChargeAmount], [Amount],
                           [Quantity], [Notes], [IsPrinted], [IsCancelled], [IsConsumer], [IsDraft], [eDocStatusCode], [eDocKey])
    select @nota, a.[InvoiceSerieCode], a.[InvoiceSerieModelNumber], a.[BusinessPartnerOriginID], a.[BusinessUnitDestinationID], a.[ConsumerID], a.[ShipperID], 0,
           n.[TaxOperationTypeID], a.[TaxOperationID], coalesce(a.[Date], getdate()), coalesce(a.[Date], getdate()), 5, a.[FreightTypeCode], a.[VolumeQuantity], a.[VolumeKind],
           a.[VolumeBrand], a.[GrossWeight], a.[NetWeight], a.[Subtotal], a.[FreightAmount], 0, a.[TotalDiscount], a.[TotalCharges], a.[Total],
           a.[TotalQtty], a.[Notes], '0', '0', case when a.[ConsumerID] is null then cast(0 as bit) else cast(1 as bit) end,
           case when coalesce(a.[InvoiceCode], '') = '' then cast(1 as bit) else cast(0 as bit) end, 1, a.[InvoiceeDocKey]
      from [PurchaseInvoice] a
        left join [TaxOperation] n on n.[ID] = a.[TaxOperationID]
     where a.[ID] = @id

    insert into [InvoiceItem] ([ID], [InvoiceID], [ProductVariantCode], [Code], [Name], [Quantity], [UnitPrice], [UnitDiscount], [NetPrice], [Amount],
                               [Unit], [Reference], [Sequence], [TaxClassificationCode], [TaxOriginCode])
    select newid(), @nota, v.[Code], p.[Code], p.[Name], b.[Qtty], b.[UnitPrice1], b.[UnitDiscount1], b.[NetPrice1], b.[Amount],
           u.[Name], p.[Code], b.[Sequence], d.[TaxClassificationCode], d.[OriginCode]
      from [PurchaseInvoiceItem] b
        left join [Object] p on p.[ID] = b.[ProductID]
        left join [Product] d on d.[ID] = b.[ProductID]
        left join [Object] u on u.[ID] = d.[UnitID]
        left join [ProductVariant] v on v.[ID] = b.[ProductVariantID]
     where b.[PurchaseInvoiceID] = @id

    update [PurchaseInvoice] set [InvoiceID] = @nota where [ID] = @id
end
GO

-- Saida.UpdateStatus, run by NotaFiscal after each answer from Sefaz: the stock-out follows its
-- invoice: cancelled (1) once the invoice is cancelled or its number voided (eDocStatusCode
-- Cancelada = 49, Inutilizada = 59), open (0) otherwise.
create procedure dbo.UpdateSaidaStatus @id uniqueidentifier
as
begin
    update [SaleInvoice]
       set [StatusMovimentacao] = case when coalesce(n.[IsCancelled], '0') = '1' or n.[eDocStatusCode] in (49, 59) then 1 else 0 end
      from [Invoice] n
     where [SaleInvoice].[ID] = @id
       and n.[ID] = [SaleInvoice].[InvoiceID]
end
GO

-- Entrada.UpdateStatus: the same for a purchase invoice (EntradaStatus Aberta = 0, Cancelado = 1).
create procedure dbo.UpdateEntradaStatus @id uniqueidentifier
as
begin
    update [PurchaseInvoice]
       set [StatusMovimentacao] = case when coalesce(n.[IsCancelled], '0') = '1' or n.[eDocStatusCode] in (49, 59) then 1 else 0 end
      from [Invoice] n
     where [PurchaseInvoice].[ID] = @id
       and n.[ID] = [PurchaseInvoice].[InvoiceID]
end
GO

-- Entrada.GenerateFinanceiroEntrada (after ValidateFinanceiroEntrada found boleto installments in
-- the payment term): the payable of a purchase invoice: one [APInvoice] (class APInvoice) to the
-- supplier for the destination branch, of the entry's total, with one [APBill] (class APBill) per
-- installment of the payment term ([PaymentMethod]): due the entry's date plus the installment's
-- days, of its share (ParcialRate, percent) of the total, under the entry's invoice number; the
-- payable is linked to the entry through [APInvoiceOrigin]. Made once per entry.
create procedure dbo.GenerateFinanceiroEntrada @id uniqueidentifier
as
begin
    declare @fatura uniqueidentifier
    if exists(select null from [APInvoiceOrigin] where [ObjectID] = @id)
        return
    set @fatura = newid()

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @fatura, '3C3F499E-B11C-4662-A9AE-98B44E43576D', o.[Code], 'Entrada: ' + o.[Code], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [APInvoice] ([ID], [SupplierID], [BusinessUnitID], [DateOfIssue], [BillCount], [Fine], [InterestOnArrears], [Amount], [Outstanding], [PaidAmount], [RebateAmount])
    select @fatura, a.[BusinessPartnerOriginID], a.[BusinessUnitDestinationID], coalesce(a.[Date], getdate()),
           (select count(0) from [PaymentMethod] p where p.[PaymentTermID] = a.[PaymentTermID]),
           0, 0, a.[Total], a.[Total], 0, 0
      from [PurchaseInvoice] a
     where a.[ID] = @id

    insert into [APBill] ([ID], [APInvoiceID], [OriginalDueDate], [DueDate], [Amount], [Outstanding], [PaidAmount], [RebateAmount], [InvoiceNumber], [IsReconciled], [IsForecast])
    select newid(), @fatura, dateadd(day, coalesce(p.[TermInDays], 0), coalesce(a.[Date], getdate())), dateadd(day, coalesce(p.[TermInDays], 0), coalesce(a.[Date], getdate())),
           round(a.[Total] * cast(p.[ParcialRate] as decimal(18,4)) / 100, 2), round(a.[Total] * cast(p.[ParcialRate] as decimal(18,4)) / 100, 2), 0, 0, a.[InvoiceCode], '0', '0'
      from [PurchaseInvoice] a
        join [PaymentMethod] p on p.[PaymentTermID] = a.[PaymentTermID]
     where a.[ID] = @id

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select t.[ID], '8A2575F8-FEE7-4608-B23D-1A1D93662627', o.[Code] + '/' + cast(row_number() over (order by t.[DueDate]) as nvarchar(max)), 'Entrada: ' + o.[Code], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [APBill] t
        join [Object] o on o.[ID] = @id
     where t.[APInvoiceID] = @fatura

    insert into [APInvoiceOrigin] ([ID], [APInvoiceID], [ObjectID])
    values (newid(), @fatura, @id)
end
GO

-- VendaVarejo.GerarNota (the back office's "gerar nota" of a retail sale): the consumer invoice
-- (NFC-e, origin Venda ao consumidor = 10) of a sale ([RetailTicket]), issued by the sale's store
-- for the sale's customer, with one [InvoiceItem] per item not cancelled nor returned, linked back
-- through [RetailTicket].[InvoiceID] (the sale's payments are read through it). The caller passes
-- its options by position:
--   @numero             the invoice number; 0 takes the next one of the store and series
--   @indicaPreNota      1 makes a draft numbered 'PN#' + the sale's code ([IsDraft])
--   @tipoMovimentacao   [IOTypeCode] (1 outbound)
--   @serie              the series code; '' takes the store's NFC-e series
--   @tipoFrete          [FreightTypeCode] (9 no freight)
--   @observacao         [Notes]
--   @finalidade         [eDocTypeCode] (1 normal)
--   @indicaImpresso     [IsPrinted]
-- An invoice already linked that is no longer a draft is kept; a draft is made again.
create procedure dbo.GenerateNotaFiscalVendaVarejo @id uniqueidentifier, @numero int, @indicaPreNota bit, @tipoMovimentacao int, @serie nvarchar(20),
    @tipoFrete int, @observacao nvarchar(max), @finalidade int, @indicaImpresso bit
as
begin
    declare @nota uniqueidentifier, @serieID uniqueidentifier, @emitente uniqueidentifier, @codigo nvarchar(60)
    select @nota = a.[InvoiceID], @emitente = a.[BusinessUnitID],
           @serieID = case when coalesce(@serie, '') = '' then u.[InvoiceSerieNfceID]
                           else (select top 1 s.[ID] from [Object] s join [InvoiceSerie] r on r.[ID] = s.[ID] where s.[Code] = @serie) end
      from [RetailTicket] a
        left join [BusinessUnit] u on u.[ID] = a.[BusinessUnitID]
     where a.[ID] = @id
    if @nota is not null
    begin
        if exists(select null from [Invoice] where [ID] = @nota and coalesce([IsDraft], '0') = '0')
            return
        exec dbo.DeletePreNotaFiscal @nota
    end
    if @nota is null
        set @nota = newid()
    if @serie is null or @serie = ''
        select @serie = [Code] from [Object] where [ID] = @serieID

    if @indicaPreNota = 1
        select @codigo = 'PN#' + [Code] from [Object] where [ID] = @id
    else if @numero > 0
        set @codigo = right('000000000' + cast(@numero as varchar(9)), 9)
    else
        set @codigo = right('000000000' + cast(dbo.GetProximoNumeroNotaFiscal(@emitente, @serie) as varchar(9)), 9)

    insert into [Object] ([ID], [ClassID], [Code], [Name], [Description], [ModifiedByID], [ModifiedOn], [Active], [IsRestrict], [CreatedByID], [CreatedOn])
    select @nota, 'F02587B8-9BDD-4488-83DA-C02572D74981', @codigo, o.[Name], '', o.[ModifiedByID], getdate(), '1', '0', o.[ModifiedByID], getdate()
      from [Object] o
     where o.[ID] = @id

    insert into [Invoice] ([ID], [InvoiceSerieCode], [ModelNumber], [BusinessPartnerOriginID], [CustomerID], [CPF], [ShipperID], [IOTypeCode],
                           [TaxOperationTypeID], [TaxOperationID], [DateOfIssue], [MovementDate], [OriginCode], [FreightTypeCode],
                           [ItensAmount], [FreightAmount], [InsuranceAmount], [DiscountAmount], [ChargeAmount], [Amount], [Quantity], [Notes],
                           [IsPrinted], [IsCancelled], [IsConsumer], [IsDraft], [eDocIssuanceTypeCode], [eDocStatusCode], [eDocTypeCode])
    select @nota, @serie, coalesce(k.[ModelNumber], '65'), a.[BusinessUnitID], a.[ContactID], a.[CPF], a.[ShipperID], @tipoMovimentacao,
           n.[TaxOperationTypeID], u.[TaxOperationID], getdate(), coalesce(a.[DateOfIssue], getdate()), 10, @tipoFrete,
           a.[Subtotal], coalesce(a.[TotalFreight], 0), 0, coalesce(a.[TotalDiscount], 0), 0, a.[Total], a.[TotalQtty], @observacao,
           @indicaImpresso, '0', '1', @indicaPreNota, 1, 1, @finalidade
      from [RetailTicket] a
        left join [BusinessUnit] u on u.[ID] = a.[BusinessUnitID]
        left join [TaxOperation] n on n.[ID] = u.[TaxOperationID]
        left join [InvoiceSerie] r on r.[ID] = @serieID
        left join [KindSerie] k on k.[ID] = r.[KindSerieID]
     where a.[ID] = @id

    insert into [InvoiceItem] ([ID], [InvoiceID], [ProductVariantCode], [Code], [Name], [Quantity], [UnitPrice], [UnitDiscount], [NetPrice], [Amount],
                               [Unit], [Reference], [Sequence], [TaxClassificationCode], [TaxOriginCode], [GTIN])
    select newid(), @nota, v.[Code], coalesce(p.[Code], b.[BarCode]), p.[Name], b.[Qtty], b.[UnitPrice], b.[UnitDiscount], b.[NetPrice], b.[Amount],
           m.[Name], p.[Code], b.[Sequence], d.[TaxClassificationCode], d.[OriginCode], b.[BarCode]
      from [RetailTicketItem] b
        left join [SKU] s on s.[ID] = b.[SKUID]
        left join [Object] p on p.[ID] = s.[ProductID]
        left join [Product] d on d.[ID] = s.[ProductID]
        left join [Object] m on m.[ID] = d.[UnitID]
        left join [ProductVariant] v on v.[ID] = s.[ProductVariantID]
     where b.[RetailTicketID] = @id
       and coalesce(b.[IsCancelled], '0') = '0'
       and coalesce(b.[IsReturned], '0') = '0'

    update [RetailTicket] set [InvoiceID] = @nota where [ID] = @id
end
GO

-- Navegacao.GenerateUpdate (the back office's "gerar updates"): the script that brings another
-- installation's routes ([Rota]) or menu ([Navegacao]) to this one's, as a result set of T-SQL
-- lines ([Script]), one per row in the order of the IDs. With @excluir 1 each row's insert is
-- preceded by the delete of the row under that ID; with @seNaoExiste 1 the insert runs only where
-- no row has that ID.
create procedure dbo.GenerateSystemUpdateInsertScript @tabela nvarchar(128), @excluir bit, @seNaoExiste bit
as
begin
    declare @antes nvarchar(max)
    set @antes = case when @excluir = 1 then 'delete from [' + @tabela + '] where [ID] = ''{0}''; ' else '' end
               + case when @seNaoExiste = 1 then 'if not exists(select null from [' + @tabela + '] where [ID] = ''{0}'') ' else '' end
    if @tabela = 'Rota'
        select replace(@antes, '{0}', cast(a.[ID] as nvarchar(36)))
               + 'insert into [Rota] ([ID], [Codigo], [Url], [UrlTemplate], [Controlador]) values ('''
               + cast(a.[ID] as nvarchar(36)) + ''', '
               + dbo.GetLiteralSql(a.[Codigo]) + ', '
               + dbo.GetLiteralSql(a.[Url]) + ', '
               + dbo.GetLiteralSql(a.[UrlTemplate]) + ', '
               + dbo.GetLiteralSql(a.[Controlador]) + ')' as [Script]
          from [Rota] a
         order by a.[ID]
    else if @tabela = 'Navegacao'
        select replace(@antes, '{0}', cast(a.[ID] as nvarchar(36)))
               + 'insert into [Navegacao] ([ID], [Rota.Codigo], [Nome], [Descricao], [MaterialIcon], [Modulo], [ModuloPrincipal], [Grupo], [Tipo], [SequenciaEstruturada], [Ativo]) values ('''
               + cast(a.[ID] as nvarchar(36)) + ''', '
               + dbo.GetLiteralSql(a.[Rota.Codigo]) + ', '
               + dbo.GetLiteralSql(a.[Nome]) + ', '
               + dbo.GetLiteralSql(a.[Descricao]) + ', '
               + dbo.GetLiteralSql(a.[MaterialIcon]) + ', '
               + dbo.GetLiteralSql(a.[Modulo]) + ', '
               + dbo.GetLiteralSql(a.[ModuloPrincipal]) + ', '
               + dbo.GetLiteralSql(a.[Grupo]) + ', '
               + dbo.GetLiteralSql(a.[Tipo]) + ', '
               + dbo.GetLiteralSql(a.[SequenciaEstruturada]) + ', '
               + coalesce(cast(cast(a.[Ativo] as int) as varchar(1)), 'null') + ')' as [Script]
          from [Navegacao] a
         order by a.[ID]
end
GO
