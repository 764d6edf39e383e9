/*
 * Holds one of a user's mailboxes together with employee details and the settings of the mail
 * server behind it, all in one flat [Serializable] object of plain properties. ServerType, Domain
 * and WebLoginUrl have the same names and types as on MailServerInfo, and MailServerId has the
 * same int type as MailServerInfo.ServerId. Nothing here copies values between the two classes.
 * The display names use Email-prefixed names instead.
 */
using System;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户邮箱实体
    /// </summary>
    [Serializable]
    public class UserMailInfo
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
        /// 邮箱
        /// </summary>
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        /// <summary>
        /// 是否为主邮箱
        /// </summary>
        private bool _IsMainMail;
        /// <summary>
        /// False on a new object, so it does not count as the main mailbox until set. The flag
        /// covers this object only and does not see the user's other mailboxes.
        /// </summary>
        public bool IsMainMail
        {
            get { return _IsMainMail; }
            set { _IsMainMail = value; }
        }

        /// <summary>
        /// 邮箱服务器ID
        /// </summary>
        private int _MailServerId;
        /// <summary>
        /// Reads 0 on a new object until set.
        /// </summary>
        public int MailServerId
        {
            get { return _MailServerId; }
            set { _MailServerId = value; }
        }

        /// <summary>
        /// PinTag
        /// </summary>
        private int _PinTag;
        /// <summary>
        /// The name is used as it stands, and the value is stored as a raw int with no range check.
        /// </summary>
        public int PinTag
        {
            get { return _PinTag; }
            set { _PinTag = value; }
        }

        /// <summary>
        /// 员工编号
        /// </summary>
        private string _EmployeeCode;
        /// <summary>
        /// UserID, EmployeeCode and EmployeeID are three separate strings, and this class does not
        /// relate or cross-check them.
        /// </summary>
        public string EmployeeCode
        {
            get { return _EmployeeCode; }
            set { _EmployeeCode = value; }
        }

        /// <summary>
        /// 员工名称
        /// </summary>
        private string _EmployeeName;
        public string EmployeeName
        {
            get { return _EmployeeName; }
            set { _EmployeeName = value; }
        }

        /// <summary>
        /// 员工英文
        /// </summary>
        private string _EmployeeNameEN;
        public string EmployeeNameEN
        {
            get { return _EmployeeNameEN;}
            set { _EmployeeNameEN = value;}
        }

        /// <summary>
        /// 员工ID
        /// </summary>
        private string _EmployeeID;
        public string EmployeeID
        {
            get { return _EmployeeID;}
            set { _EmployeeID = value;}
        }

        /// <summary>
        /// RTX
        /// </summary>
        private string _RTXNo;
        public string RTXNo
        {
            get { return _RTXNo;}
            set { _RTXNo = value;}
        }

        /// <summary>
        /// 服务器类型
        /// </summary>
        private int _ServerType;
        /// <summary>
        /// Kept as a raw int with the same type as MailServerInfo.ServerType, and no mapping to
        /// named kinds happens here.
        /// </summary>
        public int ServerType
        {
            get { return _ServerType; }
            set { _ServerType = value; }
        }

        /// <summary>
        /// 邮箱域名
        /// </summary>
        private string _Domain;
        /// <summary>
        /// Held as entered and not compared against the domain part of Email.
        /// </summary>
        public string Domain
        {
            get { return _Domain; }
            set { _Domain = value; }
        }

        /// <summary>
        /// WebLogin的Url
        /// </summary>
        private string _WebLoginUrl;
        public string WebLoginUrl
        {
            get { return _WebLoginUrl; }
            set { _WebLoginUrl = value; }
        }


        /// <summary>
        /// 中文名
        /// </summary>
        private string _EmailDisplayNameCN;
        public string EmailDisplayNameCN
        {
            get { return _EmailDisplayNameCN; }
            set { _EmailDisplayNameCN = value; }
        }

        /// <summary>
        /// 英文名
        /// </summary>
        private string _EmailDisplayNameEN;
        public string EmailDisplayNameEN
        {
            get { return _EmailDisplayNameEN; }
            set { _EmailDisplayNameEN = value; }
        }
    }
    
}
