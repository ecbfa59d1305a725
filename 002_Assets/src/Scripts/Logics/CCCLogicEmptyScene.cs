/*
 * Loads "EmptyScene" in OnLoad, skipping the load when that scene is already active.
 */
using UnityEngine.SceneManagement;

class CCCLogicEmptyScene : CLogic
{
    public CCCLogicEmptyScene()
    {
    }

    public override void OnLoad()
    {
        if (SceneManager.GetActiveScene().name != "EmptyScene")
        {
            SceneManager.LoadScene("EmptyScene");
        }

        return;
    }
}
