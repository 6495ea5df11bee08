/*
 * Business rules for inventories sit on top of a data-access object held in _data. Get assembles
 * an inventory from its header, its items and each item's positions. Save and SaveIntegracao run
 * the same sequence: a validation step, then Prepare to recompute quantities, then _data.Save.
 * ImportarContagemColetor turns a collector text file into per-barcode counts and applies them
 * through the ItemInventario helper, which is built over the same data object as this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using ralmelio.entities;
using ClosedXML;
using ClosedXML.Excel;
using System.IO;
using Entities = ralmelio.entities;

#region ralmelio.biz

namespace ralmelio.biz
{
    public class Inventario : Base
    {
        private ralmelio.data.Inventario _data;
        /// <summary>
        /// The ItemInventario helper receives this same data object, so both share one data-access
        /// instance.
        /// </summary>
        public Inventario(ralmelio.data.Inventario data)
        {
            _data = data;
            ItemInventario = new ItemInventario(_data);
        }

        /// <summary>
        /// Uses a newly created data object when none is injected.
        /// </summary>
        public Inventario()
            : this(new ralmelio.data.Inventario())
        {
        }

        /// <summary>
        /// Returns null when the header is not found; otherwise it fills Itens and then makes one
        /// positions query per item.
        /// </summary>
        public ralmelio.entities.Inventario Get(Guid id)
        {
            Entities.Inventario inventario = _data.Get(id);
            if (inventario != null)
            {
                inventario.Itens = _data.ItemInventario.GetAll(new Entities.ItemInventario()
                {
                    Inventario = new Entities.Inventario() { ID = inventario.ID }
                });
                // The ?? guard lets a null item list be skipped without a null reference.
                foreach (Entities.ItemInventario item in inventario.Itens ?? new List<Entities.ItemInventario>())
                    item.Posicoes = _data.ItemInventario.PosicaoInventario.GetAll(new Entities.PosicaoInventario()
                    {
                        ItemInventario = new Entities.ItemInventario() { ID = item.ID }
                    });
            }
            return inventario;
        }

        /// <summary>
        /// Returns only the header, with no items or positions loaded, unlike Get.
        /// </summary>
        public ralmelio.entities.Inventario GetIntegracao(Guid id)
        {
            Entities.Inventario inventario = _data.Get(id);
            return inventario;
        }

        public List<ralmelio.entities.Inventario> GetAll(string chaves, ralmelio.entities.Inventario filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Inventario> GetAll(string chaves, ralmelio.entities.Inventario filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.Inventario filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Inventario> GetAll(string chaves, ralmelio.entities.Inventario filtro, ralmelio.entities.Inventario filtroDe, ralmelio.entities.Inventario filtroAte)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        public List<ralmelio.entities.Inventario> GetAll(string chaves, ralmelio.entities.Inventario filtro, ralmelio.entities.Inventario filtroDe, ralmelio.entities.Inventario filtroAte, string sortExpression, int skip, int take)
        {
            // Passes "ModificadoEm desc" through ToDefault as the fallback sort order for paged
            // queries.
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.Inventario filtro, ralmelio.entities.Inventario filtroDe, ralmelio.entities.Inventario filtroAte)
        {
            // Counts through a freshly created data object carrying the caller's Credentials, not
            // through _data.
            var data = new ralmelio.data.Inventario() { Credentials = Credentials };
            var result = data.Count(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        /// <summary>
        /// Recomputes totals in place: each item's quantity becomes the sum of its positions, and
        /// the header sums only non-deleted items. Example: item A with positions 2 and 3 gets 5,
        /// and deleted item B with 4 is ignored, so the header holds 5. Each item's Posicoes must
        /// be non-null, because Sum is called on it directly.
        /// </summary>
        private Entities.Inventario Calculate(Entities.Inventario item)
        {
            if (item == null)
                return item;
            (item.Itens = item.Itens ?? new List<Entities.ItemInventario>()).ForEach(a => a.Quantidade = a.Posicoes.Sum(b => b.Quantidade));
            item.Quantidade = item.Itens.Where(a => !a.Deleted).Sum(a => a.Quantidade);
            return item;
        }

        /// <summary>
        /// Loads the inventory first so a missing id fails with a business message before the data
        /// layer is called.
        /// </summary>
        public ralmelio.entities.Inventario GenerateRomaneioAjusteInventario(Guid id)
        {
            var item = Get(id);

            if (item == null)
                throw new BusinessException("O inventário não pôde ser ajustado, pois não pôde ser encontrado.");

            _data.GenerateRomaneioAjusteInventario(id);

            // Reloads after the data-layer operation so the returned entity reflects what was
            // stored.
            item = Get(id);

            return item;
        }

        /// <summary>
        /// Follows the same load, act, reload sequence as the adjustment and raises the same
        /// not-found message.
        /// </summary>
        public ralmelio.entities.Inventario Cancel(Guid id)
        {
            var item = Get(id);

            if (item == null)
                throw new BusinessException("O inventário não pôde ser ajustado, pois não pôde ser encontrado.");

            _data.Cancel(id);

            item = Get(id);

            return item;
        }

        public void Validate(Entities.Inventario item)
        {
            if (item == null)
                throw new BusinessException("O inventário a ser preparado está nulo.");

            // A filial is accepted only when its Empresa ID is a non-empty Guid.
            if (item.Filial == null || !item.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("A filial deve ser informada.");

            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do inventário deve ser informado.");

            // Any time up to the last millisecond of today is accepted; example: today at
            // 23:59:59.999 passes, tomorrow at 00:00 fails.
            if (item.Emissao > DateTime.Today.Date.AddDays(1).AddMilliseconds(-1))
                throw new BusinessException("A data da primeira contagem não pode ser uma data futura.");

            // Both flags are nullable and read with .Value, so either being null raises an
            // InvalidOperationException rather than a BusinessException.
            if (item.IndicaAjustado.Value || item.IndicaEncerrado.Value)
                throw new BusinessException("Não é possivél realizar o ajuste em um inventário que já foi ajustado  ou encerrado.");
        }

        /// <summary>
        /// Integration validation checks header fields, confirms the company exists through the
        /// Empresa business object, and looks up every position's SKU in the database. It stops at
        /// the first failure.
        /// </summary>
        public void ValidateIntegracao(Entities.Inventario item)
        {

            #region  Inicializações 
            ralmelio.biz.Empresa bizEmpresa = new Empresa() { Credentials = Credentials };
            ralmelio.data.SKU dataSku = new ralmelio.data.SKU() { Credentials = Credentials };
            #endregion

            #region  validação de inventario
            if (item == null)
                throw new BusinessException(string.Format("O inventário de id  {0} a ser integrado está nulo.", string.Empty));

            if (item.Filial == null || !item.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException(string.Format("O inventário de id {0} a ser integrado está sem a referência da empresa.", item.ID));

            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException(string.Format("O inventário de  {0} está sem nome .", item.ID));

            // The filial check looks up the company by the filial's Empresa ID.
            var empresa = bizEmpresa.Get(item.Filial.Empresa.ID);
            if (empresa == null)
                throw new BusinessException(string.Format("O inventário de id {0} a ser integrado está  referenciando uma filal {1} que não existe no banco.", item.ID, item.Filial.Empresa.ID));
            #endregion


            // Null item or position lists are treated as empty, so an inventory with no items
            // passes this section.
            foreach (var itemInventario in item.Itens ?? new List<Entities.ItemInventario>())
            {
                #region  validação de  itemInventario
                foreach (var pos in itemInventario.Posicoes ?? new List<Entities.PosicaoInventario>())
                {
                    if (pos.SKU == null)
                        throw new BusinessException(string.Format("Não é possivel realizar sincroniação do inventario de id {0}, pois o item de inventario de id {1} contém um item de Sku sem id .", itemInventario.ID, item.ID));
                    var sku = dataSku.Get(pos.SKU.ID);
                    if (sku == null)
                        throw new BusinessException(string.Format("Não é possivel realizar sincroniação do inventario de id {0}, pois o  Sku de ID {1} não foi encontrado no banco.", itemInventario.ID, pos.SKU.ID));

                #endregion
                }
            }

        }
        /// <summary>
        /// Builds an unsaved inventory with a fresh Guid and both status flags false, so it passes
        /// the final Validate check. Responsavel is the name of the user resolved from the current
        /// Credentials.
        /// </summary>
        public ralmelio.entities.Inventario PrepareNew()
        {
            var bizUsuario = new ralmelio.biz.Usuario();
            var usuario = bizUsuario.Get(Credentials);
            return new ralmelio.entities.Inventario()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Filial = new Entities.Filial(),
                Itens = new List<Entities.ItemInventario>(),
                Nome = "Inventário",
                Ativo = true,
                Emissao = DateTime.Now,
                AjustadoEm = null,
                Quantidade = 0d,
                IndicaAjustado = false,
                IndicaEncerrado = false,
                IndicaTodosProdutos = null,
                Responsavel = usuario.Nome,
            };
        }

        public ralmelio.entities.Inventario Prepare(Entities.Inventario item)
        {
            item = Calculate(item);
            return item;
        }

        /// <summary>
        /// Validation runs before Prepare, so totals are only recalculated and saved for items that
        /// passed the rules.
        /// </summary>
        public ralmelio.entities.Inventario Save(ralmelio.entities.Inventario item)
        {
            Validate(item);
            item = Prepare(item);
            item = _data.Save(item);
            return item;
        }

        /// <summary>
        /// Same as Save, but with the integration checks in place of the interactive ones.
        /// </summary>
        public ralmelio.entities.Inventario SaveIntegracao(ralmelio.entities.Inventario item)
        {
            ValidateIntegracao(item);
            item = Prepare(item);
            item = _data.Save(item);
            return item;
        }

        /// <summary>
        /// Deletes through a fresh data object built with the caller's Credentials.
        /// </summary>
        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Inventario() { Credentials = Credentials };
            data.Delete(id);
        }

        public ItemInventario ItemInventario
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the whole upload, splits it on CRLF or LF, and drops lines that have no value.
        /// Each line is a barcode, optionally followed by a quantity after a comma, semicolon or
        /// pipe. A missing quantity counts as 1. Example: "789;2", "789" and "123|5" become 789→3
        /// and 123→5.
        /// </summary>
        public List<InventarioExcecaoImportacaoContagem> ImportarContagemColetor(Entities.Inventario inventario, HttpPostedFileBase fileStream)
        {
            // A separate business instance with the same Credentials supplies the ItemInventario
            // helper that applies each count.
            var biz = new Inventario() { Credentials = Credentials };
            var bizCodigoBarra = new ralmelio.biz.CodigoBarra();
            var excecoes = new List<InventarioExcecaoImportacaoContagem>();

            var linhas = new string[0] { };
            using (var stream = new StreamReader(fileStream.InputStream))
                linhas = stream.ReadToEnd().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            linhas = linhas.Where(a => a.ToHasValue()).ToArray();

            if (linhas == null)
                throw new BusinessException("O arquivo de contagem parece estar vazio.");

            if (linhas.Length == 0 || linhas[0] == null)
                throw new BusinessException("O arquivo de contagem parece estar vazio.");

            var todos = new Dictionary<string, int>();

            var separadores = @",;|".ToCharArray();
            if (linhas[0].Split(separadores).Length == 0)
                todos = linhas.GroupBy(a => a).Select(a => new { Key = a.Key, Value = a.Count() }).Where(a => a.Key.ToHasValue()).ToDictionary(k => k.Key, v => v.Value);
            else
            {
                var itens = linhas
                    .Select(a => a.Split(separadores))
                    .Select(a => new { CodigoBarra = a[0], Quantidade = a.Length > 1 ? a[1].ToInt32(0) : 1 })
                    .ToList();
                // Grouping by barcode sums quantities, so repeated scans accumulate instead of
                // producing duplicate dictionary keys.
                todos = itens.GroupBy(a => a.CodigoBarra).Select(a => new { CodigoBarra = a.Key, Quantidade = a.Sum(s => s.Quantidade) }).ToDictionary(k => k.CodigoBarra, v => v.Quantidade);
            }

            // Each barcode is applied one at a time, and the returned inventory replaces the
            // current one so later counts build on earlier ones. A failing barcode is recorded and
            // the loop continues.
            foreach (var item in todos)
            {
                try
                {
                    inventario = biz.ItemInventario.PrepareNewContagem(item.Key, item.Value, inventario);
                }
                catch (BusinessException ex)
                {
                    // Business errors keep their own message.
                    excecoes.Add(new InventarioExcecaoImportacaoContagem() { CodigoBarra = item.Key, Quantidade = item.Value, Excecao = ex.Message });
                }
                catch (Exception ex)
                {
                    // Any other error is wrapped in a message naming the barcode.
                    excecoes.Add(new InventarioExcecaoImportacaoContagem() { CodigoBarra = item.Key, Quantidade = item.Value, Excecao = "Código de barras '" + item.Key + "' não pôde ser interpretado. Mais informações: '" + ex.Message + "'" });
                }
            }

            // Calculate mutates the inventory in place, so the caller's object holds the new
            // totals. Nothing is saved here; the caller must persist it.
            Prepare(inventario);

            // An empty list means every barcode was applied.
            return excecoes;
        }

    }
}

#endregion
