using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace ralmelio.app.Helper
{
    /// <summary>
    /// Séries para os gráficos Highcharts das telas: os meses do eixo, o preenchimento das chaves
    /// que faltam e a serialização da resposta com as séries no formato do Highcharts
    /// ({ name, type, data: [[chave, valor], ...], color, visible }).
    /// </summary>
    public static class HighCharts
    {
        public static readonly string[] Months = { "Jan", "Fev", "Mar", "Abr", "Mai", "Jun", "Jul", "Ago", "Set", "Out", "Nov", "Dez" };

        public enum ChartType
        {
            AreaSpLine,
            Column,
            Pie
        }

        public class Serie
        {
            public string Name { get; set; }

            public ChartType Type { get; set; }

            public Dictionary<object, object> Data { get; set; }

            public Color Color { get; set; }

            public bool Hidden { get; set; }
        }

        /// <summary>
        /// Os valores do dicionário na ordem das chaves informadas; a chave ausente recebe o valor padrão.
        /// </summary>
        public static Dictionary<object, object> CompleteKeys(Dictionary<string, object> values, object defaultValue, IEnumerable<string> keys)
        {
            return keys.ToDictionary(k => (object)k, k => values.TryGetValue(k, out var value) ? value : defaultValue);
        }

        public static Dictionary<object, object> CompleteKeys(this Dictionary<string, object> values, IEnumerable<string> keys)
        {
            return CompleteKeys(values, null, keys);
        }

        public static string SerializeJsonResponse(this JsonResponse response)
        {
            return JsonConvert.SerializeObject(response, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = { new SerieConverter() }
            });
        }

        class SerieConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Serie);

            public override bool CanRead => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var serie = (Serie)value;
                serializer.Serialize(writer, new
                {
                    name = serie.Name,
                    type = serie.Type.ToString().ToLowerInvariant(),
                    data = (serie.Data ?? new Dictionary<object, object>()).Select(d => new[] { d.Key, d.Value }),
                    color = serie.Color.IsEmpty ? null : ColorTranslator.ToHtml(serie.Color),
                    visible = !serie.Hidden
                });
            }
        }
    }
}
