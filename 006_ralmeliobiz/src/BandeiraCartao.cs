/*
 * Business layer for card brands (BandeiraCartao) and their installment options
 * (ParcelamentoBandeiraCartao). Both classes can run on one data-layer BandeiraCartao, and the
 * brand class hands its own instance to the installment class it creates. The brand class
 * validates required fields before saving and attaches the installment list when a single brand is
 * read. The installment class works through the data object's ParcelamentoBandeiraCartao member.
 * In both classes the short list, count and group overloads pass null for filtroDe, filtroAte and
 * filtroEm and delegate to the full versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class BandeiraCartao : Base
    {
        #region Properties

        private ralmelio.data.BandeiraCartao _data;
        /// <summary>
        /// Setting credentials writes them both to the data object and to its nested installment
        /// data, so queries on the brand and on its installments run under the same credentials.
        /// </summary>
        public override Guid Credentials
        {
            get { return _data.Credentials; }
            set
            {
                _data.Credentials = value;
                _data.ParcelamentoBandeiraCartao.Credentials = value;
            }
        }

        /// <summary>
        /// The installment business object is given the same data instance, so it shares this
        /// object's credentials and connection state.
        /// </summary>
        public BandeiraCartao(ralmelio.data.BandeiraCartao data)
        {
            _data = data;
            ParcelamentoBandeiraCartao = new ParcelamentoBandeiraCartao(_data);
        }

        public BandeiraCartao()
            : this(new ralmelio.data.BandeiraCartao())
        {
        }
        #endregion

        #region Select

        /// <summary>
        /// Returns null when the brand is not found, and then no installment lookup is made.
        /// Otherwise Parcelamento is filled by filtering installments on the brand's ID alone.
        /// </summary>
        public ralmelio.entities.BandeiraCartao Get(Guid id)
        {
            var retorno = _data.Get(id);
            if (retorno != null)
                retorno.Parcelamento = ParcelamentoBandeiraCartao.GetAll(new ralmelio.entities.ParcelamentoBandeiraCartao { BandeiraCartao = new ralmelio.entities.BandeiraCartao { ID = retorno.ID } });

            return retorno;
        }

        public List<ralmelio.entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm)
        {
            return _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// The literal "ModificadoEm desc" goes through ToDefault with the caller's sortExpression.
        /// The data layer receives that result together with skip and take.
        /// </summary>
        public List<entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm, string sortExpression, int skip, int take)
        {
            return _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public int Count(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm)
        {
            return _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// The three range and set filters are passed as null, so only chaves and filtro narrow the
        /// result.
        /// </summary>
        public List<ralmelio.entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro)
        {
            return GetAll(chaves, filtro, null, null, null);
        }

        public List<entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.BandeiraCartao filtro)
        {
            return Count(chaves, filtro, null, null, null);
        }
        #endregion

        #region Save


        /// <summary>
        /// Checks the required fields in order: Nome, CodigoAfiliacao, PercentualTaxa,
        /// TipoOperacao. It throws BusinessException at the first one that is missing, and
        /// whitespace-only text counts as missing. It does not change the item.
        /// </summary>
        public entities.BandeiraCartao Prepare(entities.BandeiraCartao item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome)) throw new System.BusinessException("O nome da bandeira de cartão " + " deve ser preenchido.");
            if (string.IsNullOrWhiteSpace(item.CodigoAfiliacao)) throw new System.BusinessException("O codigo de afiliação da bandeira de cartão " + " deve ser preenchido.");
            if (item.PercentualTaxa == null) throw new System.BusinessException("A taxa de administração " + " da bandeira de cartão " + " deve ser preenchido.");
            if (item.TipoOperacao == null) throw new System.BusinessException("O tipo de operação da bandeira de cartão " + " deve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Validation runs before persistence, so an invalid brand never reaches the data layer.
        /// The returned item is the one the data layer gives back.
        /// </summary>
        public entities.BandeiraCartao Save(ralmelio.entities.BandeiraCartao item)
        {
            item = Prepare(item);

            item = _data.Save(item);

            return item;
        }
        #endregion

        #region Delete

        /// <summary>
        /// Only the brand's delete is called here; installment rows are not touched by this method.
        /// </summary>
        public void Delete(Guid id)
        {
            _data.Delete(id);
        }
        #endregion

        #region GroupBy
        /// <summary>
        /// Grouping expressions, group keys, ordering and the contendo terms go through unchanged.
        /// Each result row comes back as a dictionary of column name to value.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem, contendo);
        }

        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.BandeiraCartao filtro, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return GroupAll(chaves, filtro, null, null, null, expressoes, agrupamentos, ordem, contendo);
        }
        #endregion

        /// <summary>
        /// Opções de Parcelamento
        /// </summary>
        public ralmelio.biz.ParcelamentoBandeiraCartao ParcelamentoBandeiraCartao { get; set; }
    }

    /// <summary>
    /// Installment options for card brands. Every call is forwarded to the
    /// ParcelamentoBandeiraCartao member of a data-layer BandeiraCartao.
    /// </summary>
    public class ParcelamentoBandeiraCartao : Base
    {
        /// <summary>
        /// When built by the brand business object this is the brand's own data instance. The
        /// parameterless constructor creates a separate one.
        /// </summary>
        private ralmelio.data.BandeiraCartao _data;

        public ParcelamentoBandeiraCartao(ralmelio.data.BandeiraCartao data)
        {
            _data = data;
        }

        public ParcelamentoBandeiraCartao()
            : this(new ralmelio.data.BandeiraCartao())
        {
        }

        #region Select

        public List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm)
        {
            return _data.ParcelamentoBandeiraCartao.GetAll(filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// Unlike the brand listing, sortExpression is passed through with no default ordering.
        /// </summary>
        public List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm, string sortExpression, int skip, int take)
        {
            return _data.ParcelamentoBandeiraCartao.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
        }

        public int Count(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm)
        {
            return _data.ParcelamentoBandeiraCartao.Count(filtro, filtroDe, filtroAte, filtroEm);
        }

        public List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro)
        {
            return GetAll(filtro, null, null, null);
        }

        public List<ralmelio.entities.ParcelamentoBandeiraCartao> GetAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(ralmelio.entities.ParcelamentoBandeiraCartao filtro)
        {
            return Count(filtro, null, null, null);
        }

        #endregion

        #region Save
        /// <summary>
        /// Works in memory only and saves nothing. It creates Parcelamento if it is null and
        /// appends a single-installment option with a new ID, ValorMinimoParcela 1 and no
        /// PercentualTaxa. The option points to a copy of the brand holding only ID, Codigo and
        /// Nome. Each call appends another entry.
        /// </summary>
        public ralmelio.entities.BandeiraCartao PrepareNew(entities.BandeiraCartao item)
        {
            var num = 1;

            item.Parcelamento = item.Parcelamento ?? new List<entities.ParcelamentoBandeiraCartao>();
            item.Parcelamento.Add(new entities.ParcelamentoBandeiraCartao { ID = Guid.NewGuid(), BandeiraCartao = new entities.BandeiraCartao { ID = item.ID, Codigo = item.Codigo, Nome = item.Nome }, NumeroParcelas = 1, ValorMinimoParcela = num, PercentualTaxa = null });

            return item;
        }
        /// <summary>
        /// Returns the installment as given back by the data layer.
        /// </summary>
        public ralmelio.entities.ParcelamentoBandeiraCartao Save(ralmelio.entities.ParcelamentoBandeiraCartao item)
        {
            item = _data.ParcelamentoBandeiraCartao.Save(item);

            return item;
        }


        #endregion

        #region Delete

        /// <summary>
        /// Deletes one installment option by its own ID, not by brand.
        /// </summary>
        public void Delete(Guid id)
        {
            _data.ParcelamentoBandeiraCartao.Delete(id);
        }
        #endregion

        #region GroupBy
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, ralmelio.entities.ParcelamentoBandeiraCartao filtroDe, ralmelio.entities.ParcelamentoBandeiraCartao filtroAte, List<ralmelio.entities.ParcelamentoBandeiraCartao> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return _data.ParcelamentoBandeiraCartao.GroupAll(filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem, contendo);
        }

        /// <summary>
        /// Passes null for filtroDe, filtroAte and filtroEm.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.ParcelamentoBandeiraCartao filtro, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return GroupAll(filtro, null, null, null, expressoes, agrupamentos, ordem, contendo);
        }
        #endregion
    }
}
