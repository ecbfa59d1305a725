using UnityEngine;

/// <summary>
/// Downloads the quality packages. No package server is configured for this client, so the download fails:
/// the failure message is shown with the "downloadManager" identifier the editor answers with a retry.
/// </summary>
public class DownloadManager : MonoBehaviour
{
	public static DownloadManager instance;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		CCCPopupRequester.ShowError("downloadManager", CDralaviaLocaManager.GetInstance().Get(60010), CDralaviaLocaManager.GetInstance().Get(60000));
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
