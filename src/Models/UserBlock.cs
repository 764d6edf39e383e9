/*
 * Pairs a user id with a long row number in a [Serializable] IEntity object.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户状态实体类
    /// </summary>
    [Serializable]
    public class UserBlock : IEntity
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        private string _UserID;
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        /// <summary>
        /// 行数
        /// </summary>
        private long _RowNumber;
        /// <summary>
        /// Unlike the other properties here, this one is virtual, so a derived class can override
        /// how the row number is read or stored.
        /// </summary>
        public virtual long RowNumber
        {
            get { return _RowNumber; }
            set { _RowNumber = value; }
        }
    }
}
