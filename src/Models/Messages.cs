/*
 * Describes one outgoing message and its delivery progress: content, title, target, type,
 * priority, timestamps, status, retry count and error text. The integer codes for type, priority
 * and status are listed on their properties but not enforced, so any int can be stored. Status,
 * TryTimes, ErrorInfo and SendTime record delivery results, while CreateTime records when the
 * message was made.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    public class Messages : IEntity
    {
        #region  成员变量

        private string m_Content;
        private DateTime m_CreateTime;
        /// <summary>
        /// This string property shares its name with the ErrorInfo class in this namespace; inside
        /// Messages the simple name ErrorInfo refers to the property, not the class.
        /// </summary>
        private string m_ErrorInfo;
        private Guid m_MessageID;

        /// <summary>
        /// MessageType starts at 0, outside the 1 to 3 codes listed on its property; Priority below
        /// starts at 0 in the same way.
        /// </summary>
        private int m_MessageType;

        private int m_Priority;

        /// <summary>
        /// SendTime and TargetTime are non-nullable DateTime, so an unsent message holds
        /// DateTime.MinValue rather than null unless a value is assigned.
        /// </summary>
        private DateTime m_SendTime;

        /// <summary>
        /// Status starts at 0, which the Status codes list as not yet delivered, so a new Messages
        /// is undelivered without any explicit set.
        /// </summary>
        private int m_Status;

        private string m_Target;

        private DateTime m_TargetTime;

        private string m_Title;

        /// <summary>
        /// TryTimes starts at 0 and nothing here increments it; it changes only when a caller
        /// assigns a new count.
        /// </summary>
        private int m_TryTimes;

        #endregion

        #region  构造方法

        public Messages()
        { }

        #endregion

        #region  属性

        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public DateTime CreateTime
        {
            get { return m_CreateTime; }
            set { m_CreateTime = value; }
        }

        public string ErrorInfo
        {
            get { return m_ErrorInfo; }
            set { m_ErrorInfo = value; }
        }

        public Guid MessageID
        {
            get { return m_MessageID; }
            set { m_MessageID = value; }
        }

        /// <summary>
        /// 表示消息 类型
        /// 1 — 邮件
        /// 2 — 手机
        /// 3 — 短信（手机）
        /// </summary>
        public int MessageType
        {
            get { return m_MessageType; }
            set { m_MessageType = value; }
        }

        /// <summary>
        /// 表示消息 优先级
        /// 1 — 高（80-100）
        /// 2 — 中（20-80）
        /// 3 — 低（0-20）
        /// </summary>
        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public DateTime SendTime
        {
            get { return m_SendTime; }
            set { m_SendTime = value; }
        }

        /// <summary>
        /// 表示消息 状态
        /// 1 已投递
        /// 0 未投递
        /// -1 投递失败
        /// -2 投递超时
        /// </summary>
        public int Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public string Target
        {
            get { return m_Target; }
            set { m_Target = value; }
        }

        public DateTime TargetTime
        {
            get { return m_TargetTime; }
            set { m_TargetTime = value; }
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        /// <summary>
        /// 投递失败或者超时的情况下，此字段记录消息投递的尝试次数
        /// </summary>
        public int TryTimes
        {
            get { return m_TryTimes; }
            set { m_TryTimes = value; }
        }

        #endregion
    }
}
