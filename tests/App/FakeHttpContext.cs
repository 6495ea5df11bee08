using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace ralmelio.tests.App
{
    /// <summary>
    /// The request a controller of the back office sees when a test calls it in process: a session,
    /// the signed-in user as the cookie sign-in leaves it (a ClaimsIdentity of type
    /// "ApplicationCookie" with the user's ID as NameIdentifier), and the posted files.
    /// </summary>
    class FakeHttpContext : HttpContextBase
    {
        readonly Hashtable items = new Hashtable();
        readonly FakeSession session = new FakeSession();
        readonly FakeRequest request = new FakeRequest();
        readonly HttpResponseBase response = new FakeResponse();

        public override IDictionary Items => items;
        public override HttpSessionStateBase Session => session;
        public override HttpRequestBase Request => request;
        public override HttpResponseBase Response => response;
        public override IPrincipal User { get; set; } = new ClaimsPrincipal(new ClaimsIdentity());

        public FakeRequest Posted => request;

        /// <summary>A controller of type T answering this context, signed in as the user given (anonymous for null).</summary>
        public static T Controller<T>(Guid? usuario, FakeHttpContext context = null) where T : Controller, new()
        {
            context = context ?? new FakeHttpContext();
            if (usuario.HasValue)
                context.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, usuario.Value.ToString()) }, "ApplicationCookie"));
            var controller = new T();
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller;
        }
    }

    // Nothing of System.Web's own HttpRequest/HttpResponse here: under Mono they start HttpRuntime,
    // which turns ConfigurationManager over to the web configuration and hides the test's
    // DefaultConnection from every later test.
    class FakeResponse : HttpResponseBase
    {
    }

    class FakeSession : HttpSessionStateBase
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public override object this[string name]
        {
            get { return values.TryGetValue(name, out var value) ? value : null; }
            set { values[name] = value; }
        }

        public override string SessionID => "test-session";
        public override void Abandon() => values.Clear();
        public override void Remove(string name) => values.Remove(name);
    }

    class FakeRequest : HttpRequestBase
    {
        readonly FakeFiles files = new FakeFiles();

        public override HttpFileCollectionBase Files => files;
        public override NameValueCollection Headers { get; } = new NameValueCollection();
        public override string HttpMethod => "POST";

        public void Add(string name, string fileName, string contentType, byte[] content) => files.Add(name, new FakeFile(fileName, contentType, content));
    }

    class FakeFiles : HttpFileCollectionBase
    {
        readonly List<KeyValuePair<string, HttpPostedFileBase>> files = new List<KeyValuePair<string, HttpPostedFileBase>>();

        public void Add(string name, HttpPostedFileBase file) => files.Add(new KeyValuePair<string, HttpPostedFileBase>(name, file));
        public override int Count => files.Count;
        public override HttpPostedFileBase this[int index] => files[index].Value;
        public override HttpPostedFileBase this[string name] => files.Find(f => f.Key == name).Value;
        public override string[] AllKeys => files.ConvertAll(f => f.Key).ToArray();
    }

    class FakeFile : HttpPostedFileBase
    {
        readonly byte[] content;

        public FakeFile(string fileName, string contentType, byte[] content)
        {
            FileName = fileName;
            ContentType = contentType;
            this.content = content;
            InputStream = new MemoryStream(content);
        }

        public override string FileName { get; }
        public override string ContentType { get; }
        public override int ContentLength => content.Length;
        public override Stream InputStream { get; }
    }
}
