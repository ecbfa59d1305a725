/*
 * Drag-scrolls a child content object inside a rectangular GUI window, with inertia, optional
 * snapping to a grid of elements, auto-scroll and clamping at the edges. Start or Init finds the
 * child named ScrollArea and its child ScrolledElements. RecreateDimensions then measures the
 * content's bounding rectangle relative to this object, and the visible rectangle from this
 * element's anchor and Size. Each ScreenUpdate turns pointer motion into a velocity, lets it decay
 * after release, adds snap and auto-scroll offsets, and moves the scrolled object's local
 * position. It then pushes the content back wherever an edge has come inside the visible
 * rectangle. Content bounds are measured only in RecreateDimensions; ScreenUpdate just shifts them
 * along with the content.
 */
using System;
using UnityEngine;


namespace CCMonoBehaviour
{
    [dralaviaCreateWrapper]
    public class CCCGuiScrollArea : CGuiElement
    {
        /// <summary>
        /// Flags can be combined: HOR | VER (value 3) lets both axes scroll. ScreenUpdate tests
        /// each bit separately, for dragging, clamping and auto-scroll.
        /// </summary>
        [Flags]
        public enum EScrollFlags {
            HOR = 1,
            VER = 2,
        };
        
        /// <summary>
        /// When on, the enabled axis moves by m_AutoScrollSpeed units per second on any frame where
        /// that axis has no other movement. A positive speed moves the content toward negative
        /// coordinates, because the offset is subtracted from the position.
        /// </summary>
        public bool m_AutoScrollEnabled = false;
        public float m_AutoScrollSpeed = 1.0f;
        /// <summary>
        /// These two flags let ScreenUpdate re-center the content on an axis, every frame, whenever
        /// the content is narrower or shorter than the visible area.
        /// </summary>
        public bool m_bAutoCenterIfNotEnoughElementsX = true;
        public bool m_bAutoCenterIfNotEnoughElementsY = true;
        [SerializeField]
        public EScrollFlags m_eScrollFlags = EScrollFlags.HOR;
        /// <summary>
        /// Maximum drag speed in units per second. It is turned into a per-frame cap by multiplying
        /// with the unscaled frame time.
        /// </summary>
        [SerializeField]
        public float m_fSpeedMax = 1000.0f;
        
        /// <summary>
        /// Index last reported by GetSelectedElementX. A change plays the scroll sound once.
        /// </summary>
        private int			m_LastElement = 0;
        /// <summary>
        /// Set by ScrollToElement. While true, the snap step pulls toward m_vTargetPosition instead
        /// of toward the nearest grid slot.
        /// </summary>
        private bool        m_bHasTargetPosition = false;
        private Vector3     m_vTargetPosition = Vector3.zero;
        
        private GameObject  m_ScrollAreaObj = null;
        private CGuiElement m_ScrollAreaElem = null;
        private GameObject 	m_ScrolledObj = null;
        private Rect 		m_Dimensions;
        private Rect 		m_VisibleScrollArea;
        /// <summary>
        /// Corner of the content rectangle as measured by CreateDimensions. UpdateDimensions adds
        /// the scrolled object's current local position to it.
        /// </summary>
        private Vector3 	m_vStartDimensionRectPos;
        /// <summary>
        /// float.MinValue in every component marks "no previous sample". The first drag frame after
        /// a press therefore only records a position and computes no speed.
        /// </summary>
        private Vector3		m_vLastMousePos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        /// <summary>
        /// Last accepted per-frame drag displacement, already capped to the per-frame maximum.
        /// </summary>
        private Vector3 	m_vMouseSpeedAbs;
        /// <summary>
        /// Drag velocity per second: the displacement divided by the time it covered. It stays set
        /// after release and is faded out by m_fSpeedFactor.
        /// </summary>
        private Vector3 	m_vMouseSpeedNormalized;
        private Vector3		m_vMouseDownPos = Vector3.zero;
        /// <summary>
        /// Inertia multiplier in the range 0..1. It is set to 1 on each accepted drag sample, falls
        /// by 1.2 per second after release, and is zeroed by clamping or a pressed child.
        /// </summary>
        private float 		m_fSpeedFactor;
        /// <summary>
        /// Time collected over frames whose drag movement was too small to count, so the next real
        /// movement is divided by the whole span.
        /// </summary>
        private float		m_fDeltaT;
        /// <summary>
        /// Number of direct children of the scrolled object, not the number of GUI elements found
        /// beneath it. It decides how auto-centering places the content.
        /// </summary>
        private int			m_NumElements = 0;
        private bool        m_ChildButtonPressed = false;
        private bool        m_ChildButtonDragging = false;
        /// <summary>
        /// When set, each frame asks this item whether the drag from the press position to the
        /// current position should block scrolling.
        /// </summary>
        private CCCShopItemBase m_ReferenceItem = null;
        
