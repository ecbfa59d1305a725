/*
 * Opens the quality-package download screen; OnStart collects garbage, unloads unused assets, then
 * creates a "DownloadManager" object carrying a DownloadManager component.
 */
using UnityEngine;

[CCCLogicAttributes(SceneName = "Scn_DownloadQualityPackages", InitWaitTime = 0.3f, MinLoadingScreenTime = 0.6f, Scene = "GUI", Artist = "Taylor Green")]
public class CCCMenuDownloadQualityPackages : CCCLogicGuiTutorial
{
	public CCCMenuDownloadQualityPackages()
	{
		GuiScene = "Scn_DownloadQualityPackages";
	}

    public override void OnStart()
    {
        base.OnStart();

        System.GC.Collect();
        UnityEngine.Resources.UnloadUnusedAssets();
        GameObject gameObject = new GameObject("DownloadManager");
        gameObject.AddComponent<DownloadManager>();
    }
}
