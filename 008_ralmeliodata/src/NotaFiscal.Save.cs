/*
 * Writes nota fiscal data and runs single commands around its electronic document.
 * BuildSaveCommand maps the entity onto columns of one table fragment in the CommandBuilder,
 * appends each item's save command through the ItemNotaFiscal child, and ends with a where on ID.
 * The other methods each send one statement through Command: they set the status code, ask a
 * stored procedure for the next number, store and link the PDF, and read the stored authorization,
 * cancellation and Inutilizacao XML. The rest resend or convert a note, list its payments, or
 * gather all XML files for the notes QueryAll selects.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

using ralmelio.entities;
#region "ralmelio.data"

namespace ralmelio.data
{
    public partial class NotaFiscal
    {
        /// <summary>
        /// Adds nothing to the base save; the entity is passed in and the base result is returned
        /// as it is.
        /// </summary>
        public override entities.NotaFiscal Save(entities.NotaFiscal item)
        {
            return base.Save(item);
        }

        /// <summary>
        /// The order of steps holds: base fields first, then this table's fragment, then one
        /// command per item, and last the where on ID that ties the fragment to this nota. A
        /// related object that is null adds no column at all, while a present one adds its ID after
        /// ToNullIfEmpty.
        /// </summary>
        public override void BuildSaveCommand(entities.NotaFiscal entity)
        {
            base.BuildSaveCommand(entity);

            // TableName and ChangeKind come from the base object, and every column item below is
            // added to the fragment returned here.
            var tableCommandFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            #region Entidade
            tableCommandFragment.DataQuery.AddColumnItem("ID", entity.ID, true);

            // Serie is written by its Codigo, not by its ID as the other related objects are.
            if (entity.Serie != null) tableCommandFragment.DataQuery.AddColumnItem("InvoiceSerieCode", entity.Serie?.Codigo);
            tableCommandFragment.DataQuery.AddColumnItem("ModelNumber", entity.NumeroModeloFiscal);
            if (entity.Emitente != null) tableCommandFragment.DataQuery.AddColumnItem("BusinessPartnerOriginID", entity.Emitente.ID.ToNullIfEmpty());
            if (entity.Destinatario != null) tableCommandFragment.DataQuery.AddColumnItem("BusinessPartnerDestinationID", entity.Destinatario.ID.ToNullIfEmpty());
            if (entity.Consumidor != null) tableCommandFragment.DataQuery.AddColumnItem("CustomerID", entity.Consumidor.ID.ToNullIfEmpty());
            // Both Transportadora and its Empresa are reached through ?., so a missing one of
            // either skips ShipperID.
            if (entity.Transportadora?.Empresa != null) tableCommandFragment.DataQuery.AddColumnItem("ShipperID", entity.Transportadora.Empresa.ID.ToNullIfEmpty());
            
            tableCommandFragment.DataQuery.AddColumnItem("CPF", entity.CPF);
            // TipoMovimentacao must convert to an IndicadorTipoMovimentacao. If ToEnumNullable
            // yields null, .Value throws InvalidOperationException and the command is not
            // finished.
            tableCommandFragment.DataQuery.AddColumnItem("IOTypeCode", (int)entity.TipoMovimentacao.ToEnumNullable<IndicadorTipoMovimentacao>().Value);
            if (entity.GrupoFiscalOperacao != null) tableCommandFragment.DataQuery.AddColumnItem("TaxOperationTypeID", entity.GrupoFiscalOperacao.ID.ToNullIfEmpty());
            if (entity.NaturezaOperacao != null) tableCommandFragment.DataQuery.AddColumnItem("TaxOperationID", entity.NaturezaOperacao.ID.ToNullIfEmpty());
            tableCommandFragment.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            tableCommandFragment.DataQuery.AddColumnItem("MovementDate", entity.DataMovimentacao);
            tableCommandFragment.DataQuery.AddColumnItem("CancellationDate", entity.DataCancelamento);
            // Origem and TipoFrete are stored as their integer enum values, matching how QueryAll
            // filters Origem and TipoFrete.
            tableCommandFragment.DataQuery.AddColumnItem("OriginCode", (int)entity.Origem);
            tableCommandFragment.DataQuery.AddColumnItem("FreightTypeCode", (int)entity.TipoFrete);

            // Volume, Peso, IBPT and SAT add their columns only when the object exists.
            // ConvertData always creates these objects, so an entity read through this class
            // writes all of them back.
            if (entity.Volume != null)
            {
                tableCommandFragment.DataQuery.AddColumnItem("VolumeQuantity", entity.Volume.Quantidade);
                tableCommandFragment.DataQuery.AddColumnItem("VolumeKind", entity.Volume.Tipo);
                tableCommandFragment.DataQuery.AddColumnItem("VolumeBrand", entity.Volume.Marca);
            }

            if (entity.Peso != null)
            {
                tableCommandFragment.DataQuery.AddColumnItem("GrossWeight", entity.Peso.Bruto);
                tableCommandFragment.DataQuery.AddColumnItem("NetWeight", entity.Peso.Liquido);
            }

            // The amounts are written as given, and nothing here recomputes Amount from the item,
            // freight, insurance, discount and charge values.
            tableCommandFragment.DataQuery.AddColumnItem("ItensAmount", entity.ValorItens);
            tableCommandFragment.DataQuery.AddColumnItem("FreightAmount", entity.ValorFrete);
            tableCommandFragment.DataQuery.AddColumnItem("InsuranceAmount", entity.ValorSeguro);
            tableCommandFragment.DataQuery.AddColumnItem("DiscountAmount", entity.ValorDesconto);
            tableCommandFragment.DataQuery.AddColumnItem("ChargeAmount", entity.ValorEncargo);
            tableCommandFragment.DataQuery.AddColumnItem("Amount", entity.ValorTotal);

            if (entity.IBPT != null)
            {
                tableCommandFragment.DataQuery.AddColumnItem("IBPTAmount", entity.IBPT.Valor);
                tableCommandFragment.DataQuery.AddColumnItem("IBPTFederalAmount", entity.IBPT.ValorNacional);
                tableCommandFragment.DataQuery.AddColumnItem("IBPTStateAmount", entity.IBPT.ValorEstadual);
                tableCommandFragment.DataQuery.AddColumnItem("IBPTMunicipalAmount", entity.IBPT.ValorMunicipal);
            }

            tableCommandFragment.DataQuery.AddColumnItem("Quantity", entity.Quantidade);
            tableCommandFragment.DataQuery.AddColumnItem("Notes", entity.Notas);
            tableCommandFragment.DataQuery.AddColumnItem("ComplementaryInfo", entity.InformacaoComplementar);

            if (entity.SAT != null)
            {
                tableCommandFragment.DataQuery.AddColumnItem("SATEquipmentNumber", entity.SAT.NumeroEquipamento);
                tableCommandFragment.DataQuery.AddColumnItem("SATErrorQtty", entity.SAT.QuantidadeFalhas);
            }

            tableCommandFragment.DataQuery.AddColumnItem("IsPrinted", entity.IndicaImpressa);
            tableCommandFragment.DataQuery.AddColumnItem("IsCancelled", entity.IndicaCancelada);
            tableCommandFragment.DataQuery.AddColumnItem("IsConsumer", entity.IndicaConsumidor);
            tableCommandFragment.DataQuery.AddColumnItem("IsDraft", entity.IndicaPreNota);

            // Every column inside Sefaz is conditional. An unset nullable or a text without value
            // adds no column, so this command never writes it as null.
            if (entity.Sefaz != null)
            {
                if (entity.Sefaz.TipoEmissao.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocIssuanceTypeCode", (int)entity.Sefaz.TipoEmissao);
                if (entity.Sefaz.Status.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocStatusCode", (int)entity.Sefaz.Status);
                if (entity.Sefaz.Chave.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocKey", entity.Sefaz.Chave);
                if (entity.Sefaz.ProtocoloAutorizacao.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocAuthorizationTicket", entity.Sefaz.ProtocoloAutorizacao);
                if (entity.Sefaz.DataAutorizacao.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocAuthorizationDate", entity.Sefaz.DataAutorizacao);
                if (entity.Sefaz.Email.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocEmail", entity.Sefaz.Email);
                if (entity.Sefaz.QRCode.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocQRCode", entity.Sefaz.QRCode);
                if (entity.Sefaz.XMLBase64.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocXmlContentBase64", entity.Sefaz.XMLBase64);
                // Only the PDF's ID is written here. The file itself is stored by SavePDF, which
                // then links it with its own update.
                if (entity.Sefaz.PDF != null) tableCommandFragment.DataQuery.AddColumnItem("eDocPdfID", entity.Sefaz.PDF?.ID.ToNullIfEmpty());
                if (entity.Sefaz.Finalidade.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocTypeCode", (int)entity.Sefaz.Finalidade);
                if (entity.Sefaz.IndicaArmazenadoNaNuvem.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocIsStoredInCloud", entity.Sefaz.IndicaArmazenadoNaNuvem);

                // Cancelamento follows the same rule: each column is added only when its value is
                // set.
                if (entity.Sefaz.Cancelamento != null)
                {
                    if (entity.Sefaz.Cancelamento.Chave.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocCancellationKey", entity.Sefaz.Cancelamento.Chave);
                    if (entity.Sefaz.Cancelamento.DataAutorizacao.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocCancellationDate", entity.Sefaz.Cancelamento.DataAutorizacao);
                    if (entity.Sefaz.Cancelamento.Protocolo.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocCancellationTicket", entity.Sefaz.Cancelamento.Protocolo);
                    if (entity.Sefaz.Cancelamento.Motivo.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocCancellationReason", entity.Sefaz.Cancelamento.Motivo);
                    if (entity.Sefaz.Cancelamento.IndicaArmazenadoNaNuvem.HasValue) tableCommandFragment.DataQuery.AddColumnItem("eDocCancelationIsStoredInCloud", entity.Sefaz.Cancelamento.IndicaArmazenadoNaNuvem);
                    if (entity.Sefaz.Cancelamento.XMLBase64.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("eDocXmlCancelContentBase64", entity.Sefaz.Cancelamento.XMLBase64);
                }

                if (entity.Sefaz.Inutilizacao != null)
                {
                    if (entity.Sefaz.Inutilizacao.Protocolo.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("[Sefaz.Inutilizacao.Protocolo]", entity.Sefaz.Inutilizacao.Protocolo);
                    if (entity.Sefaz.Inutilizacao.Data.HasValue) tableCommandFragment.DataQuery.AddColumnItem("[Sefaz.Inutilizacao.Data]", entity.Sefaz.Inutilizacao.Data);
                    if (entity.Sefaz.Inutilizacao.Motivo.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("[Sefaz.Inutilizacao.Motivo]", entity.Sefaz.Inutilizacao.Motivo);
                    if (entity.Sefaz.Inutilizacao.XMLBase64.ToHasValue()) tableCommandFragment.DataQuery.AddColumnItem("[Sefaz.Inutilizacao.XMLBase64]", entity.Sefaz.Inutilizacao.XMLBase64);
                }
            }
            #endregion

            #region Itens
            // A null Itens list counts as empty. Each item's command is built by the
            // ItemNotaFiscal child, which both constructors create with this object's
            // CommandBuilder.
            foreach (var item in entity.Itens ?? new List<entities.ItemNotaFiscal>())
            {
                this.ItemNotaFiscal.BuildSaveCommand(item);
            }
            #endregion

            //Condição
            tableCommandFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        /// <summary>
        /// Writes the integer status code for one ID as a statement of its own, outside the command
        /// builder. It runs at once and changes no other column.
        /// </summary>
        public void SetSefazStatus(System.Guid id, NotaFiscalSefazStatus newStatus)
        {
            var query = string.Format("update [Invoice] set [eDocStatusCode] = '{0}' where ID = '{1}'", (int)newStatus, id);
            Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Set in both constructors. BuildSaveCommand calls it for every item, so it must stay
        /// non-null while the nota has items.
        /// </summary>
        public ItemNotaFiscal ItemNotaFiscal { get; set; }

        /// <summary>
        /// Both the Emitente ID and the Serie ID must have a value; if either lacks one,
        /// DataAccessLayerException is thrown before the procedure is called.
        /// </summary>
        public string GetNumeroNotaFiscalSaida(entities.NotaFiscal item)
        {
            if (!(item?.Emitente?.ID).ToHasValue()) throw new DataAccessLayerException("E empresa emitente não foi informada.");
            if (!(item?.Serie?.ID).ToHasValue()) throw new DataAccessLayerException("E série cadastrada não foi informada.");

            // The procedure's scalar is trimmed and left-padded with zeros to nine characters, so
            // 1234 becomes 000001234. PadLeft never shortens, so a longer value is returned as it
            // is.
            var result = Command.ExecuteScalar(string.Format("exec dbo.GetNumeroNotaFiscalSaida '{0}', '{1}'", item.Emitente.ID, item.Serie.ID)).ToString().Trim().PadLeft(9, '0');

            return result;
        }

        /// <summary>
        /// Checks the input, stores the Base64 PDF as an Arquivo named after the Sefaz key, then
        /// points the nota at the stored file and returns that file.
        /// </summary>
        public entities.Arquivo SavePDF(entities.NotaFiscal notaFiscal)
        {
            if (notaFiscal == null) throw new DataAccessLayerException("A nota fiscal não foi informada.");
            // ! on a bool? keeps null, and ?? true turns null into true. A missing Sefaz or Chave
            // therefore throws just as an empty key does, and the next check applies the same rule
            // to PDF and Base64.
            if (!notaFiscal.Sefaz?.Chave?.ToHasValue() ?? true) throw new DataAccessLayerException("A chave da nota não foi informada. Verifique se é uma nota emitida.");
            if (!notaFiscal.Sefaz?.PDF?.Base64?.ToHasValue() ?? true) throw new DataAccessLayerException("Não há conteúdo no PDF da nota. Verifique se é uma nota emitida.");

            // Tamanho is the length of the Base64 text, not of the decoded bytes; every 4 Base64
            // characters hold 3 bytes, so a 3000-byte PDF gives 4000.
            var pdf = new entities.Arquivo()
            {
                Nome = notaFiscal.Sefaz.Chave + ".PDF",
                TipoConteudo = "application/pdf",
                Tamanho = notaFiscal.Sefaz.PDF.Base64.Length,
                Base64 = notaFiscal.Sefaz.PDF.Base64
            };

            // The object returned by Arquivo.Save replaces the local one, and its ID is the one
            // the update below writes.
            pdf = new Arquivo().Save(pdf);

            Command.ExecuteNonQuery(string.Format("update CNotaFiscal set [Sefaz.PDF.ID] = '{0}' where ID = '{1}'", pdf.ID, notaFiscal.ID));

            return pdf;
        }

        /// <summary>
        /// Reads the authorization XML as Base64 text for one ID. ConvertData leaves XMLBase64
        /// null, so this is how that content gets loaded.
        /// </summary>
        public string GetXmlContentBase64(System.Guid id)
        {
            // (nolock) reads without taking shared locks, so data from uncommitted changes can be
            // returned.
            var query = string.Format("select [eDocXmlContentBase64] from [Invoice] a (nolock) where a.ID = '{0}'", id);
            var result = Command.ExecuteScalar(query).ToString();

            return result;
        }

        public void ReenviarNota(entities.NotaFiscal nota)
        {
            // Serie and Emitente must be non-null. The nota, serie and emitente codes are each
            // quoted after EscapeSql, and the last procedure argument is passed as null.
            var query = "exec [ReenviarNotaFiscalCore] '" + EscapeSql(nota.Codigo) + "','" + EscapeSql(nota.Serie.Codigo) + "', '" + EscapeSql(nota.Emitente.Codigo) + "', null";
            Command.ExecuteNonQuery(query);
        }

        public void ConvertNotaFiscalEmissaoNFCe(System.Guid id)
        {
            var query = string.Format("exec ConvertNotaFiscalEmissaoNFCe '{0}', null", id);
            Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Maps every payment row linked to this nota to a PagamentoNotaFiscal. A Tipo that can't
        /// convert falls back to Dinheiro, and Valor and NumeroParcelas fall back to 0. A card
        /// object is built for every row, whatever the payment type.
        /// </summary>
        public List<entities.PagamentoNotaFiscal> GetPagamentos(Guid ID)
        {
            var query = string.Format("select * from cpagamentovendavarejo where [Venda.NotaFiscal.ID] = '{0}'", ID);
            var result = Command.ExecuteReader(query);

            return result.Select(item => new entities.PagamentoNotaFiscal
            {
                Tipo = item.GetValue("Tipo").ToEnum<TipoPagamento>(TipoPagamento.Dinheiro),
                Valor = item.GetValue("Valor").ToDecimal(0),
                Parcela = item.GetValue("Parcela").ToString(),
                Cartao = new entities.CartaoPagamento {
                    BandeiraCartao = new entities.BandeiraCartao
                    {
                        ID = item.GetValue("Cartao.BandeiraCartao.ID").ToGuid(),
                        Codigo = item.GetValue("Cartao.BandeiraCartao.Codigo").ToString(),
                        Nome = item.GetValue("Cartao.BandeiraCartao.Nome").ToString()
                    },
                    Autorizacao = item.GetValue("Cartao.Autorizacao").ToString(),
                    Numero = item.GetValue("Cartao.Numero").ToString(),
                    NumeroParcelas = item.GetValue("Cartao.NumeroParcelas").ToInt32(0)
                },
                TEFID = item.GetValue("TEF.ID").ToGuid()
            }).ToList();
        }
        /// <summary>
        /// Works like GetXmlContentBase64, but reads the cancellation XML column.
        /// </summary>
        public string GetXmlContentBase64Cancelamento(System.Guid id)
        {
            var query = string.Format("select [eDocXmlCancelContentBase64] from [Invoice] a (nolock) where a.ID = '{0}'", id);
            var result = Command.ExecuteScalar(query).ToString();

            return result;
        }

        /// <summary>
        /// Works the same way for the Inutilizacao XML column.
        /// </summary>
        public string GetXmlContentBase64Inutilizacao(System.Guid id)
        {
            var query = string.Format("select [Sefaz.Inutilizacao.XMLBase64] from [Invoice] a (nolock) where a.ID = '{0}'", id);
            var result = Command.ExecuteScalar(query).ToString();

            return result;
        }

        /// <summary>
        /// Maps file names to the UTF-8 bytes of every stored XML among the notes QueryAll selects
        /// for these filters. Each call runs one query for the list, then one more query for every
        /// XML file it adds.
        /// </summary>
        public Dictionary<string, byte[]> DownloadAllXml(string chaves, entities.NotaFiscal filtro = null, entities.NotaFiscal filtroDe = null, entities.NotaFiscal filtroAte = null, List<entities.NotaFiscal> filtroEm = null)
        {
            var result = new Dictionary<string, byte[]>();
            // Wraps the QueryAll text as subquery sub and keeps rows with at least one PossuiXml
            // flag set. It orders them by Codigo and then Serie.Codigo, which sets the order in
            // which files are added.
            var query = @"
                select ID, [Codigo], [Serie.Codigo], [Sefaz.Chave], [Sefaz.Status], [Sefaz.PossuiXmlAutorizacao], [Sefaz.PossuiXmlCancelamento], [Sefaz.PossuiXmlInutilizacao] 
                    from (" + QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + @") sub 
                    where ([Sefaz.PossuiXmlAutorizacao] = 1 or [Sefaz.PossuiXmlCancelamento] = 1 or [Sefaz.PossuiXmlInutilizacao] = 1)
                    order by [Codigo], [Serie.Codigo]
                ";
            var notasXml = Command.ExecuteReader(query);

            foreach (var nota in notasXml)
            {
                var id = nota.GetValue("ID").ToGuid();

                // A row can add up to three entries, named Chave-Codigo-Serie plus a suffix. Chave
                // K, Codigo 12 and Serie 1 give K-12-1.xml, K-12-1-cancelamento.xml and
                // K-12-1-inutilizacao.xml.
                if (nota.GetValue("Sefaz.PossuiXmlAutorizacao").ToBoolean())
                {
                    // FromBase64 decodes the stored text, which is then encoded again as UTF-8
                    // bytes. Dictionary.Add throws ArgumentException when two rows produce the
                    // same name.
                    result.Add(
                        string.Format("{0}-{1}-{2}.xml", nota.GetValue("Sefaz.Chave"), nota.GetValue("Codigo"), nota.GetValue("Serie.Codigo")),
                        Encoding.UTF8.GetBytes(GetXmlContentBase64(id).FromBase64())
                    );
                }

                if (nota.GetValue("Sefaz.PossuiXmlCancelamento").ToBoolean())
                {
                    result.Add(
                        string.Format("{0}-{1}-{2}-cancelamento.xml", nota.GetValue("Sefaz.Chave"), nota.GetValue("Codigo"), nota.GetValue("Serie.Codigo")),
                        Encoding.UTF8.GetBytes(GetXmlContentBase64Cancelamento(id).FromBase64())
                    );
                }

                if (nota.GetValue("Sefaz.PossuiXmlInutilizacao").ToBoolean())
                {
                    result.Add(
                        string.Format("{0}-{1}-{2}-inutilizacao.xml", nota.GetValue("Sefaz.Chave"), nota.GetValue("Codigo"), nota.GetValue("Serie.Codigo")),
                        Encoding.UTF8.GetBytes(GetXmlContentBase64Inutilizacao(id).FromBase64())
                    );
                }
            }

            return result;
        }
        #endregion
    }
}
