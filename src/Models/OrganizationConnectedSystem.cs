/*
 * Extends Organization with a system code and an Enable flag, so one object carries an
 * organization's details together with whether it is enabled for that connected system.
 */
namespace ZALNERA.SSO.Management.DAL.Models
{
    public class OrganizationConnectedSystem : Organization
    {
        #region  成员变量

        private string m_SystemCode;
        /// <summary>
        /// Enable has no initializer, so it starts false.
        /// </summary>
        private bool m_Enable;

        #endregion

        #region  构造函数

        public OrganizationConnectedSystem()
        { }

        #endregion

        #region  属性

        public string SystemCode
        {
            get { return m_SystemCode; }
            set { m_SystemCode = value; }
        }

        public bool Enable
        {
            get { return m_Enable; }
            set { m_Enable = value; }
        }

        #endregion
    }
}