        // snap related data:
        // A snapping area pulls the nearest element towards its slot, with a pull that weakens as the element approaches the slot.
        [SerializeField]
        private bool    m_bSnapActive = false;
        /// <summary>
        /// Width and height of one snap cell. A value of zero or below turns off the pull on that
        /// axis in GetSnapX and GetSnapY.
        /// </summary>
        private Vector2 m_vSnapDimensions = new Vector2(-1, -1);
        
        [SerializeField]
        public bool m_bBuildDimensionsFromCollidersOnly = false;
        public CCCShopItemBase ReferenceItem { set { m_ReferenceItem = value; } get { return m_ReferenceItem; } }
        
        private CCCShopItemBase m_PressedElement;
        public CCCShopItemBase PressedElement { set { m_PressedElement = value; } get { return m_PressedElement; } }
        public bool SnapActive { set { m_bSnapActive = value; } get { return m_bSnapActive; } }
        
        public bool ChildButtonPressed { set { m_ChildButtonPressed = value; } get { return m_ChildButtonPressed; } }
        public bool ChildButtonDragging { set { m_ChildButtonDragging = value; } get { return m_ChildButtonDragging; } }
        
        public override void Start()
        {
            // The child references are looked up before the base start runs. Unlike Init, this
            // does not measure the content.
            _Init();
            base.Start();
        }

        private void _Init()
        {
            if (this.gameObject != null && this.gameObject.transform != null)
            {
                Transform scrollArea = this.gameObject.transform.FindChild("ScrollArea");
                
                if (scrollArea != null)
                {
                    m_ScrollAreaObj = scrollArea.gameObject;
                    m_ScrollAreaElem = m_ScrollAreaObj.GetComponent<CGuiElement>();
                }
            }

            if (m_ScrollAreaObj != null && m_ScrollAreaObj.transform != null)
            {
                Transform scrolledElements = m_ScrollAreaObj.transform.FindChild("ScrolledElements");

                if (scrolledElements != null)
                {
                    m_ScrolledObj = scrolledElements.gameObject;
                }
            }
        }
        
        /// <summary>
        /// Repeats the child lookup and, once the scrolled object is found, measures the bounds and
        /// applies centering. If the children are missing, the old dimensions stay unchanged.
        /// </summary>
        public void Init()
        {
            if (this.gameObject != null && this.gameObject.transform != null)
            {
                Transform scrollArea = this.gameObject.transform.FindChild("ScrollArea");
                
                if (scrollArea != null)
                {
                    m_ScrollAreaObj = scrollArea.gameObject;
                    m_ScrollAreaElem = m_ScrollAreaObj.GetComponent<CGuiElement>();
                }
            }
            
            if (m_ScrollAreaObj != null && m_ScrollAreaObj.transform != null)
            {
                Transform scrolledElements = m_ScrollAreaObj.transform.FindChild("ScrolledElements");
                
                if (scrolledElements != null)
                {
                    m_ScrolledObj = scrolledElements.gameObject;
                }
            }
            
            if (m_ScrolledObj != null)
            {
                RecreateDimensions();
            }
        }
        
