/*
 * Composites a set of registered cameras into the image of the camera this component sits on.
 * Registered cameras are kept sorted by depth and are disabled every LateUpdate, so Unity does not
 * draw them itself. OnRenderImage instead forwards to a platform routine chosen in Awake, which
 * renders each active camera in turn into one shared screen-sized RenderTexture and blits that
 * texture to the destination. The ICameraCombiner methods change the camera list and the rendering
 * switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CCCCameraCombiner : MonoBehaviour, ICameraCombiner
{
    /// <summary>
    /// Static, so it is shared by every instance: one instance's DeregisterCamera or
    /// EnableRendering switches camera rendering for all of them.
    /// </summary>
    static bool m_bRenderActive = true;
    int m_FrameSkip;
    /// <summary>
    /// Screen-sized composite target, kept between frames so the last image can be blitted again
    /// while no camera renders into it.
    /// </summary>
    RenderTexture m_LastValidSource;
    /// <summary>
    /// False after the target is created until some camera has rendered into it, so an unfilled
    /// texture is never blitted.
    /// </summary>
    bool m_bTargetTextureValid;
    List<Camera> m_CamsToCombine = new List<Camera>();
    bool m_bInitialized;
    System.Action<RenderTexture, RenderTexture> m_Renderer;

    void OnApplicationQuit()
    {
    }

    void Awake()
    {
        // Only the iPhone player uses the iOS routine; every other platform, the editor included,
        // takes the Android one.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            CDralaviaDebug.Log("Camera system set to: iOS renderer");
            m_Renderer = OnRenderImageIOS;
        }
        else
        {
            CDralaviaDebug.Log("Camera system set to: Android renderer");
            m_Renderer = OnRenderImageAndroid;
        }
    }

    void OnEnable()
    {
    }

    IEnumerator OnFinishedRenderingEverything()
    {
        yield return new WaitForEndOfFrame();
        var total = m_CamsToCombine.Count;
        for (var i = 0; i < total; ++i)
        {
            var cameraToCombine = m_CamsToCombine[i];
            if (cameraToCombine != null && cameraToCombine.gameObject.activeInHierarchy)
            {
            }
        }
    }

    void LateUpdate()
    {
        StartCoroutine(OnFinishedRenderingEverything());
        // Disabling the registered cameras keeps Unity from rendering them on its own; they are
        // drawn only through Camera.Render in the render routines.
        foreach (Camera cam in m_CamsToCombine)
        {
            if (cam != null && cam.gameObject.activeInHierarchy)
            {
                cam.enabled = false;
            }
        }

        // Cycles the component off and on once, after its first LateUpdate; the flag stops this
        // from repeating.
        if (!m_bInitialized)
        {
            enabled = false;
            enabled = true;
            m_bInitialized = true;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Unity calls OnRenderImage on components attached to a camera; source is ignored and
        // destination receives the composite.
        if (m_Renderer != null)
        {
            m_Renderer(source, destination);
        }
    }

    void OnRenderImageAndroid(RenderTexture source, RenderTexture destination)
    {
        if (m_FrameSkip > 0)
        {
            m_FrameSkip--;
            return;
        }

        // Recreated when missing or when the screen size changes: rotating from 1280x720 to
        // 720x1280 gives a new 720x1280 target with a 16-bit depth buffer.
        if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
        {
            if (m_LastValidSource != null)
            {
                CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
            }
            m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 16);
        }

        // Reached for every newly constructed texture; the valid flag is reset so nothing is
        // blitted until a camera has filled it.
        if (!m_LastValidSource.IsCreated())
        {
            m_LastValidSource.antiAliasing = 1;
            m_LastValidSource.filterMode = FilterMode.Point;
            m_LastValidSource.Create();
            m_LastValidSource.MarkRestoreExpected();
            m_bTargetTextureValid = false;
        }

        // Contents are discarded once per frame, before the first active camera renders, so later
        // cameras draw over earlier ones in depth order.
        bool bDiscardContents = false;
        if (m_bRenderActive)
        {
            foreach (Camera cam in m_CamsToCombine)
            {
                if (cam != null && cam.gameObject.activeInHierarchy)
                {
                    if (!bDiscardContents)
                    {
                        m_LastValidSource.DiscardContents();
                    }

                    cam.targetTexture = m_LastValidSource;
                    cam.Render();
                    cam.targetTexture = null;
                    bDiscardContents = true;
                    m_bTargetTextureValid = true;
                }
            }
        }

        // While rendering is inactive the previous composite is blitted again, as long as the
        // target was not recreated.
        if (m_bTargetTextureValid)
        {
            Graphics.Blit(m_LastValidSource, destination);
        }
    }

    void OnRenderImageIOS(RenderTexture source, RenderTexture destination)
    {
        if (m_FrameSkip > 0)
        {
            m_FrameSkip--;
            return;
        }

        if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
        {
            if (m_LastValidSource != null)
            {
                CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
            }
            m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 16);
        }

        if (!m_LastValidSource.IsCreated())
        {
            m_LastValidSource.antiAliasing = 1;
            m_LastValidSource.filterMode = FilterMode.Point;
            m_LastValidSource.Create();
            m_bTargetTextureValid = false;
        }

        // Unlike the Android routine, this one does not discard the target before the first camera
        // renders.
        if (m_bRenderActive)
        {
            foreach (Camera cam in m_CamsToCombine)
            {
                if (cam != null && cam.gameObject.activeInHierarchy)
                {
                    cam.targetTexture = m_LastValidSource;
                    cam.Render();
                    cam.targetTexture = null;
                    m_bTargetTextureValid = true;
                }
            }
        }

        if (m_bTargetTextureValid)
        {
            Graphics.Blit(m_LastValidSource, destination);
        }
    }

    //used via sort call, this will push unused cameras to the front of the list
    static int CompareCameraDepths(Camera lhs, Camera rhs)
    {
        //account for unused entries
        if (lhs == rhs)
        {
            return 0;
        }
        // Unity's == treats destroyed cameras as null, so they also sort to the front.
        if (lhs == null)
        {
            return -1;
        }
        if (rhs == null)
        {
            return 1;
        }

        // Sorts by ascending depth: depths 2, -1, 0 become -1, 0, 2, so the highest depth renders
        // last and ends up on top.
        return lhs.depth.CompareTo(rhs.depth);
    }

    #region Interface ICameraCombiner
    public void RegisterCamera(Camera camera)
    {
        // Duplicates are ignored, but the list is resorted on every call; List.Sort is unstable,
        // so cameras of equal depth keep no fixed order.
        if (!m_CamsToCombine.Contains(camera))
        {
            m_CamsToCombine.Add(camera);
        }

        m_CamsToCombine.Sort(CompareCameraDepths);
    }

    public void DeregisterCamera(Camera camera)
    {
        // Removing an unregistered camera does nothing; emptying the list turns off the shared
        // switch, which only EnableRendering turns back on.
        m_CamsToCombine.Remove(camera);

        if (m_CamsToCombine.Count == 0)
        {
            m_bRenderActive = false;
        }
    }

    public void EnableRendering(bool _bEnableRendering)
    {
        if (m_bRenderActive != _bEnableRendering)
        {
            m_bRenderActive = _bEnableRendering;
        }
    }
    #endregion Interface ICameraCombiner
}
