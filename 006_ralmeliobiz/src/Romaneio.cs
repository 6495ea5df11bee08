/*
 * Business logic for romaneio headers, built on data.Romaneio, with an ItemRomaneio child that
 * shares the same data object. Get assembles a full romaneio by loading its items and then each
 * item's positions. PrepareRomaneio and Prepare validate a header before saving, while Calculate
 * recomputes item and header quantities from their positions. Save adjusts stock only for a
 * finished romaneio. SaveIntegracao first checks that every referenced SKU exists in local SKU
 * data and then adjusts stock whatever the status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class Romaneio : Base
    {
        /// <summary>
        /// Propagates credentials to the header, item and position data levels, matching the other
        /// two classes.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set
            {
                _data.Credentials = value;
                _data.ItemRomaneio.Credentials = value;
                _data.ItemRomaneio.PosicaoRomaneio.Credentials = value;
            }
        }

        #region [ Initializers ]

        private data.Romaneio _data;

        public Romaneio(data.Romaneio data)
        {
            _data = data;
            // Sharing _data means credentials set on this object also govern the item and position
            // queries made by Get.
            ItemRomaneio = new ItemRomaneio(_data);
        }

        public Romaneio()
            : this(new data.Romaneio())
        {
        }

        #endregion

        #region [ Methods ]

        public entities.Romaneio Get(Guid id)
        {
            var item = _data.Get(id);
            if (item != null)
            {
              // ItemRomaneio.GetAll does not load positions, so each item gets its own position
              // query, one query per item.
              item.Itens = ItemRomaneio.GetAll(new entities.ItemRomaneio { Romaneio = new entities.Romaneio { ID = item.ID } });
                foreach (var i in item.Itens)
                    i.Posicoes = ItemRomaneio.PosicaoRomaneio.GetAll(new entities.PosicaoRomaneio { Item = new entities.ItemRomaneio { ID = i.ID } });
            }
            return item;
        }

        /// <summary>
        /// Overloads without chaves pass null for it, along with null range filters.
        /// </summary>
        public List<entities.Romaneio> GetAll(entities.Romaneio filtro)
        {
            return GetAll(null, filtro, null, null);
        }

        public List<entities.Romaneio> GetAll(entities.Romaneio filtro, string sortExpression, int skip, int take)
        {
            return GetAll(null, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(entities.Romaneio filtro)
        {
            return Count(null, filtro, null, null);
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chave, entities.Romaneio filtro)
        {
            return Count(chave, filtro, null, null);
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte)
        {
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return items;
        }

        public List<entities.Romaneio> GetAll(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte, string sortExpression, int skip, int take)
        {
            // "Emissao desc" is passed to ToDefault as the fallback for sortExpression; the
            // unsorted and Count overloads apply no sort.
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc"), skip, take);
            return items;
        }

        public int Count(string chaves, entities.Romaneio filtro, entities.Romaneio filtroDe, entities.Romaneio filtroAte)
        {
            var count = _data.Count(chaves, filtro, filtroDe, filtroAte);
            return count;
        }


        /// <summary>
        /// Filial must be non-null, or reading Empresa throws. Null Itens or Posicoes pass as
        /// empty. A position with no SKU raises a plain Exception, while a SKU whose ID has zero
        /// matches in local SKU data raises a BusinessException.
        /// </summary>
        private entities.Romaneio ValidateIntegracao(entities.Romaneio item)
        {
            var data_sku = new data.SKU();

            if (item.Filial.Empresa == null)
                throw new Exception("Não foi possível determinar a filial para o romaneio '" + item.Codigo + "'.");

            foreach (var item_item in item.Itens ?? new List<entities.ItemRomaneio>())
            {
                foreach (var item_item_posicao in item_item.Posicoes ?? new List<entities.PosicaoRomaneio>())
                {
                    if (item_item_posicao.SKU == null)
                        throw new Exception(string.Format("Não foi possível determinar o SKU na origem para o item '{0}' do romaneio. Produto '{1}' e variante '{2}'.", item_item.Sequencial, item_item.Produto?.Codigo, item_item.Variante?.Codigo));

                    if (data_sku.Count(new entities.SKU { ID = item_item_posicao.SKU.ID }) == 0)
                        throw new BusinessException(string.Format("Não foi possível encontrar o SKU no destino para o ID = '{0}' e produto '{1}', variante '{2}' e posição '{3}'. Provavelmente ainda não foi sincronizado neste ciclo.", item_item_posicao.SKU.ID, item_item.Produto?.Codigo, item_item.Variante?.Codigo, item_item_posicao.SKU?.Posicao?.Codigo));
                }
            }

            return item;
        }

        /// <summary>
        /// The new header is not stored. Its empty Filial has no Empresa, so Prepare and
        /// PrepareRomaneio reject it until a company is set.
        /// </summary>
        public entities.Romaneio PrepareNew()
        {
            var romaneio = new entities.Romaneio
            {
                ID = Guid.NewGuid(),
                Ativo = true,
                Codigo = string.Empty,
                Nome = "Romaneio",
                Emissao = DateTime.Today,
                Status = entities.RomaneioStatus.PreNew,
                Quantidade = 0,
                Filial = new entities.Filial(),
                Itens = new List<entities.ItemRomaneio>()
            };
            return romaneio;
        }
        /// <summary>
        /// A Descricao of up to 250 characters passes and 251 fails. Tipo must have a value, and
        /// Empresa.ID must not come out null from ToNullIfEmpty. A blank Nome is replaced rather
        /// than rejected.
        /// </summary>
        public entities.Romaneio PrepareRomaneio(entities.Romaneio item)
        {
            if (item == null)
                throw new BusinessException("Romaneio está vazio ou nulo.");

            if (item.Descricao != null &&  item.Descricao.ToCharArray().Count() > 250)
                throw new BusinessException("Descrição com quantidade de superior a 250 caracteres.");

            if (!item.Tipo.HasValue)
                throw new BusinessException("Necessário definir o tipo movimentação do romaneio."); 

            if (item.Filial?.Empresa?.ID.ToNullIfEmpty() == null)
                throw new BusinessException("A empresa deve ser informada.");

            if (string.IsNullOrWhiteSpace(item.Nome))
                item.Nome = "Romaneio";

            return item;
        }

        /// <summary>
        /// Unlike PrepareRomaneio, this checks only the company and the name, not Descricao or
        /// Tipo.
        /// </summary>
        public entities.Romaneio Prepare(entities.Romaneio item)
        {
            if (item == null)
                throw new BusinessException("A Saida a ser preparada está vazio ou nulo.");

           
            if (item.Filial?.Empresa?.ID.ToNullIfEmpty() == null)
                throw new BusinessException("A empresa deve ser informada.");

            if (string.IsNullOrWhiteSpace(item.Nome))
                item.Nome = "Romaneio";

            return item;
        }

        /// <summary>
        /// Item quantities are summed with null as 0. Example: positions 2, null and 1 give 3, and
        /// an item with only 0 gets 0. When statusPreNew is false, zero items are removed, so the
        /// total here is 3. If no items remain, the method returns before setting
        /// romaneio.Quantidade, which keeps its earlier value.
        /// </summary>
        public entities.Romaneio Calculate(entities.Romaneio romaneio, bool statusPreNew)
        {
            if (romaneio == null)
                return romaneio;

            romaneio.Itens = romaneio.Itens ?? new List<entities.ItemRomaneio>();
            foreach (var item in romaneio.Itens)
            {
                item.Quantidade = (item.Posicoes ?? new List<entities.PosicaoRomaneio>()).Sum(a => a.Quantidade.GetValueOrDefault());
            }
            if (!statusPreNew)
                romaneio.Itens.RemoveAll(a=>a.Quantidade == 0);
            if (romaneio.Itens.Count == 0)
                return romaneio;
            romaneio.Quantidade = (romaneio.Itens?.Sum(a => a.Quantidade.GetValueOrDefault()));
            return romaneio;
        }

        public entities.Romaneio Save(entities.Romaneio item)
        {
            // Stock is adjusted only when the returned romaneio has Finish status.
            // ItemRomaneio.Save also reaches this method after an item quantity changes.
            item = _data.Save(item);

            if (item != null && item.Status == RomaneioStatus.Finish)
                _data.AdjustEstoque(item.ID);

            return item;
        }


        public entities.Romaneio SaveIntegracao(entities.Romaneio item)
        {
            // Validation runs before the save, so a failed check throws before anything is stored.
            // After a non-null save, stock is adjusted without checking Status.
            item = ValidateIntegracao(item);
            item = _data.Save(item);

            if (item != null)
                _data.AdjustEstoque(item.ID);

            return item;
        }

        public void Delete(Guid id)
        {
            // Only the ID goes to the data layer; this method does not delete items or positions
            // itself.
            _data.Delete(id);
        }

        #endregion

        /// <summary>
        /// Get reaches positions through this property's own PosicaoRomaneio child.
        /// </summary>
        public virtual ItemRomaneio ItemRomaneio { get; set; }

       
    }
}
