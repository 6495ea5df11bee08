// Stands in for Microsoft.Owin.Host.SystemWeb: the IHttpModule that runs the site's OWIN Startup
// once and then the pipeline it built for each request inside System.Web. It registers itself when
// the site starts (PreApplicationStartMethod + HttpApplication.RegisterModule, both in Mono's
// System.Web), so a site's Web.config needs no module entry.
// Startup discovery: appSettings "owin:AppStartup" (a type name), else [assembly: OwinStartup(...)],
// else a class named Startup in the namespace named like its assembly, with Configuration(IAppBuilder).
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Microsoft.Owin;

[assembly: PreApplicationStartMethod(typeof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart), "Initialize")]

namespace Microsoft.Owin.Host.SystemWeb
{
    public static class PreApplicationStart
    {
        public static void Initialize()
        {
            HttpApplication.RegisterModule(typeof(OwinHttpModule));
        }
    }

    public sealed class OwinHttpModule : IHttpModule
    {
        static readonly object startLock = new object();
        static AppBuilder pipeline;

        internal static AppBuilder Pipeline { get { return pipeline; } }

        public void Init(HttpApplication application)
        {
            lock (startLock)
                if (pipeline == null)
                    pipeline = Start();

            var run = new EventHandlerTaskAsyncHelper(RunAsync);
            // The whole pipeline runs at PostAuthenticateRequest. Katana runs middleware that has
            // no stage marker at PreHandlerExecute.
            application.AddOnPostAuthenticateRequestAsync(run.BeginEventHandler, run.EndEventHandler);
            application.EndRequest += OnEndRequest;
        }

        public void Dispose() { }

        static async Task RunAsync(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            var context = OwinContext.Get(new HttpContextWrapper(application.Context));
            foreach (var middleware in pipeline.Middleware)
                if (await middleware.InvokeAsync(context))
                {
                    application.CompleteRequest();
                    return;
                }
        }

        static void OnEndRequest(object sender, EventArgs e)
        {
            var context = OwinContext.Get(new HttpContextWrapper(((HttpApplication)sender).Context));
            try
            {
                foreach (var middleware in pipeline.Middleware)
                    middleware.OnEndRequest(context);
                context.FlushHeaders();
            }
            catch (HttpException)
            {
                // The headers were already sent.
            }
        }

        static AppBuilder Start()
        {
            var method = FindStartup();
            var builder = new AppBuilder();
            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), new object[] { builder });
            return builder;
        }

        static MethodInfo FindStartup()
        {
            var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
            // The appSetting owin:AutomaticAppStartup is not read, so startup cannot be switched
            // off the way it can in Katana.
            var name = ConfigurationManager.AppSettings["owin:AppStartup"];
            if (!string.IsNullOrEmpty(name))
                return Configuration(assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null) ?? Type.GetType(name, true), "Configuration");

            foreach (var assembly in assemblies)
                foreach (OwinStartupAttribute attribute in assembly.GetCustomAttributes(typeof(OwinStartupAttribute), false))
                    return Configuration(attribute.StartupType, attribute.MethodName);

            foreach (var assembly in assemblies)
            {
                var type = assembly.GetType(assembly.GetName().Name + ".Startup", false);
                var method = type == null ? null : type.GetMethod("Configuration", new[] { typeof(global::Owin.IAppBuilder) });
                if (method != null)
                    return method;
            }
            throw new EntryPointNotFoundException("No OWIN startup class was found: add [assembly: OwinStartup(typeof(...))], the appSetting owin:AppStartup, or a class <assembly name>.Startup with Configuration(IAppBuilder).");
        }

        static MethodInfo Configuration(Type type, string methodName)
        {
            var method = type.GetMethod(methodName, new[] { typeof(global::Owin.IAppBuilder) });
            if (method == null)
                throw new EntryPointNotFoundException(type.FullName + "." + methodName + "(IAppBuilder) was not found.");
            return method;
        }
    }
}
