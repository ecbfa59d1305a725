/// <summary>
/// Settings for CCCVideoLogic: completion callback, configuration to run, video file name.
/// </summary>
public class CCCVideoLogicParams : CLogicParams
{
    public CCCVideoLogic.OnVideoFinished FinishCallback;
    public CCCVideoLogic.EConfig configuration = CCCVideoLogic.EConfig.NONE;
    public string VideoName = "Intro.mp4";
}