        public void RecreateDimensions()
        {
            // Pending child-button states are cleared so a rebuild never leaves scrolling blocked.
            ChildButtonDragging = false;
            ChildButtonPressed = false;

            m_Dimensions = CreateDimensions();
            m_vStartDimensionRectPos.x = m_Dimensions.x;
            m_vStartDimensionRectPos.y = m_Dimensions.y;
            
            // The anchor is treated as the center of this element. Moving back by half of Size on
            // each axis gives the corner of the visible rectangle.
            Vector3 vVisibleScrollAreaAnchor = GetRelativeAnchor();
            vVisibleScrollAreaAnchor.x  = vVisibleScrollAreaAnchor.x - Size.x * 0.5f;
            vVisibleScrollAreaAnchor.y  = vVisibleScrollAreaAnchor.y - Size.y * 0.5f;
            
            m_VisibleScrollArea = new Rect(vVisibleScrollAreaAnchor.x, vVisibleScrollAreaAnchor.y, Size.x, Size.y);
            
            // check if we need to align to center if scrolled area is too small
            if (m_Dimensions.height < m_VisibleScrollArea.height)
            {
                // Shifts the content so its top meets the visible top, then lowers it by half the
                // spare height. Example: visible y 0..100 and content y 40..80 give amount -20,
                // which raises the content to 60..100. Then 30 is taken off, leaving 30..70,
                // centered with 30 units on each side.
                Vector3 cc = m_ScrolledObj.transform.localPosition;
                float amount = m_Dimensions.yMax - m_VisibleScrollArea.yMax;
                cc.y -= amount;
                amount = (m_VisibleScrollArea.height - m_Dimensions.height) * 0.5f;
                cc.y -= amount;
                m_ScrolledObj.transform.localPosition = cc;
            }
            
            if (m_Dimensions.width < m_VisibleScrollArea.width)
            {
                Vector3 cc = m_ScrolledObj.transform.localPosition;
                float amount = m_Dimensions.xMax - m_VisibleScrollArea.xMax;
                cc.x -= amount;
                amount = (m_VisibleScrollArea.width - m_Dimensions.width) * 0.5f;
                cc.x -= amount;
                m_ScrolledObj.transform.localPosition = cc;
            }
            
            // Runs one update right away so centering and clamping apply before the next frame.
            ScreenUpdate();
            ScreenPostUpdate(this);
        }
        
