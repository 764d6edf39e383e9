/*
 * Records how one user is authorised: directory membership flags, an integer auth type, a remark
 * with its own type code, and creation and update times. Its fields carry explicit initialisers,
 * so a newly built object already holds false, 0 and the current local time. The empty constructor
 * adds nothing beyond those initialisers.
 */
using System;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户授权类型实体类
    /// </summary>
    public class UserAuthType
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserAuthType()
        { }

        /// <summary>
        /// 员工ID
        /// </summary>
        private string _userid;
        public string UserID
        {
            get
            {
                return _userid;
            }
            set
            {
                _userid = value;
            }
        }

        /// <summary>
        /// 是否在大域
        /// </summary>
        private bool _inad = false;
        /// <summary>
        /// Set explicitly to false at construction, as is InLDAP, so a new record claims neither
        /// directory until a caller sets it.
        /// </summary>
        public bool InAD
        {
            get
            {
                return _inad;
            }
            set
            {
                _inad = value;
            }
        }

        /// <summary>
        /// 是否在LDAP
        /// </summary>
        private bool _inldap = false;
        public bool InLDAP
        {
            get
            {
                return _inldap;
            }
            set
            {
                _inldap = value;
            }
        }

        /// <summary>
        /// 授权类型
        /// </summary>
        private int _authtype = 0;
        /// <summary>
        /// Starts at 0, and the setter accepts any int; nothing here gives the numbers names.
        /// </summary>
        public int AuthType
        {
            get
            {
                return _authtype;
            }
            set
            {
                _authtype = value;
            }
        }

        /// <summary>
        /// 备注类型
        /// </summary>
        private int _remarktype = 0;
        /// <summary>
        /// Starts at 0 and is independent of AuthType; either can change without the other.
        /// </summary>
        public int RemarkType
        {
            get
            {
                return _remarktype;
            }
            set
            {
                _remarktype = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string _remark;
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                _remark = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime _creattime = DateTime.Now;
        /// <summary>
        /// The initialiser runs once for each new instance, so this holds the local time of
        /// construction rather than of any save. _creattime and _updatetime each read DateTime.Now
        /// separately, so the two can differ by a few ticks.
        /// </summary>
        public DateTime CreatTime
        {
            get
            {
                return _creattime;
            }
            set
            {
                _creattime = value;
            }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        private DateTime _updatetime = DateTime.Now;
        /// <summary>
        /// Stays at the construction time unless a caller assigns it, and changing other properties
        /// does not touch it.
        /// </summary>
        public DateTime UpdateTime
        {
            get
            {
                return _updatetime;
            }
            set
            {
                _updatetime = value;
            }
        }
    }
}
