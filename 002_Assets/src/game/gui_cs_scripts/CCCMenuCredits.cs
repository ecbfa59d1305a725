/*
 * Builds a scrolling credits screen from an XML file. OnStart first finds the credits screen,
 * scroll area, scrolled container and the title, header, text and image templates. It then reads
 * the XML, creates clones and destroys the templates. CreateCredits handles the top-level sections
 * in document order, and the settings sections change fields that the entries read. Scales and
 * offsets therefore reach only entries that appear after their section. Each entry moves a running
 * cursor downward and places a clone of a template at that cursor inside the container. OnUpdate
 * wraps the container between the start and end scroll positions.
 */
using Dralavia.Xml;
using UnityEngine;

[CCCLogicAttributes(SceneName = "Scn_Credits", InitWaitTime = 0.1f, MinLoadingScreenTime = 1f, Scene = "GUI", Artist = "Casey Brown", Date = "08.08.2012")]
public class CCCMenuCredits : CCCLogicGuiTutorial {
    CGuiScreen m_GuiScreen;
    CCMonoBehaviour.CCCGuiScrollArea m_ScrollArea;
    GameObject m_ScrolledElementsGameObject;
    GameObject m_CreditsTitleGameObject;
    GameObject m_CreditsHeaderGameObject;
    GameObject m_CreditsTextGameObject;
    GameObject m_ImageGameObject;
    /// <summary>
    /// Running placement cursor; each entry subtracts from y, so entries stack downward from the
    /// start offset.
    /// </summary>
    Vector2 m_Offset = new Vector2(0, 200);

    /// <summary>
    /// Default spacing values; the XML defaultOffsets section replaces all four.
    /// </summary>
    float m_CreditsTitleOffsetY = 100f;
    float m_CreditsHeaderOffsetY = 50f;
    float m_CreditsTextOffsetY = 50f;
    float m_CreditsImageOffsetY = 300f;
    /// <summary>
    /// Bounds used both for the start of the scroll and for the wrap in OnUpdate.
    /// </summary>
    float m_StartScrollPositionY = -300f;
    float m_EndScrollPositionY = 500f;

    /// <summary>
    /// Default parameters let OnStart read gameEndMode even when no parameters are passed.
    /// </summary>
    private CMenuCreditsParams m_params = new CMenuCreditsParams();
    protected string m_XMLPath = "Xml/credits.xml";
    protected string m_GoogleAnalyticsScreen = "Credits";

    public CCCMenuCredits() {
        GuiScene = "Scn_Credits";
    }

    //----------------------------------------------------------------------

    public override void OnParams(CLogicParams _Params) 
    {
        base.OnParams(_Params);

        if(_Params != null)
        {
            // Supplied parameters replace the defaults; a null argument keeps them.
            m_params = _Params as CMenuCreditsParams;
        }
    }
    

    public override void OnStart() 
    { 
        base.OnStart();
        CGoogleAnalyticsManager.LogScreen(m_GoogleAnalyticsScreen);
        // In game-end mode, the title music restarts from the beginning.
        if (m_params.gameEndMode)
        {
            CAudioManager.Instance.TryPlay("msc_main_music_title", PlayType.FORCE_RESTART);
        }
        

        // If several screens share this name, the last one wins; every lookup below starts from
        // this screen.
        foreach (CGuiScreen screen in GuiScreens) {
            if (screen.name.Equals("GUI Credits")) {
                m_GuiScreen = screen;
            }
        }

        GameObject scrollBaseObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "ScrollBase");
        if (scrollBaseObject != null) {
            // The scroll area is read only when the "ScrollBase" object exists.
            m_ScrollArea = scrollBaseObject.GetComponent<CCMonoBehaviour.CCCGuiScrollArea>();
        }

