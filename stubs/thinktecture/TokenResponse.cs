// Stands in for Thinktecture.IdentityModel.Client.TokenResponse (package not served): the answer of
// the token endpoint, read from its JSON body (access_token, token_type, expires_in, error).
using System.Net;
using Newtonsoft.Json.Linq;

namespace Thinktecture.IdentityModel.Client
{
    public class TokenResponse
    {
        public TokenResponse(string raw)
        {
            Raw = raw;
            var json = JObject.Parse(raw);
            AccessToken = (string)json["access_token"];
            TokenType = (string)json["token_type"];
            ExpiresIn = (long?)json["expires_in"] ?? 0;
            Error = (string)json["error"];
        }

        public TokenResponse(HttpStatusCode statusCode, string reason)
        {
            IsHttpError = true;
            HttpErrorStatusCode = statusCode;
            HttpErrorReason = reason;
        }

        public string Raw { get; }
        public string AccessToken { get; }
        public string TokenType { get; }
        public long ExpiresIn { get; }
        public string Error { get; }
        public bool IsError => IsHttpError || !string.IsNullOrEmpty(Error);
        public bool IsHttpError { get; }
        public HttpStatusCode HttpErrorStatusCode { get; }
        public string HttpErrorReason { get; }
    }
}
