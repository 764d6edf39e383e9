/*
 * Carries one recorded error as an id, a numeric type, the message text and the stack trace text,
 * each stored exactly as given with no checks.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 错误记录
    /// </summary>
    public class ErrorInfo : IEntity
    {
        #region 成员变量

        /// <summary>
        /// InfoID is a Guid value type, so a new ErrorInfo holds Guid.Empty until one is assigned;
        /// InfoType likewise starts at 0.
        /// </summary>
        private Guid m_InfoID;
        private int m_InfoType;
        private string m_Message;
        private string m_StackTrace;

        #endregion

        #region 构造函数

        public ErrorInfo()
        { }

        #endregion

        #region 属性

        public Guid InfoID
        {
            get { return m_InfoID; }
            set { m_InfoID = value; }
        }

        public int InfoType
        {
            get { return m_InfoType; }
            set { m_InfoType = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public string StackTrace
        {
            get { return m_StackTrace; }
            set { m_StackTrace = value; }
        }

        #endregion
    }
}
