/*
 * Lays out GUI elements as a chain in which each element is parented to the one before it and
 * offset by that element's Size, so moving only the first element's localPosition scrolls the
 * whole chain. A linked list holds the same order as the parent chain, and the Append, Insert,
 * Prepend and Remove methods keep the two in step. Start or Init must run first, because _Init
 * finds the input element, rebuilds the list from the first scrolled element and computes the
 * visible rectangle. After that, ScreenUpdate runs each frame: CalculateScrollSpeed turns pointer
 * drags into a per-frame displacement, HandleSnapping adds a pull toward a snap cell or a target,
 * and MoveElements subtracts the result while clamping the chain's outer edges to the visible
 * rectangle.
 */
namespace CCMonoBehaviour
{
    using System;
    using System.Linq;
    using UnityEngine;
    using System.Collections.Generic;

    [dralaviaCreateWrapper]
    public class CCCGuiScrollAreaVertical : CGuiElement
    {
        /// <summary>
        /// Bit flags, so HOR and VER can be combined; MoveElements and CalculateScrollSpeed test
        /// single bits, but element layout compares for equality with VER, so a combined value lays
        /// elements out horizontally.
        /// </summary>
        [System.Flags]
        public enum EScrollFlags
        {
        HOR = (1 << 0),
        VER = (1 << 1),
        }

        public bool m_AutoScrollEnabled = false;
        /// <summary>
        /// Selects the scroll axes; the default scrolls horizontally only.
        /// </summary>
        [SerializeField]
        public EScrollFlags m_eScrollFlags = EScrollFlags.HOR;
        public float m_AutoScrollSpeed = 1.0f;

        /// <summary>
        /// When false, ScreenUpdate never treats the pointer as over the area, so drags add no
        /// speed, though momentum and snapping still run.
        /// </summary>
        private bool m_bScrollAllowed = true;
        public bool ScrollAllowed
        {
            get { return m_bScrollAllowed; }
            set { m_bScrollAllowed = value; }
        }

        /// <summary>
        /// Last column index reported by GetSelectedElementX; a change while snapping plays the
        /// scroll sound once.
        /// </summary>
        private int m_LastElement = 0;
        /// <summary>
        /// Set only by ScrollToElement and GoToElement and never cleared here; once set, snapping
        /// pulls toward m_vTargetPosition instead of the nearest cell.
        /// </summary>
        private bool m_bHasTargetPosition = false;
        private Vector3 m_vTargetPosition = Vector3.zero;

        private GameObject m_ScrollAreaObj = null;
        /// <summary>
        /// Child element named "ScrollAreaInput" whose HitTest decides whether a press counts as a
        /// drag on this area.
        /// </summary>
        private CGuiElement m_ScrollAreaElement = null;
        /// <summary>
        /// Root of the parent chain; its localPosition is the scroll offset of all elements.
        /// </summary>
        [SerializeField]
        private GameObject m_FirstScrolledElement;
        /// <summary>
        /// World-space rectangle computed once in _Init from the anchor and Size; it is not updated
        /// if the area moves afterwards.
        /// </summary>
        private Rect m_VisibleScrollArea;
        /// <summary>
        /// Last accepted drag step for one frame, in pointer units, clamped to m_fSpeedMax times
        /// the frame time.
        /// </summary>
        private Vector3 m_vMouseSpeedAbs = Vector3.zero;
        /// <summary>
        /// Drag velocity per second: m_vMouseSpeedAbs divided by the time since the previous
        /// accepted step.
        /// </summary>
        private Vector3 m_vMouseSpeedNormalized = Vector3.zero;
        /// <summary>
        /// Momentum weight: 1 right after a drag step, then falling by the frame time each frame,
        /// so a fling stops after one second.
        /// </summary>
        private float m_fSpeedFactor = 0.0f;
        /// <summary>
        /// Time gathered over frames whose pointer movement was too small to count as a step.
        /// </summary>
        private float m_fDeltaT = 0.0f;
        private int m_NumElements = 0;
        /// <summary>
        /// While either child flag is set, ScreenUpdate zeroes momentum and skips all scrolling.
        /// </summary>
        private bool m_ChildButtonPressed = false;
        private bool m_ChildButtonDragging = false;

