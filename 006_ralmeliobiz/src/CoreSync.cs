/*
 * Maintains a change queue for data synchronization by running raw SQL through `Command`.
 * `GenerateLog` and `GenerateLogCoreDestination` enqueue pending entries (`StatusCode` 0) in
 * `CoreSync` and `CoreSyncDestination`, skipping duplicates. The `GetItensToSync` overloads read
 * the oldest entries in batches from `CCoreSync` or `CCoreSyncDestination` and turn the rows into
 * `ItemChange` objects. The `SetSincronize` overloads then copy handled entries into
 * `CoreSyncDestinationHistory` and remove them from the queue, so the usual order is log, read,
 * mark as synchronized. `ExecuteValidationCommand` removes destination entries selected by a table
 * join.
 */
using ralmelio.data;
using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ralmelio.biz
{
    /// <summary>
    /// `TEntity` only types the returned `ItemChange` lists; none of its members are used.
    /// </summary>
    public class CoreSync<TEntity>
            where TEntity : class
    {

        /// <summary>
        /// Each row dictionary is mapped by the keys "Acao", "Objeto.ID", "Objeto.Codigo" and
        /// "Objeto.Nome". Empty input returns null, which callers turn into an empty list. This
        /// overload also stamps each item with the destination that `SetSincronize(ItemChange)`
        /// later uses to build its filter.
        /// </summary>
        private static List<ItemChange<TEntity>> ConvertData(List<Dictionary<string, object>> data, ServicoIntegracaoOrigemDestino identification)
        {
            if (!data.Any())
                return null;
            
            var result = data.Select(item => new ItemChange<TEntity>()
            {
               SyncIdentification = identification,
               ChangeKind = item.GetValue("Acao").ToEnum<ChangeKind>(),
               EntityID = item.GetValue("Objeto.ID").ToGuid(),
               EntityCode = item.GetValue("Objeto.Codigo").ToString(),
               EntityName = item.GetValue("Objeto.Nome").ToString()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Same mapping as above but without a sync identification; used for the origin queue read
        /// by `GetItensToSync(Guid, int)`.
        /// </summary>
        private static List<ItemChange<TEntity>> ConvertData(List<Dictionary<string, object>> data)
        {
            if (!data.Any())
                return null;

            var result = data.Select(item => new ItemChange<TEntity>()
            {
               ChangeKind = item.GetValue("Acao").ToEnum<ChangeKind>(),
               EntityID = item.GetValue("Objeto.ID").ToGuid(),
               EntityCode = item.GetValue("Objeto.Codigo").ToString(),
               EntityName = item.GetValue("Objeto.Nome").ToString()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Deletes the class's `CoreSyncDestination` entries whose object ID matches a row in
        /// `tableName` that also exists in `Object`. A non-empty `where` is appended verbatim after
        /// " and " as an extra condition.
        /// </summary>
        public void ExecuteValidationCommand(string tableName, Guid classid,string where)
        {
            // Doubling "]" keeps the name valid inside the brackets, for example "a]b" becomes
            // "[a]]b]".
            var tabela = tableName?.Replace("]", "]]");
            string sql = $@"
                delete a 
                    from [CoreSyncDestination] a 
                        join [{tabela}] b (nolock) on a.ObjectID = b.id
                        join Object c (nolock) on b.ID = c.ID
                    where a.ClassID = '{classid}' 
                ";
            if (where.ToHasValue())
                sql += " and " + where;


            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Reads up to `registrosPacote` entries for the class, oldest `CriadoEm` first. It throws
        /// a warning exception, not an error exception, when `ToHasValue` is false for `classID`.
        /// </summary>
        public List<ItemChange<TEntity>> GetItensToSync(Guid classID, int registrosPacote)
        {

            if (!classID.ToHasValue())
                throw new SynchronizationWarningException("Não foi possível determinar a classe para recuperar os itens para sincronização.");

            var sql = $@"
                    select top {registrosPacote} * 
                        from CCoreSync a (nolock) 
                        where a.[Classe.ID] = '{classID}' 
                        order by a.CriadoEm
                    ";
                
            var data = Command.ExecuteReader(sql);

            var result = CoreSync<TEntity>.ConvertData(data) ?? new List<ItemChange<TEntity>>();

            return result;
        }

        /// <summary>
        /// The batch size comes from `destino.RegistrosPacote`. Results are filtered by destination
        /// type, and a store (`Loja`) destination must also supply its code, which is then added as
        /// a filter.
        /// </summary>
        public List<ItemChange<TEntity>> GetItensToSync(ServicoIntegracaoOrigemDestino destino, Guid classID)
        {
            if (!classID.ToHasValue())
                throw new SynchronizationErrorException("Não foi possível determinar a classe para recuperar os itens para sincronização.");

            if (destino.Tipo == ServicoIntegracaoTipoOrigemDestino.Loja && !destino.Codigo.ToHasValue())
                throw new SynchronizationErrorException("Código da loja de destino não informado no serviço de sincronização.");

            var sql = $@"
                    select top {destino.RegistrosPacote} * 
                        from [CCoreSyncDestination] a (nolock) 
                        where a.[Classe.ID] = '{classID}' 
                            and [Destino.Tipo] = '{(int)destino.Tipo.Value}'
                    ";
            if (destino.Tipo == ServicoIntegracaoTipoOrigemDestino.Loja)
                sql += @" and [Destino.Codigo] = '" + destino.Codigo?.Replace("'", "''") + "'";

            // The `ORDER BY` is appended after the optional store filter because it has to be the
            // last clause.
            sql += " order by [CriadoEm] ";

            var data = Command.ExecuteReader(sql);

            var result = CoreSync<TEntity>.ConvertData(data, destino) ?? new List<ItemChange<TEntity>>();

            return result;
        }

        /// <summary>
        /// Inserts a pending entry only if no pending entry exists for the same object, class,
        /// action and origin type. `OriginCode` is not compared, so two origins of the same type
        /// with different codes share one entry.
        /// </summary>
        public void GenerateLog(Guid classID, Guid entityID, ChangeKind changeKind, ServicoIntegracaoOrigemDestino origin)
        {
            var codigo = origin.Codigo?.Replace("'", "''");
            // For `CentralDeCompra` the interpolated null becomes an empty string between the
            // quotes, so `OriginCode` is stored as '' rather than SQL NULL.
            var sql = $@"
                    if not exists(
                        select null 
                            from [CoreSync] a (nolock) 
                            where a.[ObjectID] = '{entityID}' 
                                and ClassID = '{classID}' 
                                and ActionCode = '{(int)changeKind}' 
                                and OriginTypeCode = '{(int)origin.Tipo}' 
                                and StatusCode = '0' 
                    )
                    begin
                        insert into CoreSync
                            (ID, ClassID, ObjectID, ActionCode, StatusCode, LoggedOn, OriginTypeCode, OriginCode)
                            select 
                                newid(), '{classID}', '{entityID}', '{(int)changeKind}', '0', getdate(), '{(int)origin.Tipo}','{(origin.Tipo == ServicoIntegracaoTipoOrigemDestino.CentralDeCompra ? null : codigo)}'
                    end
                    ";
            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Same duplicate check and insert as `GenerateLog`, but against `CoreSyncDestination`.
        /// </summary>
        public void GenerateLogCoreDestination(Guid classID, Guid entityID, ChangeKind changeKind, ServicoIntegracaoOrigemDestino origin)
        {
            var codigo = origin.Codigo?.Replace("'", "''");
            var sql = $@"
                    if not exists(
                        select null 
                            from [CoreSyncDestination] a (nolock) 
                            where a.[ObjectID] = '{entityID}' 
                                and a.[ClassID] = '{classID}' 
                                and a.[ActionCode] = '{(int)changeKind}' 
                                and a.[OriginTypeCode] = '{(int)origin.Tipo}' 
                                and a.[StatusCode] = '0' 
                    )
                    begin
                        insert into [CoreSyncDestination]
                            (ID, ClassID, ObjectID, ActionCode, StatusCode, LoggedOn, OriginTypeCode, OriginCode)
                            select 
                                newid(), '{classID}', '{entityID}', '{(int)changeKind}', '0', getdate(), '{(int)origin.Tipo}','{(origin.Tipo == ServicoIntegracaoTipoOrigemDestino.CentralDeCompra ? null : codigo)}'
                    end
                    ";
            Command.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// The copy and the delete use one identical clause, so history receives exactly the rows
        /// being removed. Only object and action are always matched. `Loja` adds the destination
        /// code and `CentralDeCompra` adds the destination type, while any other type matches every
        /// destination for that object and action.
        /// </summary>
        public void SetSincronize(ItemChange<TEntity> item)
        {


             string sql = @"
                insert into CoreSyncDestinationHistory 
                    (id, ClassID, ObjectID, ActionCode, LoggedOn, OriginTypeCode, OriginCode, DestinationTypeCode, DestinationCode, UpdatedOn)";
             sql += $@"
                    select 
                        id, ClassID, ObjectID, ActionCode, LoggedOn, OriginTypeCode, OriginCode, DestinationTypeCode, DestinationCode, getdate() 
                        from [CoreSyncDestination] (nolock) ";

            var clausula = $@"
                    where [ActionCode] = '{(int)item.ChangeKind}' and ObjectID = '{item.EntityID}' ";
            var delete = @" 
                    delete [CoreSyncDestination] ";

            var codigo = item.SyncIdentification.Codigo?.Replace("'", "''");
            if (item.SyncIdentification.Tipo == ServicoIntegracaoTipoOrigemDestino.Loja)
                clausula += $@" and DestinationCode = '{codigo}' ";
            if (item.SyncIdentification.Tipo == ServicoIntegracaoTipoOrigemDestino.CentralDeCompra)
                clausula += $@" and DestinationTypeCode = '{(int)item.SyncIdentification.Tipo.Value}' ";

            // The clause is appended twice, once after the select and once after the delete. The
            // insert runs first, so the rows are copied before they are deleted.
            Command.ExecuteNonQuery(sql + clausula + delete + clausula);
        }

        /// <summary>
        /// Moves at most one matching `CoreSync` entry to history, recording the destination type
        /// as `CoreAdmin` and the destination code as SQL NULL. Both statements use top 1 with the
        /// same filter.
        /// </summary>
        public void SetSincronize(Guid id, Guid classID, ChangeKind changeKind)
        {
            var sql = $@" 
                    insert into [CoreSyncDestinationHistory]
                        (ID, ClassID, ObjectID, ActionCode, LoggedOn, OriginTypeCode, OriginCode, DestinationTypeCode, DestinationCode, UpdatedOn) 
                        select top 1
                            id, ClassID, ObjectID, ActionCode, LoggedOn, OriginTypeCode, OriginCode, '{(int)ServicoIntegracaoTipoOrigemDestino.CoreAdmin}', null, getdate()
                            from [CoreSync] a (nolock)
                            where a.[ObjectID] = '{id}'
                                and a.[ClassID] = '{classID}'
                                and a.[ActionCode] = '{(int)changeKind}'
                    delete top (1) 
                        from [CoreSync] 
                        where [ObjectID] = '{id}' 
                            and ClassID = '{classID}'
                            and [ActionCode] = '{(int)changeKind}'
                    ";

            Command.ExecuteNonQuery(sql);
        }
    }
}
