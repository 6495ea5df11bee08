/*
 * Business wrapper for tax-classification records. Each query, count, save and delete builds a
 * fresh data-layer object carrying this instance's Credentials and returns that object's result
 * unchanged. The shorter overloads only set the range and list filters (filtroDe, filtroAte,
 * filtroEm) to null before delegating. ConverterCsvParaLista has logic of its own: it turns
 * semicolon-separated text with a header line into unsaved entities, using ParseBool for the flag
 * columns and ParseDecimal for the reduction columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class ClassificacaoTributariaIBSCBS : Base
	{
		public ralmelio.entities.ClassificacaoTributariaIBSCBS Get(System.Guid id)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.Get(id);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro)
		{
			// Delegates to the five-filter overload with no range or list filters, so only chaves
			// and filtro narrow the result.
			return GetAll(chaves, filtro, null, null, null);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, string sortExpression, int skip, int take)
		{
			// Same as the eight-argument overload with the three extra filters null;
			// sortExpression, skip and take pass through untouched.
			return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
		}

		public int Count(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro)
		{
			return Count(chaves, filtro, null, null, null);
		}

		public ralmelio.entities.ClassificacaoTributariaIBSCBS Save(ralmelio.entities.ClassificacaoTributariaIBSCBS item)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.Save(item);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> GetAll(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm, string sortExpression, int skip, int take)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> GetDistinct(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm, string sortExpression, int skip, int take)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.GetDistinct(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
		}

		public int Count(string chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm)
		{
			return new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
		}

		public void Delete(System.Guid id)
		{
			new ralmelio.data.ClassificacaoTributariaIBSCBS { Credentials = this.Credentials }.Delete(id);
		}

		public List<ralmelio.entities.ClassificacaoTributariaIBSCBS> ConverterCsvParaLista(string csv)
		{
			// Splitting only on '\n' leaves a trailing '\r' on CRLF input, but it lands in the
			// last column, index 38, which is never read. A null csv throws here.
			var linhas = csv.Split('\n').ToList();
			// The first line is treated as a header and dropped unconditionally. An empty string
			// still yields one element, so the result is just an empty list.
			linhas.RemoveAt(0);
			var classificacoes = new List<ralmelio.entities.ClassificacaoTributariaIBSCBS>();
			foreach (var l in linhas)
			{
				if(string.IsNullOrWhiteSpace(l)) continue;
				var colunas = l.Split(';');
				// Rows that do not split into exactly 39 fields are skipped silently, including
				// rows where a text field contains an extra ';'.
				if(colunas.Length != 39) continue;
				// Each row gets a fresh ID and Ativo = true; the mapping reads only columns 0, 1,
				// 6, 7 and 10 to 13.
				var obj = new ralmelio.entities.ClassificacaoTributariaIBSCBS()
				{
					ID = Guid.NewGuid(),
					Codigo = colunas[0].Trim(),
					Descricao = colunas[1].Trim(),
					Ativo = true,
					ReducaoAliquotaIBS = ParseDecimal(colunas[12]),
					ReducaoAliquotaCBS = ParseDecimal(colunas[13]),
					ClassificacaoTributaria = colunas[10].Trim(),
					DescricaoClassificacaoTributaria = colunas[11].Trim(),
					Diferimento = ParseBool(colunas[6]),
					Monofasica = ParseBool(colunas[7]),
				};
				classificacoes.Add(obj);
			}
			return classificacoes;
		}

		private bool? ParseBool(string txt)
		{
			// Blank or missing cells give null, which keeps "not stated" apart from false.
			if (string.IsNullOrWhiteSpace(txt)) return null;
			// Only the word "sim", in any letter case, counts as true; any other text, such as
			// "não" or "x", gives false.
			return txt.Trim().ToLower() == "sim";
		}

		private decimal ParseDecimal(string txt)
		{
			// Commas become dots, so both "60,5" and "60.5" parse as 60.5 under the invariant
			// culture. Text with both separators, such as "1.234,5", becomes "1.234.5" and fails
			// to parse.
			if (decimal.TryParse(txt.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v))
				return v;
			// Unparseable text yields 0 instead of an exception, so a bad cell is stored as 0.
			return 0m;
		}
	}
}
