/*
 * Holds one named policy: an integer id, an internal name, a display name, a rule string and a
 * comment.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// Serializable like ConnectedSystem; every field is an int or string, so nothing else needs
    /// marking for binary serialization.
    /// </summary>
    [Serializable]
    public class Policy : IEntity
    {
        #region  成员变量

        private int m_PolicyID;
        private string m_PolicyName;
        private string m_DisplayName;
        /// <summary>
        /// PolicyRule is kept as raw text; this class neither parses nor validates the rule.
        /// </summary>
        private string m_PolicyRule;
        private string m_Comment;

        #endregion

        #region  构造函数

        public Policy()
        { }

        #endregion

        #region  属性

        public int PolicyID
        {
            get { return m_PolicyID; }
            set { m_PolicyID = value; }
        }

        public string PolicyName
        {
            get { return m_PolicyName; }
            set { m_PolicyName = value; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

        public string PolicyRule
        {
            get { return m_PolicyRule; }
            set { m_PolicyRule = value; }
        }

        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        #endregion
    }
}
