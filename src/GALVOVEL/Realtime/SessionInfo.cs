/*
 * Immutable identity of a chat or match participant: a session id, a nickname and whether it is
 * remote. The static constructor builds None and Local before first use. Both sentinels carry
 * SessionId.None and an empty nickname and differ only in IsRemote. Equals looks at session id and
 * nickname but not IsRemote, so None.Equals(Local) returns true.
 */
using System;
using System.Diagnostics;

namespace GALVOVEL.Realtime
{
    public class SessionInfo
    {
        #region Objects
        public static readonly SessionInfo None;
        public static readonly SessionInfo Local;
        #endregion

        #region Variables
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SessionId _sessionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _nickname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _isRemote;
        #endregion

        #region Properties
        /// <summary>
        /// The setters are private, so values are fixed once the constructor runs.
        /// </summary>
        public SessionId SessionId { get => _sessionId; private set => _sessionId = value; }
        public string NickName { get => _nickname; private set => _nickname = value; }
        public bool IsRemote { get => _isRemote; private set => _isRemote = value; }
        #endregion

        #region Constructors
        internal SessionInfo(SessionId sessionId, string nickName, bool isRemote = true)
        {
            _nickname = string.Empty;
            _isRemote = true;

            this.SessionId = sessionId;
            this.NickName = nickName;
            this.IsRemote = isRemote;
        }
        #endregion

        #region Overrided Methods
        public override string ToString()
        {
            return string.Format("NickName: {0}, IsRemote: {1}", NickName, IsRemote);
        }
        #endregion

        #region Methods
        /// <summary>
        /// An overload, not an override of Equals(object); the == operator and object-typed
        /// comparisons still compare references.
        /// </summary>
        public bool Equals(SessionInfo rhs)
        {
            // A null argument throws ArgumentException instead of returning false.
            if (rhs == null)
                throw new ArgumentException("Arugument is null");

            // String.CompareTo is culture-sensitive, so the nicknames are compared under the
            // current culture rules, not ordinally.
            return SessionId == rhs.SessionId && (NickName.CompareTo(rhs.NickName) == 0);
        }

        /// <summary>
        /// Hashes only the session id; objects that Equals treats as equal share a session id, so
        /// their hashes match.
        /// </summary>
        public override int GetHashCode()
        {
            return -1268064950 + SessionId.GetHashCode();
        }
        #endregion

        #region Static Constructor
        static SessionInfo()
        {
            None = new SessionInfo(SessionId.None, string.Empty, true);
            Local = new SessionInfo(SessionId.None, string.Empty, false);
        }
        #endregion
    }
}