        /// <summary>
        /// Same order as the parent chain: First is m_FirstScrolledElement and each node's object
        /// is the parent of the next.
        /// </summary>
        private CDralaviaLinkedList<GameObject> m_ObjectList = new CDralaviaLinkedList<GameObject>();

        /// <summary>
        /// All components at float.MinValue means there is no previous pointer sample yet.
        /// </summary>
        private Vector3 m_vLastMousePos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        /// <summary>
        /// Width and height of one snap cell; the negative default makes GetSnapX and GetSnapY
        /// return 0.
        /// </summary>
        private Vector2 m_vSnapDimensions = new Vector2(-1f, -1f);

        /// <summary>
        /// MoveElements moves nothing unless the list holds more elements than this.
        /// </summary>
        private int m_ObjectCountScrollLimit = 0;

        public GameObject FirstScrolledElement
        {
            get { return m_FirstScrolledElement; }
            set { m_FirstScrolledElement = value; }
        }

        /// <summary>
        /// Maximum drag speed per second; scaled by the frame time it gives the per-frame clamp,
        /// for example 1000 at 0.02 s allows 20 units.
        /// </summary>
        [SerializeField]
        public float m_fSpeedMax = 1000;
        private CClippingSettings m_ClippingSettings = null;
        [SerializeField]
        private bool m_bSnapActive = false;
        [SerializeField]
        private bool m_bUseClippingPlane = false;

        public int ObjectCountScrollLimit
        {
            get { return m_ObjectCountScrollLimit; }
            set { m_ObjectCountScrollLimit = value; }
        }
        public bool UseClippingPlane
        {
            get { return m_bUseClippingPlane; }
            set { m_bUseClippingPlane = value; }
        }
        public bool SnapActive
        {
            get { return m_bSnapActive; }
            set { m_bSnapActive = value; }
        }

        public bool ChildButtonPressed
        {
            get { return m_ChildButtonPressed; }
            set { m_ChildButtonPressed = value; }
        }
        public bool ChildButtonDragging
        {
            get { return m_ChildButtonDragging; }
            set { m_ChildButtonDragging = value; }
        }

        /// <summary>
        /// _Init runs before base.Start so the list and visible rectangle exist before the base
        /// class starts.
        /// </summary>
        public override void Start()
        {
            _Init();
            base.Start();
        }

        /// <summary>
        /// Clears the list back to only m_FirstScrolledElement, so elements added before this call
        /// are dropped from the list, though not from the scene.
        /// </summary>
        private void _Init()
        {
            if (gameObject != null &&
                gameObject.transform != null)
            {
                m_ScrollAreaElement = CUnityUtils.FindScript<CGuiElement>(gameObject, "ScrollAreaInput");
            }

            m_ObjectList.Clear();
            if (m_FirstScrolledElement != null)
            {
                m_ObjectList.AddLast(m_FirstScrolledElement);
            }

            // The visible rectangle is centered on the anchor: with the anchor at (0,0) and Size
            // (400,200), the rect spans x -200..200 and y -100..100.
            Vector3 anchor = GetRelativeAnchor() + transform.position;
            anchor.x -= Size.x * 0.5f;
            anchor.y -= Size.y * 0.5f;
            m_VisibleScrollArea = new Rect(anchor.x, anchor.y, Size.x, Size.y);

            // Clipping settings are built only from the rectangle known at this point, so they
            // follow any later change only after _Init runs again.
            if( m_bUseClippingPlane == true) {
                m_ClippingSettings = new CClippingSettings(m_VisibleScrollArea);
                m_ClippingSettings.Apply(m_FirstScrolledElement);
            }
        }

        /// <summary>
        /// Does nothing unless clipping is enabled and _Init has created the settings.
        /// </summary>
        public void ApplyClippingSettings(GameObject _Target)
        {
            if(_Target != null && m_bUseClippingPlane == true && m_ClippingSettings != null)
            {
                m_ClippingSettings.Apply(_Target);
            }
        }

        /// <summary>
        /// A limit of 1 means scrolling needs at least two elements.
        /// </summary>
        public void Init()
        {
            Init(1);
        }

