/*
 * Represents a job position as an integer key and a name; instances of it make up
 * ConnectedSystem.Positions.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 职务管理实体类
    /// </summary>
    public class Position : IEntity
    {
        #region  成员变量

        /// <summary>
        /// PositionID starts at 0 and PositionName at null until assigned; neither setter validates
        /// its input, so duplicates or empty names are not caught here.
        /// </summary>
        private int m_PositionID;
        private string m_PositionName;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造方法
        /// </summary>
        public Position()
        { }

        #endregion

        #region  属性

        ///<summary>
        ///职务主键
        ///</summary>
        public int PositionID
        {
            get { return m_PositionID; }
            set { m_PositionID = value; }
        }

        ///<summary>
        ///职务名称
        ///</summary>
        public string PositionName
        {
            get { return m_PositionName; }
            set { m_PositionName = value; }
        }

        #endregion
    }
}
