namespace privaLor.Data.Entity
{
    /// <summary>
    /// 基础配置信息
    /// </summary>
    public class SettingBasicItem
    {
    }
}