        public void Init(int _ObjectCountScrollLimit)
        {
            _Init();

            ObjectCountScrollLimit = _ObjectCountScrollLimit;

            // Scrolling is blocked only when a tutorial manager exists and reports its base
            // tutorial as active.
            ScrollAllowed = (null == CCCTutorialManager.Instance) ||
                            !CCCTutorialManager.Instance.IsBaseTutorialActive();
        }

        /// <summary>
        /// Requires a non-empty list; the clone is neither added to the list nor parented into the
        /// chain.
        /// </summary>
        public GameObject CloneLastElement()
        {
            GameObject _clonedGO = GameObject.Instantiate(m_ObjectList.Last.Value);
            return _clonedGO;
        }
        
        /// <summary>
        /// Returns the live list, so changes made through it bypass the parenting done by the
        /// element methods.
        /// </summary>
        public LinkedList<GameObject> GetNodeList()
        {
            return m_ObjectList;
        }

        public int GetNodeListCount()
        {
			if (null != m_ObjectList) {
				return m_ObjectList.Count;
			}
			return 0;
        }

        /// <summary>
        /// Parents the new element under the last one and offsets it by that element's Size, for
        /// example a vertical last element of height 80 puts the new one at (0,-80).
        /// </summary>
        public LinkedListNode<GameObject> AppendElement(GameObject _Element)
        {
            LinkedListNode<GameObject> lastNode = m_ObjectList.Last;
            if (null != lastNode)
            {
                _Element.transform.parent = lastNode.Value.transform;
                CGuiElement guiElement = lastNode.Value.GetComponent<CGuiElement>();
                if (null != guiElement)
                {
                    if (m_eScrollFlags == EScrollFlags.VER)
                    {
                        _Element.transform.localPosition = new Vector3(0, -guiElement.Size.y, 0);
                    }
                    else
                    {
                        _Element.transform.localPosition = new Vector3(guiElement.Size.x, 0, 0);
                    }
                }
                else
                {
                    // Without a CGuiElement on the last element, the new element is still parented
                    // but keeps its own localPosition.
                    CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name);
                }
            }
            else
            {
                // On an empty list the element becomes the chain root directly under this area at
                // its origin.
                _Element.transform.parent = transform;
                _Element.transform.localPosition = Vector3.zero;
            }

            if (m_ObjectList.Count == 0)
            {
                m_FirstScrolledElement = _Element;
            }

            return m_ObjectList.AddLast(_Element);
        }

