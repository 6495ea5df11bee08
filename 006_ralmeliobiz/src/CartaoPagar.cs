/*
 * Business layer for card payables, organised in three levels: the card, its instalments and the
 * settlements of those instalments. CartaoPagar builds ParcelaCartaoPagar, which builds
 * LiquidacaoCartaoPagar, and all three share one data.CartaoPagar object. They reach the nested
 * levels through its ParcelaCartaoPagar and ParcelaCartaoPagar.LiquidacaoCartaoPagar members.
 * Credentials are shared too: setting them on any wrapper goes through SetCredentials and updates
 * all three data levels. Most methods forward filters, ranges and paging unchanged, and the added
 * logic lies in loading a card's instalments, the re-read after saving a card, and the instalment
 * totals.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz {
    public class CartaoPagar : Base {

        #region Constructors
        /// <summary>
        /// Shared with the ParcelaCartaoPagar and LiquidacaoCartaoPagar wrappers created in the
        /// constructor, so all three act on one data object.
        /// </summary>
        private data.CartaoPagar _data;
        /// <summary>
        /// The getter reads only the top-level data object, while the setter writes the value down
        /// to the nested instalment and settlement data objects as well.
        /// </summary>
        public override Guid Credentials {
            get {
                return _data.Credentials;
            }
            set {
                SetCredentials(_data, value);
            }
        }

        /// <summary>
        /// Keeps the three data levels on the same credentials. Without the two nested assignments,
        /// instalment and settlement queries would run with whatever credentials those objects held
        /// before.
        /// </summary>
        internal static void SetCredentials(data.CartaoPagar data, Guid value) {
            data.Credentials = value;
            data.ParcelaCartaoPagar.Credentials = value;
            data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Credentials = value;
        }

        public CartaoPagar(data.CartaoPagar data) {
            _data = data;
            // Passing _data rather than a new object is what makes the card, instalment and
            // settlement wrappers share state.
            ParcelaCartaoPagar = new ParcelaCartaoPagar(_data);
        }

        /// <summary>
        /// Creates a fresh data object per instance, so wrappers built this way share nothing with
        /// other instances.
        /// </summary>
        public CartaoPagar() : this(new data.CartaoPagar()) { }

        #endregion

        #region Reader Methods

        public entities.CartaoPagar Get(Guid id) {

            entities.CartaoPagar _cartao_pagar = _data.Get(id);

            // A missing card returns null without querying any instalments.
            if (_cartao_pagar != null) {
                // The filter entity carries only the card ID, which narrows the instalment query
                // to this card; chaves is passed as null.
                entities.ParcelaCartaoPagar _parcela_cartao_pagar_filtro = new entities.ParcelaCartaoPagar() { Cartao = new entities.CartaoPagar() { ID = _cartao_pagar.ID } };
                _cartao_pagar.Parcelas = _data.ParcelaCartaoPagar.GetAll(null, _parcela_cartao_pagar_filtro);
            }

            return _cartao_pagar;
        }

        #region Fill List Methods

        /// <summary>
        /// chaves and filtro are passed unchanged, and their meaning belongs to the data layer. The
        /// overloads below add paging (sortExpression, skip, take) and from/to range entities
        /// (filtroDe, filtroAte).
        /// </summary>
        public List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro) {

            List<entities.CartaoPagar> _list = _data.GetAll(chaves, filtro);

            return _list;
        }

        public List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, string sortExpression, int skip, int take) {

            List<entities.CartaoPagar> _list = _data.GetAll(chaves, filtro, sortExpression, skip, take);

            return _list;
        }

        public int Count(string chaves, entities.CartaoPagar filtro) {

            int _count = _data.Count(chaves, filtro);

            return _count;
        }

        //Filtro Range
        public List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte) {

            List<entities.CartaoPagar> _list = _data.GetAll(chaves, filtro, filtroDe, filtroAte);

            return _list;
        }

        public List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte, string sortExpression, int skip, int take) {

            List<entities.CartaoPagar> _list = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return _list;
        }

        public int Count(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte) {

            int _count = _data.Count(chaves, filtro, filtroDe, filtroAte);

            return _count;
        }
        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Builds an unsaved card with a new ID, empty text fields and Ativo set to true.
        /// </summary>
        public entities.CartaoPagar PrepareNew() {
            entities.CartaoPagar _item = new entities.CartaoPagar() {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Nome = String.Empty,
                Descricao = String.Empty,
                Ativo = true
            };

            return _item;
        }

        /// <summary>
        /// Replaces only null with a new blank card; a non-null item is returned untouched and is
        /// not validated.
        /// </summary>
        public entities.CartaoPagar Prepare(entities.CartaoPagar item) {
            if (item == null)
                return PrepareNew();
            else
                return item;
        }

        /// <summary>
        /// Passing null saves the blank active card produced by PrepareNew.
        /// </summary>
        public entities.CartaoPagar Save(entities.CartaoPagar item) {
            item = Prepare(item);

            item = _data.Save(item);

            // Re-reads by ID so the returned card reflects what was stored and carries its
            // Parcelas list, which Get loads separately.
            item = Get(item.ID);

            return item;
        }

        public void Delete(Guid id) {
            _data.Delete(id);
        }
        #endregion

        /// <summary>
        /// Instalment wrapper created in the constructor over the same data object; the property
        /// has a public setter.
        /// </summary>
        public ParcelaCartaoPagar ParcelaCartaoPagar { get; set; }

    }
    
    public class ParcelaCartaoPagar : Base {

        #region Constructors
        /// <summary>
        /// Holds the same data.CartaoPagar type as the card wrapper, and every instalment call goes
        /// through its ParcelaCartaoPagar member.
        /// </summary>
        private data.CartaoPagar _data;
        public override Guid Credentials {
            get {
                return _data.Credentials;
            }
            set {
                // Delegates to CartaoPagar.SetCredentials so the card and settlement levels stay
                // in step with this one.
                CartaoPagar.SetCredentials(_data, value);
            }
        }

        public ParcelaCartaoPagar(data.CartaoPagar data) {
            _data = data;
            // Settlement wrapper over the same data object, so it shares the credentials as well.
            LiquidacaoCartaoPagar = new LiquidacaoCartaoPagar(_data);
        }

        public ParcelaCartaoPagar() : this(new data.CartaoPagar()) { }

        #endregion

        #region Reader Methods

        public entities.ParcelaCartaoPagar Get(Guid id) {

            entities.ParcelaCartaoPagar _item = _data.ParcelaCartaoPagar.Get(id);
            
            return _item;
        }

        #region Fill List Methods

        public List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro) {

            List<entities.ParcelaCartaoPagar> _list = _data.ParcelaCartaoPagar.GetAll(chaves, filtro);

            return _list;
        }

        public List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, string sortExpression, int skip, int take) {

            List<entities.ParcelaCartaoPagar> _list = _data.ParcelaCartaoPagar.GetAll(chaves, filtro, sortExpression, skip, take);

            return _list;
        }

        public int Count(string chaves, entities.ParcelaCartaoPagar filtro) {

            int _count = _data.ParcelaCartaoPagar.Count(chaves, filtro);

            return _count;
        }

        /// <summary>
        /// Gives the same totals as the range overload, with both range bounds passed as null.
        /// </summary>
        public Dictionary<string, object> Totalize(string chaves, entities.ParcelaCartaoPagar filtro) {
            var _total = Totalize(chaves, filtro, null, null);

            return _total;
        }

        //Filtro Range
        public List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte) {

            List<entities.ParcelaCartaoPagar> _list = _data.ParcelaCartaoPagar.GetAll(chaves, filtro, filtroDe, filtroAte);

            return _list;
        }

        public List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte, string sortExpression, int skip, int take) {

            List<entities.ParcelaCartaoPagar> _list = _data.ParcelaCartaoPagar.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return _list;
        }

        public int Count(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte) {

            int _count = _data.ParcelaCartaoPagar.Count(chaves, filtro, filtroDe, filtroAte);

            return _count;
        }

        /// <summary>
        /// Aggregates the matching instalments into one row of four sums: original, open, settled
        /// and deducted amounts. Each expression is written in the form alias = sum(column).
        /// </summary>
        public Dictionary<string, object> Totalize(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte) {
            var _expressoes = new[] {
                "ValorOriginal = sum(ValorOriginal)",
                "ValorEmAberto = sum(ValorEmAberto)",
                "ValorLiquidado = sum(ValorLiquidado)",
                "ValorAbatido = sum(ValorAbatido)"
            };

            // With no grouping and no ordering, GroupAll is asked for a single aggregate over all
            // matching instalments.
            var _agrupamentos = (string[])null;
            
            var _ordem = (string[])null;

            var _groupAll = _data.ParcelaCartaoPagar.GroupAll(chaves, filtro, filtroDe, filtroAte, _expressoes, _agrupamentos, _ordem);

            // FirstOrDefault returns that single row, or null if GroupAll yields no rows.
            var _total = _groupAll.FirstOrDefault();

            return _total;
        }

        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Builds an unsaved instalment with a new ID, linked to the given card; nothing is
        /// persisted until Save.
        /// </summary>
        public entities.ParcelaCartaoPagar PrepareNew(entities.CartaoPagar cartao) {
            entities.ParcelaCartaoPagar _item = new entities.ParcelaCartaoPagar() {
                ID = Guid.NewGuid(),
                Cartao = cartao
            };

            return _item;
        }

        /// <summary>
        /// Pass-through: unlike the card version, a null instalment comes back as null rather than
        /// being replaced.
        /// </summary>
        public entities.ParcelaCartaoPagar Prepare(entities.ParcelaCartaoPagar item) {
            return item;
        }

        /// <summary>
        /// There is no Prepare, validation or re-read here, so the data layer's return value is
        /// passed back as is.
        /// </summary>
        public entities.ParcelaCartaoPagar Save(entities.ParcelaCartaoPagar item) {
            item = _data.ParcelaCartaoPagar.Save(item);

            return item;
        }

        public void Delete(Guid id) {
            _data.ParcelaCartaoPagar.Delete(id);
        }
        #endregion

        public LiquidacaoCartaoPagar LiquidacaoCartaoPagar { get; set; }
    }
    
    public class LiquidacaoCartaoPagar : Base {

        #region Constructors
        private data.CartaoPagar _data;
        public override Guid Credentials {
            get {
                return _data.Credentials;
            }
            set {
                CartaoPagar.SetCredentials(_data, value);
            }
        }

        /// <summary>
        /// Built by ParcelaCartaoPagar with the shared data object, and every call goes through
        /// _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.
        /// </summary>
        public LiquidacaoCartaoPagar(data.CartaoPagar data) {
            _data = data;
        }

        public LiquidacaoCartaoPagar() : this(new data.CartaoPagar()) { }

        #endregion

        #region Reader Methods

        public entities.LiquidacaoCartaoPagar Get(Guid id) {

            entities.LiquidacaoCartaoPagar _item = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Get(id);
            
            return _item;
        }

        #region Fill List Methods

        /// <summary>
        /// Unlike the card and instalment queries, these take no chaves argument; filtro, the
        /// optional range entities and paging are forwarded unchanged.
        /// </summary>
        public List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro) {

            List<entities.LiquidacaoCartaoPagar> _list = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtro);

            return _list;
        }

        public List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, string sortExpression, int skip, int take) {

            List<entities.LiquidacaoCartaoPagar> _list = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtro, sortExpression, skip, take);

            return _list;
        }

        public int Count(entities.LiquidacaoCartaoPagar filtro) {

            int _count = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Count(filtro);

            return _count;
        }

        //Filtro Range
        public List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte) {

            List<entities.LiquidacaoCartaoPagar> _list = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtro, filtroDe, filtroAte);

            return _list;
        }

        public List<entities.LiquidacaoCartaoPagar> GetAll(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte, string sortExpression, int skip, int take) {

            List<entities.LiquidacaoCartaoPagar> _list = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return _list;
        }

        public int Count(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte) {

            int _count = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Count(filtro, filtroDe, filtroAte);

            return _count;
        }
        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Builds an unsaved settlement with a new ID, linked to the given instalment.
        /// </summary>
        public entities.LiquidacaoCartaoPagar PrepareNew(entities.ParcelaCartaoPagar parcela) {
            entities.LiquidacaoCartaoPagar _item = new entities.LiquidacaoCartaoPagar() {
                ID = Guid.NewGuid(),
                Parcela = parcela
            };

            return _item;
        }

        public entities.LiquidacaoCartaoPagar Prepare(entities.LiquidacaoCartaoPagar item) {
            return item;
        }

        /// <summary>
        /// Saved directly with no preparation or validation, and the data layer's result is
        /// returned without a re-read.
        /// </summary>
        public entities.LiquidacaoCartaoPagar Save(entities.LiquidacaoCartaoPagar item) {
            item = _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Save(item);

            return item;
        }

        /// <summary>
        /// Deletes through the nested data object, and nothing here checks the settlement's
        /// instalment.
        /// </summary>
        public void Delete(Guid id) {
            _data.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Delete(id);
        }
        #endregion

    }
}
