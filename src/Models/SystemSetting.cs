/*
 * Holds one row of system settings: database connection parts (data source, name, user, password)
 * and Active Directory connection parts (server, domain, directory path, user name, password),
 * plus an id, a key and a creation date. The class only stores these strings; nothing here builds
 * a connection string or contacts a directory. It is marked serializable, so all fields, the two
 * password strings included, go into the serialized form of an instance.
 */
using System;
namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// SystemSetting:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public class SystemSetting
    {
        #region Model

        private int _id;
        /// <summary>
        /// _key2 backs Key2; no format for its value is set in this class.
        /// </summary>
        private string _key2;
        /// <summary>
        /// The four database fields are separate parts; a caller joining them into a connection
        /// reads each one separately, and none is checked for null or empty here.
        /// </summary>
        private string _dbdatasource;
        private string _dbname;
        private string _dbuserid;
        private string _dbpassword;
        /// <summary>
        /// ADServer, ADDomain and ADDirectoryPath are independent strings; the class does not check
        /// that the directory path belongs to the domain.
        /// </summary>
        private string _adserver;
        private string _addomain;
        private string _addirectorypath;
        private string _adusername;
        private string _adpassword;
        /// <summary>
        /// _createdate has no initializer, so it holds DateTime.MinValue until set, unlike
        /// SystemUserBlock, whose add time starts at the current time.
        /// </summary>
        private DateTime _createdate;

        public SystemSetting()
        { }

        /// <summary>
        /// 自增主键
        /// </summary>
        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        /// <summary>
        /// 键
        /// </summary>
        public string Key2
        {
            set { _key2 = value; }
            get { return _key2; }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public string DBDataSource
        {
            set { _dbdatasource = value; }
            get { return _dbdatasource; }
        }

        /// <summary>
        /// 数据库名
        /// </summary>
        public string DBName
        {
            set { _dbname = value; }
            get { return _dbname; }
        }

        /// <summary>
        /// 数据库用户名
        /// </summary>
        public string DBUserID
        {
            set { _dbuserid = value; }
            get { return _dbuserid; }
        }

        /// <summary>
        /// 数据库密码
        /// </summary>
        public string DBPassword
        {
            set { _dbpassword = value; }
            get { return _dbpassword; }
        }

        /// <summary>
        /// AD服务器地址
        /// </summary>
        public string ADServer
        {
            set { _adserver = value; }
            get { return _adserver; }
        }

        /// <summary>
        /// 域名
        /// </summary>
        public string ADDomain
        {
            set { _addomain = value; }
            get { return _addomain; }
        }

        /// <summary>
        /// 域控制器地址
        /// </summary>
        public string ADDirectoryPath
        {
            set { _addirectorypath = value; }
            get { return _addirectorypath; }
        }

        /// <summary>
        /// AD用户名
        /// </summary>
        public string ADUserName
        {
            set { _adusername = value; }
            get { return _adusername; }
        }

        /// <summary>
        /// AD用户密码
        /// </summary>
        public string ADPassword
        {
            set { _adpassword = value; }
            get { return _adpassword; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            set { _createdate = value; }
            get { return _createdate; }
        }

        #endregion Model
    }
}
