/*
 * Holds one token-card verification record: the user and the card serial number, the current
 * dynamic code, its creation and expiry times, and a count of failed attempts. It sits in the DAL
 * namespace rather than DAL.Models and has no IEntity mark. All properties are plain
 * pass-throughs, so no expiry or error limit is enforced here.
 */
using System;

namespace ZALNERA.SSO.Management.DAL
{
    /// <summary>
    /// 口令卡信息
    /// </summary>
    public class VerifyCodeInfo
    {
        /// <summary>
        /// 数据库主键
        /// </summary>
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// 业务号
        /// </summary>
        private int _BizCode;
        public int BizCode
        {
            get { return _BizCode; }
            set { _BizCode = value; }
        }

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
        /// 序列号
        /// </summary>
        private string _SerialNo;
        public string SerialNo
        {
            get { return _SerialNo; }
            set { _SerialNo = value; }
        }

        /// <summary>
        /// 动态码
        /// </summary>
        private string _VerifyCode;
        public string VerifyCode
        {
            get { return _VerifyCode; }
            set { _VerifyCode = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime _CreateTime;
        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { _CreateTime = value; }
        }

        /// <summary>
        /// 过期时间
        /// </summary>
        private DateTime _ExpireTime;
        /// <summary>
        /// Reads DateTime.MinValue until set, and nothing here compares it with CreateTime or the
        /// current time.
        /// </summary>
        public DateTime ExpireTime
        {
            get { return _ExpireTime; }
            set { _ExpireTime = value; }
        }

        /// <summary>
        /// 错误次数
        /// </summary>
        private int _ErrorCount;
        /// <summary>
        /// Starts at 0 on a new object, and this class never increments or resets it.
        /// </summary>
        public int ErrorCount
        {
            get { return _ErrorCount; }
            set { _ErrorCount = value; }
        }
    }
    
}
