/*
 * Runs the background scene. It exposes itself as a static instance from OnStart until OnEnd. It
 * scales the middle background image to the screen aspect ratio and records the start positions of
 * the background scene and cloud elements. ChangeBackgroundPosition places both elements at an
 * offset from those recorded positions. The static ShowLogo does nothing while no instance is
 * live.
 */
using UnityEngine;

[CCCLogicAttributes(SceneName = "Scn_Background_Medieval", InitWaitTime = 1f, MinLoadingScreenTime = 1f, Scene = "Background", Artist = "Jordan Miller", Date = "25.05.2012")]
public class CCCMenuBackground : CCCLogicGuiTutorial
{
    // Background logic
    private static CCCMenuBackground m_Instance = null;


    // Logo
    private CGuiImage				m_Logo = null;
    private CGuiElement                      m_BgImageElement = null;
    private CGuiElement                      m_guiBackgroundObjects = null;
    private CGuiElement                      m_guiBackgroundAnimation = null;
    /// <summary>
    /// Captured once in OnStart, and only for elements that were found; all later offsets are
    /// measured from these.
    /// </summary>
    private Vector3                          m_guiBackgroundImageOrigPos;
    private Vector3                          m_guiBackgroundAnimationOrigPos;



    public static CCCMenuBackground Instance
    {
        get {
            return m_Instance;
        }
    }

    public CCCMenuBackground()
	{
		Scene = "Scn_Background_Medieval";
	}
	
	public override void OnEnd ()
	{
        base.OnEnd();
		// Clearing the instance makes ShowLogo a no-op after the scene ends.
		m_Instance = null;
	}
	
	public override void OnStart ()
	{
        base.OnStart();
		m_Instance = this;

        m_Logo = FindElement("Logo") as CGuiImage;

        m_BgImageElement = FindElement("PlaneMiddleBGImage");

        AdaptBackgroundImageXScale(m_BgImageElement);

        m_guiBackgroundObjects = FindElement("GUIElement_BackgroundScene");
        m_guiBackgroundAnimation = FindElement("GUIElement_Clouds_Background");

        if (m_guiBackgroundObjects != null)
        {
            m_guiBackgroundImageOrigPos = m_guiBackgroundObjects.transform.position;
        }

        if (m_guiBackgroundAnimation != null)
        {
            m_guiBackgroundAnimationOrigPos = m_guiBackgroundAnimation.transform.position;
        }
    }

    /// <summary>
    /// Multiplies the whole sprite scale by the ratio of screen aspect to image aspect; for
    /// example, a 1024x768 image (1.333) on a 16:9 screen (1.778) is scaled by about 1.333.
    /// </summary>
    public static void ReverseLetterBox(CGuiImage image)
    {
        float imageOriginalRatio = image.m_vSize.x / image.m_vSize.y;
        float currentAspectRatio = (float)CGuiManager.Instance.ScreenResolution.x / (float)CGuiManager.Instance.ScreenResolution.y;
		
	    float scaleFactor = currentAspectRatio / imageOriginalRatio;

        image.Sprite.scale = image.Sprite.scale * scaleFactor;
    }

    public static void ShowLogo(bool _Show)
	{
		if(Instance != null)
		{
			if(Instance.m_Logo != null)
			{
				Instance.m_Logo.RenderActive = _Show;
			}
		}
	}

    public void ChangeBackgroundPosition(Vector2 _offset)
    {
        CDralaviaDebug.Log("Bg PosOffset: x " + _offset.x + " y " + _offset.y, CDralaviaLogType.D_LOGIC);
         
        if (m_guiBackgroundObjects != null)
        {
            // The offset is absolute, not cumulative: calling with (10, 0) twice leaves the
            // element 10 units from its origin, not 20.
            m_guiBackgroundObjects.transform.position = m_guiBackgroundImageOrigPos +new Vector3(_offset.x,_offset.y,0);
        }

        if (m_guiBackgroundAnimation != null)
        {
            m_guiBackgroundAnimation.transform.position = m_guiBackgroundAnimationOrigPos + new Vector3(_offset.x, _offset.y, 0);
        }
       
    }


    public void ResetBackgroundPosition()
    {
        // A zero offset puts both elements back on their recorded positions.
        ChangeBackgroundPosition(Vector2.zero);
    }

    /**
     * Adapts the passed GUI element so it is fully rendered.
     */
    public static void AdaptBackgroundImageXScale(CGuiElement image)
    {
        // Used for any element that is not exactly a CGuiImage; the exact type check sends
        // subclasses of CGuiImage down the transform path as well.
        float originalAspectRatio = 4f/3f;

        CGuiImage img = image as CGuiImage;
        bool bIsImage = image.GetType() == typeof(CGuiImage);

        if (bIsImage == true)
        {
            originalAspectRatio = image.m_vSize.x / image.m_vSize.y;
        }

        float currentAspectRatio = CGameGlobals.screenAspectRatio;

        // Only the x axis is stretched; for example, a 16:9 screen with the 4:3 default gives
        // 1.778 / 1.333 = about 1.333.
        float scaleFactor = currentAspectRatio / originalAspectRatio;
        if (bIsImage == true)
        {
            img.Sprite.scale = new Vector3(img.Sprite.scale.x * scaleFactor, img.Sprite.scale.y, img.Sprite.scale.z);
        }

        else
        {
            image.transform.localScale = new Vector3(image.transform.localScale.x* scaleFactor, image.transform.localScale.y, image.transform.localScale.z);
        }


        
        CDralaviaDebug.LogWarning("Background scale: " + scaleFactor);
    }
}
