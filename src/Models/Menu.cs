using System;
using System.Xml.Serialization;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// Public fields, each marked XmlAttribute, so XmlSerializer writes every one as an attribute
    /// of the menu element, not as a child element.
    /// </summary>
    [Serializable]
    public class Menu
    {
        #region  成员变量

        /// <summary>
        /// 菜单ID
        /// </summary>
        [XmlAttribute()]
        public int ID;

        /// <summary>
        /// 菜单父ID
        /// </summary>
        [XmlAttribute()]
        public int ParentID;

        /// <summary>
        /// 菜单名称
        /// </summary>
        [XmlAttribute()]
        public string Name = string.Empty;

        /// <summary>
        /// 菜单URL
        /// </summary>
        [XmlAttribute()]
        public string URL = string.Empty;

        /// <summary>
        /// 链接打开方式
        /// </summary>
        [XmlAttribute()]
        public string Target = "_self";

        /// <summary>
        /// 图片URL
        /// </summary>
        [XmlAttribute()]
        public string Img;

        /// <summary>
        /// 是否禁用菜单
        /// </summary>
        [XmlAttribute()]
        public bool IsDisabled = false;

        /// <summary>
        /// 菜单相关角色ID，多个角色之间用逗号隔开
        /// </summary>
        [XmlAttribute()]
        public string RoleCode = string.Empty;

        /// <summary>
        /// 默认折叠状态
        /// </summary>
        [XmlAttribute()]
        public bool Collapsed = true;

        /// <summary>
        /// 菜单显示顺序
        /// </summary>
        [XmlAttribute()]
        public int Order;

        /// <summary>
        /// 是否显示
        /// </summary>
        [XmlAttribute()]
        public bool Visible = true;

        #endregion
    }
}
