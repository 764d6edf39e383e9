/*
 * Describes one user account as IEntity-marked, [Serializable] plain properties. It combines
 * contact details, organisation and position names, two password strings, and directory account
 * state such as the password-set time, account control flags and password expiry. Every property
 * stores and returns its field unchanged, and UserConnectedSystem builds on this class.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户实体类
    /// </summary>
    [Serializable]
    public class User : IEntity
    {
        /// <summary>
        /// NO
        /// </summary>
        private string _UserNo;
        /// <summary>
        /// UserNo and UserID are separate strings, and this class does not tie one to the other.
        /// </summary>
        public string UserNo
        {
            get { return _UserNo; }
            set { _UserNo = value; }
        }

        /// <summary>
        /// 员工ID
        /// </summary>
        private string _UserID;
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        /// <summary>
        /// 员工名
        /// </summary>
        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// RTXNO
        /// </summary>
        private string _RTXNo;
        public string RTXNo
        {
            get { return _RTXNo; }
            set { _RTXNo = value; }
        }

        /// <summary>
        /// Email
        /// </summary>
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        /// <summary>
        /// Mobil
        /// </summary>
        private string _Mobil;
        public string Mobil
        {
            get { return _Mobil; }
            set { _Mobil = value; }
        }

        /// <summary>
        /// 所属组织名称
        /// </summary>
        private string _OrgName;
        public string OrgName
        {
            get { return _OrgName; }
            set { _OrgName = value; }
        }

        /// <summary>
        /// 职位
        /// </summary>
        private string _PositionName;
        public string PositionName
        {
            get { return _PositionName; }
            set { _PositionName = value; }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _Pwd;
        /// <summary>
        /// Pwd and Pwd2 both store whatever string they are given; this class does not hash,
        /// compare or check either one.
        /// </summary>
        public string Pwd
        {
            get { return _Pwd; }
            set { _Pwd = value; }
        }

        /// <summary>
        /// Pwd2
        /// </summary>
        private string _Pwd2;
        public string Pwd2
        {
            get { return _Pwd2; }
            set { _Pwd2 = value; }
        }

        /// <summary>
        /// 密码最后设置时间
        /// </summary>
        private DateTime _PwdLastSet;
        /// <summary>
        /// Reads DateTime.MinValue when it is never assigned.
        /// </summary>
        public DateTime PwdLastSet
        {
            get { return _PwdLastSet; }
            set { _PwdLastSet = value; }
        }

        /// <summary>
        /// AD域账号状态控制码(若值为514，指ad授权_禁用账号)
        /// </summary>
        private int _UserAccountControl;
        /// <summary>
        /// This is an Active Directory bit-flag field stored as a plain int. For example, 514 is
        /// 512 (normal account) plus 2 (account disabled). Nothing here reads the individual bits.
        /// </summary>
        public int UserAccountControl
        {
            get { return _UserAccountControl; }
            set { _UserAccountControl = value; }
        }
        /// <summary>
        /// 密码过期时间
        /// </summary>
        private DateTime _PwdExpires;
        /// <summary>
        /// Like PwdLastSet, this reads DateTime.MinValue until set, and nothing here derives it
        /// from PwdLastSet.
        /// </summary>
        public DateTime PwdExpires
        {
            get { return _PwdExpires; }
            set { _PwdExpires = value; }
        }
    }
}
