/*
 * Serializable account policy record, an ID and a maximum password age, kept as plain properties
 * over private fields with no range checks.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 账户策略
    /// </summary>
    [Serializable]
    public class AccountPolicy : IEntity
    {
        private int m_ID;
        private int m_maxPwdAge;

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>
        /// 密码最长使用期限
        /// </summary>
        public int maxPwdAge
        {
            get { return m_maxPwdAge; }
            set { m_maxPwdAge = value; }
        }
    }
}
