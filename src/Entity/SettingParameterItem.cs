namespace privaLor.Data.Entity
{
    /// <summary>
    /// 参数配置信息
    /// </summary>
    public class SettingParameterItem
    {
    }
}
