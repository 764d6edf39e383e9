/*
 * Holds one log entry tying a user and a connected system code to a time, a login address,
 * authentication values and a message. All members are plain storage; nothing here fills LogID or
 * LogTime, so they keep Guid.Empty and DateTime.MinValue until the caller sets them.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    public class Log : IEntity
    {
        #region  成员变量

        private Guid m_LogID;
        /// <summary>
        /// LogType is a bare integer; no set of allowed values is defined in this class.
        /// </summary>
        private int m_LogType;
        private string m_UserID;
        private DateTime m_LogTime;
        /// <summary>
        /// SystemCode is a plain string here, so matching it to a ConnectedSystem.SystemCode is up
        /// to the caller.
        /// </summary>
        private string m_SystemCode;
        private string m_LoginIP;
        /// <summary>
        /// The three Auth fields are kept as opaque strings; this class neither parses nor checks
        /// them.
        /// </summary>
        private string m_AuthNum;
        private string m_AuthToke;
        private string m_AuthMAC;
        private string m_Message;

        #endregion

        #region  构造函数

        public Log()
        { }

        #endregion

        #region  属性

        public Guid LogID
        {
            get { return m_LogID; }
            set { m_LogID = value; }
        }

        public int LogType
        {
            get { return m_LogType; }
            set { m_LogType = value; }
        }

        public string UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        public DateTime LogTime
        {
            get { return m_LogTime; }
            set { m_LogTime = value; }
        }

        public string SystemCode
        {
            get { return m_SystemCode; }
            set { m_SystemCode = value; }
        }

        public string LoginIP
        {
            get { return m_LoginIP; }
            set { m_LoginIP = value; }
        }

        public string AuthNum
        {
            get { return m_AuthNum; }
            set { m_AuthNum = value; }
        }

        public string AuthToke
        {
            get { return m_AuthToke; }
            set { m_AuthToke = value; }
        }

        public string AuthMAC
        {
            get { return m_AuthMAC; }
            set { m_AuthMAC = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        #endregion
    }
}
