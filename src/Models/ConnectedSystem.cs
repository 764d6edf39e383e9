/*
 * Holds one connected application system's settings as a plain data object: identity codes, names,
 * address, ordering and display flags, plus the users, organizations, positions and groups it is
 * authorized for. Every property reads and writes its own backing field with no checks, so any
 * validation or defaulting happens in whatever code fills the object. The four authorization lists
 * start as null and stay null until assigned, so readers should test for null before iterating.
 * ConnectedSystemEnable extends it with a single Enable flag for reporting whether assigning a
 * system succeeded.
 */
using System;
using System.Collections.Generic;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// Marked serializable so instances can pass through binary serialization; any non-null User,
    /// Organization, Position or Group held in the lists must be serializable as well for that to
    /// succeed.
    /// </summary>
    [Serializable]
    public class ConnectedSystem : IEntity
    {
        #region  成员变量

        private string m_SystemCode;
        private string m_SystemEnName;
        private string m_SystemChName;
        private string m_SystemURL;
        private string m_ShortName;
        /// <summary>
        /// OrderIndex starts at 0 and the flags below start false, so a freshly constructed object
        /// is hidden, not forbidden and not the default system until set.
        /// </summary>
        private int m_OrderIndex = 0;
        private bool m_Display = false;
        private bool m_IsForbidden = false;
        /// <summary>
        /// SystemType has no initializer and so starts at 0; no meaning for its values is defined
        /// here.
        /// </summary>
        private int m_SystemType;
        private string m_RootDirectory;
        private bool m_DefaultSystem = false;
        private string m_WebIP;

        private bool m_IsClientLogoutBySSO = false;

        /// <summary>
        /// Lists are left null rather than empty, and the setters store the caller's list
        /// reference, so later changes to that list show through this object.
        /// </summary>
        private List<User> m_Users;
        private List<Organization> m_Orgs;
        private List<Position> m_Positions;
        private List<Group> m_Groups;

        /// <summary>
        /// CategoryIds is one string rather than a list; how several ids are encoded in it is
        /// decided by the code that sets it.
        /// </summary>
        private string m_CategoryIds;

        #endregion

        #region  构造函数

        public ConnectedSystem()
        {
        }

        #endregion

        #region  属性

        public string SystemCode
        {
            get { return m_SystemCode; }
            set { m_SystemCode = value; }
        }

        public string SystemEnName
        {
            get { return m_SystemEnName; }
            set { m_SystemEnName = value; }
        }

        public string SystemChName
        {
            get { return m_SystemChName; }
            set { m_SystemChName = value; }
        }

        public string SystemURL
        {
            get { return m_SystemURL; }
            set { m_SystemURL = value; }
        }

        public string ShortName
        {
            get { return m_ShortName; }
            set { m_ShortName = value; }
        }

        public int OrderIndex
        {
            get { return m_OrderIndex; }
            set { m_OrderIndex = value; }
        }

        public bool Display
        {
            get { return m_Display; }
            set { m_Display = value; }
        }

        public bool IsForbidden
        {
            get { return m_IsForbidden; }
            set { m_IsForbidden = value; }
        }

        public int SystemType
        {
            get { return m_SystemType; }
            set { m_SystemType = value; }
        }

        public string RootDirectory
        {
            get { return m_RootDirectory; }
            set { m_RootDirectory = value; }
        }

        public bool DefaultSystem
        {
            get { return m_DefaultSystem; }
            set { m_DefaultSystem = value; }
        }

        public string WebIP
        {
            get { return m_WebIP; }
            set { m_WebIP = value; }
        }

        /// <summary>
        /// 用户登录应用系统成功后，应用系统退出时，是否触发统一认证系统退出
        /// </summary>
        public bool IsClientLogoutBySSO
        {
            get { return m_IsClientLogoutBySSO; }
            set { m_IsClientLogoutBySSO = value; }
        }

        /// <summary>
        /// 该应用系统授权的用户集合
        /// </summary>
        public List<User> Users
        {
            get { return m_Users; }
            set { m_Users = value; }
        }

        /// <summary>
        /// 该应用系统授权的组织机构集合
        /// </summary>
        public List<Organization> Orgs
        {
            get { return m_Orgs; }
            set { m_Orgs = value; }
        }

        /// <summary>
        /// 该应用系统授权的职务集合
        /// </summary>
        public List<Position> Positions
        {
            get { return m_Positions; }
            set { m_Positions = value; }
        }

        /// <summary>
        /// 该应用系统授权的工作组集合
        /// </summary>
        public List<Group> Groups
        {
            get { return m_Groups; }
            set { m_Groups = value; }
        }

        public string CategoryIds
        {
            get { return m_CategoryIds; }
            set { m_CategoryIds = value; }
        }

        #endregion
    }

    /// <summary>
    /// Adds an Enable flag, default false, on top of every ConnectedSystem member, so one object
    /// carries both the system details and the outcome of an assignment.
    /// </summary>
    public class ConnectedSystemEnable : ConnectedSystem
    {
        public ConnectedSystemEnable()
        { }

        private bool m_Enable = false;

        /// <summary>
        /// 启用状态（某个用户/系统分配应用系统是否成功）
        /// </summary>
        public bool Enable
        {
            get { return m_Enable; }
            set { m_Enable = value; }
        }
    }
}