        /// <summary>
        /// Builds an axis-aligned box around every GUI element below the scrolled object, except
        /// this one. Corners are converted to world space and then taken relative to this object's
        /// world position. The minimum starts at 100000 and the maximum at zero, so the returned
        /// maximum is never below zero on either axis. With no qualifying elements, the rectangle
        /// keeps the start values and has negative width and height.
        /// </summary>
        private Rect CreateDimensions()
        {
            if (m_ScrolledObj != null)
            {
                Vector3 pos = gameObject.transform.position;
                
                Vector3[] sc = new Vector3[4];
                CGuiElement[] guiElements = m_ScrolledObj.GetComponentsInChildren<CGuiElement>();
                
                // Direct child count only; nested elements are still included in the bounds below.
                m_NumElements = m_ScrolledObj.gameObject.transform.childCount;
                Vector3 vTopLeft = new Vector3(100000.0f, 100000.0f, 0.0f);
                Vector3 vBottomRight = new Vector3(0.0f, 0.0f, 0.0f);
                
                foreach (CGuiElement elementScr in guiElements)
                {
                    if ((elementScr != null) && (elementScr != this))
                    {
                        // build dimensions analytically from only collider data
                        if (m_bBuildDimensionsFromCollidersOnly)
                        {
                            Collider fdsaf = elementScr.GetCollider();
                            
                            if (fdsaf != null)
                            {
                                // Only box colliders give corners here. Any other collider type
                                // adds nothing for this element, because of the continue below.
                                BoxCollider collider1 = fdsaf as BoxCollider;

                                if (collider1 != null && collider1.gameObject != null && collider1.gameObject.transform != null)
                                {
                                    Transform tr = collider1.gameObject.transform;

                                    // Four corners of the box face in the collider's local space,
                                    // using its center and half its size; the depth is taken from
                                    // the center.
                                    sc[0].x = collider1.center.x - collider1.size.x * 0.5f;
                                    sc[0].y = collider1.center.y + collider1.size.y * 0.5f;
                                    sc[0].z = collider1.center.z;

                                    sc[1].x = collider1.center.x + collider1.size.x * 0.5f;
                                    sc[1].y = collider1.center.y + collider1.size.y * 0.5f;
                                    sc[1].z = collider1.center.z;

                                    sc[2].x = collider1.center.x + collider1.size.x * 0.5f;
                                    sc[2].y = collider1.center.y - collider1.size.y * 0.5f;
                                    sc[2].z = collider1.center.z;

                                    sc[3].x = collider1.center.x - collider1.size.x * 0.5f;
                                    sc[3].y = collider1.center.y - collider1.size.y * 0.5f;
                                    sc[3].z = collider1.center.z;

                                    for (int i = 0; i < 4; i++)
                                    {
                                        Vector3 fdsaf2 = tr.TransformPoint(sc[i]);
                                        Vector3 outPixels = fdsaf2 - pos;

                                        if (vTopLeft.x > outPixels.x)
                                        {
                                            vTopLeft.x = outPixels.x;
                                        }

                                        if (vTopLeft.y > outPixels.y)
                                        {
                                            vTopLeft.y = outPixels.y;
                                        }

                                        if (vBottomRight.x < outPixels.x)
                                        {
                                            vBottomRight.x = outPixels.x;
                                        }

                                        if (vBottomRight.y < outPixels.y)
                                        {
                                            vBottomRight.y = outPixels.y; ;
                                        }
                                    }
                                }
                            }
                            
                            // Skips the Size-based measurement so each element is counted by one
                            // method only.
                            continue;
                        }

                        // build dimensions with AABB from gui elements
                        Vector3 vAnchor = elementScr.GetRelativeAnchor();
                        // Moves the element's center anchor to its corner at minimum x and maximum
                        // y. The four corners below then run clockwise from that point.
                        vAnchor.x = vAnchor.x - elementScr.Size.x * 0.5f;
                        vAnchor.y = vAnchor.y + elementScr.Size.y * 0.5f;

                        Transform transform = elementScr.gameObject.transform;

                        sc[0].x = vAnchor.x;
                        sc[0].y = vAnchor.y;
                        sc[0].z = vAnchor.z;

                        sc[1].x = vAnchor.x + elementScr.Size.x;
                        sc[1].y = vAnchor.y;
                        sc[1].z = vAnchor.z;

                        sc[2].x = vAnchor.x + elementScr.Size.x;
                        sc[2].y = vAnchor.y - elementScr.Size.y;
                        sc[2].z = vAnchor.z;

                        sc[3].x = vAnchor.x;
                        sc[3].y = vAnchor.y - elementScr.Size.y;
                        sc[3].z = vAnchor.z;

                        for (int i = 0; i < 4; i++)
                        {
                            Vector3 fdsaf = transform.TransformPoint(sc[i]);
                            Vector3 outPixels = fdsaf - pos;

                            if (vTopLeft.x > outPixels.x)
                            {
                                vTopLeft.x = outPixels.x;
                            }

                            if (vTopLeft.y > outPixels.y)
                            {
                                vTopLeft.y = outPixels.y;
                            }

                            if (vBottomRight.x < outPixels.x)
                            {
                                vBottomRight.x = outPixels.x;
                            }

                            if (vBottomRight.y < outPixels.y)
                            {
                                vBottomRight.y = outPixels.y;
                            }
                        }
                    }
                }
                
                // Width and height come from the collected minimum and maximum, so the rectangle's
                // x and y are the minimum corner.
                return new Rect(vTopLeft.x, vTopLeft.y, (vBottomRight.x - vTopLeft.x), (vBottomRight.y - vTopLeft.y));
            }
            
            return new Rect(0, 0, 0, 0);
        }
        
        /// <summary>
        /// Moves only the position of the rectangle, not its size: the measured corner plus the
        /// scrolled object's local position.
        /// </summary>
        public void UpdateDimensions(ref Rect _Dimensions, Vector3 _vPos)
        {
            _Dimensions.x = m_vStartDimensionRectPos.x + _vPos.x;
            _Dimensions.y = m_vStartDimensionRectPos.y + _vPos.y;
        }
        
        /// <summary>
        /// True while the decaying velocity is still large. Example: velocity (20,0,0) gives 400 at
        /// factor 1, which counts as scrolling. Once the factor falls below 0.75, it no longer
        /// counts.
        /// </summary>
        public bool IsScrolling()
        {
            float vec = m_vMouseSpeedNormalized.sqrMagnitude * m_fSpeedFactor;
            return (vec > 300.0f);
        }

