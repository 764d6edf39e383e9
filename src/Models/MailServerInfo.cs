/*
 * Holds the settings of one mail server as plain properties over private fields, with display
 * names kept separately in Chinese and English. It is marked [Serializable], so binary
 * serialization covers the private backing fields. No property validates or transforms its value.
 */
using System;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 邮件服务器信息实体
    /// </summary>
    [Serializable]
    public class MailServerInfo
    {
        /// <summary>
        /// 服务器ID
        /// </summary>
        private int _ServerId;
        /// <summary>
        /// A new instance starts at 0, and this value has the same int type as
        /// UserMailInfo.MailServerId.
        /// </summary>
        public int ServerId
        {
            get { return _ServerId; }
            set { _ServerId = value; }
        }

        /// <summary>
        /// 服务器类型
        /// </summary>
        private int _ServerType;
        /// <summary>
        /// Kept as a raw int, and the setter takes any value; nothing here maps it to named kinds.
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
        public string Domain
        {
            get { return _Domain; }
            set { _Domain = value; }
        }

        /// <summary>
        /// WebLogin的Url
        /// </summary>
        private string _WebLoginUrl;
        /// <summary>
        /// Stored as a plain string that is not parsed as a Uri here, so any text is accepted.
        /// </summary>
        public string WebLoginUrl
        {
            get { return _WebLoginUrl; }
            set { _WebLoginUrl = value; }
        }

        /// <summary>
        /// 中文名
        /// </summary>
        private string _DisplayNameCN;
        public string DisplayNameCN
        {
            get { return _DisplayNameCN; }
            set { _DisplayNameCN = value; }
        }

        /// <summary>
        /// 英文名
        /// </summary>
        private string _DisplayNameEN;
        public string DisplayNameEN
        {
            get { return _DisplayNameEN; }
            set { _DisplayNameEN = value; }
        }

        /// <summary>
        /// 管理员名
        /// </summary>
        private string _ManageName;
        public string ManageName
        {
            get { return _ManageName; }
            set { _ManageName = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
    }
    
}
