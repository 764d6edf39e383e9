/*
 * Carries one data-dictionary entry as plain properties and implements IEntity. ParentID, an int
 * like ID, refers to a parent entry, but the class only stores the number and does no lookup.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 数据字典
    /// </summary>
    public class DictionaryInfo : IEntity
    {
        /// <summary>
        /// 字典编号
        /// 主键，自动增长
        /// </summary>
        private int _ID;

        /// <summary>
        /// This numeric key is separate from the string DictionaryID below, and it reads 0 on a new
        /// instance until assigned.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// 数据字典编码
        /// 字典工单号
        /// </summary>
        private string _DictionaryId;

        /// <summary>
        /// The backing field is spelled _DictionaryId, with different casing from this property.
        /// </summary>
        public string DictionaryID
        {
            get { return _DictionaryId; }
            set { _DictionaryId = value; }
        }

        /// <summary>
        /// 数据字典名称
        /// </summary>
        private string _DictionaryName;

        public string DictionaryName
        {
            get { return _DictionaryName; }
            set { _DictionaryName = value; }
        }

        /// <summary>
        /// 字典类型
        /// </summary>
        private string _DictionaryType;

        public string DictionaryType
        {
            get { return _DictionaryType; }
            set { _DictionaryType = value; }
        }

        /// <summary>
        /// 父ID
        /// </summary>
        private int _ParentId;

        /// <summary>
        /// A new instance starts at 0 here, and the setter takes any int without checking it
        /// against existing entries.
        /// </summary>
        public int ParentID
        {
            get { return _ParentId; }
            set { _ParentId = value; }
        }
    }

}
