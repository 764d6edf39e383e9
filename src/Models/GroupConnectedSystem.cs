/*
 * Extends Group with the code of one connected system and an enable flag, so one object describes
 * a group's link to that system. Enable is false until set.
 */
namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 组与系统关系实体类
    /// </summary>
    public class GroupConnectedSystem : Group
    {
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
