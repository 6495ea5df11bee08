using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.Views
{
    /// <summary>
    /// The back office as it runs (./run.sh app: nginx + fastcgi-mono-server4 on http://127.0.0.1:8080/),
    /// asked for its screens over http, without following redirects or keeping cookies.
    /// </summary>
    public class AppSite
    {
        public const string BaseUrl = "http://127.0.0.1:8080";

        /// <summary>
        /// Redirects are not followed and cookies are not kept, so a 302 and its Location can be
        /// checked and no session carries over between requests.
        /// </summary>
        public HttpClient Client { get; } = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = TimeSpan.FromMinutes(2) };

        public AppSite()
        {
            // The fixture is built once for the class, so the site starts once for all its tests.
            ralmelio.tests.Api.ApiSite.Start(ralmelio.tests.Api.ApiSite.Root(), "app", Client, BaseUrl + "/");
        }

        public HttpResponseMessage Get(string path) => Client.GetAsync(BaseUrl + path).Result;
    }

    /// <summary>
    /// Every screen action of 005 (an action that returns PartialView() or View(), found in its compiled
    /// body) answered by the site: the shell page with its scripts, the screens open to anyone rendered,
    /// and the others guarded by the sign-in, which the licence keeps refused.
    /// </summary>
    [Collection("Api")]
    public class ViewTests : IClassFixture<AppSite>
    {
        readonly AppSite site;

        public ViewTests(AppSite site)
        {
            this.site = site;
        }

        public class ViewAction
        {
            public string Path;
            public bool Anonymous;
        }

        static List<ViewAction> ViewActions()
        {
            var actions = new List<ViewAction>();
            var assembly = typeof(ralmelio.app.Controllers.HomeController).Assembly;
            foreach (var type in assembly.GetTypes().Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract))
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Methods without a body yield an empty array and are skipped.
                    var il = method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
                    var returnsView = false;
                    // The bound leaves room for the 4-byte token after the opcode. A byte inside
                    // an operand can equal 0x28 or 0x6F; its token then fails to resolve and the
                    // catch passes over it.
                    for (var i = 0; i + 4 < il.Length && !returnsView; i++)
                        if (il[i] == 0x28 || il[i] == 0x6F) // call, callvirt
                            try
                            {
                                var called = type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
                                // Only the parameterless View() and PartialView() declared on
                                // Controller count, so calls such as View(model) do not.
                                returnsView = called.DeclaringType == typeof(Controller) && (called.Name == "PartialView" || called.Name == "View") && called.GetParameters().Length == 0;
                            }
                            catch (ArgumentException)
                            {
                            }
                    if (!returnsView) continue;
                    // Inherited attributes count too, and AllowAnonymous on either the type or the
                    // method outweighs Authorize.
                    var authorize = type.IsDefined(typeof(AuthorizeAttribute), true) || method.IsDefined(typeof(AuthorizeAttribute), true);
                    var allowAnonymous = type.IsDefined(typeof(AllowAnonymousAttribute), true) || method.IsDefined(typeof(AllowAnonymousAttribute), true);
                    // The controller name loses its "Controller" suffix, so HomeController.About
                    // becomes /Home/About.
                    actions.Add(new ViewAction { Path = "/" + type.Name.Substring(0, type.Name.Length - "Controller".Length) + "/" + method.Name, Anonymous = !authorize || allowAnonymous });
                }
            return actions;
        }

        string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        [Fact]
        public void Shell_OpensOnTheLoginScreenAndReferencesScriptsTheSiteServes()
        {
            var shell = site.Get("/");
            var html = Body(shell);
            Assert.Equal(HttpStatusCode.OK, shell.StatusCode);
            Assert.Contains("ng-app=\"ralmelio\"", html);
            Assert.Contains("ng-include=\"'/Security/Login'\"", html);

            var references = Regex.Matches(html, "<(?:script|link)[^>]*(?:src|href)=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // The shell must reference exactly five scripts or stylesheets, each in double quotes.
            Assert.Equal(5, references.Count);
            foreach (var reference in references)
            {
                var response = site.Get(reference);
                Assert.True(response.StatusCode == HttpStatusCode.OK, reference + ": " + (int)response.StatusCode);
                // More than 100 bytes rules out an empty or stub body served with 200.
                Assert.True(response.Content.ReadAsByteArrayAsync().Result.Length > 100, reference);
            }
            var scripts = string.Join("\n", references.Select(r => Body(site.Get(r))));
            foreach (var library in new[] { "angular.module", "ui.router", "Highcharts", "ShellController" })
                Assert.Contains(library, scripts);

            var login = Body(site.Get("/Security/Login"));
            Assert.Contains("ng-submit=\"shell.signIn()\"", login);
        }

        [Fact]
        public void ScreensOpenToAnyone_AreRendered()
        {
            var anonymous = ViewActions().Where(a => a.Anonymous).Select(a => a.Path).OrderBy(p => p).ToList();
            Assert.Equal(new[] { "/Home/About", "/Home/AccessDenied", "/Home/Angular", "/Home/FileNotFound", "/Security/Login" }, anonymous);
            foreach (var path in anonymous)
            {
                var response = site.Get(path);
                var html = Body(response);
                Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + (int)response.StatusCode + " " + html);
                Assert.StartsWith("text/html", response.Content.Headers.ContentType.ToString());
                Assert.DoesNotContain("Server Error", html);
                Assert.Matches("<(h2|form|html)", html);
            }
        }

        // No signed-in session can exist here: SignIn checks the licence first and answers -2
        // (LicenciamentoPendente) without a sign-in cookie, so every other screen answers the
        // cookie sign-in's redirect to the login screen.
        [Fact]
        public void ScreensBehindSignIn_RedirectToTheLogin_WhileTheLicenceRefusesSignIn()
        {
            var signIn = site.Client.PostAsync(AppSite.BaseUrl + "/Security/SignIn", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "login", "admin" }, { "chaveAcesso", "admin" }
            })).Result;
            Assert.Equal(-2, JObject.Parse(Body(signIn)).Value<int>("Status"));
            // A Set-Cookie that clears the sign-in cookie (an empty value) is allowed; one that
            // sets a value is not.
            Assert.False(signIn.Headers.TryGetValues("Set-Cookie", out var cookies) && cookies.Any(c => c.StartsWith(".AspNet.ApplicationCookie=") && !c.StartsWith(".AspNet.ApplicationCookie=;")));

            var actions = ViewActions();
            // The count pins the number of screen actions, so adding or removing a screen fails
            // here until the number is updated.
            Assert.Equal(383, actions.Count);
            foreach (var path in actions.Where(a => !a.Anonymous).Select(a => a.Path))
            {
                var response = site.Get(path);
                // 302 Found, since the client does not follow redirects.
                Assert.True(response.StatusCode == HttpStatusCode.Found, path + ": " + (int)response.StatusCode);
                // Not HttpUtility: under Mono it starts System.Web's configuration, which hides the test's DefaultConnection from every later test.
                Assert.Equal("/Security/Login?ReturnUrl=" + Uri.EscapeDataString(path), response.Headers.Location.OriginalString, ignoreCase: true);
            }
        }
    }
}
