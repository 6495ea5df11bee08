// Stands in for the Owin package (IAppBuilder) and Microsoft.Owin's OwinStartupAttribute and
// PathString: the app builder a site's Startup.Configuration receives. The middleware it collects
// run inside System.Web, driven by Microsoft.Owin.Host.SystemWeb.OwinHttpModule.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }
}

namespace Microsoft.Owin
{
    /// <summary>[assembly: OwinStartup(typeof(Startup))] names the class whose Configuration(IAppBuilder) builds the pipeline.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) : this(startupType, "Configuration") { }

        public OwinStartupAttribute(Type startupType, string methodName)
        {
            StartupType = startupType;
            MethodName = methodName;
        }

        public Type StartupType { get; private set; }
        public string MethodName { get; private set; }
    }

    /// <summary>A request path such as "/token".</summary>
    public struct PathString : IEquatable<PathString>
    {
        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/')
                throw new ArgumentException("The path in 'value' must start with '/'.", "value");
            Value = value;
        }

        public string Value { get; private set; }
        public bool HasValue { get { return !string.IsNullOrEmpty(Value); } }

        public bool Equals(PathString other) { return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase); }
        public override bool Equals(object obj) { return obj is PathString && Equals((PathString)obj); }
        public override int GetHashCode() { return HasValue ? StringComparer.OrdinalIgnoreCase.GetHashCode(Value) : 0; }
        public override string ToString() { return Value ?? string.Empty; }
        public static bool operator ==(PathString left, PathString right) { return left.Equals(right); }
        public static bool operator !=(PathString left, PathString right) { return !left.Equals(right); }
    }

    /// <summary>One stage of the pipeline. InvokeAsync answers true when it has written the whole response.</summary>
    internal abstract class Middleware
    {
        public virtual Task<bool> InvokeAsync(OwinContext context) { return Task.FromResult(false); }

        /// <summary>Runs at the end of every request, before the response is sent.</summary>
        public virtual void OnEndRequest(OwinContext context) { }
    }

    internal sealed class AppBuilder : global::Owin.IAppBuilder
    {
        public readonly List<Middleware> Middleware = new List<Middleware>();

        public global::Owin.IAppBuilder Use(object middleware, params object[] args)
        {
            var m = middleware as Middleware;
            if (m == null)
                throw new NotSupportedException("Only the middleware of this stand-in can be added: " + middleware);
            Middleware.Add(m);
            return this;
        }

        public T Find<T>(Func<T, bool> match) where T : Middleware
        {
            foreach (var m in Middleware)
                if (m is T && match((T)m))
                    return (T)m;
            return null;
        }
    }
}
