/*
 * Copies the rendered screen into the texture of a GUI element and scales that element to match
 * the screen's aspect. Init must run first. StartScreenshot raises a flag. OnPostRender, which
 * Unity calls on a script attached to a camera, reads the pixels and marks the copy done. The next
 * Update turns the grab camera off and the screen camera back on.
 */
using UnityEngine;

class CScreenshotHelper : MonoBehaviour
{
	private CGuiElement m_ScreenShot;
	private CGuiScreen m_Screen;
	private Camera m_GrabCam;
	
	private bool m_bDoScreenshot = false;
	private bool m_bScreenshotDone = false;
	
	public void Init(Camera _GrabCam, CGuiScreen _Screen, CGuiElement _ScreenShot)
	{
		m_GrabCam = _GrabCam;
		m_GrabCam.enabled = false;
		m_GrabCam.active = false;
		m_Screen = _Screen;
		m_ScreenShot = _ScreenShot;
	}
	
	public void StartScreenshot()
	{
		m_bDoScreenshot = true;
		
		if(m_GrabCam != null)
		{
			m_GrabCam.enabled = false;
		}
	}
	
	private void Update()
	{
		if(m_bScreenshotDone)
		{
			m_GrabCam.enabled = false;
			m_Screen.camera.enabled = true;
			
			m_bScreenshotDone = false;
		}
	}
		
	private void OnPostRender()
	{
		if(m_bDoScreenshot && m_ScreenShot != null && m_Screen != null)
		{
			int w = Screen.width;
			int h = Screen.height;
			
			MeshRenderer Renderer = m_ScreenShot.gameObject.GetComponent<MeshRenderer>();
            // The element's existing Texture2D is reused. A screen-sized RGB24 texture is created
            // only when none is present.
            Texture2D tex = Renderer.sharedMaterial.mainTexture as Texture2D;
			if(tex == null)
			{
				tex = new Texture2D(w, h, TextureFormat.RGB24, false);
			}
			
			tex.ReadPixels(new Rect(0, 0, w, h), 0, 0, false);
			tex.Apply();
			
            Renderer.sharedMaterial.mainTexture = tex;
			
			
			float fAspect = (float)w / (float)h;
	        float newXsize = (768.0f) * fAspect;
	        float newYsize = (768.0f);
			
			float xmult = newXsize / (float)w;
	        float ymult = newYsize / (float)h;
			
			// The x scale works out to 7.68·w/h and the z scale to 7.68. For example, 1920×1080
			// gives about 13.65 by 7.68.
			m_ScreenShot.transform.localScale = new Vector3(w*xmult*0.01f,1.0f,h*ymult*0.01f);
				
			m_bDoScreenshot = false;
			m_bScreenshotDone = true;
		}
	}

}
