/*
 * Defines two upgrade records. UPSystemUpgrade describes one upgrade task with its task and
 * operation codes, package ids and creator, and UPSystemVersionUpgrade records the outcome of an
 * upgrade for one system with a completion flag, message and time. Both implement IEntity and
 * expose plain get/set properties over private fields without validation. Both carry an int
 * VersionNo and an int HistoryNO under the same names. Any unset number, flag or date keeps its
 * type default: 0, false or DateTime.MinValue.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 系统升级任务
    /// </summary>
    public class UPSystemUpgrade : IEntity
    {
        /// <summary>
        /// 版本号 对应电子流的ID
        /// </summary>
        private int _VersionNo;
        /// <summary>
        /// A new task has 0 here, and the setter takes any int without checking it against any
        /// workflow record.
        /// </summary>
        public int VersionNo
        {
            get { return _VersionNo; }
            set { _VersionNo = value; }
        }

        /// <summary>
        /// 版本内容
        /// </summary>
        private string _VersionContent;
        public string VersionContent
        {
            get { return _VersionContent; }
            set { _VersionContent = value; }
        }

        /// <summary>
        /// 线别
        /// </summary>
        private int _Flness;
        /// <summary>
        /// The name is used as it stands; the value is stored as an int with no range check.
        /// </summary>
        public int Flness
        {
            get { return _Flness; }
            set { _Flness = value; }
        }

        /// <summary>
        /// 任务类型(0：中间层、1：防火墙、2：数据库、3:AD、4:mana-web)
        /// </summary>
        private int _TaskType;
        /// <summary>
        /// The comment above gives meanings only for 0 through 4, but the setter takes any int, so
        /// values outside that set are stored as given.
        /// </summary>
        public int TaskType
        {
            get { return _TaskType; }
            set { _TaskType = value; }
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
        /// 创建人
        /// </summary>
        private string _CreateUserID;
        public string CreateUserID
        {
            get { return _CreateUserID; }
            set { _CreateUserID = value; }
        }

        /// <summary>
        /// 创建人
        /// </summary>
        private string _CreateUserName;
        /// <summary>
        /// Holds the creator's display name, while CreateUserID holds the creator's identifier. The
        /// two are set independently, and nothing keeps them in step.
        /// </summary>
        public string CreateUserName
        {
            get { return _CreateUserName; }
            set { _CreateUserName = value; }
        }

        /// <summary>
        /// 是否开窗
        /// </summary>
        private bool _IsOpen;
        /// <summary>
        /// False on a new instance until a caller assigns it.
        /// </summary>
        public bool IsOpen
        {
            get { return _IsOpen; }
            set { _IsOpen = value; }
        }

        /// <summary>
        /// 操作类型(10：安装前执行脚本、20：同步数据库、30：安装中间层、40：安装工作计划、50：安装AD扩展、60：安装mana-web)
        /// </summary>
        private int _OptionType;
        /// <summary>
        /// The listed codes rise in steps of ten from 10 to 60, but the setter still takes any int,
        /// including values between those steps.
        /// </summary>
        public int OptionType
        {
            get { return _OptionType; }
            set { _OptionType = value; }
        }

        /// <summary>
        /// 升级包版本号 会对应到InstalledVersion表中
        /// </summary>
        private int _UpTimeID;
        /// <summary>
        /// VersionNo, UpTimeID and SystemSettingID are three separate int keys, and each reads 0 on
        /// a new instance.
        /// </summary>
        public int UpTimeID
        {
            get { return _UpTimeID; }
            set { _UpTimeID = value; }
        }

        /// <summary>
        /// 升级包ID
        /// </summary>
        private int _SystemSettingID;
        public int SystemSettingID
        {
            get { return _SystemSettingID; }
            set { _SystemSettingID = value; }
        }
        
        /// <summary>
        /// 历史纪录编号
        /// </summary>
        private int _HistoryNO;
        public int HistoryNO
        {
            get { return _HistoryNO; }
            set { _HistoryNO = value; }
        }
    }

    /// <summary>
    /// 系统版本升级记录
    /// </summary>
    public class UPSystemVersionUpgrade : IEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        private int _ID;
        /// <summary>
        /// Identifier of this version record; it reads 0 until assigned.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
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
        /// 系统名称
        /// </summary>
        private string _SystemName;
        public string SystemName
        {
            get { return _SystemName; }
            set { _SystemName = value; }
        }

        /// <summary>
        /// 系统网址
        /// </summary>
        private string _SysURL;
        public string SysURL
        {
            get { return _SysURL; }
            set { _SysURL = value; }
        }

        /// <summary>
        /// 系统根目录
        /// </summary>
        private string _RootDirectory;
        /// <summary>
        /// Stored as a plain string and not checked or normalised as a file path here.
        /// </summary>
        public string RootDirectory
        {
            get { return _RootDirectory; }
            set { _RootDirectory = value; }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        private int _VersionNo;
        public int VersionNo
        {
            get { return _VersionNo; }
            set { _VersionNo = value; }
        }

        /// <summary>
        /// 完成状态
        /// </summary>
        private bool _CompletedState;
        /// <summary>
        /// False on a new instance, so a record that is created but never updated reads as not
        /// completed.
        /// </summary>
        public bool CompletedState
        {
            get { return _CompletedState; }
            set { _CompletedState = value; }
        }

        /// <summary>
        /// 信息
        /// </summary>
        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        /// <summary>
        /// 操作时间
        /// </summary>
        private DateTime _OptionTime;
        /// <summary>
        /// Reads DateTime.MinValue when it is not set.
        /// </summary>
        public DateTime OptionTime
        {
            get { return _OptionTime; }
            set { _OptionTime = value; }
        }

        /// <summary>
        /// 历史纪录编号
        /// </summary>
        private int _HistoryNO;
        public int HistoryNO
        {
            get { return _HistoryNO; }
            set { _HistoryNO = value; }
        }
    }
}
