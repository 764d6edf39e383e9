/*
 * Holds one schedule setting for upgrading the digital-certificate component DLL: whether the time
 * limit is switched on, a run date with start and end hours, a running status code, and who
 * created the record and when. The IsOpen and RunningStaus rules are given in the field comments,
 * but this class only stores the values, so whichever code reads it decides which client machines
 * take the upgrade.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 数字证书组件DLL升级时常配置
    /// </summary>
    public class UpKeyDatetimeSetting : IEntity
    {
        #region 成员变量

        /// <summary>
        /// m_ID starts at 0 until assigned.
        /// </summary>
        private int m_ID;

        /// <summary>
        /// 是否开启（开启后只有状态为：ON则提供时常timeend的数字证书客户端电脑使用，状态为OFF则提供全部可用的客户端电脑使用）
        /// </summary>
        private bool m_IsOpen;

        /// <summary>
        /// RunningDate holds the date, while HourStart and HourEnd hold the hour bounds as plain
        /// ints; combining them into a time window is left to the caller.
        /// </summary>
        private DateTime m_RunningDate;

        /// <summary>
        /// Nothing here checks that HourStart is less than HourEnd or that either lies within 0 to
        /// 23.
        /// </summary>
        private int m_HourStart;

        private int m_HourEnd;

        /// <summary>
        /// 1、ON 立即关闭，则更新成OFF；
        /// 2、OFF 立即开启，则更新成ON；
        /// </summary>
        private int m_RunningStaus;

        /// <summary>
        /// CreateUserID and CreateUserName are stored independently; nothing keeps the name in step
        /// with the id.
        /// </summary>
        private string m_CreateUserID;

        private string m_CreateUserName;

        /// <summary>
        /// m_CreateTime holds DateTime.MinValue until assigned.
        /// </summary>
        private DateTime m_CreateTime;

        #endregion 成员变量

        #region 属性

        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// IsOpen has no initializer, so it reads false until set.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return m_IsOpen;
            }
            set
            {
                m_IsOpen = value;
            }
        }

        public DateTime RunningDate
        {
            get
            {
                return m_RunningDate;
            }
            set
            {
                m_RunningDate = value;
            }
        }

        public int HourStart
        {
            get
            {
                return m_HourStart;
            }
            set
            {
                m_HourStart = value;
            }
        }

        public int HourEnd
        {
            get
            {
                return m_HourEnd;
            }
            set
            {
                m_HourEnd = value;
            }
        }

        /// <summary>
        /// The two described transitions are ON to OFF and OFF to ON, but the int values that stand
        /// for ON and OFF are not defined in this class.
        /// </summary>
        public int RunningStaus
        {
            get
            {
                return m_RunningStaus;
            }
            set
            {
                m_RunningStaus = value;
            }
        }

        public string CreateUserID
        {
            get
            {
                return m_CreateUserID;
            }
            set
            {
                m_CreateUserID = value;
            }
        }
        public string CreateUserName
        {
            get
            {
                return m_CreateUserName;
            }
            set
            {
                m_CreateUserName = value;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return m_CreateTime;
            }
            set
            {
                m_CreateTime = value;
            }
        }
        #endregion 属性
    }
}
