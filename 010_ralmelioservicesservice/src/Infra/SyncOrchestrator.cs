/*
 * Runs one synchronization pass between a source and a destination. Pending changes are read from
 * the source provider, converted to the destination type, and saved through the destination
 * provider. Each item's save response is then sorted into the success list or the error list. The
 * items that succeeded are passed to FinishDestination in one batch. The returned statistics carry
 * the start and end times, the raw save result and both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using System.Reflection;
using Newtonsoft.Json;
using System.Net.Http;
using static ralmelio.services.service.Infra.Settings;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Orquestra o processo de sincronização entre fonte e destino.
    /// </summary>
    public class SyncOrchestrator<TSource, TDest> where TSource : class where TDest : class
    {
        /// <summary>
        /// Supplies the pending changes; Synchronize throws if it is not set.
        /// </summary>
        public SyncProvider<TSource> SourceProvider { get; set; }
        public SyncDataConverter<TSource, TDest> SourceDataConverter { get; set; }
        public SyncProvider<TDest> DestinationProvider { get; set; }
        /// <summary>
        /// Receives only the items whose save response reported Success, in one batch after all
        /// items are checked.
        /// </summary>
        public SyncProvider<TDest> FinishDestination { get; set; }
        public SyncDataConverter<TDest, TSource> DestinationDataConverter { get; set; }
        public SyncDirectionOrder DirectionOrder { get; set; }

        public SyncOperationStatistics Synchronize()
        {
            // StartTime is taken before validation, but any exception thrown below discards these
            // statistics.
            var sincronizationState = new SyncOperationStatistics { StartTime = DateTime.Now };
            // The combined check comes first so that, when both providers are missing, the message
            // names both.
            if (SourceProvider == null && DestinationProvider == null)
                throw new Exception("Os provedores de origem e de destino não foram informados.");

            if (SourceProvider == null)
                throw new Exception("O provedor de origem não foi informado.");

            if (DestinationProvider == null)
                throw new Exception("O provedor de destino não foi informado.");

            List<ItemChange<TSource>> sourceChanges;
            try
            {
                // ToList runs the source query once, here, so any failure is wrapped in an
                // AggregateException with the original as the inner exception.
                sourceChanges = SourceProvider.GetChanges().ToList();
            }
            catch (Exception ex)
            {
                var aggregateEx = new AggregateException("Não foi possível obter os registros de origem para sincronização."
                    , ex);
                throw aggregateEx;
            }

            if (sourceChanges.Any())
            {
                // The configured converter turns each source change into a destination change, once
                // (ToList), as both passes below read the same items. Without one, source and
                // destination must be the same type.
                var destinationChanges = SourceDataConverter?.Convert(sourceChanges).ToList() ?? (IEnumerable<ItemChange<TDest>>)(object)sourceChanges;
                // The per-entity outcomes in the returned SaveResult are looked up below by
                // EntityID.
                sincronizationState.Items = DestinationProvider.SaveChanges(destinationChanges);

                //Armazena itens processados com sucesso que serão enviados ao destino de finalização
                List<ItemChange<TDest>> listFinish = new List<ItemChange<TDest>>();

                foreach (var item in destinationChanges)
                {
                    // If several results share an EntityID, the first one is used for every item
                    // with that ID.
                    var saveResult = sincronizationState.Items.Items.FirstOrDefault(obj => obj.EntityID == item.EntityID);
                    //Caso for falha na api
                    if (saveResult != null && saveResult.Status == SaveStatus.Fail)
                    {
                        // A failed save is logged with the raw response as its message and is not
                        // passed to FinishDestination.
                        sincronizationState.ErrorItems.Add(new StatusItems
                        {
                            Id = saveResult.EntityID,
                            Code = saveResult.EntityCode,
                            StatusProcess = StatusProcess.Error,
                            ErroMsg = saveResult.Response
                        });

                        continue;
                    }

                    // Pending is the default when the response has no StatusProcess property or
                    // its value does not convert.
                    var goOnStatusProcess = StatusProcess.Pending;
                    ItemChange<TDest> objectResultJson = null;

                    if (saveResult != null && saveResult.Response != null)
                    {
                        //Recuperando ObjectResult
                        objectResultJson = JsonConvert.DeserializeObject<ItemChange<TDest>>(saveResult.Response);
                        // The response is parsed as JSON of the same ItemChange<TDest> shape.
                        // StatusProcess is read through reflection and converted with ToEnum, with
                        // Pending given as the fallback.
                        var propertyJson = objectResultJson.GetType().GetProperty("StatusProcess");
                        if (propertyJson != null)
                            goOnStatusProcess = propertyJson.GetValue(objectResultJson).ToEnum(StatusProcess.Pending);
                    }
                    else
                    {
                        // A save result with no response text counts as an error for that item.
                        sincronizationState.ErrorItems.Add(new StatusItems
                        {
                            Id = saveResult.EntityID,
                            Code = saveResult.EntityCode,
                            StatusProcess = StatusProcess.Error,
                            ErroMsg = saveResult.Response
                        });

                        continue;
                    }

                    //Success
                    if (goOnStatusProcess == StatusProcess.Success)
                    {
                        //Marca removido desta base e envia de volta para fonte como processado com sucesso
                        listFinish.Add(item);

                        // Only this branch adds to listFinish, so the finish batch matches
                        // SucessItems one to one.
                        sincronizationState.SucessItems.Add(new StatusItems
                        {
                            Id = saveResult.EntityID,
                            Code = saveResult.EntityCode,
                            StatusProcess = StatusProcess.Success
                        });
                    }
                    else
                    {
                        // Any status other than Success, Pending included, is logged with that
                        // status kept. Its message joins the ErrorMessage and StackTrace from the
                        // parsed response.
                        sincronizationState.ErrorItems.Add(new StatusItems
                        {
                            Id = saveResult.EntityID,
                            Code = saveResult.EntityCode,
                            StatusProcess = goOnStatusProcess,
                            ErroMsg = "ErrorMessage : " + objectResultJson.ErrorMessage + " StackTrace : " + objectResultJson.StackTrace
                        });
                    }
                }

                // FinishDestination is called only when at least one item succeeded. Its failure
                // is wrapped and rethrown, so the destination saves already made stay in place.
                if (listFinish.Count > 0)
                {
                    try
                    {
                        FinishDestination.SaveChanges(listFinish);  
                    }
                    catch (Exception ex)
                    {
                        var aggregateEx = new AggregateException("Não foi possível remover itens sincronizados.", ex);
                        throw aggregateEx;
                    }
                }
            }
            else
            {
                // An empty source still yields a non-null Items, and the destination is not
                // called.
                sincronizationState.Items = new SaveResult();
            }
            // EndTime is set only when the pass returns normally.
            sincronizationState.EndTime = DateTime.Now;
            return sincronizationState;
        }

    }
}
