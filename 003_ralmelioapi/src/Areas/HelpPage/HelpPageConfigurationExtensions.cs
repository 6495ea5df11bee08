using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using System.Web.Http.Description;
using ralmelio.api.Areas.HelpPage.ModelDescriptions;

namespace ralmelio.api.Areas.HelpPage
{
    public static class HelpPageConfigurationExtensions
    {
        const string MediaTypeSamplesKey = "MS_HelpPageMediaTypeSamples";

        /// <summary>
        /// Shows this sample for the media type instead of one written by the formatter.
        /// </summary>
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            MediaTypeSamples(config)[mediaType.MediaType] = sample;
        }

        /// <summary>
        /// The help page model of the action whose friendly id is given, or null.
        /// Samples are keyed by the body type, each a map of media type to sample.
        /// </summary>
        public static HelpPageApiModel GetHelpPageApiModel(this HttpConfiguration config, string apiDescriptionId)
        {
            var apiDescription = config.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(api => string.Equals(api.GetFriendlyId(), apiDescriptionId, StringComparison.OrdinalIgnoreCase));
            if (apiDescription == null)
                return null;

            var model = new HelpPageApiModel { ApiDescription = apiDescription };
            foreach (var parameter in apiDescription.ParameterDescriptions)
            {
                var type = parameter.ParameterDescriptor?.ParameterType;
                if (parameter.Source == ApiParameterSource.FromUri)
                    model.UriParameters.Add(new ParameterDescription { Name = parameter.Name, TypeName = type?.Name, Documentation = parameter.Documentation });
                else if (type != null)
                    model.SampleRequests[type] = Samples(config, type, apiDescription.SupportedRequestBodyFormatters, model);
            }

            var responseType = apiDescription.ResponseDescription.ResponseType ?? apiDescription.ResponseDescription.DeclaredType;
            if (responseType != null && responseType != typeof(void) && !typeof(System.Net.Http.HttpResponseMessage).IsAssignableFrom(responseType))
                model.SampleResponses[responseType] = Samples(config, responseType, apiDescription.SupportedResponseFormatters, model);
            return model;
        }

        static IDictionary<string, object> MediaTypeSamples(HttpConfiguration config)
        {
            return (IDictionary<string, object>)config.Properties.GetOrAdd(MediaTypeSamplesKey, k => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }

        static IDictionary<string, object> Samples(HttpConfiguration config, Type type, IEnumerable<MediaTypeFormatter> formatters, HelpPageApiModel model)
        {
            var samples = new Dictionary<string, object>();
            var given = MediaTypeSamples(config);
            foreach (var formatter in formatters.Where(f => f.CanWriteType(type)))
                foreach (var mediaType in formatter.SupportedMediaTypes)
                {
                    if (samples.ContainsKey(mediaType.MediaType))
                        continue;
                    object sample;
                    if (given.TryGetValue(mediaType.MediaType, out sample))
                        samples[mediaType.MediaType] = sample;
                    else
                        samples[mediaType.MediaType] = Write(formatter, type, mediaType, model);
                }
            return samples;
        }

        static TextSample Write(MediaTypeFormatter formatter, Type type, MediaTypeHeaderValue mediaType, HelpPageApiModel model)
        {
            try
            {
                var value = type.IsAbstract || type.IsInterface || type == typeof(string) || type.GetConstructor(Type.EmptyTypes) == null && !type.IsValueType
                    ? null : Activator.CreateInstance(type);
                using (var stream = new MemoryStream())
                {
                    formatter.WriteToStreamAsync(type, value, stream, null, null).Wait();
                    return new TextSample(Encoding.UTF8.GetString(stream.ToArray()));
                }
            }
            catch (Exception e)
            {
                model.ErrorMessages.Add($"{mediaType.MediaType}: {e.GetBaseException().Message}");
                return new TextSample(string.Empty);
            }
        }
    }
}
