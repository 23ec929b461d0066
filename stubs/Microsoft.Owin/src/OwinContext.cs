// Stand-in for Katana's typed view of an OWIN environment (see Microsoft.Owin.csproj): the request and response keys
// of the OWIN specification ("owin.RequestBody", "owin.ResponseStatusCode", ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
        T Get<T>(string key);
    }

    public interface IOwinRequest
    {
        Stream Body { get; }
        IHeaderDictionary Headers { get; }
        IReadableStringCollection Query { get; }
    }

    /// <summary>The query's values by name (case-insensitive); Get and the indexer join a name's values with commas.</summary>
    public interface IReadableStringCollection
    {
        string this[string key] { get; }
        string Get(string key);
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }
        string ContentType { get; set; }
        Stream Body { get; }
        IHeaderDictionary Headers { get; }
        Task WriteAsync(string text);
    }

    /// <summary>Header values by name (case-insensitive); the string indexer joins a header's values with commas.</summary>
    public interface IHeaderDictionary : IDictionary<string, string[]>
    {
        new string this[string key] { get; set; }
        string Get(string key);
    }

    public class HeaderDictionary : Dictionary<string, string[]>, IHeaderDictionary
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase) { }

        public new string this[string key]
        {
            get => Get(key);
            set => base[key] = new[] { value };
        }

        public string Get(string key) => TryGetValue(key, out var values) ? string.Join(",", values) : null;
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment;
            Request = new OwinRequest(environment);
            Response = new OwinResponse(environment);
        }

        public IDictionary<string, object> Environment { get; }
        public IOwinRequest Request { get; }
        public IOwinResponse Response { get; }
        public T Get<T>(string key) => Environment.TryGetValue(key, out var value) ? (T)value : default(T);

        private static IHeaderDictionary Headers(IDictionary<string, object> environment, string key)
        {
            if (!environment.TryGetValue(key, out var headers))
                environment[key] = headers = new HeaderDictionary();
            return headers as IHeaderDictionary ?? new HeaderDictionary();
        }

        private sealed class OwinRequest : IOwinRequest
        {
            private readonly IDictionary<string, object> _environment;
            public OwinRequest(IDictionary<string, object> environment) => _environment = environment;
            public Stream Body => _environment.TryGetValue("owin.RequestBody", out var body) ? (Stream)body : Stream.Null;
            public IHeaderDictionary Headers => OwinContext.Headers(_environment, "owin.RequestHeaders");
            public IReadableStringCollection Query =>
                new QueryCollection(_environment.TryGetValue("owin.RequestQueryString", out var query) ? (string)query : "");
        }

        private sealed class QueryCollection : IReadableStringCollection
        {
            private readonly Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            public QueryCollection(string query)
            {
                foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var at = pair.IndexOf('=');
                    var name = Uri.UnescapeDataString((at < 0 ? pair : pair.Substring(0, at)).Replace('+', ' '));
                    var value = at < 0 ? "" : Uri.UnescapeDataString(pair.Substring(at + 1).Replace('+', ' '));
                    if (!_values.TryGetValue(name, out var values)) _values[name] = values = new List<string>();
                    values.Add(value);
                }
            }

            public string this[string key] => Get(key);
            public string Get(string key) => _values.TryGetValue(key, out var values) ? string.Join(",", values) : null;
        }

        private sealed class OwinResponse : IOwinResponse
        {
            private readonly IDictionary<string, object> _environment;
            public OwinResponse(IDictionary<string, object> environment) => _environment = environment;

            public int StatusCode
            {
                get => _environment.TryGetValue("owin.ResponseStatusCode", out var status) ? (int)status : 200;
                set => _environment["owin.ResponseStatusCode"] = value;
            }

            public string ContentType
            {
                get => Headers.Get("Content-Type");
                set => Headers["Content-Type"] = value;
            }

            public Stream Body => (Stream)_environment["owin.ResponseBody"];
            public IHeaderDictionary Headers => OwinContext.Headers(_environment, "owin.ResponseHeaders");

            public Task WriteAsync(string text)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Body.WriteAsync(bytes, 0, bytes.Length);
            }
        }
    }
}
