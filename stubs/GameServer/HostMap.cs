// Points the host names the game's code names (*.gamehost.example) at this machine: every HTTP request of the
// process to a mapped host goes to the game server stand-in's address instead, so no run calls the real ones.
// It hooks .NET's HTTP diagnostics, which see each request (HttpClient, so WWW, and HttpWebRequest) before it is
// sent. With the network off, requests to the mapped hosts fail as on a device without a connection.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;

namespace GameServer
{
    public static class HostMap
    {
        static readonly object gate = new object();
        static List<string> patterns = new List<string>();
        static Uri target;
        static bool online = true;
        static bool installed;

        /// <summary>
        /// hosts: comma-separated names, "*.domain" for every name under domain; target: "http://127.0.0.1:port/".
        /// A later call replaces the mapping.
        /// </summary>
        public static void Install(string hosts, string targetAddress, bool network)
        {
            lock (gate)
            {
                patterns = (hosts ?? "").Split(',').Select(h => h.Trim().ToLowerInvariant()).Where(h => h.Length > 0).ToList();
                target = new Uri(targetAddress);
                online = network;
                if (installed) return;
                installed = true;
            }
            DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        public static bool IsMapped(string host)
        {
            host = host.ToLowerInvariant();
            return patterns.Any(p => p.StartsWith("*.") ? host.EndsWith(p.Substring(1)) || host == p.Substring(2) : host == p);
        }

        static void Rewrite(HttpRequestMessage request)
        {
            Uri uri = request.RequestUri;
            if (uri == null || !uri.IsAbsoluteUri || !IsMapped(uri.Host)) return;
            if (!online) throw new HttpRequestException("No network: " + uri.Host + " is not reachable");
            request.RequestUri = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
            request.Headers.Host = null;
        }

        sealed class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(new EventObserver());
            }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        sealed class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key != "System.Net.Http.HttpRequestOut.Start" || e.Value == null) return;
                if (e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage request) Rewrite(request);
            }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
