namespace ZALNERA.SSO.Management.Common
{
    /// <summary>
    /// 实体标记接口
    /// </summary>
    public interface IEntity
    {
    }
}
