/// <summary>
/// 引导界面
/// </summary>
public class GuideWindow : FrameWork.GuideSystem.GuideWindowBase
{
    //遮罩开关
    public void ShowMask(bool show)
    {
        GetGameObject("mask").SetActive(show);
    }
}
