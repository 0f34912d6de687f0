namespace ValroVo
{
    /// <summary>
    /// 调试界面开启按键（DebugTool.AddOpenKey），按 Rank、Music、Music、Rank 得到 2332
    /// </summary>
    public static class OpenKey
    {
        public const int Left_Right_Up = 2;     //排行按钮
        public const int Left_Left_Right = 3;   //音乐按钮
    }
}
