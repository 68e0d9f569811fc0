/*
 * Keeps a growing byte queue. Append copies bytes just past the unread data, and Consume only
 * advances _readOffset without moving any bytes. When the tail runs short, Compact slides the
 * unread bytes to index 0 before Append considers enlarging the array. GetBuffer and GetReadOffset
 * expose the backing array so callers can read unread bytes in place.
 */
using System;

namespace Buffers
{
    internal class RingBuffer
    {
        private byte[] _buffer = null;
        private int _readOffset = 0;
        private int _count = 0;

        public RingBuffer()
        {
            _buffer = new byte[4096];
        }

        public int GetCount() { return _count; }

        private void SetCount(int value) { _count = value; }

        public int GetCapacity() { return _buffer.Length; }

        /// <summary>
        /// Unread bytes occupy _readOffset up to _readOffset + count, so new data is written
        /// directly after them.
        /// </summary>
        private int GetWriteOffset() { return _readOffset + GetCount(); }

        private int GetFreeSpace() { return GetCapacity() - GetWriteOffset(); }

        private void Compact()
        {
            // With nothing consumed the data already starts at index 0, so there is nothing to
            // shift.
            if (_readOffset <= 0) return;

            if (GetCount() > 0)
            {
                Buffer.BlockCopy(_buffer, _readOffset, _buffer, 0, GetCount());
            }
            _readOffset = 0;
        }

        public void Append(byte[] data, int offset, int count)
        {
            if (GetFreeSpace() < count)
            {
                Compact();
                if (GetFreeSpace() < count)
                {
                    // After compaction, doubling plus count always fits the request: a 4096-byte
                    // array needing 5000 more bytes grows to 13192.
                    Array.Resize<byte>(ref _buffer, _buffer.Length * 2 + count);
                }
            }
            Buffer.BlockCopy(data, offset, _buffer, GetWriteOffset(), count);
            SetCount(GetCount() + count);
        }

        public int Consume(int count)
        {
            // The request is clamped, which lets ConsumeAll pass the capacity and still consume
            // exactly the stored count.
            count = Math.Min(GetCount(), count);
            _readOffset += count;
            SetCount(GetCount() - count);
            return count;
        }

        public int ConsumeAll()
        {
            return Consume(GetCapacity());
        }

        public void CopyTo(ref byte[] destination, int offset, int count)
        {
            Buffer.BlockCopy(_buffer, _readOffset, destination, offset, count);
        }

        public byte[] GetBuffer() { return _buffer; }

        public int GetReadOffset() { return _readOffset; }
    }
}
