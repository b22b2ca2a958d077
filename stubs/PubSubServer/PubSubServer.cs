// Stand-in for the Twitch PubSub server (the client's PubSubEndpoint), written from WebSocketClient's calls.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Stubs.PubSub
{
    /// <summary>
    /// A wss:// server on 127.0.0.1 (self-signed certificate): answers PING with PONG unless Silent,
    /// LISTEN with a RESPONSE that carries the request's nonce (ERR_BADAUTH for an empty token), and
    /// pushes a MESSAGE for a topic to the sessions that listen to it.
    /// </summary>
    public sealed class PubSubServer : IDisposable
    {
        private readonly WebSocketServer server;
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<Session, bool>> listeners = new ConcurrentDictionary<string, ConcurrentDictionary<Session, bool>>();

        public PubSubServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new WebSocketServer(IPAddress.Loopback, Port, true);
            server.SslConfiguration.ServerCertificate = CreateCertificate();
            server.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            server.AddWebSocketService<Session>("/", session => session.Owner = this);
            server.Start();
        }

        public int Port { get; }

        public string Url => $"wss://127.0.0.1:{Port}";

        /// <summary>While set, PINGs get no PONG.</summary>
        public bool Silent { get; set; }

        /// <summary>Sends a MESSAGE for the topic ("name.channelId") to every session listening to it; answers how many.</summary>
        public int Push(string topic, string message)
        {
            var frame = new JObject { ["type"] = "MESSAGE", ["data"] = new JObject { ["topic"] = topic, ["message"] = message } };
            var sent = 0;
            if (listeners.TryGetValue(topic, out var sessions))
            {
                foreach (var session in sessions.Keys)
                {
                    if (session.State == WebSocketState.Open)
                    {
                        session.SendText(frame.ToString(Formatting.None));
                        sent++;
                    }
                }
            }
            return sent;
        }

        public void Dispose() => server.Stop();

        private static X509Certificate2 CreateCertificate()
        {
            var request = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        }

        private sealed class Session : WebSocketBehavior
        {
            public PubSubServer Owner;

            public void SendText(string text) => Send(text);

            protected override void OnMessage(MessageEventArgs e)
            {
                var request = JObject.Parse(e.Data);
                // Types other than PING and LISTEN, UNLISTEN among them, get no answer here and
                // change nothing. Twitch PubSub answers UNLISTEN with a RESPONSE and stops sending
                // that topic.
                switch ((string)request["type"])
                {
                    case "PING":
                        if (!Owner.Silent)
                            Send("{\"type\":\"PONG\"}");
                        break;
                    case "LISTEN":
                        // Any non-empty token passes here, and every listed topic is registered as
                        // given. Twitch PubSub checks the token against each topic and can also
                        // answer ERR_BADTOPIC.
                        var error = string.IsNullOrEmpty((string)request["data"]?["auth_token"]) ? "ERR_BADAUTH" : "";
                        if (error == "")
                        {
                            foreach (var topic in request["data"]["topics"])
                                Owner.listeners.GetOrAdd((string)topic, _ => new ConcurrentDictionary<Session, bool>())[this] = true;
                        }
                        Send(new JObject { ["type"] = "RESPONSE", ["nonce"] = request["nonce"] ?? "", ["error"] = error }.ToString(Formatting.None));
                        break;
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
                foreach (var sessions in Owner.listeners.Values)
                    sessions.TryRemove(this, out _);
            }
        }
    }
}
