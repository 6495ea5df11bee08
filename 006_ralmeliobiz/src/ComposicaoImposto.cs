/*
 * Manages tax compositions: each is a header entity (entities.ComposticaoImposto) with a list of
 * ItemComposicaoImposto lines, stored through data.ComposicaoImposto. Get loads the header and
 * then fills its lines with a second query. PrepareNew and PrepareNewItemImposto build unsaved
 * objects for an editor to fill in. Save always runs Prepare first, and Prepare throws
 * BusinessException on missing header or line data.
 */
using System;
using System.Collections.Generic;

using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class ComposicaoImposto : Base
    {
        /// <summary>
        /// Loads in two steps: the header, then its lines, found through a filter whose
        /// ComposicaoImposto holds only the header ID. If the header is not found, null is returned
        /// and no line query runs.
        /// </summary>
        public entities.ComposticaoImposto Get(Guid id)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };

            var item = dao.Get(id);

            if (item != null) 
                item.Itens = dao.GetAllItemComposicaoImposto(new entities.ItemComposicaoImposto()
                {
                    ComposicaoImposto = new entities.ComposticaoImposto() { ID = item.ID }
                });

            return item;
        }

        /// <summary>
        /// The filter has its own ID set to id, so id is matched against line IDs, not against a
        /// composition ID as in Get.
        /// </summary>
        public List<entities.ItemComposicaoImposto> GetItemComposicaoImposto(Guid id)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };

            return dao.GetAllItemComposicaoImposto(new entities.ItemComposicaoImposto() { ID = id });
        }

        /// <summary>
        /// Appends one blank line (rate 0, base reduction 0, no tax) for the user to fill in,
        /// creating the list on first use. Prepare rejects this line on save until Imposto is set.
        /// </summary>
        public entities.ComposticaoImposto PrepareNewItemImposto(entities.ComposticaoImposto item) {

            if (item.Itens == null) item.Itens = new List<entities.ItemComposicaoImposto>();

            item.Itens.Add(new entities.ItemComposicaoImposto() { 
                 Deleted = false,
                 Aliquota = 0,
                 PercentualReducaoBase = 0,
                 Imposto = null
            });

            return item;
        }

        /// <summary>
        /// Builds an unsaved composition with a new GUID, an empty code and a default name, marked
        /// active. CriadoPor is the user that Usuario.Get resolves from the current Credentials.
        /// </summary>
        public entities.ComposticaoImposto PrepareNew()
        {
            var biz = new Usuario();
            var usuario = biz.Get(this.Credentials);

            var item = new entities.ComposticaoImposto()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = "Composição Imposto",
                Ativo = true,
                CriadoPor = usuario,
                Itens = new List<entities.ItemComposicaoImposto>()
            };

            return item;
        }

        public List<entities.ComposticaoImposto> GetAll()
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.GetAll();
        }

        public List<entities.ComposticaoImposto> GetAll(string sortExpression, int skip, int take)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.GetAll(sortExpression, skip, take);
        }

        public int Count()
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.Count();
        }

        public List<entities.ComposticaoImposto> GetAll(string chave, entities.ComposticaoImposto filtro)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.GetAll(chave, filtro);
        }

        public List<entities.ComposticaoImposto> GetAll(string chave, entities.ComposticaoImposto filtro, string sortExpression, int skip, int take)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.GetAll(chave, filtro, sortExpression, skip, take);
        }

        public int Count(string chave, entities.ComposticaoImposto filtro)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            return dao.Count(chave, filtro);
        }


        /// <summary>
        /// Validates the entity and trims its lines in place, then returns the same instance.
        /// </summary>
        public entities.ComposticaoImposto Prepare(entities.ComposticaoImposto item)
        {
            if (item == null) throw new BusinessException("Nenhum produto foi informado."); 
            
            if ((item.Criterios == null) || (item.Criterios.NaturezaOperacao?.ID == null))
                throw new BusinessException("Natureza Operação é obrigatório.");

            var itemComposicaoImpostoDao = new data.ItemComposicaoImposto()
            {
                Credentials = Credentials
            };

            if (item.Itens != null) {
                // Lines with no ID by ToNullIfEmpty that are marked Deleted are dropped here,
                // before validation. Deleted lines that do have an ID stay in the list and go on
                // to the data layer.
                item.Itens.RemoveAll(obj => (obj.ID.ToNullIfEmpty() == null) && obj.Deleted);

                // The first incomplete line stops the whole save. Each remaining line needs a tax
                // with an ID, a base reduction and a rate. Only null is rejected, so a value of 0
                // passes.
                foreach (var itemComposicaoImposto in item.Itens)
                {
                   if ((itemComposicaoImposto.Imposto == null) || (itemComposicaoImposto.Imposto.ID.ToNullIfEmpty() == null)) throw new BusinessException("Todos itens adicionado deve conter o imposto.");
                   if (itemComposicaoImposto.PercentualReducaoBase == null) throw new BusinessException("Todos itens adicionado deve conter o percentual de reduçao base .");
                   if (itemComposicaoImposto.Aliquota == null) throw new BusinessException("Todos itens adicionado deve conter a aliquota.");
                }
            }

            return item;
        }

        /// <summary>
        /// Prepare runs first, so an invalid composition throws before anything is written.
        /// </summary>
        public entities.ComposticaoImposto Save(entities.ComposticaoImposto item)
        {

            item = this.Prepare(item);
            
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };

            item = dao.Save(item);
            
            return item;
        }

        public void Delete(Guid id)
        {
            var dao = new data.ComposicaoImposto() { Credentials = Credentials };
            dao.Delete(id);
        }
    }
}
