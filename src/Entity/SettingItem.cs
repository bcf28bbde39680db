/*
 * Groups the basic and the parameter settings into one object; both parts are created with the
 * instance, so a new SettingItem starts with two default objects unless a setter replaces them.
 */
namespace privaLor.Data.Entity
{
    /// <summary>
    /// 系统设置信息
    /// </summary>
    public class SettingItem
    {
        /// <summary>
        /// 基础配置
        /// </summary>
        public SettingBasicItem Basic
        {
            get { return _basic; }
            set { _basic = value; }
        }
        /// <summary>
        /// 参数配置
        /// </summary>
        public SettingParameterItem Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        // 基础配置
        private SettingBasicItem _basic = new SettingBasicItem();
        // 参数配置
        private SettingParameterItem _parameter = new SettingParameterItem();
    }
}
