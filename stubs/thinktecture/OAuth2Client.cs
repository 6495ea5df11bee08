// Stands in for Thinktecture.IdentityModel.Client.OAuth2Client (package not served): the members
// ralmelio.services.service calls. Makes the real OAuth2 resource-owner password-grant request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Thinktecture.IdentityModel.Client
{
    public class OAuth2Client
    {
        public enum ClientAuthenticationStyle
        {
            BasicAuthentication,
            PostValues,
            None
        }

        private readonly Uri _address;
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly ClientAuthenticationStyle _style;

        public OAuth2Client(Uri address, string clientId, string clientSecret, ClientAuthenticationStyle style = ClientAuthenticationStyle.BasicAuthentication)
        {
            _address = address;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _style = style;
        }

        /// <summary>
        /// POSTs grant_type=password with the user's name and password to the token endpoint.
        /// An HTTP error status gives a TokenResponse with IsHttpError set, not an exception.
        /// </summary>
        public async Task<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null)
        {
            var fields = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", userName },
                { "password", password }
            };
            if (!string.IsNullOrEmpty(scope))
                fields.Add("scope", scope);

            using (var client = new HttpClient())
            {
                if (_style == ClientAuthenticationStyle.BasicAuthentication)
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(_clientId + ":" + _clientSecret)));
                else if (_style == ClientAuthenticationStyle.PostValues)
                {
                    fields.Add("client_id", _clientId);
                    fields.Add("client_secret", _clientSecret);
                }

                using (var response = await client.PostAsync(_address, new FormUrlEncodedContent(fields)).ConfigureAwait(false))
                {
                    var raw = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode || (int)response.StatusCode == 400)
                        return new TokenResponse(raw);
                    return new TokenResponse(response.StatusCode, response.ReasonPhrase);
                }
            }
        }
    }
}
