/*
 * Business access to supply orders; it also exposes item and check-item helpers built over the
 * same data-layer object. Most order reads and writes create a new data object stamped with
 * Credentials. The Generate methods instead act on the shared _data and then reload the order
 * through Get, which attaches its lines and check lines. PrepareNewByPlano builds an unsaved order
 * from a supply plan, deriving each line's quantity from stock levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class PedidoAbastecimento : Base
	{
		private ralmelio.data.PedidoAbastecimento _data;
		/// <summary>
		/// Reading returns the shared data object's value. Writing also stamps that object's
		/// ItemPedidoAbastecimento member, so item queries run with the same credentials.
		/// </summary>
		public override System.Guid Credentials
		{
			get { return this._data.Credentials; }
			set { 
				this._data.Credentials = value;
				this._data.ItemPedidoAbastecimento.Credentials = value;
			}
		}

		public PedidoAbastecimento(ralmelio.data.PedidoAbastecimento data)
		{
			this._data = data;
			// Both helpers receive this same _data instance rather than creating their own.
			this.ItemPedidoAbastecimento = new ItemPedidoAbastecimento(this._data);
			this.ItemConferenciaPedidoAbastecimento = new ItemConferenciaPedidoAbastecimento(this._data);
		}

		public PedidoAbastecimento() : this(new ralmelio.data.PedidoAbastecimento())
		{
		}

		public ralmelio.entities.PedidoAbastecimento Get(System.Guid id)
		{
			// Returns null when no order has this id, in which case the line lookups are skipped.
			var obj = new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.Get(id);

			if (obj != null)
			{
				// A stub holding only the ID serves as the parent-order filter for both line
				// queries.
				var venda = new ralmelio.entities.PedidoAbastecimento { ID = id };

				obj.Itens = this.ItemPedidoAbastecimento.GetAll(new ralmelio.entities.ItemPedidoAbastecimento { PedidoAbastecimento = venda });
				obj.ItensConferencia = this.ItemConferenciaPedidoAbastecimento.GetAll(new ralmelio.entities.ItemConferenciaPedidoAbastecimento { PedidoAbastecimento = venda });
			}

			return obj;
		}

        public ralmelio.entities.PedidoAbastecimento GenerateRomaneio(System.Guid id)
        {
            // Generation runs first and the order is reloaded afterwards, so the returned object
            // includes whatever lines the generation wrote.
            this._data.GenerateRomaneio(id);
            return this.Get(id);
        }

        public ralmelio.entities.PedidoAbastecimento GenerateRomaneioConferencia(System.Guid id)
		{
            this._data.GenerateRomaneioConferencia(id);
            return this.Get(id);
        }
        
        public ralmelio.entities.PedidoAbastecimento GenerateConferencia(System.Guid id)
        {
            this._data.GenerateConferencia(id);
            return this.Get(id);
        }


        public List<ralmelio.entities.PedidoAbastecimento> GetAll()
		{
			return new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.GetAll();
		}

		public List<ralmelio.entities.PedidoAbastecimento> GetAll(string sortExpression, int skip, int take)
		{
			return new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.GetAll(sortExpression, skip, take);
		}

		public int Count()
		{
			return new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.Count();
		}
        
        public ralmelio.entities.PedidoAbastecimento PrepareNewByPlano(ralmelio.entities.PlanoAbastecimento planoAbastecimento, ralmelio.entities.Filial filialOrigem, ralmelio.entities.Filial filial)
        {
            var obj = new ralmelio.entities.PedidoAbastecimento();
            if(planoAbastecimento != null)
            {
                // The plan is reloaded for the origin branch; from the passed object, only ID and
                // the FiltroPlano choice are used.
                var planoC = new PlanoAbastecimento { Credentials = this.Credentials }.Get(planoAbastecimento.ID, filialOrigem);
                if(planoC != null)
                {
                    obj.PlanoAbastecimento = new ralmelio.entities.PlanoAbastecimento();
                    obj.PlanoAbastecimento.ID = planoC.ID;
                    var itens = new List<ralmelio.entities.ItemPlanoAbastecimento>();
                    if(planoAbastecimento.FiltroPlano == ralmelio.entities.FiltrosQtdes.Todos)
                        itens = planoC.Itens;
                    if(planoAbastecimento.FiltroPlano == ralmelio.entities.FiltrosQtdes.CriticoAbaixo)
                        itens = planoC.Itens.Where(a => a.SaldoLoja < a.EstoqueIdeal).ToList();
                    if (planoAbastecimento.FiltroPlano == ralmelio.entities.FiltrosQtdes.CriticoMeio)
                        itens = planoC.Itens.Where(a => a.SaldoLoja < a.EstoqueCritico).ToList();
                    
                    obj.Itens = new List<ralmelio.entities.ItemPedidoAbastecimento>();
                    foreach(var i in itens)
                    {
                        // A negative store balance is clamped to 0 on the plan line itself, before
                        // it is copied.
                        if(i.SaldoLoja < 0) i.SaldoLoja = 0;
                        // The quantity tops the store up to the ideal. With ideal 10: balance 4
                        // orders 6, balance -3 (clamped to 0) orders 10, and balance 12 orders 0.
                        obj.Itens.Add(new ralmelio.entities.ItemPedidoAbastecimento {
                            ID = Guid.NewGuid(),
                            EstoqueCritico = i.EstoqueCritico,
                            EstoqueIdeal = i.EstoqueIdeal,
                            SaldoLoja =  i.SaldoLoja,
                            SaldoOrigem = i.SaldoOrigem,
                            Qtty = i.EstoqueIdeal > i.SaldoLoja ? i.EstoqueIdeal - i.SaldoLoja : 0,
                            Produto = i.Produto,
                            Ativo = true
                        });
                    }
                }
            }
            // These fields are set whether or not a plan was found. TotalQtty stays 0 even when
            // lines carry quantities, and without a plan Itens is left as the entity creates it.
            obj.Filial = filial;
            obj.FilialOrigem = filialOrigem;
            obj.ID = Guid.NewGuid();
            obj.Ativo = true;
            obj.Status = ralmelio.entities.StatusPedidoAbastecimento.Aberto;
            obj.TotalQtty = 0;
            return obj;
        }

        public List<ralmelio.entities.PedidoAbastecimento> GetAll(string chaves, ralmelio.entities.PedidoAbastecimento filtro, ralmelio.entities.PedidoAbastecimento filtroDe, ralmelio.entities.PedidoAbastecimento filtroAte)
		{
			return new ralmelio.data.PedidoAbastecimento{ Credentials = this.Credentials }.GetAll(chaves, filtro, filtroDe,  filtroAte);
        }
        
        public List<ralmelio.entities.Produto> GetAllProdutos(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Filial filialOrigem, ralmelio.entities.Filial filial, ralmelio.entities.PlanoAbastecimento planoAbastecimento)
        {
            return new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.GetAllProdutos(chaves, filtro, filialOrigem, filial, planoAbastecimento);
        }


        public List<ralmelio.entities.PedidoAbastecimento> GetAll(string chaves, ralmelio.entities.PedidoAbastecimento filtro, ralmelio.entities.PedidoAbastecimento filtroDe, ralmelio.entities.PedidoAbastecimento filtroAte, string sortExpression, int skip, int take)
		{
			return new ralmelio.data.PedidoAbastecimento{ Credentials = this.Credentials }.GetAll(chaves, filtro, filtroDe,  filtroAte, sortExpression, skip, take);
        }
        
        
        public int Count(string chaves, ralmelio.entities.PedidoAbastecimento filtro, ralmelio.entities.PedidoAbastecimento filtroDe, ralmelio.entities.PedidoAbastecimento filtroAte)
		{
			return new ralmelio.data.PedidoAbastecimento{ Credentials = this.Credentials }.Count(chaves, filtro, filtroDe,  filtroAte);
        }
        
        
		public ralmelio.entities.PedidoAbastecimento Save(ralmelio.entities.PedidoAbastecimento item)
		{
			// The saved result replaces item, and its ID is used to reload the order's lines;
			// check lines are not reloaded here.
			item = new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.Save(item);

			var venda = new ralmelio.entities.PedidoAbastecimento { ID = item.ID };

			item.Itens = this.ItemPedidoAbastecimento.GetAll(new ralmelio.entities.ItemPedidoAbastecimento { PedidoAbastecimento = venda });

			return item;
        }
		public ralmelio.entities.PedidoAbastecimento SaveByExternalKey(ralmelio.entities.PedidoAbastecimento item)
		{
			// Unlike Save, this returns the data layer's result without reloading its lines.
			item = new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.SaveByExternalKey(item);
			return item;
        }
        public void Delete(System.Guid id)
		{
			new ralmelio.data.PedidoAbastecimento { Credentials = this.Credentials }.Delete(id);
		}

		public ItemPedidoAbastecimento ItemPedidoAbastecimento { get; set; }
		public ItemConferenciaPedidoAbastecimento ItemConferenciaPedidoAbastecimento { get; set; }
	}
}
