/*
 * Serializable record linking a system code to a user, organization, group or position, plus an
 * Enable flag; every property simply reads or writes its private field without checks.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 应用系统授权：一个系统与用户、组织、职务或工作组之间的授权记录
    /// </summary>
    [Serializable]
    public class AuthInfo : IEntity
    {
        #region  成员变量

        private string m_SystemCode;
        /// <summary>
        /// The organization, group and position IDs are nullable, so a record can leave a target
        /// kind unset instead of holding 0; OrgID is long while the other two are int.
        /// </summary>
        private long? m_OrgID;
        private int? m_GroupID;
        private int? m_PositionID;
        private string m_UserID;
        private bool m_Enable;

        #endregion

        #region  属性

        public string SystemCode
        {
            get { return m_SystemCode; }
            set { m_SystemCode = value; }
        }

        public long? OrgID
        {
            get { return m_OrgID; }
            set { m_OrgID = value; }
        }

        public int? GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value; }
        }

        public int? PositionID
        {
            get { return m_PositionID; }
            set { m_PositionID = value; }
        }

        public string UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        public bool Enable
        {
            get { return m_Enable; }
            set { m_Enable = value; }
        }

        #endregion
    }
}
