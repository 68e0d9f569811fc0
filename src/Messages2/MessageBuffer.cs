/*
 * Serializes and parses binary messages. In writable mode each Write overload appends a fixed-size
 * value, a ushort-prefixed UTF-8 string or a count-prefixed list at _pos, growing the array as
 * needed, and WriteLength can then prepend a length header. In read-only slice mode the buffer
 * wraps an existing array range, and every Read method consumes bytes from _readpos through one
 * bounds-checked copy. Numbers go through BitConverter, so byte order follows the running machine,
 * and composite readers and writers walk their fields in a fixed order that both sides must share.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using GALVOVEL.Realtime;

namespace Messages2
{
    internal class MessageBuffer : ICloneable {
        /// <summary>
        /// Writable mode starts with a 1024-byte array, offset 0 and no content.
        /// </summary>
        public MessageBuffer() {
            _buff = new byte[1024];
            _useSlice = false;
        }

        /// <summary>
        /// Wraps length bytes starting at offset in the caller's array without copying, so later
        /// changes to that array show through; _pos marks where readable data ends.
        /// </summary>
        public MessageBuffer(byte[] buffer, int offset, int length) {
            _buff = buffer;
            _readpos = 0;
            _tmpBuffer = new byte[16];
            _tmpBuffer2 = new byte[16];
            _offset = offset;
            _useSlice = true;
            _pos = length;
        }
        
        /// <summary>
        /// Copies only the content range, _offset up to _offset + length, into a new array.
        /// </summary>
        public byte[] ToArray() {
            byte[] buffCopy = new byte[GetLength()];
            Buffer.BlockCopy(_buff, _offset, buffCopy, 0, GetLength());
            return buffCopy;
        }
        
        /// <summary>
        /// Returns a read-only view over the same array and range with the read position back at 0,
        /// so the clone cannot write even if this instance can.
        /// </summary>
        public object Clone() {
            return new MessageBuffer(_buff, _offset, _pos);
        }
        
        /// <summary>
        /// Remaining bytes are checked before allocating: asking for 4 bytes with 3 left throws
        /// OverflowException and leaves the read position unchanged.
        /// </summary>
        public byte[] Read(int size) {
            if (size > GetRemaining()) {
                throw new OverflowException("Stream length less then numBytes.");
            }
            byte[] result = new byte[size];
            Read(result, 0, size);
            return result;
        }

        public byte ReadByte() {
            ReadIntoTemp(1);
            return _tmpBuffer[0];
        }

        public sbyte ReadSByte() {
            ReadIntoTemp(1);
            return (sbyte)_tmpBuffer[0];
        }

        public bool ReadBool() {
            ReadIntoTemp(1);
            // BitConverter.ToBoolean treats any nonzero byte as true.
            return BitConverter.ToBoolean(_tmpBuffer, 0);
        }
        
        public short ReadInt16() {
            ReadIntoTemp(2);
            return BitConverter.ToInt16(_tmpBuffer, 0);
        }

        public ushort ReadUInt16() {
            ReadIntoTemp(2);
            return BitConverter.ToUInt16(_tmpBuffer, 0);
        }

        public int ReadInt32() {
            ReadIntoTemp(4);
            return BitConverter.ToInt32(_tmpBuffer, 0);
        }

        public uint ReadUInt32() {
            ReadIntoTemp(4);
            return BitConverter.ToUInt32(_tmpBuffer, 0);
        }
        
        
        public long ReadInt64() {
            ReadIntoTemp(8);
            return BitConverter.ToInt64(_tmpBuffer, 0);
        }

        public ulong ReadUInt64() {
            ReadIntoTemp(8);
            return BitConverter.ToUInt64(_tmpBuffer, 0);
        }
        
        public string ReadString() {
            // Strings are a ushort byte count followed by that many UTF-8 bytes; a zero count
            // returns empty without reading further.
            var len = ReadUInt16();
            if (0 == len) return string.Empty;
            var tmpByte = Read(len);
            return Encoding.UTF8.GetString(tmpByte);
        }
        
        /// <summary>
        /// Enum readers take one byte and cast it without checking that it names a defined member.
        /// </summary>
        public GALVOVEL.Realtime.ChannelType ReadChannelType() {
            return (GALVOVEL.Realtime.ChannelType)ReadByte();
        }

        public Protocol.PacketId ReadPacketId() {
            return (Protocol.PacketId)ReadByte();
        }

        public Status.PacketKind ReadPacketKind() {
            return (Status.PacketKind)ReadByte();
        }

        public Results.MatchPacketId ReadMatchPacketId() {
            return (Results.MatchPacketId)ReadByte();
        }

        /// <summary>
        /// Session and channel ids travel as four-byte unsigned values.
        /// </summary>
        public SessionId ReadSessionId() {
            return (SessionId)ReadUInt32();
        }

        public ChannelId ReadChannelId() {
            return (ChannelId)ReadUInt32();
        }

        public ErrorCodeMatch ReadErrorCode() {
            return (ErrorCodeMatch)ReadUInt16();
        }
        
        public SystemNotificationType ReadSystemNotificationType() {
            return (SystemNotificationType)ReadByte();
        }
        
        public List<ChatChannelInfo> ReadChatChannelInfoList() {
            // A ushort entry count comes first, then each entry's channel type byte, four strings
            // and three Int32 values, in that order.
            var numOfList = ReadUInt16();
            var ret = new List<ChatChannelInfo>();
            if (0 == numOfList) return ret;

            for (var i = 0; i < numOfList; i++) {
                var d = new ChatChannelInfo();
                d.m_channelType = ReadChannelType();
                d.m_uuid = ReadString();
                d.m_alias = ReadString();
                d.m_registrationDate = ReadString();
                d.m_serverHostName = ReadString();
                d.m_serverPort = ReadInt32();
                d.m_joinedUserCount = ReadInt32();
                d.m_maxUserCount = ReadInt32();
                ret.Add(d);
            }

            return ret;
        }

        public Lobby.ChannelKind ReadChannelKind() {
            return (Lobby.ChannelKind)ReadByte();
        }

        public MatchChatModeType ReadMatchChatModeType() {
            return (MatchChatModeType)ReadByte();
        }

        public MatchUserGameRecord ReadMatchUserGameRecord() {
            var rec = new MatchUserGameRecord();
            // The field order mirrors Write(MatchUserGameRecord), so a change to one must be
            // matched in the other.
            rec.m_sessionId = ReadSessionId();
            rec.m_nickname = ReadString();
            rec.m_isSuperGamer = ReadBool();
            rec.m_teamNumber = ReadByte();
            rec.m_numberOfMatches = ReadInt32();
            rec.m_numberOfWin = ReadInt32();
            rec.m_numberOfDraw = ReadInt32();
            rec.m_numberOfDefeats = ReadInt32();
            rec.m_numberOfChampionship = ReadInt32();
            rec.m_points = ReadInt32();
            rec.m_mmr = ReadInt32();
            return rec;
        }

        public List<MatchUserGameRecord> ReadMatchUserGameRecordList() {
            var len = ReadUInt16();
            if (0 == len) return new List<MatchUserGameRecord>();
            // Capacity is preallocated from the count prefix so the list does not regrow while it
            // fills.
            var ret = new List<MatchUserGameRecord>(len);
            for (var i = 0; i < len; i++)
            {
                ret.Add(ReadMatchUserGameRecord());
            }

            return ret;
        }

        public TcpEndPoint ReadTcpEndPoint()
        {
            var d = new TcpEndPoint();
            d.m_address = ReadString();
            d.m_port = ReadUInt16();
            return d;
        }

        public MatchInGameRoomInfo ReadMatchInGameRoomInfo()
        {
            var d = new MatchInGameRoomInfo();
            // The nested endpoint is read first because its address and port precede the token in
            // the stream.
            d.m_inGameServerEndPoint = ReadTcpEndPoint();
            d.m_inGameRoomToken = ReadString();
            d.m_enableSandbox = ReadBool();
            return d;
        }

        public MatchMakingUserInfo ReadMatchMakingUserInfo()
        {
            var d = new MatchMakingUserInfo();
            d.m_sessionId = ReadSessionId();
            d.m_nickName = ReadString();
            return d;
        }

        public List<MatchMakingUserInfo> ReadMatchMakingUserInfoList()
        {
            var numOfList = ReadUInt16();
            var ret = new List<MatchMakingUserInfo>();
            if (0 == numOfList) return ret;
            for (var i = 0; i < numOfList; i++)
            {
                ret.Add(ReadMatchMakingUserInfo());
            }

            return ret;
        }

        public void WriteLength() {
            // The header holds the body length taken before the prefix is inserted, so it excludes
            // itself. The first Config.ProtocolLimits.LengthPrefixSize bytes of the Int32 encoding
            // go to the front, shifting the body, so call this once after the body is complete.
            var buff = BitConverter.GetBytes(_pos);
            Write(buff, 0, Config.ProtocolLimits.LengthPrefixSize, true);
        }

        public void Write(byte[] rhs, int offset, int size, bool isPushFront=false) {
            if (_useSlice) {
                throw new InvalidOperationException("This message class can only read.");
            }

            // The array grows when fewer than size bytes are free after _pos: at 1024 bytes with
            // _pos 1000 and size 100 only 24 are free, so it becomes 2148 bytes with content kept
            // in place.
            if (GetCapacity() <= 0 || GetCapacity() < size) {
                Array.Resize<byte>(ref _buff, _buff.Length * 2 + size);
            }

            if (!isPushFront)
            {
                Buffer.BlockCopy(rhs, offset, _buff, _pos, size);
            }
            else
            {
                // Push-front first shifts the existing _pos bytes right by size, then copies the
                // new bytes into the gap at index 0.
                Buffer.BlockCopy(_buff, 0, _buff, size, _pos);
                Buffer.BlockCopy(rhs, offset, _buff, 0, size);
            }

            _pos += size;
        }

        public void Write(byte[] rhs) {
            Write(rhs, 0, rhs.Length);
        }

        public void Write(bool rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 1);
        }

        public void Write(byte rhs) {
            // Only the first byte of the two-byte encoding is kept, which on a little-endian
            // machine is the value itself.
            byte[] buff = BitConverter.GetBytes((short)rhs);
            Write(buff, 0, 1);
        }

        public void Write(sbyte rhs) {
            byte[] buff = BitConverter.GetBytes((short)rhs);
            Write(buff, 0, 1); 
        }

        public void Write(short rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 2); 
        }

        public void Write(ushort rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 2); 
        }

        public void Write(int rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 4); 
        }

        public void Write(uint rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 4); 
        }

        public void Write(long rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 8);
        }

        public void Write(ulong rhs) {
            byte[] buff = BitConverter.GetBytes(rhs);
            Write(buff, 0, 8);
        }

        public void Write(string rhs) {
            // An empty string writes only a zero count, matching ReadString's early return.
            // Otherwise the count is the UTF-8 byte length, not the character count: "héllo"
            // encodes to 6 bytes and takes 8 in total. Convert.ToUInt16 throws OverflowException
            // beyond 65535 bytes.
            if (rhs == string.Empty) {
                Write((ushort)0);
            } else {
                var buff = Encoding.UTF8.GetBytes(rhs);
                Write(Convert.ToUInt16(buff.Length));
                Write(buff, 0, buff.Length);
            }
        }

        public void Write(MessageBuffer rhs) {
            // Appends the other buffer's whole content from its offset, regardless of how far it
            // has been read.
            Write(rhs._buff, rhs._offset, rhs.GetLength());
        }

        public void Write(GALVOVEL.Realtime.ChannelType rhs) {
            // Convert.ToByte throws OverflowException for an enum value outside 0 to 255 instead
            // of truncating it.
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(Protocol.PacketId rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(Status.PacketKind rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(Lobby.ChannelKind rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(SessionId rhs) {
            Write(System.Convert.ToUInt32(rhs));
        }

        public void Write(ChannelId rhs) {
            Write(System.Convert.ToUInt32(rhs));
        }

        public void Write(AuthClientInfo rhs) {
            // The seven fields are written in this order, each through the overload for its type,
            // and a reader must consume them in the same order.
            Write(rhs.ClientAppId);
            Write(rhs.AccessToken);
            Write(rhs.OsVersion);
            Write(rhs.Device);
            Write(rhs.ClientDate);
            Write(rhs.Signature);
            Write(rhs.SDKVersion);
        }

        public void Write(Results.MatchPacketId rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(MatchType rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(MatchModeType rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }

        public void Write(MatchChatModeType rhs) {
            Write(System.Convert.ToByte((int)rhs));
        }
        public void Write(MatchUserGameRecord rhs) {
            Write(rhs.m_sessionId);
            Write(rhs.m_nickname);
            Write(rhs.m_isSuperGamer);
            Write(rhs.m_teamNumber);
            Write(rhs.m_numberOfMatches);
            Write(rhs.m_numberOfWin);
            Write(rhs.m_numberOfDraw);
            Write(rhs.m_numberOfDefeats);
            Write(rhs.m_numberOfChampionship);
            Write(rhs.m_points);
            Write(rhs.m_mmr);
        }

        public void Write(List<MatchUserGameRecord> rhs) {
            if (0 == rhs.Count)
                Write((ushort)0);
            else
            {
                Write((ushort)rhs.Count);
                foreach (var d in rhs) {
                    Write(d);
                }
            }
        }

        public void Write(MatchGameResult result) {
            // Each of the three id lists is a ushort count followed by its ids, and a null list
            // writes count 0, so a reader always finds all three prefixes.
            if (null != result.m_winners) {
                var cnt = result.m_winners.Count;
                if (cnt <= 0) cnt = 0;
                Write((ushort)cnt);
                foreach (var sid in result.m_winners) {
                    Write(sid);
                }
            } else
                Write((ushort)0);

            if (null != result.m_losers) {
                var cnt = result.m_losers.Count;
                if (cnt <= 0) cnt = 0;
                Write((ushort)cnt);
                foreach (var sid in result.m_losers) {
                    Write(sid);
                }
            } else
                Write((ushort)0);

            if (null != result.m_draws) {
                var cnt = result.m_draws.Count;
                if (cnt <= 0) cnt = 0;
                Write((ushort)cnt);
                foreach (var sid in result.m_draws) {
                    Write(sid);
                }
            } else 
                Write((ushort)0);
        }

        public void Write(ReconnectInfo reconnectInfo) {
            Write(reconnectInfo.IsReconnect);
            Write(reconnectInfo.OldSessionId);
        }

        public int GetLength() { return _pos; }
        public int GetReadPosition() { return _readpos; }
        /// <summary>
        /// The position is clamped only from above, so it cannot move past the end of the content.
        /// </summary>
        public void SetReadPosition(int value) { _readpos = Math.Min(_pos, value); }
        public int GetRemaining() { return Math.Max(_pos - _readpos, 0); }
        /// <summary>
        /// Counts the free bytes after the content; Write uses it to decide whether to grow.
        /// </summary>
        private int GetCapacity() { return Math.Max(_buff.Length - _pos, 0); }
        /// <summary>
        /// Wraps the content range without copying it.
        /// </summary>
        public ArraySegment<byte> GetSegment() { return new ArraySegment<byte>(_buff, _offset, _pos); }
        
        private byte[] _buff = null;
        private int _pos = 0;
        private int _readpos = 0;
        
        private byte[] _tmpBuffer = new byte[16];
        private byte[] _tmpBuffer2 = new byte[16];
        
        private void ReadIntoTemp(int numBytes) {
            // Fixed-size reads share the 16-byte scratch array, so widths outside 0 to 16 are
            // rejected and its contents last only until the next read.
            if (null != _tmpBuffer && (numBytes < 0 || numBytes > _tmpBuffer.Length)) throw new ArgumentOutOfRangeException("numBytes");
            Read(_tmpBuffer, 0, numBytes);
        }

        private void Read(byte[] dst, int dstOffset, int size)
        {
            // The single bounds check for every read. Positions are relative to _offset, so in
            // slice mode message index 0 is _offset in the array.
            if (GetRemaining() < size) throw new OverflowException("Stream length less then numBytes.");
            Buffer.BlockCopy(_buff, _readpos + _offset, dst, dstOffset, size);
            _readpos += size;
        }
        
        /// <summary>
        /// Only the slice constructor sets _offset; writable buffers keep 0, so Write can index
        /// from the array start.
        /// </summary>
        private readonly int _offset = 0;
        private readonly bool _useSlice = false;
    }
}
