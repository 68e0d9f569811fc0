// Stand-in for the game's realtime server (a game's server: plain, not rebuilt): match-making, in-game relay and channel
// chat over TLS on loopback, in the frame format the SDK reads and writes ([u32 length][u8 PacketId] body, little-endian),
// built with the SDK's own enums and MessageBuffer. Its certificate names "realtime.example" and is issued by a CA that the
// run makes and adds to the current user's trusted roots. A session's nickname is its access token; a room is a name that
// sessions share (match-making room, game room or chat group), and chat and relay data go to every session in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using GALVOVEL.Realtime;
using Lobby;
using Messages2;
using Protocol;
using Results;
using Status;

namespace StandIn
{
    public class RealtimeServer : IDisposable
    {
        private const string CaName = "CN=Galvovel stand-in realtime CA";
        private static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(Issue);

        private class Session
        {
            public TcpClient Client;
            public SslStream Stream;
            public SessionId Sid;
            public string Nick;
            public string Room;
            public bool Owner;
            public bool Super;
            public uint Seq;
        }

        private readonly TcpListener listener;
        private readonly List<Session> sessions = new List<Session>();
        private readonly List<string> groups = new List<string>();

        public RealtimeServer(int port = 0)
        {
            var certificate = Certificate.Value;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Serve(client, certificate);
                }
            });
        }

        public int Port { get; }

        /// <summary>The result code of every match request and chat message (Success unless the run sets another).</summary>
        public ErrorCodeMatch Code = ErrorCodeMatch.Success;

        /// <summary>The sign-in data of each Connect, in turn.</summary>
        public readonly List<AuthClientInfo> Logins = new List<AuthClientInfo>();

        /// <summary>Closes every session's socket, as a server that drops them.</summary>
        public void Drop()
        {
            lock (sessions)
            {
                sessions.ForEach(s => s.Client?.Close());
            }
        }

        public void Dispose()
        {
            listener.Stop();
            Drop();
        }

        private static X509Certificate2 Issue()
        {
            using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var caRequest = new CertificateRequest(CaName, caKey, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            using var ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CaName, false));
                store.Add(X509CertificateLoader.LoadCertificate(ca.RawData));
            }

            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=realtime.example", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("realtime.example");
            request.CertificateExtensions.Add(names.Build());
            using var leaf = request.Create(ca, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddHours(12), RandomNumberGenerator.GetBytes(8));
            return leaf.CopyWithPrivateKey(key);
        }

        private async Task Serve(TcpClient client, X509Certificate2 certificate)
        {
            Session session = null;
            try
            {
                var stream = new SslStream(client.GetStream());
                await stream.AuthenticateAsServerAsync(certificate);
                var length = new byte[4];
                while (true)
                {
                    await stream.ReadExactlyAsync(length);
                    var body = new byte[BitConverter.ToUInt32(length)];
                    await stream.ReadExactlyAsync(body);
                    var message = new MessageBuffer(body, 0, body.Length);
                    lock (sessions)
                    {
                        switch (message.ReadPacketId())
                        {
                            case PacketId.Connect:
                                session = Connect(client, stream, message);
                                break;
                            case PacketId.Heartbeat:
                                Send(session, PacketId.HeartbeatAck, b => { b.Write(0u); b.Write(Now()); });
                                break;
                            case PacketId.SequencedSend:
                                message.ReadUInt32();
                                if (message.ReadPacketKind() == PacketKind.Match)
                                {
                                    Match(session, message.ReadMatchPacketId(), message);
                                }
                                else
                                {
                                    Chat(session, message.ReadChannelKind(), message);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // the socket closed: a leave
                lock (sessions)
                {
                    if (session != null && session.Client == client)
                    {
                        session.Stream = null;
                    }
                }
            }
        }

        private Session Connect(TcpClient client, SslStream stream, MessageBuffer m)
        {
            m.ReadUInt16();
            m.ReadUInt16();
            var auth = new AuthClientInfo
            {
                ClientAppId = m.ReadString(), AccessToken = m.ReadString(), OsVersion = m.ReadString(), Device = m.ReadString(),
                ClientDate = m.ReadString(), Signature = m.ReadString(), SDKVersion = m.ReadString()
            };
            var isReconnect = m.ReadBool();
            var oldSid = m.ReadSessionId();
            Logins.Add(auth);

            var session = isReconnect ? sessions.Find(s => s.Sid == oldSid) : null;
            if (session == null)
            {
                session = new Session { Sid = (SessionId)(uint)(sessions.Count + 1), Nick = auth.AccessToken };
                sessions.Add(session);
            }

            session.Client = client;
            session.Stream = stream;
            Send(session, PacketId.ConnectResult, b =>
            {
                b.Write(session.Nick);
                b.Write(session.Sid);
                b.Write(session.Seq);
                b.Write(0u);
                b.Write(Now());
            });
            if (isReconnect)
            {
                Result(session, session, MatchPacketId.InGameSessionList, b => GameRoom(b, session));
            }

            return session;
        }

        private void Match(Session s, MatchPacketId id, MessageBuffer m)
        {
            switch (id)
            {
                case MatchPacketId.MatchRequest: // RequestMatchMaking: the match is made at once, in a game room here
                    var card = m.ReadString();
                    Result(s, s, MatchPacketId.MatchMakingResponse, b =>
                    {
                        b.Write(card);
                        b.Write("127.0.0.1");
                        b.Write((ushort)Port);
                        b.Write("game-" + card);
                        b.Write(false);
                    });
                    break;
                case MatchPacketId.CancelMatchRequest: // CancelMatchMaking: the request ends without a match
                    Result(s, s, MatchPacketId.MatchMakingResponse, null, ErrorCodeMatch.Close);
                    break;
                case MatchPacketId.CreateRoomRequest: // CreateMatchRoom
                    s.Room = "room-" + (uint)s.Sid;
                    s.Owner = true;
                    Result(s, s, MatchPacketId.CreateRoomResult);
                    Result(s, s, MatchPacketId.UserListInRoom, b => Users(b, s));
                    break;
                case MatchPacketId.LeaveRoomRequest: // LeaveMatchRoom
                    foreach (var o in Room(s))
                    {
                        Result(o, s, MatchPacketId.LeaveUserInRoom, b => User(b, s));
                        if (s.Owner)
                        {
                            Result(o, s, MatchPacketId.DestroyRoom);
                        }
                    }
                    s.Room = null;
                    s.Owner = false;
                    break;
                case MatchPacketId.InviteUserRequest: // InviteUser
                    var invitee = m.ReadString();
                    Result(s, s, MatchPacketId.InviteUserResult);
                    foreach (var o in sessions.Where(o => o.Stream != null && o.Nick == invitee))
                    {
                        Result(o, s, MatchPacketId.InvitedRoom, b =>
                        {
                            b.Write(s.Sid);
                            b.Write(s.Room ?? string.Empty);
                            User(b, s);
                        });
                    }
                    break;
                case MatchPacketId.AcceptInvitationRequest: // AcceptInvitation
                    m.ReadSessionId();
                    var room = m.ReadString();
                    Result(s, s, MatchPacketId.ResponseInviteResult);
                    s.Room = room;
                    foreach (var o in Room(s))
                    {
                        Result(o, s, MatchPacketId.JoinUserInRoom, b => User(b, s));
                    }
                    Result(s, s, MatchPacketId.UserListInRoom, b => Users(b, s));
                    break;
                case MatchPacketId.DeclineInvitationRequest: // DeclineInvitation
                    Result(s, s, MatchPacketId.ResponseInviteResult);
                    break;
                case MatchPacketId.KickUserRequest: // KickUser
                    var nick = m.ReadString();
                    Result(s, s, MatchPacketId.KickUserResult);
                    foreach (var kicked in Room(s).Where(o => o.Nick == nick && Code == ErrorCodeMatch.Success).ToList())
                    {
                        foreach (var o in Room(s))
                        {
                            Result(o, s, MatchPacketId.LeaveUserInRoom, b => User(b, kicked), ErrorCodeMatch.Match_Making_KickedByOwner);
                        }
                        kicked.Room = null;
                    }
                    break;
                case MatchPacketId.MatchChatRequest: // ChatToMatchRoom, ChatToGameRoom
                    var mode = m.ReadByte();
                    var text = m.ReadString();
                    foreach (var o in Room(s))
                    {
                        Result(o, s, MatchPacketId.MatchChat, b => { b.Write(mode); b.Write(text); });
                    }
                    break;
                case MatchPacketId.RelayDataRequest: // SendDataToInGameRoom
                    var data = m.Read(m.ReadInt32());
                    foreach (var o in Room(s))
                    {
                        Result(o, s, MatchPacketId.MatchRelay, b => { b.Write(data.Length); b.Write(data); });
                    }
                    break;
                case MatchPacketId.JoinGameRoomRequest: // JoinGameRoom: the first one in is the super gamer; the game starts at once
                    s.Room = m.ReadString();
                    s.Super = Room(s).All(o => o == s || !o.Super);
                    Result(s, s, MatchPacketId.InGameSessionList, b => GameRoom(b, s));
                    foreach (var o in Room(s))
                    {
                        Result(o, s, MatchPacketId.InGameAccess, b => Record(b, s));
                    }
                    Sequenced(s, s, PacketKind.Match, b => b.Write(MatchPacketId.GameStart));
                    break;
                case MatchPacketId.GameResultRequest: // MatchEnd
                    Result(s, s, MatchPacketId.MatchResult);
                    break;
            }
        }

        private void Chat(Session s, ChannelKind kind, MessageBuffer m)
        {
            ChannelId channel;
            switch (kind)
            {
                case ChannelKind.Group: // join the group's channel
                    s.Room = "group-" + m.ReadString();
                    if (!groups.Contains(s.Room))
                    {
                        groups.Add(s.Room);
                    }
                    channel = (ChannelId)(uint)groups.IndexOf(s.Room);
                    Inform(s, s, ChannelKind.JoinNew, b =>
                    {
                        b.Write(channel);
                        b.Write((short)Room(s).Count());
                        foreach (var o in Room(s))
                        {
                            b.Write(o.Nick);
                            b.Write(o.Sid);
                        }
                    });
                    foreach (var o in Room(s))
                    {
                        Inform(o, s, ChannelKind.JoinOther, b => { b.Write(channel); b.Write(s.Nick); b.Write(s.Sid); });
                    }
                    break;
                case ChannelKind.LeaveChannel:
                    channel = m.ReadChannelId();
                    foreach (var o in Room(s))
                    {
                        Inform(o, s, o == s ? ChannelKind.LeaveOwner : ChannelKind.LeaveOther, b => { b.Write(channel); b.Write(s.Nick); b.Write(s.Sid); });
                    }
                    s.Room = null;
                    break;
                case ChannelKind.SendChat:
                    channel = m.ReadChannelId();
                    var text = m.ReadString();
                    foreach (var o in Room(s))
                    {
                        Inform(o, s, ChannelKind.ChatMessage, b => { WriteCode(b); b.Write(channel); Success(b, s.Nick, text); });
                    }
                    break;
                case ChannelKind.SendWhisper:
                    var to = m.ReadString();
                    var whisper = m.ReadString();
                    foreach (var o in sessions.Where(o => o.Stream != null && (o == s || o.Nick == to)))
                    {
                        Inform(o, s, ChannelKind.WhisperMessage, b => { WriteCode(b); Success(b, s.Nick, to, whisper); });
                    }
                    break;
                case ChannelKind.SendGlobalChat:
                    var global = m.ReadString();
                    foreach (var o in sessions.Where(o => o.Stream != null))
                    {
                        Inform(o, s, ChannelKind.GlobalChatMessage, b => { WriteCode(b); Success(b, s.Nick, global); });
                    }
                    break;
            }
        }

        /// <summary>The live sessions in s's room (only s when it is in none).</summary>
        private IEnumerable<Session> Room(Session s)
        {
            return sessions.Where(o => o.Stream != null && (o == s || s.Room != null && o.Room == s.Room));
        }

        private void WriteCode(MessageBuffer b)
        {
            b.Write((ushort)Code);
            b.Write(Code == ErrorCodeMatch.Success ? string.Empty : Code.ToString());
        }

        private void Success(MessageBuffer b, params string[] fields)
        {
            foreach (var field in Code == ErrorCodeMatch.Success ? fields : new string[0])
            {
                b.Write(field);
            }
        }

        private static void User(MessageBuffer b, Session s)
        {
            b.Write(s.Sid);
            b.Write(s.Nick);
        }

        private void Users(MessageBuffer b, Session s)
        {
            b.Write((ushort)Room(s).Count());
            foreach (var o in Room(s))
            {
                User(b, o);
            }
        }

        private static void Record(MessageBuffer b, Session s)
        {
            User(b, s);
            b.Write(s.Super);
            b.Write((byte)0);
            for (var i = 0; i < 7; i++)
            {
                b.Write(0);
            }
        }

        private void GameRoom(MessageBuffer b, Session s)
        {
            b.Write("127.0.0.1");
            b.Write((ushort)Port);
            b.Write(s.Room ?? string.Empty);
            b.Write(false);
            b.Write((ushort)Room(s).Count());
            foreach (var o in Room(s))
            {
                Record(b, o);
            }
        }

        /// <summary>A match result: id, code, reason, then the payload when the code lets it (Success; a kick's leave).</summary>
        private void Result(Session to, Session from, MatchPacketId id, Action<MessageBuffer> payload = null, ErrorCodeMatch? code = null)
        {
            var result = code ?? Code;
            Sequenced(to, from, PacketKind.Match, b =>
            {
                b.Write(id);
                b.Write((ushort)result);
                b.Write(result == ErrorCodeMatch.Success ? string.Empty : result.ToString());
                if (result == ErrorCodeMatch.Success || result == ErrorCodeMatch.Match_Making_KickedByOwner)
                {
                    payload?.Invoke(b);
                }
            });
        }

        private void Inform(Session to, Session from, ChannelKind kind, Action<MessageBuffer> body)
        {
            Sequenced(to, from, PacketKind.Chat, b => { b.Write(kind); body(b); });
        }

        private void Sequenced(Session to, Session from, PacketKind kind, Action<MessageBuffer> body)
        {
            Send(to, PacketId.SequencedReceive, b =>
            {
                b.Write(to.Seq++);
                b.Write(from.Sid);
                b.Write(kind);
                body(b);
            });
        }

        private static void Send(Session to, PacketId id, Action<MessageBuffer> body)
        {
            var b = new MessageBuffer();
            b.Write(id);
            body(b);
            b.WriteLength();
            try
            {
                to.Stream?.Write(b.GetSegment().Array, 0, b.GetSegment().Count);
            }
            catch (IOException)
            {
                // the session has gone
            }
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