        /// <summary>
        /// _AfterThis must be a node of this list; the linked-list AddAfter at the end rejects a
        /// null node after the parenting steps have been skipped.
        /// </summary>
        public LinkedListNode<GameObject> InsertElementAfter(GameObject _Element, LinkedListNode<GameObject> _AfterThis)
        {
            if (null != _AfterThis)
            {
                _Element.transform.parent = _AfterThis.Value.transform;
                CGuiElement guiElement = _AfterThis.Value.GetComponent<CGuiElement>();
                if (null != guiElement)
                {
                    if (m_eScrollFlags == EScrollFlags.VER)
                    {
                        _Element.transform.localPosition = new Vector3(0, -guiElement.Size.y, 0);
                    }
                    else
                    {
                        _Element.transform.localPosition = new Vector3(guiElement.Size.x, 0, 0);
                    }
                }
                else
                {
                    CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name);
                }
                // The element that followed _AfterThis is re-parented under the new element and
                // offset by its Size, keeping the chain continuous.
                if (null != _AfterThis.Next)
                {
                    _AfterThis.Next.Value.transform.parent = _Element.transform;
                    CGuiElement elem2 = _Element.GetComponent<CGuiElement>();
                    if (null != elem2)
                    {
                        if (m_eScrollFlags == EScrollFlags.VER)
                        {
                            _AfterThis.Next.Value.transform.localPosition = new Vector3(0, -elem2.Size.y, 0);
                        }
                        else
                        {
                            _AfterThis.Next.Value.transform.localPosition = new Vector3(elem2.Size.x, 0, 0);
                        }
                    }
                    else
                    {
                        CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name);
                    }
                }
            }

            if (m_ObjectList.Count == 0)
            {
                CDralaviaDebug.LogError("Problems with m_ObjectList: Cannot add after an object in an empty list!");
            }

            return m_ObjectList.AddAfter(_AfterThis, _Element);
        }

        /// <summary>
        /// The old first element becomes a child of the new one, offset by the new element's Size,
        /// and the new element takes over the old root's parent.
        /// </summary>
        public LinkedListNode<GameObject> PrependElement(GameObject _Element)
        {
            if (m_ObjectList.Count > 0)
            {
                LinkedListNode<GameObject> firstNodeAfterPrepend = m_ObjectList.First;
                Transform transformsParent = firstNodeAfterPrepend.Value.transform.parent;
                if (null != firstNodeAfterPrepend)
                {

                    CGuiElement preppendedGuiElement = _Element.GetComponent<CGuiElement>();
                    if (null != preppendedGuiElement)
                    {
                        if (m_eScrollFlags == EScrollFlags.VER)
                        {
                            firstNodeAfterPrepend.Value.transform.localPosition = new Vector3(0, -preppendedGuiElement.Size.y, 0);
                        }
                        else
                        {
                            firstNodeAfterPrepend.Value.transform.localPosition = new Vector3(preppendedGuiElement.Size.x, 0, 0);
                        }

                    }
                }
                else
                {
                    CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name);
                }

                firstNodeAfterPrepend.Value.transform.parent = _Element.transform;
                _Element.transform.parent = transformsParent;
                // The new root is placed at the origin, so the scroll offset held by the old
                // root's localPosition is replaced.
                _Element.transform.localPosition = Vector3.zero;
                m_FirstScrolledElement = _Element;

                return m_ObjectList.AddFirst(_Element);
            }
            else
            {
                // On an empty list this behaves like AppendElement, which also makes the element
                // the first scrolled element.
                return AppendElement(_Element);
            }
        }

        /// <summary>
        /// With no previous node the element becomes the new first element; otherwise it goes after
        /// the previous node.
        /// </summary>
        public LinkedListNode<GameObject> InsertElementBefore(GameObject _Element, LinkedListNode<GameObject> _BeforeThis)
        {
            LinkedListNode<GameObject> appendeeNode = _BeforeThis.Previous;
            if (null == appendeeNode)
            {
                return PrependElement(_Element);
            }
            return InsertElementAfter(_Element, appendeeNode);
        }

        /// <summary>
        /// Requires a non-empty list; returns the last node after marking its sprites and applying
        /// clipping.
        /// </summary>
        public LinkedListNode<GameObject> PrepareLastElementForCloning()
        {
            GameObject lastGO = m_ObjectList.Last.Value;
     
            PrepareElementForCloning(lastGO);
           
            return m_ObjectList.Last;
        }

        /// <summary>
        /// Every sprite component under go, including go itself, is flagged as cloned before
        /// clipping is applied.
        /// </summary>
        public void PrepareElementForCloning(GameObject go)
        {
            tk2dBaseSprite[] _sprites = go.GetComponentsInChildren<tk2dBaseSprite>();
            foreach (tk2dBaseSprite _sprite in _sprites)
            {
                if (null != _sprite)
                {
                    _sprite.IsCloned = true;
                }
            }

            ApplyClippingSettings(go);
        }

        /// <summary>
        /// Find returns the first node holding _Element, or null, in which case nothing changes and
        /// null is returned.
        /// </summary>
        public GameObject RemoveElement(GameObject _Element)
        {
            LinkedListNode<GameObject> node = m_ObjectList.Find(_Element);

            return RemoveElement(node);
        }

        /// <summary>
        /// The following element takes over the removed element's parent and localPosition, so
        /// every later element moves up by one slot.
        /// </summary>
        public GameObject RemoveElement(LinkedListNode<GameObject> node)
        {
            if (node != null)
            {
                GameObject _go = node.Value;

                if (null != node.Next)
                {
                    node.Next.Value.transform.parent = _go.transform.parent;
                    node.Next.Value.transform.localPosition = _go.transform.localPosition;
                }

                // The removed object is detached to the scene root so it no longer moves with the
                // chain.
                _go.transform.parent = null;
                m_ObjectList.Remove(node);
                if (m_FirstScrolledElement == _go)
                {
                    m_FirstScrolledElement = (m_ObjectList.First != null) ? m_ObjectList.First.Value : null;
                }
                return _go;
            }

            return null;
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the current frame; the element is already out
        /// of the chain.
        /// </summary>
        public void RemoveElementAndDestroy(GameObject _Element)
        {
            GameObject _go = RemoveElement(_Element);
            Destroy(_go);
        }

        public void RemoveElementAndDestroyImmediate(GameObject _Element)
        {
            GameObject _go = RemoveElement(_Element);
            DestroyImmediate(_go);
        }

        /// <summary>
        /// Example: a velocity of (0,20) has a squared length of 400, and at momentum 0.5 that
        /// gives 200, which is not above the threshold, so this returns false.
        /// </summary>
        public bool IsScrolling()
        {
            float fSpeedFactor = m_vMouseSpeedNormalized.sqrMagnitude * m_fSpeedFactor;

            return fSpeedFactor > 200.0f;
        }

        public override void ScreenUpdate()
        {
            base.ScreenUpdate();
            if (!IsVisible() || !Enabled)
            {
                return;
            }

            // Releasing the button ends a child drag, so scrolling can resume on the next frame.
            if (false == Input.GetButton("Fire1"))
            {
                ChildButtonDragging = false;
            }

            if (true == m_ChildButtonPressed || true == ChildButtonDragging)
            {
                m_fSpeedFactor = 0.0f;
                return;
            }

            // A new press discards the previous sample and velocity, so the first frame of a drag
            // adds no jump.
            if (Input.GetButtonDown("Fire1"))
            {
                m_vLastMousePos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                m_vMouseSpeedAbs = Vector3.zero;
                m_vMouseSpeedNormalized = Vector3.zero;
            }

            bool bMouseOver = false;

            CInputManager _Input = CInputManager.Instance;

            if (null != _Input && null != m_ScrollAreaElement && m_bScrollAllowed == true && m_ScrollAreaElement.HitTest(Input.mousePosition))
            {
                bMouseOver = true;
            }
            // Speed is computed even when the pointer is not over the area, so the momentum from
            // an earlier drag keeps decaying.
            Vector3 vSpeed = CalculateScrollSpeed(bMouseOver);

            HandleSnapping(ref vSpeed);
            HandleAutoScroll(ref vSpeed);

            // Not forced, so displacements with a squared length of 0.1 or less are dropped.
            MoveElements(vSpeed, false);
        }

        /// <summary>
        /// The huge downward step is always clamped, so this aligns the first element's top edge
        /// with the top of the visible area.
        /// </summary>
        public void MoveToTop()
        {
            MoveElements(new Vector3(0, 100000000, 0), true);
        }

        public void MoveToLeft()
        {
            // Clamped like MoveToTop: aligns the first element's left edge with the left of the
            // visible area.
            MoveElements(new Vector3(-100000000 / 10, 0, 0), true);
        }

        public void MoveToRight()
        {
            // Aligns the last element's right edge with the right of the visible area.
            MoveElements(new Vector3(100000000 / 10, 0, 0), true);
        }

        public void MoveToBottom()
        {
            // Aligns the last element's bottom edge with the bottom of the visible area.
            MoveElements(new Vector3(0, -100000000, 0), true);
        }

        /// <summary>
        /// Forced with zero speed, so it moves elements only if an edge is already inside the
        /// visible area.
        /// </summary>
        public void CheckBoundaries()
        {
            MoveElements(Vector3.zero, true);
        }

        /// <summary>
        /// Clamps using the world-space top-left corner of the first element and the bottom-right
        /// corner of the last; each axis checks the leading edge first, so content smaller than the
        /// area aligns to the left or top.
        /// </summary>
        private void MoveElements(Vector3 vSpeed, bool _bForce)
        {
            if (m_FirstScrolledElement != null)
            {
                if (m_ObjectCountScrollLimit < m_ObjectList.Count)
                {
                    if (vSpeed.sqrMagnitude > 0.1f || _bForce == true)
                    {
                        GameObject objA = m_ObjectList.First.Value;
                        CGuiElement guiA = objA.GetComponent<CGuiElement>();
                        GameObject objB = m_ObjectList.Last.Value;
                        CGuiElement guiB = objB.GetComponent<CGuiElement>();

                        Vector3 vVertA = objA.transform.position;
                        Vector3 vOffsetA = guiA.GetRelativeAnchor();
                        vOffsetA.x -= guiA.Size.x * 0.5f;
                        vOffsetA.y += guiA.Size.y * 0.5f;
                        vVertA += vOffsetA;
                        Vector3 vVertB = guiB.transform.position;
                        Vector3 vOffsetB = guiB.GetRelativeAnchor();
                        vOffsetB.x -= guiB.Size.x * 0.5f;
                        vOffsetB.y += guiB.Size.y * 0.5f;
                        vVertB += vOffsetB;
                        vVertB.x += guiB.Size.x;
                        vVertB.y -= guiB.Size.y;

                        if (0 != (m_eScrollFlags & EScrollFlags.HOR))
                        {
                            // The left edge would end right of xMin, leaving a gap, so motion
                            // stops and the root shifts by that gap.
                            if (vVertA.x - vSpeed.x > m_VisibleScrollArea.xMin)
                            {
                                vSpeed.x = 0;
                                m_fSpeedFactor = 0.0f;
                                float fFixSpeed = vVertA.x - m_VisibleScrollArea.xMin;
                                m_FirstScrolledElement.transform.localPosition -= new Vector3(fFixSpeed, 0, 0);
                            }
                            else if (vVertB.x - vSpeed.x < m_VisibleScrollArea.xMax)
                            {
                                vSpeed.x = 0;
                                m_fSpeedFactor = 0.0f;
                                float fFixSpeed = m_VisibleScrollArea.xMax - vVertB.x;
                                m_FirstScrolledElement.transform.localPosition += new Vector3(fFixSpeed, 0, 0);
                            }
                        }

                        if (0 != (m_eScrollFlags & EScrollFlags.VER))
                        {
                            // Example: yMax is 100 and the first element's top is at 90 with no
                            // speed, so the root moves up by 10.
                            if (vVertA.y - vSpeed.y < m_VisibleScrollArea.yMax)
                            {
                                vSpeed.y = 0;
                                m_fSpeedFactor = 0.0f;
                                float fFixSpeed = m_VisibleScrollArea.yMax - vVertA.y;
                                m_FirstScrolledElement.transform.localPosition += new Vector3(0, fFixSpeed, 0);
                            }
                            else if (vVertB.y - vSpeed.y > m_VisibleScrollArea.yMin)
                            {
                                if (0 != (m_eScrollFlags & EScrollFlags.VER))
                                {
                                    vSpeed.y = 0;
                                    m_fSpeedFactor = 0.0f;
                                    float fFixSpeed = vVertB.y - m_VisibleScrollArea.yMin;
                                    m_FirstScrolledElement.transform.localPosition -= new Vector3(0, fFixSpeed, 0);
                                }
                            }
                        }

                        // Subtracting the speed moves the content against the drag vector, which
                        // is last minus current pointer position, so content follows the pointer.
                        m_FirstScrolledElement.transform.localPosition -= vSpeed;
                    }
                }
            }
        }

        private void HandleAutoScroll(ref Vector3 vSpeed)
        {
        }

        /// <summary>
        /// Adds to vSpeed before MoveElements clamps it, so snapping can never push the content
        /// past the bounds.
        /// </summary>
        private void HandleSnapping(ref Vector3 vSpeed)
        {
            if (true == m_bSnapActive)
            {
                int nCenterElement = GetSelectedElementX();
                if (m_LastElement != nCenterElement)
                {
                    m_LastElement = nCenterElement;
                    if (null != CAudioManager.Instance) {
                        CAudioManager.Instance.Play("sfx_gui_menu_scroll");
                    }
                }

                Vector3 vDiff = Vector3.zero;
                Vector3 vInstantDiff = Vector3.zero;

                if (false == m_bHasTargetPosition)
                {
                    // Without a target, pulls toward the nearest cell at up to 300 units per
                    // second on each axis.
                    vDiff = new Vector3(GetSnapX() * 300f, GetSnapY()*300f, 0);
                    vDiff *= CUtils.DeltaTimeUnaffected;
                }
                else
                {
                    // With a target, each frame removes the fraction DeltaTimeUnaffected of the
                    // distance: at x -250, target -300 and a frame time of 0.02, the step is 1, so
                    // x becomes -251.
                    Vector3 vDiffPerFrame = (m_FirstScrolledElement.transform.localPosition - m_vTargetPosition);
                    vInstantDiff += vDiffPerFrame;
                    vInstantDiff *= CUtils.DeltaTimeUnaffected;
                }

                vSpeed += vDiff + vInstantDiff;
            }
        }

        /// <summary>
        /// Returns the per-frame displacement: velocity per second times frame time times momentum.
        /// </summary>
        private Vector3 CalculateScrollSpeed(bool bMouseOver)
        {
            float fMaxSpeed = m_fSpeedMax * CUtils.DeltaTimeUnaffected;

            if (true == bMouseOver && Input.GetButton("Fire1"))
            {
                if (m_vLastMousePos.x != float.MinValue || m_vLastMousePos.y != float.MinValue || m_vLastMousePos.z != float.MinValue)
                {
                    // Example of a step: a 10-unit drag after 0.02 s gives a velocity of 500 per
                    // second, that is 10 units per frame at full momentum.
                    Vector3 vDir = (m_vLastMousePos - Input.mousePosition);

                    if (0 == (m_eScrollFlags & EScrollFlags.VER))
                    {
                        vDir.y = 0;
                    }
                    if (0 == (m_eScrollFlags & EScrollFlags.HOR))
                    {
                        vDir.x = 0;
                    }

                    // Steps of 1 unit or less only add their frame time, so the next real step is
                    // divided by the whole pause, for example 3 units after 0.05 s gives 60 per
                    // second.
                    if (vDir.sqrMagnitude > 1)
                    {
                        m_vMouseSpeedAbs = vDir;
                        if (m_vMouseSpeedAbs.sqrMagnitude > fMaxSpeed*fMaxSpeed)
                        {
                            m_vMouseSpeedAbs.Normalize();
                            m_vMouseSpeedAbs *= fMaxSpeed;
                        }

                        // If no time has gathered, the current frame time is used to avoid
                        // dividing by zero.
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

                m_vLastMousePos = Input.mousePosition;
            }
            else
            {
                // Not dragging over the area: momentum falls linearly by the frame time and stops
                // at 0.
                if (m_fSpeedFactor > 0.0f)
                {
                    m_fSpeedFactor -= CUtils.DeltaTimeUnaffected;

                    if (m_fSpeedFactor < 0.0f)
                    {
                        m_fSpeedFactor = 0.0f;
                    }
                }
            }

            return m_vMouseSpeedNormalized * CUtils.DeltaTimeUnaffected * m_fSpeedFactor;
        }


        protected void OnDrawGizmosSelected()
        {
            DrawOwnGizmos(Color.red);
        }

        protected void OnDrawGizmos()
        {
            DrawOwnGizmos(Color.grey);
        }

        /// <summary>
        /// Draws only in the editor, for a non-zero Size, and only in the view of this element's
        /// own camera.
        /// </summary>
        private void DrawOwnGizmos(Color _GizmoColor)
        {
            if (CDralaviaAppInfo.IsInEditor())
            {
                Vector2 size = Size;
                if (size.x > 0 || Size.y > 0)
                {
                    if (Camera.current == GetCamera())
                    {
                        DrawElementGizmos(_GizmoColor);

                        Vector3[] rVisibleScrollAreaCoordinates = new Vector3[4];
                        Color oldGizmosColor = Gizmos.color;
                        // The green outline shows the rectangle from the last _Init, at this
                        // element's depth.
                        rVisibleScrollAreaCoordinates[0] = new Vector3(m_VisibleScrollArea.xMin, m_VisibleScrollArea.yMin, transform.position.z);
                        rVisibleScrollAreaCoordinates[1] = new Vector3(m_VisibleScrollArea.xMax, m_VisibleScrollArea.yMin, transform.position.z);
                        rVisibleScrollAreaCoordinates[2] = new Vector3(m_VisibleScrollArea.xMax, m_VisibleScrollArea.yMax, transform.position.z);
                        rVisibleScrollAreaCoordinates[3] = new Vector3(m_VisibleScrollArea.xMin, m_VisibleScrollArea.yMax, transform.position.z);

                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(rVisibleScrollAreaCoordinates[0], rVisibleScrollAreaCoordinates[1]);
                        Gizmos.DrawLine(rVisibleScrollAreaCoordinates[1], rVisibleScrollAreaCoordinates[2]);
                        Gizmos.DrawLine(rVisibleScrollAreaCoordinates[2], rVisibleScrollAreaCoordinates[3]);
                        Gizmos.DrawLine(rVisibleScrollAreaCoordinates[3], rVisibleScrollAreaCoordinates[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Positive components enable the snap pull on that axis and define the cell size for the
        /// index and target methods.
        /// </summary>
        public void SetSnapDimensions(Vector2 _SnapDimensions)
        {
            m_vSnapDimensions = _SnapDimensions;
        }

        public void ScrollToElement(int x, int y)
        {
            m_bHasTargetPosition = true;
            // Column x lies at a negative x offset and row y at a positive y offset; the target is
            // approached only while snapping is active.
            m_vTargetPosition = new Vector3(x * -m_vSnapDimensions.x, y * m_vSnapDimensions.y, 0f);
        }

        /// <summary>
        /// Same target as ScrollToElement, but the root is also placed there at once.
        /// </summary>
        public void GoToElement(int x, int y)
        {
            m_bHasTargetPosition = true;
            m_vTargetPosition = new Vector3(x * -m_vSnapDimensions.x, y * m_vSnapDimensions.y, 0f);
            if((bool)m_FirstScrolledElement) {
                m_FirstScrolledElement.transform.localPosition = m_vTargetPosition;
            }
        }

        /// <summary>
        /// Example with a width of 100: at x -130 the position is -0.8, CalcScaledSnapValue gives
        /// -1, and MoveElements then raises x toward -100.
        /// </summary>
        private float GetSnapX()
        {
            if (m_FirstScrolledElement != null && m_vSnapDimensions.x > 0)
            {
                float fScrollPos = (m_FirstScrolledElement.transform.localPosition.x + m_vSnapDimensions.x * 0.5f)
                    / (m_vSnapDimensions.x);
                return CalcScaledSnapValue(fScrollPos);
            }
            return 0;
        }

        private float GetSnapY()
        {
            if (m_FirstScrolledElement != null && m_vSnapDimensions.y > 0)
            {
                float fScrollPos = (m_FirstScrolledElement.transform.localPosition.y + m_vSnapDimensions.y * 0.5f)
                    / (m_vSnapDimensions.y);
                return CalcScaledSnapValue(fScrollPos);
            }
            return 0;
        }

        /// <summary>
        /// Returns (frac - 0.5) * 4 clamped to -1..1: 0 at a cell center, full strength a quarter
        /// cell or more away, for example frac 0.55 gives 0.2.
        /// </summary>
        private float CalcScaledSnapValue(float fValue)
        {
            float fWhole = Mathf.Floor(fValue);
            float fFrac = fValue - fWhole;
            float fResult = (0.5f - fFrac) * 4;
            if (fResult > 1.0f)
            {
                fResult = 1.0f;
            }
            else if (fResult < -1.0f)
            {
                fResult = -1.0f;
            }
            return -fResult;
        }

        /// <summary>
        /// Example with a width of 100: at x -130, floor(-0.8) is -1, so this returns column 1, the
        /// cell centered at -100; with no root it returns -1.
        /// </summary>
        public int GetSelectedElementX()
        {
            if (m_FirstScrolledElement != null)
            {
                float fScrollPos = (m_FirstScrolledElement.transform.localPosition.x + m_vSnapDimensions.x * 0.5f)
                    / (m_vSnapDimensions.x);
                return -(Mathf.FloorToInt(fScrollPos));
            }
            return -1;
        }

        public int GetSelectedElementY()
        {
            if (m_FirstScrolledElement != null)
            {
                float fScrollPos = (m_FirstScrolledElement.transform.localPosition.y + m_vSnapDimensions.y * 0.5f)
                    / (m_vSnapDimensions.y);
                return -(Mathf.FloorToInt(fScrollPos));
            }
            return -1;
        }

        /// <summary>
        /// True with no clipping settings; otherwise the element's visibility comes from the
        /// clipping check.
        /// </summary>
        public bool IsVisible(CGuiElement _GuiElement) 
        {
            return m_ClippingSettings == null || m_ClippingSettings.CheckElementVisible(_GuiElement);
        }
    }
}