        public override void ScreenUpdate()
        {    
            base.ScreenUpdate();
            
            // check, if Element is visible or active
            if (!IsVisible() || !Enabled)
            {
                return;
            }

            // Releasing the button always ends a child drag, even while scrolling is blocked
            // below.
            if (!Input.GetButton("Fire1"))
            {
                ChildButtonDragging = false;
            }
            
            // A pressed or dragged child stops inertia and skips all movement and clamping for
            // this frame.
            if (m_ChildButtonPressed || ChildButtonDragging) // no scrolling, if child button is pressed
            {
                m_fSpeedFactor = 0;
                return;
            }
            
            // A new press drops the old sample and velocity, so the first frame cannot jump. It
            // also stores where the press started, for the reference-item check.
            if (Input.GetButtonDown("Fire1"))
            {
                m_vLastMousePos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                m_vMouseSpeedAbs = Vector3.zero;
                m_vMouseSpeedNormalized = Vector3.zero;
                m_vMouseDownPos = CUnityUtils.GetMousePosNormalized();
            }
            
            bool bIsOnScrollArea = false;
            CInputManager instance = CInputManager.Instance;
            
            if (instance != null && m_ScrollAreaElem != null)
            {
                // While the base tutorial is active, the hit test is skipped, so no drag input is
                // read and only inertia, snap and auto-scroll act.
                if (CCCTutorialManager.Instance == null || !CCCTutorialManager.Instance.IsBaseTutorialActive())
                {
                    if (m_ScrollAreaElem.HitTest(Input.mousePosition))
                    {
                        bIsOnScrollArea = true;
                    }
                }
            }
            
            // Per-frame speed cap. Example: 1000 units per second at 0.02 s gives 20.
            float fSpeedMax = m_fSpeedMax * CUtils.DeltaTimeUnaffected;
            
            // Auto-centering places the content at minus half its width. A single child is placed
            // at zero. This runs every frame, so it overrides any horizontal movement while the
            // content fits.
            if (m_bAutoCenterIfNotEnoughElementsX && (m_Dimensions.width < m_VisibleScrollArea.width))
            {
                Vector3 sc = m_ScrolledObj.transform.localPosition;
                
                if (m_NumElements > 1)
                {
                    sc.x = m_Dimensions.width * -0.5f;
                }
                else
                {
                    // if there is only ONE element, we have to center it to the screen
                    sc.x = 0;
                }
                
                m_ScrolledObj.transform.localPosition = sc;
            }
            
            // The vertical case uses a quarter of the height for several children, not half, and
            // zero for a single child.
            if (m_bAutoCenterIfNotEnoughElementsY && (m_Dimensions.height < m_VisibleScrollArea.height))
            {
                Vector3 sc = m_ScrolledObj.transform.localPosition;

                if (m_NumElements > 1)
                {
                    sc.y = m_Dimensions.height * 0.25f;
                }
                else
                {
                    sc.y = 0;
                }
                
                m_ScrolledObj.transform.localPosition = sc;
            }
            
            Vector3 vMousePos = CUnityUtils.GetMousePosNormalized();
            
            if (bIsOnScrollArea && Input.GetButton("Fire1"))
            {
                if (m_vLastMousePos.x != float.MinValue || m_vLastMousePos.y != float.MinValue || m_vLastMousePos.z != float.MinValue) // last mouse position available?
                {
                    // Normalized mouse movement is scaled by 768 into scroll units. Last minus
                    // current gives a displacement that is subtracted from the position later, so
                    // the content follows the pointer.
                    Vector3 vMouseSpeed = (m_vLastMousePos - vMousePos) * 768.0f;
                    
                    // An axis gives no drag when it is disabled in the flags or when the content
                    // already fits on it.
                    if ((m_eScrollFlags & EScrollFlags.VER) == 0 || m_Dimensions.height < m_VisibleScrollArea.height)
                    {
                        vMouseSpeed.y = 0;
                    }
                    
                    if ((m_eScrollFlags & EScrollFlags.HOR) == 0 || m_Dimensions.width < m_VisibleScrollArea.width)
                    {
                        vMouseSpeed.x = 0;
                    }
                    
                    // Only movement of more than one unit counts as a sample. Smaller movement
                    // adds its frame time to m_fDeltaT instead.
                    if (vMouseSpeed.sqrMagnitude > 1)
                    {
                        m_vMouseSpeedAbs = vMouseSpeed;
                        
                        // Above the per-frame cap, the direction is kept and the length is cut to
                        // fSpeedMax.
                        if (m_vMouseSpeedAbs.sqrMagnitude > (fSpeedMax * fSpeedMax))
                        {
                            m_vMouseSpeedAbs.Normalize();
                            m_vMouseSpeedAbs *= fSpeedMax;
                        }
                        
                        // With no stalled frames collected, the current frame time is the divisor.
                        // Example: 7.68 units over 0.016 s gives a velocity of 480 per second.
                        // That is 7.68 units again in a frame of the same length.
                        if (m_fDeltaT < 0.0001f)
                        {
                            m_fDeltaT = CUtils.DeltaTimeUnaffected;
                        }
                        
                        m_vMouseSpeedNormalized = m_vMouseSpeedAbs / m_fDeltaT;
                        m_fDeltaT = 0.0f;
                        m_fSpeedFactor = 1.0f;
                    }
                    else
                    {
                        m_fDeltaT += CUtils.DeltaTimeUnaffected;
                    }
                }
                
                // Stored on every frame the button is held over the area, including the first one.
                m_vLastMousePos = vMousePos;
            }
            else if (m_fSpeedFactor > 0)
            {
                // After release, inertia fades linearly and reaches zero about 0.83 s after
                // starting from 1.
                m_fSpeedFactor -= CUtils.DeltaTimeUnaffected * 1.2f;
                
                if (m_fSpeedFactor < 0)
                {
                    m_fSpeedFactor = 0;
                }
            }
            
            // construct or calc new position
            Vector3 vec = (m_vMouseSpeedNormalized * CUtils.DeltaTimeUnaffected) * m_fSpeedFactor;
            
            if (m_ReferenceItem != null) // if present, only scroll mouse angle based for scrolling, or none at all
            {
                // A true result from the reference item cancels this frame's movement and all
                // inertia.
                if (m_ReferenceItem.CheckMousePos(m_vMouseDownPos, vMousePos))
                {
                    vec = Vector3.zero;
                    m_fSpeedFactor = 0;
                }
            }
            
            if (m_bSnapActive)
            {
                // The snap sound is based on the horizontal index only.
                int newElement = GetSelectedElementX();
                
                if (m_LastElement != newElement)
                {
                    m_LastElement = newElement;

                    if (CAudioManager.Instance != null)
                    {
                        CAudioManager.Instance.Play("sfx_gui_menu_scroll");
                    }
                }
                
                Vector3 dfff = Vector3.zero;
                Vector3 fdsa = Vector3.zero;

                if (!m_bHasTargetPosition)
                {
                    // The grid pull is at most 300 units per second per axis. Its sign moves the
                    // content toward the nearest slot, because the offset is subtracted.
                    dfff = new Vector3((GetSnapX () * 300.0f), (GetSnapY () * 300.0f), 0.0f);
                    dfff *= CUtils.DeltaTimeUnaffected;
                }
                else
                {
                    // With a target, the remaining distance times frame time is subtracted each
                    // frame. The content closes that fraction of the gap per frame and slows as it
                    // approaches.
                    fdsa = m_ScrolledObj.transform.localPosition - m_vTargetPosition;
                    fdsa *= CUtils.DeltaTimeUnaffected;
                }
                
                vec =  vec + dfff + fdsa;
            }

            if (m_AutoScrollEnabled)
            {
                // Horizontal takes precedence: with both flags set, only x auto-scrolls. An axis
                // that already moves this frame keeps its own value.
                if ((m_eScrollFlags & EScrollFlags.HOR) != 0)
                {
                    if (vec.x == 0)
                    {
                        vec.x = m_AutoScrollSpeed * CUtils.DeltaTimeUnaffected;
                    }
                }
                else if ((m_eScrollFlags & EScrollFlags.VER) != 0)
                {
                    if (vec.y == 0)
                    {
                        vec.y = m_AutoScrollSpeed * CUtils.DeltaTimeUnaffected;
                    }
                }
            }

            if (m_ScrolledObj != null)
            {
                // Offsets whose squared length is 0.1 or less, about 0.32 units, leave the
                // position unchanged.
                if (vec.sqrMagnitude > 0.1)
                {
                    m_ScrolledObj.transform.localPosition -= vec;
                }
                
                UpdateDimensions(ref m_Dimensions, m_ScrolledObj.transform.localPosition);
                
                // Clamping applies only when the content is larger than the visible area on an
                // enabled axis. Example: visible x 0..100 and content -150..90 move right by 10 to
                // -140..100, and inertia stops.
                if ((m_Dimensions.width > m_VisibleScrollArea.width) && (m_eScrollFlags & EScrollFlags.HOR) != 0) // MOST NOT BE <
                {
                    if ((m_Dimensions.xMax < m_VisibleScrollArea.xMax))
                    {
                        float xStart = (m_VisibleScrollArea.xMax - m_Dimensions.xMax);
                        m_ScrolledObj.transform.localPosition += new Vector3(xStart, 0.0f);
                        m_fSpeedFactor = 0.0f;
                        UpdateDimensions(ref m_Dimensions, m_ScrolledObj.transform.localPosition);
                    }
                    else if ((m_Dimensions.xMin > m_VisibleScrollArea.xMin))
                    {
                        float xStart = (m_Dimensions.xMin - m_VisibleScrollArea.xMin);
                        m_ScrolledObj.transform.localPosition -= new Vector3(xStart, 0.0f);
                        m_fSpeedFactor = 0.0f;
                        UpdateDimensions(ref m_Dimensions, m_ScrolledObj.transform.localPosition);
                    }
                }
                
                // The same clamping as above, on the vertical axis.
                if ((m_Dimensions.height > m_VisibleScrollArea.height) && (m_eScrollFlags & EScrollFlags.VER) != 0) // MOST NOT BE <
                {
                    if ((m_Dimensions.yMax < m_VisibleScrollArea.yMax))
                    {
                        float yStart = (m_VisibleScrollArea.yMax - m_Dimensions.yMax);
                        m_ScrolledObj.transform.localPosition += new Vector3(0.0f, yStart);
                        m_fSpeedFactor = 0.0f;
                        UpdateDimensions(ref m_Dimensions, m_ScrolledObj.transform.localPosition);
                    }
                    else if ((m_Dimensions.yMin > m_VisibleScrollArea.yMin))
                    {
                        float yStart = (m_Dimensions.yMin - m_VisibleScrollArea.yMin);
                        m_ScrolledObj.transform.localPosition -= new Vector3(0.0f, yStart);
                        m_fSpeedFactor = 0.0f;
                        UpdateDimensions(ref m_Dimensions, m_ScrolledObj.transform.localPosition);
                    }
                }
            }
        }
        
