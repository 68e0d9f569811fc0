using System;
using UnityEngine;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Class that performs measurement of RTT (Round Trip Time) with the server.
    /// </summary>
    public class Latency {
        /// <summary>
        /// Minimum value of RTT, in milliseconds.
        /// </summary>
        public long MinLatency { get; internal set; }

        /// <summary>
        /// Maximum value of RTT, in milliseconds.
        /// </summary>
        public long MaxLatency { get; internal set; }

        /// <summary>
        /// The most recently measured RTT, in milliseconds.
        /// </summary>
        public long NowLatency { get; internal set; }

        /// <summary>
        /// Average value of RTT, in milliseconds.
        /// </summary>
        public long AvgLatency { get { return (_count > 0) ? (_total / _count) : 0; } }

        public Latency() {
            MinLatency = Int64.MaxValue;
            MaxLatency = 0;
            NowLatency = 0;
        }

        /// <summary>
        /// Convenient display text.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("RTT Min/Avg/Max: ").Append(MinLatency).Append("/").Append(AvgLatency).Append("/").Append(MaxLatency).Append(" ms");
            return builder.ToString();
        }
        
        /// <summary>
        /// Convenient display text.
        /// </summary>
        public string ToString(string arg) {
            switch (arg) {
                case "min": return MinLatency.ToString() + " ms";
                case "max": return MaxLatency.ToString() + " ms";
                case "avg": return AvgLatency.ToString() + " ms";
                case "now": return NowLatency.ToString() + " ms";
            }
            return ToString();
        }
        
        internal void Reset() {
            _count = 0;
            MinLatency = Int64.MaxValue;
            MaxLatency = 0;
            _total = 0;
        }

        internal void MarkSent() {
            _count++;
            _sentAtMs = (long)(DateTime.UtcNow - _start).TotalMilliseconds;
        }

        internal void RecordReceive() {
            if (_count <= 0) return;

            NowLatency = (long)(DateTime.UtcNow - _start).TotalMilliseconds - _sentAtMs;

            if (NowLatency > MaxLatency) {
                MaxLatency = NowLatency;
            }

            if (NowLatency < MinLatency) {
                MinLatency = NowLatency;
            }

            _total += NowLatency;
        }

        private DateTime _start = new DateTime(1970, 1, 1, 0, 0, 0);
        private long _sentAtMs = 0;
        private int _count = 0;
        private long _total = 0;
    }
}
