/*
 * Adds help page sample settings to a Web API configuration, here a plain text sample shown for
 * the application/bson media type.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace ralmelio.api.Areas.HelpPage
{
    public static class HelpPageConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.SetSampleForMediaType(
                new TextSample("Binary JSON content. See http://bsonspec.org for details."),
                new MediaTypeHeaderValue("application/bson"));
        }
    }
}