        /// <summary>
        /// Editor-only outline for the camera this element draws with: the visible area in green
        /// and the content bounds in red. Both rectangles are converted through this transform, and
        /// the previous gizmo color is restored afterward.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (CDralaviaAppInfo.IsInEditor())
            {
                if (Size.x > 0 || Size.y > 0)
                {
                    if (Camera.current == GetCamera())
                    {
                        Vector3[] sc = new Vector3[4];
                        
                        Color col1 = Gizmos.color;
                        
                        // visible screen area
                        Rect visible = m_VisibleScrollArea;
                        
                        sc[0] = transform.TransformPoint(visible.xMin, visible.yMin, 0);
                        sc[1] = transform.TransformPoint(visible.xMax, visible.yMin, 0);
                        sc[2] = transform.TransformPoint(visible.xMax, visible.yMax, 0);
                        sc[3] = transform.TransformPoint(visible.xMin, visible.yMax, 0);
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(sc[0], sc[1]);
                        Gizmos.DrawLine(sc[1], sc[2]);
                        Gizmos.DrawLine(sc[2], sc[3]);
                        Gizmos.DrawLine(sc[3], sc[0]);
                        
                        sc[0] = transform.TransformPoint(m_Dimensions.xMin, m_Dimensions.yMin, 0);
                        sc[1] = transform.TransformPoint(m_Dimensions.xMax, m_Dimensions.yMin, 0);
                        sc[2] = transform.TransformPoint(m_Dimensions.xMax, m_Dimensions.yMax, 0);
                        sc[3] = transform.TransformPoint(m_Dimensions.xMin, m_Dimensions.yMax, 0);
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(sc[0], sc[1]);
                        Gizmos.DrawLine(sc[1], sc[2]);
                        Gizmos.DrawLine(sc[2], sc[3]);
                        Gizmos.DrawLine(sc[3], sc[0]);
                        
                        Gizmos.color = col1;
                    }
                }
            }
        }
        