        m_ScrolledElementsGameObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "ScrolledElements");


        m_CreditsTitleGameObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "Credits_Title");
        m_CreditsHeaderGameObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "Credits_Header");
        m_CreditsTextGameObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "Credits_Text");
        m_ImageGameObject = CUnityUtils.FindGameObject(m_GuiScreen.gameObject, "Credits_Image");

        XmlNode rootElement = GetRootNodeFromXmlDocument(m_XMLPath);
        CreateCredits(rootElement);

        // The templates are destroyed only after every clone exists, so the clones stay on screen.
        Object.Destroy(m_CreditsTitleGameObject);
        Object.Destroy(m_CreditsHeaderGameObject);
        Object.Destroy(m_CreditsTextGameObject);
        Object.Destroy(m_ImageGameObject);
    }

    /// <summary>
    /// In the editor the file is loaded directly, without gzip, from the resources path. Elsewhere
    /// the file manager is asked by file name only. Any exception falls back to loading the
    /// absolute path into a plain XmlDocument.
    /// </summary>
    private XmlNode GetRootNodeFromXmlDocument(string pathRelativeToResources) {
        string path = CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + pathRelativeToResources;

        XmlDocument credits;
        try
        {

            if (CDralaviaAppInfo.IsInEditor())
            {
                credits = CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(path, false); //no gzip in editor mode
            }
            else
            {
                credits = CCCFileManager.Instance.GetXmlDocument(System.IO.Path.GetFileName(path));
            }


            
        }
        catch (System.Exception ex) //we need this for the resource folder...
        {
            credits = new XmlDocument();
            credits.Load(path);
        }

        XmlElement rootElement = null;
        if (credits != null) {
            rootElement = credits.DocumentElement;
        }
        // Null when no document was obtained; CreateCredits then logs a warning and builds
        // nothing.
        return rootElement;
    }

    public void CreateCredits(XmlNode rootNode) {
        if (rootNode == null) {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readSettings: rootNode is null");
            return;
        }
        // Sections with other names are skipped silently; because the loop follows document order,
        // settings must come before creditEntries to affect it.
        foreach (XmlNode childNode in rootNode.ChildNodes) {
            if (childNode.Name.Equals("scrollSettings")) {
                ReadScrollSettings(childNode);
            }
            else if (childNode.Name.Equals("defaultOffsets")) {
                ReadDefaultOffsets(childNode);
            }
            else if (childNode.Name.Equals("startPosition")) {
                ReadStartPosition(childNode);
            }
            else if (childNode.Name.Equals("textSize")) {
                ReadTextSizes(childNode);
            }
            else if (childNode.Name.Equals("creditEntries")) {
                CreateCreditEntries(childNode);
            }
        }
    }

    private void ReadScrollSettings(XmlNode node) {
        if (node == null) {
            int num = GetIntFromAttribute(node, "textId");
            CDralaviaDebug.LogWarning("CCCMenuCredits.readSettings: rootNode is null");
            return;
        }
       CDralaviaDebug.Log("scrollSettings");
        // A missing attribute yields 0 for either position.
        m_StartScrollPositionY = GetFloatFromAttribute(node, "startScrollPositionY");
        m_EndScrollPositionY = GetFloatFromAttribute(node, "endScrollPositionY");
        // The container is moved to the start position, and auto scrolling is switched on, only
        // when the container exists.
        if (m_ScrolledElementsGameObject != null) {
            m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_StartScrollPositionY, 0);
            m_ScrollArea.m_AutoScrollEnabled = true;
            m_ScrollArea.m_AutoScrollSpeed = GetFloatFromAttribute(node, "scrollSpeed");
        }
    }


    public void ReadDefaultOffsets(XmlNode node) {
        if (node == null) {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readOffsets: node is null");
            return;
        }
        // Each missing attribute yields 0 and replaces its default; for example, leaving out
        // defaultImageOffsetY gives images no default spacing.
        m_CreditsTitleOffsetY = GetFloatFromAttribute(node, "defaultTitleOffsetY");
        m_CreditsHeaderOffsetY = GetFloatFromAttribute(node, "defaultHeaderOffsetY");
        m_CreditsTextOffsetY = GetFloatFromAttribute(node, "defaultTextOffsetY");
        m_CreditsImageOffsetY = GetFloatFromAttribute(node, "defaultImageOffsetY");
    }
    private void ReadStartPosition(XmlNode node) {
        if (node == null) {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readStartPosition: node is null");
            return;
        }
        // Sets the cursor that the first entry is measured from.
        m_Offset.x = GetFloatFromAttribute(node, "startOffsetX");
        m_Offset.y = GetFloatFromAttribute(node, "startOffsetY");
    }

    private void ReadTextSizes(XmlNode node) {
        if (node == null) {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readStartPosition: node is null");
            return;
        }
        // A scale of 0, whether the attribute is missing or unparseable, leaves that template as
        // it is. A scale set here is copied into every clone made afterwards.
        if (m_CreditsTitleGameObject != null) {
            float titleScale = GetFloatFromAttribute(node, "title");
            if (titleScale != 0) {
                SetTextScale(m_CreditsTitleGameObject, titleScale);
            }
        }

        if (m_CreditsHeaderGameObject != null) {
            float headerScale = GetFloatFromAttribute(node, "header");
            if (headerScale != 0) {
                SetTextScale(m_CreditsHeaderGameObject, headerScale);
            }
        }

        if (m_CreditsTextGameObject != null) {
            float textScale = GetFloatFromAttribute(node, "text");
            if (textScale != 0) {
                SetTextScale(m_CreditsTextGameObject, textScale);
            }
        }
    }

    //----------------------------------------------------------------------

    private void CreateCreditEntries(XmlNode rootNode) {
        if (rootNode == null) {
            CDralaviaDebug.LogWarning("CCCMenuCredits.loadXmlDocument: rootNode is null");
            return;
        }
        foreach (XmlNode childNode in rootNode.ChildNodes) {
            if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "text")
            {
                m_Offset.y -= (m_CreditsTextOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddText(m_CreditsTextGameObject, GetIntFromAttribute(childNode, "textId"));
            }
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "header")
            {
                m_Offset.y -= (m_CreditsHeaderOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddText(m_CreditsHeaderGameObject, GetIntFromAttribute(childNode, "textId"));
            }
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "image")
            {
                m_Offset.y -= (m_CreditsImageOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                // For images, offsetY is used twice: once in the cursor step above, and again as a
                // placement shift read as an integer. A non-integer offsetY therefore fails the
                // integer parse and gives 0 for the placement.
                CreateAndAddImage(GetStringFromAttribute(childNode, "collection"), GetStringFromAttribute(childNode, "name"), GetIntFromAttribute(childNode, "offsetX"), GetIntFromAttribute(childNode, "offsetY"), GetFloatFromAttribute(childNode, "scaleX"), GetFloatFromAttribute(childNode, "scaleY"));
            }
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "title")
            {
                m_Offset.y -= (m_CreditsTitleOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddText(m_CreditsTitleGameObject, GetIntFromAttribute(childNode, "textId"));
            }
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "space")
            {
                // A space only moves the cursor by its own offsetY; no default spacing is added.
                m_Offset.y -= GetFloatFromAttribute(childNode, "offsetY");
            }
            else {
                // Any other node, including comments and other non-element nodes, lands here and
                // is logged.
                CDralaviaDebug.LogWarning("CCCMenuCredits.createCreditsFromXmlFile: Unknown xml node name: " + childNode.Name);
            }
        }
    }

    

    public void CreateAndAddText(GameObject gameObject, int locaId) {
        // The clone is placed at the cursor with z 10; assigning the parent afterwards keeps this
        // world position.
        GameObject textGameObject = (GameObject)UnityEngine.Object.Instantiate(gameObject, new Vector3(m_Offset.x, m_Offset.y, 10), Quaternion.identity);
        textGameObject.transform.parent = m_ScrolledElementsGameObject.transform;
        textGameObject.transform.GetComponent<CGuiTextComponent>().LocaId = locaId;
    }

    //----------------------------------------------------------------------

    public void CreateAndAddImage(string _CollectionName, string _ImageName, int imageOffsetX, int imageOffsetY, float scaleX, float scaleY) {

        GameObject imageGameObject = (GameObject)UnityEngine.Object.Instantiate(m_ImageGameObject, new Vector3(m_Offset.x + imageOffsetX, m_Offset.y + imageOffsetY, 10), Quaternion.identity);
        imageGameObject.transform.parent = m_ScrolledElementsGameObject.transform;
        tk2dSprite sprite = imageGameObject.GetComponent<tk2dSprite>();
        // The sprite changes only when a name is given and no collection is named; otherwise the
        // template's sprite is kept.
        if (_ImageName != string.Empty && _CollectionName == string.Empty) {
            CUnityUtils.ChangeSpriteSameCollection(sprite, _ImageName);
        }
        SetImageScale(imageGameObject, scaleX, scaleY);
    }

    //----------------------------------------------------------------------

    //----------------------------------------------------------------------

    private string GetStringFromAttribute(XmlNode node, string attributeName) {
        // A missing attribute or any exception gives an empty string.
        try {
            XmlNode childAttributeNode = (XmlNode)node.Attributes[attributeName];
            if (childAttributeNode != null) {
                return childAttributeNode.InnerText;
            }
        }
        catch (System.Exception e) {
        }
        return string.Empty;
    }

    //----------------------------------------------------------------------

    private int GetIntFromAttribute(XmlNode node, string attributeName) {
        // A missing attribute gives 0; an unparseable value logs a warning and also gives 0. The
        // parse uses the current culture.
        string value = node.Attributes[attributeName] != null ? ((XmlNode)node.Attributes[attributeName]).InnerText : null;
        int parsedValue;
        if (value != null) {
            try {
                parsedValue = int.Parse(value);
            }
            catch (System.Exception e) {
                CDralaviaDebug.LogWarning("CCCMenuCredits.getIntFromXmlNode: Cannot parse value for:" + attributeName + " in node " + node.Name);
                parsedValue = 0;
            }
        }
        else {
            return 0;
        }
        return parsedValue;
    }

    //----------------------------------------------------------------------

    private float GetFloatFromAttribute(XmlNode node, string attributeName) {
        string value = node.Attributes[attributeName] != null ? ((XmlNode)node.Attributes[attributeName]).InnerText : null;
        float parsedValue;
        if (value != null) {
            try {
                // Invariant culture makes "1.5" parse the same on every device locale.
                parsedValue = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.Exception e) {
                CDralaviaDebug.LogWarning("CCCMenuCredits.getFloatFromXmlNode: Cannot parse value for:" + attributeName + " in node " + node.Name);
                parsedValue = 0;
            }
        }
        else {
            return 0;
        }
        return parsedValue;
    }

    //----------------------------------------------------------------------

    private void SetTextScale(GameObject textGameObject, float scale) {
        if (textGameObject != null) {
            tk2dTextMesh textScript = textGameObject.GetComponent<tk2dTextMesh>();
            if (textScript != null) {
                // The scale is uniform in x and y, with z fixed at 1.
                textScript.scale = new Vector3(scale, scale, 1);
            }
        }
    }

    //----------------------------------------------------------------------

    private void SetImageScale(GameObject imageGameObject, float scaleX, float scaleY) {
        if (imageGameObject != null) {
            tk2dSprite sprite = imageGameObject.GetComponent<tk2dSprite>();
            if (sprite != null) {
                sprite.scale = new Vector3(scaleX, scaleY, 1);
            }
        }
    }

    //----------------------------------------------------------------------

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier) {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier.Equals("BtnCancel")) {
            // The logic is removed by type rather than by instance.
            CLogicManager.Instance.RemoveLogic(typeof(CCCMenuCredits));
        }
    }


    public override void OnUpdate() {
        base.OnUpdate();

        Vector3 pos = m_ScrolledElementsGameObject.transform.localPosition;
        // The wrap runs both ways. Example with start -300 and end 500: y 501 jumps back to -300,
        // and y -301 jumps to 500.
        if (pos.y > m_EndScrollPositionY) {
            m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_StartScrollPositionY, 0);
        }

        else if (m_ScrolledElementsGameObject.transform.localPosition.y < m_StartScrollPositionY) {
            m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_EndScrollPositionY, 0);
        }
    }

}
