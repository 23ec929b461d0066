// Stand-in for Katana's OWIN abstractions (see Microsoft.Owin.csproj): the app builder and its Use extensions.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    /// <summary>Builds an OWIN pipeline: middleware added in order, the first one added runs first.</summary>
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        /// <summary>
        /// Adds a middleware: a type whose constructor takes the next step (Func&lt;IDictionary&lt;string, object&gt;, Task&gt;)
        /// and the given arguments and whose Invoke(IDictionary&lt;string, object&gt;) runs it, or such a function of the next
        /// step (Func&lt;Func&lt;IDictionary&lt;string, object&gt;, Task&gt;, Func&lt;IDictionary&lt;string, object&gt;, Task&gt;&gt;).
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);

        /// <summary>The composed pipeline, as a Func&lt;IDictionary&lt;string, object&gt;, Task&gt;.</summary>
        object Build(Type returnType);

        IAppBuilder New();
    }

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args) => app.Use(typeof(T), args);

        /// <summary>A middleware over the request's context; it calls next to go on.</summary>
        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler)
        {
            Func<Func<IDictionary<string, object>, Task>, Func<IDictionary<string, object>, Task>> middleware =
                next => environment => handler(new OwinContext(environment), () => next(environment));
            return app.Use(middleware);
        }
    }

    public static class MapExtensions
    {
        /// <summary>
        /// Branches the pipeline: a request whose path starts with pathMatch (a whole segment) runs the branch that
        /// configuration builds, with pathMatch moved from its path to its path base; any other goes on.
        /// </summary>
        public static IAppBuilder Map(this IAppBuilder app, string pathMatch, Action<IAppBuilder> configuration)
        {
            var branchBuilder = app.New();
            configuration(branchBuilder);
            var branch = (Func<IDictionary<string, object>, Task>)branchBuilder.Build(typeof(Func<IDictionary<string, object>, Task>));
            Func<Func<IDictionary<string, object>, Task>, Func<IDictionary<string, object>, Task>> middleware = next => async environment =>
            {
                var path = environment.TryGetValue("owin.RequestPath", out var value) ? (string)value : "";
                if (!path.StartsWith(pathMatch, StringComparison.OrdinalIgnoreCase) || path.Length > pathMatch.Length && path[pathMatch.Length] != '/')
                {
                    await next(environment);
                    return;
                }
                var pathBase = environment.TryGetValue("owin.RequestPathBase", out var baseValue) ? (string)baseValue : "";
                environment["owin.RequestPathBase"] = pathBase + pathMatch;
                environment["owin.RequestPath"] = path.Substring(pathMatch.Length);
                await branch(environment);
                environment["owin.RequestPathBase"] = pathBase;
                environment["owin.RequestPath"] = path;
            };
            return app.Use(middleware);
        }
    }
}