        // SNAP
        public void SetSnapDimensions(Vector2 _SnapDimensions)
        {
            m_vSnapDimensions = _SnapDimensions;
        }
        
        /// <summary>
        /// Sets a target that the snap step moves toward gradually, so it has an effect only while
        /// snapping is active. Column x maps to -x times the cell width, and row y maps to +y times
        /// the cell height.
        /// </summary>
        public void ScrollToElement(int x, int y)
        {
            m_bHasTargetPosition = true;
            m_vTargetPosition = new Vector3(x * -m_vSnapDimensions.x, y * m_vSnapDimensions.y, 0.0f);
        }
        
        /// <summary>
        /// Jumps straight to the same position that ScrollToElement would target, without setting
        /// the target flag.
        /// </summary>
        public void GoToElement(int x, int y)
        {
            m_vTargetPosition = new Vector3(x * -m_vSnapDimensions.x, y * m_vSnapDimensions.y, 0.0f);
            if (m_ScrolledObj)
            {
                m_ScrolledObj.transform.localPosition = m_vTargetPosition;
            }
        }
        
        private float GetSnapX()
        {
            if ((m_ScrolledObj != null) && m_vSnapDimensions.x > 0)
            {
                // Shifts by half a cell so that a position that is an exact multiple of the cell
                // width lands in the middle of a unit interval. Example: cell 100, position -10
                // gives 0.4.
                float x = (m_ScrolledObj.transform.localPosition.x + m_vSnapDimensions.x * 0.5f) / m_vSnapDimensions.x;
                return CalcScaledSnapValue(x);
            }
            
            return 0.0f;
        }
        
