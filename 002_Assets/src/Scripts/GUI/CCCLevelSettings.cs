/*
 * Gives a level its own copy of the scene layer list, seeded from the scene's CSceneControl.
 */
using System.Reflection;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("DRALAVIACore/Level Settings")]
[Obfuscation(Exclude = true)]
public class CCCLevelSettings : MonoBehaviour
{
    public SceneLayerDefinition[] CustomSceneLayers;

    CSceneControl m_originalSceneControl = null;

    /// <summary>
    /// Also runs in edit mode, so the array fills in the editor as soon as the component is
    /// present. Once any layers exist nothing is done; emptying the array makes it copy again.
    /// </summary>
    protected void Update()
    {
        if (CustomSceneLayers == null || CustomSceneLayers.Length <= 0)
        {
            GameObject aSceneControlObject = GameObject.Find("!SceneControl");
            if (aSceneControlObject != null)
            {
                m_originalSceneControl = aSceneControlObject.GetComponent<CSceneControl>();
                if (m_originalSceneControl != null)
                {
                    CustomSceneLayers = new SceneLayerDefinition[m_originalSceneControl.SceneLayers.Length];
                    for (int i = 0; i < CustomSceneLayers.Length; ++i)
                    {
                        CustomSceneLayers[i] = new SceneLayerDefinition();
                        // Layer objects are shared references; only the definition wrappers are
                        // new.
                        CustomSceneLayers[i].LayerObject = m_originalSceneControl.SceneLayers[i].LayerObject;
                        CustomSceneLayers[i].ParallaxRelation = m_originalSceneControl.SceneLayers[i].ParallaxRelation;
                    }
                }
            }
        }
    }
}
