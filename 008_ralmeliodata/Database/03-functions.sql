-- ralmelio database: functions
-- T-SQL (SQL Server). Batches are separated by lines holding only GO.

-- dbo.GetItem(credentials): the IDs of the objects the user whose ID is given may see.
-- An object is seen by everyone unless it is restricted ([Object].[IsRestrict]); a restricted one
-- is seen by its creator, by a user shared on it ([Sharing]), by members of a group whose
-- permission on the object's class allows listing ([Member], [Permission]) and by members of the
-- administrators group, who see everything.
create function dbo.GetItem(@credentials uniqueidentifier)
returns table
as
return (
    select o.[ID]
      from [Object] o
     where o.[IsRestrict] is null
        or o.[IsRestrict] = '0'
        or o.[CreatedByID] = @credentials
        or exists(select null
                    from [Member] m
                   where m.[UserID] = @credentials
                     and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
        or exists(select null
                    from [Member] m
                      join [Permission] p on p.[GroupID] = m.[GroupID]
                   where m.[UserID] = @credentials
                     and p.[ClassID] = o.[ClassID]
                     and p.[CanList] = '1')
        or exists(select null
                    from [Sharing] s
                   where s.[ObjectID] = o.[ID]
                     and s.[AuthorizedId] = @credentials)
)
GO

-- dbo.GetModeloProcesso(credentials): the process models the user may use: those of no class,
-- those of a class the user's groups may list, and all of them for the administrators group.
create function dbo.GetModeloProcesso(@credentials uniqueidentifier)
returns table
as
return (
    select a.[ID]
      from [ProcessModel] a
     where a.[Classe.ID] is null
        or exists(select null
                    from [Member] m
                   where m.[UserID] = @credentials
                     and m.[GroupID] = '2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001')
        or exists(select null
                    from [Member] m
                      join [Permission] p on p.[GroupID] = m.[GroupID]
                   where m.[UserID] = @credentials
                     and p.[ClassID] = a.[Classe.ID]
                     and p.[CanList] = '1')
)
GO

-- dbo.GetNewCodigoLancamentoCaixa(store code, terminal code, date): the code of a new cash entry
-- (LancamentoCaixa): the store's code, the terminal's code and the day (yyyymmdd), then a
-- four-digit sequence, one more than the entries that terminal of that store already has that day.
create function dbo.GetNewCodigoLancamentoCaixa(@codigoLoja nvarchar(20), @codigoTerminal nvarchar(20), @data datetime)
returns nvarchar(60)
as
begin
    return (
        select cast(@codigoLoja as nvarchar(20)) + cast(@codigoTerminal as nvarchar(20)) + convert(varchar(8), cast(@data as datetime), 112)
               + right('0000' + cast(count(*) + 1 as varchar(10)), 4)
          from [CashRegisterEntry] a
            join [BusinessUnit] l on l.[ID] = a.[BusinessUnitID]
            join [CashRegister] t on t.[ID] = a.[CashRegisterID]
         where l.[StoreCode] = cast(@codigoLoja as nvarchar(20))
           and t.[Code] = cast(@codigoTerminal as nvarchar(20))
           and cast(a.[Date] as date) = cast(cast(@data as datetime) as date)
    )
end
GO

-- dbo.GetProximoNumeroNotaFiscal(issuer, series code): the next number of an issuer's outbound
-- invoices (IOTypeCode 1) in a series: one more than the highest numeric code already used (codes
-- of pre-invoices, 'PN#...', are skipped), 1 for the first.
create function dbo.GetProximoNumeroNotaFiscal(@emitenteID uniqueidentifier, @serie nvarchar(20))
returns int
as
begin
    return (
        select coalesce(max(case when isnumeric(o.[Code]) = 1 then cast(o.[Code] as int) end), 0) + 1
          from [Invoice] a
            join [Object] o on o.[ID] = a.[ID]
         where a.[BusinessPartnerOriginID] = @emitenteID
           and a.[InvoiceSerieCode] = @serie
           and a.[IOTypeCode] = 1
    )
end
GO

-- dbo.GetLiteralSql(value): the value as a T-SQL string literal (N'...', quotes doubled), or null.
create function dbo.GetLiteralSql(@valor nvarchar(max))
returns nvarchar(max)
as
begin
    return coalesce('N''' + replace(@valor, '''', '''''') + '''', 'null')
end
GO
