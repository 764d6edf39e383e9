/*
 * Extends User with an organisation number, a system code and an enable flag, so one object
 * carries a user together with that user's link to one connected system. Unlike User, this class
 * has no [Serializable] mark of its own, and that attribute is not inherited.
 */
namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户与系统关系实体类
    /// </summary>
    public class UserConnectedSystem : User
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        private long _OrgId;
        /// <summary>
        /// A long, wider than the int keys used in the other models here; it reads 0 until
        /// assigned.
        /// </summary>
        public long OrgID
        {
            get { return _OrgId; }
            set { _OrgId = value; }
        }

        /// <summary>
        /// 系统编号
        /// </summary>
        private string _SystemCode;
        public string SystemCode
        {
            get { return _SystemCode; }
            set { _SystemCode = value; }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        private bool _Enable;
        public bool Enable
        {
            get { return _Enable; }
            set { _Enable = value; }
        }
    }
}
