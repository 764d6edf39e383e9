using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 用户附件
    /// </summary>
    public class UpAttachment
    {
        /// <summary>
        /// 附件ID，数据表主键
        /// </summary>
        public Guid AttachmentID { get; set; }

        /// <summary>
        /// 附件类型
        /// </summary>
        public int FileType { get; set; }

        /// <summary>
        /// 附件FK指向的表名称
        /// </summary>
        public string FKTableName { get; set; }

        /// <summary>
        /// 附件FK指向的哪个字段
        /// </summary>
        public string FKTableKeyName { get; set; }

        /// <summary>
        /// 附件FK的值
        /// </summary>
        public int? FKTableKeyValue { get; set; }

        /// <summary>
        /// 上传后的路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 物理文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 物理文件尺寸
        /// </summary>
        public int FileSize { get; set; }

        /// <summary>
        /// 附件的排序序号
        /// </summary>
        public int SortNo { get; set; }

        /// <summary>
        /// 附件的扩展名
        /// </summary>
        public string ExtName { get; set; }

        /// <summary>
        /// 该附件是否已经删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUserID { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUserID { get; set; }

        /// <summary>
        /// 目标地址
        /// </summary>
        public string TargetPath { get; set; }
    }
}
