namespace BW_Event
{
    /// <summary>
    /// 全局事件的键
    /// </summary>
    public static class EnumEvents
    {
        //登录结果，参数 0 已登录，1 未登录
        public enum Login
        {
            Logining,
        }
    }
}
