/*
 * Gets OAuth2 access tokens from a remote API using the resource-owner password grant, and exposes
 * settings that are read from the application configuration. All three token methods POST to the
 * given URL with "/token" appended. Two of them use an OAuth2 client and block until the call
 * finishes; the third builds the form request by hand and cuts the token out of the raw response
 * text. The parameter lists and the Auth list are static, so every caller shares them, and nothing
 * here locks them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using ralmelio.entities;
using ralmelio.services.service;
using Newtonsoft.Json;
using Thinktecture.IdentityModel.Client;

namespace ralmelio.services.service.Infra
{
    public static class Settings
    {
        public static List<Parametro> ParametrizacaoOrigem { get; set; }
        public static List<Parametro> ParametrizacaoDestino { get; set; }
        public static class Credentials
        {
            /// <summary>
            /// These are read from AppSettings on each access and are null when the key is absent.
            /// </summary>
            public static string UserNameCore { get { return ConfigurationManager.AppSettings["UserNameCore"]; } }
            public static string PasswordCore { get { return ConfigurationManager.AppSettings["PasswordCore"]; } }
            public static string GetToken(string url, string usuario, string senha)
            {
                try
                {
                    var client = new OAuth2Client(new Uri(url + "/token"), "api", "secret", OAuth2Client.ClientAuthenticationStyle.BasicAuthentication);
                    // RunSync blocks the calling thread until the token request completes.
                    var tokenResponse = AsyncHelpers.RunSync(() => client.RequestResourceOwnerPasswordAsync(usuario, senha));
                    if (tokenResponse.AccessToken == null)
                        throw new Exception("O serviço não conseguiu acessar a API (" + url + ") ao pegar o token. Exceção: " + tokenResponse.JsonSerialize() + ".");
                    return tokenResponse.AccessToken;
                }
                catch (Exception ex)
                {
                    // Any failure, including the missing-token case above, is rethrown as a plain
                    // Exception that carries only the original message.
                    throw new Exception(ex.Message);
                }
            }
                  
            public static string GetTokenNoAsync(string url, string usuario, string senha)
            {
                WebRequest request = WebRequest.Create(url + "/token");
                request.Method = "POST";
                // The user name and password are URL-encoded so that an '&' or '=' in them cannot
                // break the form body.
                string postData = "grant_type=password&username=" + WebUtility.UrlEncode(usuario) + "&password=" + WebUtility.UrlEncode(senha) + "";
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = request.GetResponse();
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                // If the marker is missing, LastIndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. The same happens if the text before the marker is
                // shorter than 17 characters.
                var restofText = responseFromServer.Substring(0, responseFromServer.LastIndexOf("\",\"t"));
                restofText = restofText.Substring(17);
                return restofText;
            }
                    
                  
                  
            /// <summary>
            /// Same request as GetToken, but exceptions are not rewrapped, so the caller sees their
            /// original type.
            /// </summary>
            public static string GetTokenServiceInProgress(string url, string usuario, string senha)
            {
                var client = new OAuth2Client(new Uri(url + "/token"), "api", "secret", OAuth2Client.ClientAuthenticationStyle.BasicAuthentication);
                var tokenResponse = AsyncHelpers.RunSync(() => client.RequestResourceOwnerPasswordAsync(usuario, senha));
                if (tokenResponse.AccessToken == null)
                    throw new Exception("O serviço não conseguiu acessar a API (" + url + ") ao pegar o token com serviço em progresso. Exceção: " + tokenResponse.JsonSerialize() + ".");
                return tokenResponse.AccessToken;
            }
            /// <summary>
            /// The list starts empty and is shared across the whole process.
            /// </summary>
            public static List<Auth> Auths { get; set; } = new List<Auth>();
        }
        public class Auth
        {
            public string UrlPoint { get; set; }
            public string TokenAccess { get; set; }
            public string Usuario { get; set; }
            public string Senha { get; set; }
        }

        public static class UrlBase
        {
            /// <summary>
            /// All trailing slashes are trimmed and exactly one is appended, so "host/api//"
            /// becomes "host/api/". A missing key yields just "/".
            /// </summary>
            public static string UrlCoreBase { get { return ConfigurationManager.AppSettings["UrlCoreBase"]?.TrimEnd('/') + "/"; } }
        }
    }
}