        private float GetSnapY()
        {
            if ((m_ScrolledObj != null) && m_vSnapDimensions.y > 0)
            {
                float y = (m_ScrolledObj.transform.localPosition.y + m_vSnapDimensions.y * 0.5f) / m_vSnapDimensions.y;
                return CalcScaledSnapValue(y);
            }
            
            return 0.0f;
        }

        /// <summary>
        /// Turns the fractional part m into a pull in the range -1..1: zero at m = 0.5 and linear
        /// within 0.25 of it. Example: m = 0.4 gives -0.4, m = 0.6 gives 0.4, and m = 0.1 gives -1.
        /// The result is zero exactly on a slot and grows to full strength further away.
        /// </summary>
        private float CalcScaledSnapValue(float fValue)
        {
            float n = Mathf.Floor(fValue);
            float m = fValue - n;
            
            float fCalcValue = 4.0f * (0.5f - m);
            
            if (fCalcValue > 1)
            {
                fCalcValue = 1;
            }
            else if (fCalcValue < -1)
            {
                fCalcValue = -1;
            }
            
            return -fCalcValue;
        }

        /// <summary>
        /// Nearest column for the current position. Example: cell 100, position -240 gives (-240 +
        /// 50) / 100 = -1.9, whose floor is -2, so the result is 2.
        /// </summary>
        public int GetSelectedElementX()
        {
            if ((m_ScrolledObj != null))
            {
                float x = (m_ScrolledObj.transform.localPosition.x + m_vSnapDimensions.x * 0.5f) / m_vSnapDimensions.x;
                return -Mathf.FloorToInt(x);
            }
            
            // -1 is returned when the scrolled object is missing.
            return -1;
        }
        
        public int GetSelectedElementY()
        {
            if ((m_ScrolledObj != null))
            {
                // Same rounding as the horizontal index, applied to the vertical position and cell
                // height.
                float y = (m_ScrolledObj.transform.localPosition.y + m_vSnapDimensions.y * 0.5f) / m_vSnapDimensions.y;
                return -Mathf.FloorToInt(y);
            }
            
            return -1;
        }
    }
}
