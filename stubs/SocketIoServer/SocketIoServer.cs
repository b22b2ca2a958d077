// Stand-in for the Streamlabs socket server: socket.io over engine.io on a websocket, written from SocketIoClient's calls.
// On connect it sends the engine.io handshake and "40"; it answers engine.io pings ("2") with pongs ("3"),
// keeps what each client sent, and pushes the frames a test or a run hands it to the clients of one token.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Stubs.SocketIo
{
    public sealed class SocketIoServer : IDisposable
    {
        private const string Path = "/socket.io";
        private readonly WebSocketServer server;
        private readonly ConcurrentDictionary<string, ConcurrentQueue<string>> received = new ConcurrentDictionary<string, ConcurrentQueue<string>>();

        public SocketIoServer(int pingInterval = 25000)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new WebSocketServer(IPAddress.Loopback, port);
            server.AddWebSocketService<Session>(Path, session => { session.Owner = this; session.PingInterval = pingInterval; });
            server.Start();
            Url = "ws://127.0.0.1:" + port + Path + "/";
        }

        // The address a client joins its query to ("?token=…&EIO=3&transport=websocket").
        public string Url { get; }

        // What the clients signed in with this token sent, oldest first.
        public IReadOnlyList<string> ReceivedFrom(string token) => received.GetOrAdd(token ?? "", _ => new ConcurrentQueue<string>()).ToArray();

        // Sends a frame (e.g. 42["event",{…}]) to every open client signed in with this token.
        public void Push(string token, string frame)
        {
            foreach (Session session in server.WebSocketServices[Path].Sessions.Sessions.OfType<Session>().Where(s => s.Token == token))
                session.SendFrame(frame);
        }

        public void Dispose() => server.Stop();

        private sealed class Session : WebSocketBehavior
        {
            internal SocketIoServer Owner;
            internal int PingInterval;

            internal string Token => Context.QueryString["token"] ?? "";

            internal void SendFrame(string frame) => Send(frame);

            protected override void OnOpen()
            {
                Send("0{\"sid\":\"" + ID + "\",\"upgrades\":[],\"pingInterval\":" + PingInterval + ",\"pingTimeout\":" + PingInterval + "}");
                Send("40");
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                Owner.received.GetOrAdd(Token, _ => new ConcurrentQueue<string>()).Enqueue(e.Data);
                if (e.Data == "2")
                    Send("3");
            }
        }
    }
}
