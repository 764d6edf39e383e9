/*
 * Represents a work group as an integer id and a name; instances of it make up
 * ConnectedSystem.Groups.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 工作组管理类
    /// </summary>
    public class Group : IEntity
    {
        #region  成员变量

        /// <summary>
        /// GroupID starts at 0 and GroupName at null until set; neither setter validates its input.
        /// </summary>
        private int m_GroupID;
        private string m_GroupName;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public Group()
        { }

        #endregion

        #region  属性

        public int GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value; }
        }

        public string GroupName
        {
            get { return m_GroupName; }
            set { m_GroupName = value; }
        }

        #endregion
    }
}
