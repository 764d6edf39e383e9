/*
 * Pairs a connected system code with a key string and an Enabled flag, each stored as given with
 * no validation.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    public class MACKey : IEntity
    {
        #region  成员变量

        private string m_SystemCode;
        private string m_Key;
        /// <summary>
        /// Enabled has no initializer, so a new MACKey is disabled (false) until the flag is set.
        /// </summary>
        private bool m_Enabled;

        #endregion

        #region  构造方法

        public MACKey()
        { }

        #endregion

        #region  属性

        public string SystemCode
        {
            get { return m_SystemCode; }
            set { m_SystemCode = value; }
        }

        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        #endregion
    }
}
