/*
 * Records failed SMS verification-code attempts for a user: a primary key, the user id, when the
 * record was created, until when it takes effect and a count.
 */
using System;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 短信验证码验证失败信息
    /// </summary>
    public class SMSVerifyCodeFailInfo
    {
        #region 成员变量

        /// <summary>
        /// id starts at 0 until a key is assigned.
        /// </summary>
        private int id;
        private string userId;
        private DateTime createTime;
        /// <summary>
        /// Both DateTime fields start at DateTime.MinValue; nothing here sets or compares them, so
        /// any check of whether the record is still in effect happens in the caller.
        /// </summary>
        private DateTime effectiveTime;
        /// <summary>
        /// Despite its name, deadline is an int and, per its property comment, holds the number of
        /// verification attempts rather than a point in time; EffectiveTime holds the time limit.
        /// </summary>
        private int deadline;

        #endregion 成员变量

        #region 属性

        /// <summary>
        /// 主键
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserID
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }
            set
            {
                this.createTime = value;
            }
        }

        /// <summary>
        /// 生效期限
        /// </summary>
        public DateTime EffectiveTime
        {
            get
            {
                return effectiveTime;
            }
            set
            {
                this.effectiveTime = value;
            }
        }

        /// <summary>
        /// 验证次数
        /// </summary>
        public int Deadline
        {
            get
            {
                return deadline;
            }
            set
            {
                this.deadline = value;
            }
        }

        #endregion 属性
    }
}
