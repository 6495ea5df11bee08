using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for inventory positions: reads from the CPosicaoInventario view and writes to
    /// the InventorySKU table.
    /// </summary>
    public class PosicaoInventario : Base<ralmelio.entities.PosicaoInventario>
	{
        public PosicaoInventario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("InventorySKU", commandBuilder, syncTaskProvider)
        {
        }

        public PosicaoInventario() : base("InventorySKU")
        {
        }

        protected override string GetQuery()
        {
            string sql = @"
                select a.*
                    from [CPosicaoInventario] a 
                ";
            return sql;
        }

		protected override List<ralmelio.entities.PosicaoInventario> ConvertData(List<Dictionary<string, object>> data)
		{
			// Column names are dotted paths into the view, so each nested object is filled from
			// the matching prefix; missing integer values fall back to 0.
			var result = data.Select(item => new ralmelio.entities.PosicaoInventario
			{
				ID = item.GetValue("ID").ToGuid(),
				CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
				ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
				
				ItemInventario = new ralmelio.entities.ItemInventario()
				{
					ID = item.GetValue("ItemInventario.ID").ToGuid(),

                    Inventario = new ralmelio.entities.Inventario()
                    {
                        ID = item.GetValue("ItemInventario.Inventario.ID").ToGuid(),
                        Codigo = item.GetValue("ItemInventario.Inventario.Codigo").ToString(),
                        Nome = item.GetValue("ItemInventario.Inventario.Nome").ToString(),
                        Emissao = item.GetValue("ItemInventario.Inventario.Emissao").ToDateTime(),

                        Filial = new ralmelio.entities.Filial()
                        {
                            Empresa = new ralmelio.entities.Empresa()
                            {
                                ID = item.GetValue("ItemInventario.Inventario.Filial.Empresa.ID").ToGuid(),
                            }
                        }
                    },                   

					Sequencia = item.GetValue("ItemInventario.Sequencia").ToInt32(0),                

					Produto = new ralmelio.entities.Produto()
					{
						ID = item.GetValue("ItemInventario.Produto.ID").ToGuid(),
						Codigo = item.GetValue("ItemInventario.Produto.Codigo").ToString(),
						Nome = item.GetValue("ItemInventario.Produto.Nome").ToString()
					},
				},
				
				SKU = new ralmelio.entities.SKU()
				{
					ID = item.GetValue("SKU.ID").ToGuid(),

					Posicao = new ralmelio.entities.Posicao()
					{
						ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
						Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
						Nome = item.GetValue("SKU.Posicao.Nome").ToString(),
						Ativa = item.GetValue("SKU.Posicao.Ativo").ToBoolean(),
					},
				},

				Quantidade = item.GetValue("Quantidade").ToInt32(0),

				CodigoBarra = item.GetValue("CodigoBarra").ToString()
				
			}).ToList();
			
			return result;
		}

		/// <summary>
		/// Builds the filter SQL. Each condition is prefixed with " and ", so Substring(5) drops
		/// the first one; with no conditions the bare view query is returned unchanged.
		/// </summary>
		public string QueryAll(ralmelio.entities.PosicaoInventario filtro)
        {
            string sql = GetQuery();
            string where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty) where += string.Format(" and [ID] = '{0}'", filtro.ID);

                // An empty Guid counts as "no filter", so an item with a default ID adds no
                // condition.
                if (filtro?.ItemInventario?.ID != null &&
                    filtro?.ItemInventario?.ID != Guid.Empty)
                {
                    where += string.Format(" and [ItemInventario.ID] = '{0}'", filtro?.ItemInventario.ID);
                }

                // When SKU is null the second check is null != Guid.Empty, which is true, but the
                // first check already short-circuits.
                if (filtro?.SKU != null &&
                    filtro?.SKU?.ID != Guid.Empty)
                {
                    where += string.Format(" and [SKU.ID] = '{0}'", filtro?.SKU?.ID);
                }
            }

            if(!string.IsNullOrWhiteSpace(where))
                sql = "select * from (" + sql + ") sw where " + where.Substring(5);

            return sql;
        }

		public virtual List<ralmelio.entities.PosicaoInventario> GetAll(ralmelio.entities.PosicaoInventario filtro)
		{
            var sql = QueryAll(filtro);

            var data = Command.ExecuteReader(sql);
            var entities = ConvertData(data);

            // Results are sorted in memory by position code because this overload passes no sort
            // expression to the reader.
            return entities.OrderBy(a => a.SKU.Posicao.Codigo).ToList();
		}

		public virtual List<ralmelio.entities.PosicaoInventario> GetAll(ralmelio.entities.PosicaoInventario filtro, string sortExpression, int skip, int take)
		{
			var sql = QueryAll(filtro);

            var data = Command.ExecuteReader(sql, sortExpression, skip, take);
            var entities = ConvertData(data);

            return entities;
		}

        /// <summary>
        /// Loads positions for one inventory and company whose SKU is in the list. The list must be
        /// non-empty: with no IDs, Remove(0, 2) on an empty string throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<ralmelio.entities.PosicaoInventario> GetPosicaoInventarioBySKUList(List<Guid> listSKUID, Guid inventarioID, Guid filialID)
        {
            var sql = GetQuery();
            string whereSKUList = string.Empty;

            foreach (Guid skuId in listSKUID)
            {
                whereSKUList += string.Format(", '{0}'", skuId);
            }

            // Strips the leading ", " added before the first ID, e.g. ", 'a', 'b'" becomes "'a',
            // 'b'".
            whereSKUList = whereSKUList.Remove(0, 2);

            var finalQuery = string.Format(@"select * from ({0}) sw 
                        WHERE [SKU.ID] IN ({1})
                            AND [ItemInventario.Inventario.ID] = '{2}' 
                            AND [ItemInventario.Inventario.Filial.Empresa.ID] = '{3}'"
                            , sql, whereSKUList, inventarioID, filialID);


            var data = Command.ExecuteReader(finalQuery);
            var entities = ConvertData(data);

            return entities;
        }

        public virtual int Count(ralmelio.entities.PosicaoInventario filtro)
        {
            var sql = QueryAll(filtro);
            // Wraps the filtered query so the count matches exactly the rows GetAll would return.
            sql = "select count(0) from (" + sql + ") sc";

            var count = Command.ExecuteScalar(sql).ToInt32(0);
            
            return count;
        }

        /// <summary>
        /// Deletes every position of the given inventory item straight from the table, outside the
        /// save-command batch.
        /// </summary>
        public void DeletePosicaoPorItemInventario(Guid itemInventarioId)
        {
            var sql = string.Format("DELETE InventorySKU WHERE InventoryItemID = '{0}'", itemInventarioId);
            Command.ExecuteNonQuery(sql);
        }

        public override void BuildSaveCommand(ralmelio.entities.PosicaoInventario entity)
        {
            // The base call runs first, so ChangeKind is already set when the fragment is added
            // and CreatedOn is checked.
            base.BuildSaveCommand(entity);
            var tableCommandFragmentGenerator = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("ID", entity.ID);
            // SKU and ItemInventario must be non-null, or this throws NullReferenceException.
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("SKUID", entity.SKU.ID);
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("BarCode", entity.CodigoBarra);
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("InventoryItemID", entity.ItemInventario.ID);
            tableCommandFragmentGenerator.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            // CreatedOn is written only on insert, so updates keep the original creation time
            // while ModifiedOn always changes.
            if (ChangeKind == ralmelio.entities.ChangeKind.Insert)
                tableCommandFragmentGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            tableCommandFragmentGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Groups over the same filtered query used by GetAll and Count.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.PosicaoInventario filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string sql = QueryAll(filtro);
            return GroupAll(sql, expressoes, agrupamentos, ordem, null);
        }
    }
}
