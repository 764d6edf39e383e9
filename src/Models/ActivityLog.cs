/*
 * Holds one operation-log record as plain get/set properties over private fields and implements
 * IEntity. Nothing here validates or fills in values, so a field that is never set keeps its type
 * default.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 操作日志实体
    /// </summary>
    public class ActivityLog : IEntity
    {
        /// <summary>
        /// id
        /// </summary>
        private Guid _Id;
        /// <summary>
        /// A new instance holds Guid.Empty here until a caller assigns an identifier, because the
        /// class never generates one.
        /// </summary>
        public Guid Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// 日志类型枚举
        /// </summary>
        private int _LogType;
        /// <summary>
        /// Stored as a raw int, and the setter accepts any value, including numbers that no enum
        /// member names.
        /// </summary>
        public int LogType
        {
            get { return _LogType; }
            set { _LogType = value; }
        }

        /// <summary>
        /// 操作者
        /// </summary>
        private string _UserID;
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        /// <summary>
        /// 日志时间
        /// </summary>
        private DateTime _LogTime;
        /// <summary>
        /// Reads DateTime.MinValue when it is never set, and no time-zone conversion happens here.
        /// </summary>
        public DateTime LogTime
        {
            get { return _LogTime; }
            set { _LogTime = value; }
        }

        /// <summary>
        /// 登录IP
        /// </summary>
        private string _LoginIP;
        public string LoginIP
        {
            get { return _LoginIP; }
            set { _LoginIP = value; }
        }

        /// <summary>
        /// 日志信息
        /// </summary>
        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
    }
}
