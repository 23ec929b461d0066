// Stand-in for Katana's app builder (see Microsoft.Owin.csproj).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            switch (middleware)
            {
                case Func<AppFunc, AppFunc> function:
                    _middleware.Add(function);
                    break;
                case Type type:
                    var invoke = type.GetMethod("Invoke", new[] { typeof(IDictionary<string, object>) })
                        ?? throw new ArgumentException("The middleware type has no Invoke(IDictionary<string, object>).", nameof(middleware));
                    _middleware.Add(next =>
                    {
                        var instance = Activator.CreateInstance(type, new object[] { next }.Concat(args ?? new object[0]).ToArray());
                        return environment => (Task)invoke.Invoke(instance, new object[] { environment });
                    });
                    break;
                default:
                    throw new ArgumentException("Unsupported middleware: " + middleware, nameof(middleware));
            }
            return this;
        }

        public AppBuilder() { }

        private AppBuilder(IDictionary<string, object> properties) => Properties = properties;

        /// <summary>
        /// The middleware composed in order; past the last one the request goes to the host's default step (the
        /// "builder.DefaultApp" property: the System.Web host's passes the request on to its handler), else ends with 404.
        /// </summary>
        public object Build(Type returnType)
        {
            AppFunc app = Properties.TryGetValue("builder.DefaultApp", out var defaultApp) && defaultApp is AppFunc host ? host : environment =>
            {
                environment["owin.ResponseStatusCode"] = 404;
                return Task.FromResult(0);
            };
            for (var i = _middleware.Count - 1; i >= 0; i--)
                app = _middleware[i](app);
            return app;
        }

        /// <summary>A builder for a branch of this pipeline: it shares the properties, and so the host's default step.</summary>
        public IAppBuilder New() => new AppBuilder(Properties);
    }
}
