using System;
using System.Collections.Generic;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL
{
	/// <summary>
	/// 表示系统分类
	/// </summary>
	[Serializable()]
	public class SystemCategoryInfo : IEntity
	{
		/// <summary>
		/// 主键
		/// </summary>
		public int SystemCategoryId { get; set; }
		/// <summary>
		/// 中文名
		/// </summary>
		public string CategoryNameCN { get; set; }
		/// <summary>
		/// 英文名
		/// </summary>
		public string CategoryNameEN { get; set; }
		/// <summary>
		/// 父级分类Id
		/// </summary>
		public int ParentSystemCategoryId { get; set; }
		/// <summary>
		/// 排序
		/// </summary>
		public int OrderIndex { get; set; }
		/// <summary>
		/// 包含的分类列表
		/// </summary>
		public List<SystemCategoryInfo> ChildList { get; set; }
		/// <summary>
		/// 包含的分类个数
		/// </summary>
		public int ChildCategoryCount { get; set; }
		/// <summary>
		/// 包含的系统个数
		/// </summary>
		public int ChildSystemCount { get; set; }
	}
}
