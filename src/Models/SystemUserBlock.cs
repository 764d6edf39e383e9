/*
 * Records that one user is blocked from one connected system: an id, the system code, the blocked
 * user id, the administrator who made the block and when it was added.
 */
using System;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// SystemUserBlock:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class SystemUserBlock
    {
        public SystemUserBlock()
        { }

        #region Model
        /// <summary>
        /// _id starts at 0 until assigned.
        /// </summary>
        private int _id;
        private string _systemcode;
        private string _userid;
        private string _adminuserid;
        /// <summary>
        /// Initialized to DateTime.Now when the object is constructed, so a record built without
        /// setting AddTime carries its creation moment in local time; assigning AddTime overwrites
        /// it.
        /// </summary>
        private DateTime _addtime = DateTime.Now;

        /// <summary>
        /// 自增类型，主键
        /// </summary>
        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 系统Code
        /// </summary>
        public string SystemCode
        {
            set { _systemcode = value; }
            get { return _systemcode; }
        }
        /// <summary>
        /// 禁用用户ID
        /// </summary>
        public string UserID
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 操作管理员用户ID，不一定是admin
        /// </summary>
        public string AdminUserID
        {
            set { _adminuserid = value; }
            get { return _adminuserid; }
        }
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddTime
        {
            set { _addtime = value; }
            get { return _addtime; }
        }
        #endregion Model

    }
}
