/*
 * Represents a node in an organization tree: each entry has a 64-bit id, a name, its parent's id,
 * a full path string and a sort order.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    public class Organization : IEntity
    {
        #region  成员变量

        private long m_OrgID;
        private string m_OrgName;
        /// <summary>
        /// ParentOrgID links a node to its parent by id; it starts at 0 for a new object, and what
        /// marks a root is left to the code that builds the tree.
        /// </summary>
        private long m_ParentOrgID;
        /// <summary>
        /// FullPath is stored as given, not derived from ParentOrgID, so changing one does not
        /// update the other.
        /// </summary>
        private string m_FullPath;
        private int m_Order;

        #endregion

        #region  构造函数

        public Organization()
        { }

        #endregion

        #region  属性

        public long OrgID
        {
            get { return m_OrgID; }
            set { m_OrgID = value; }
        }

        public string OrgName
        {
            get { return m_OrgName; }
            set { m_OrgName = value; }
        }

        public long ParentOrgID
        {
            get { return m_ParentOrgID; }
            set { m_ParentOrgID = value; }
        }

        public string FullPath
        {
            get { return m_FullPath; }
            set { m_FullPath = value; }
        }

        public int Order
        {
            get { return m_Order; }
            set { m_Order = value; }
        }

        #endregion
    }
}
