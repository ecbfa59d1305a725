/*
 * Starts the game through CGameInitStandalone and checks the managers and XML paths it sets up.
 * The second test then adds the Scn_Forest scene, feeds key presses frame by frame and checks both
 * fortresses, camera movement and screen shake. It fails if any text containing Exception reaches
 * standard error.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CannonCracker.Tests
{
    public class EditorStartTests
    {
        [Fact]
        public void EditorStartSetsUpFortressAndMatchManagersOnTheXmlFolder()
        {
            GameHost.Start(GameHost.NewSaveFolder(), typeof(CGameInitStandalone), true);

            Assert.NotNull(GameObject.Find("CGameInitStandalone"));
            Assert.NotNull(CCCFortressManager.Instance);
            Assert.NotNull(CCCMatchManagerBase.Instance);
            Assert.True(CInputManager.Instance.EnableScrolling);
            Assert.Equal(Application.dataPath + "/Resources/Xml/components.xml", CCCEditableComponent.Manager.XmlFile);
            Assert.NotNull(CCCEditableComponent.Manager.GetById(1));
            Assert.NotNull(CCCBaseConfiguration.Instance);
        }

        [Fact]
        public void EditorStartOnTheLevelSetsTwoFortressesAgainstEachOtherAndKeysSAndDMoveTheCamera()
        {
            // Standard error is captured so that the last assertion can look for exceptions
            // written during the run, and it is restored in finally so later tests write to the
            // real stream.
            TextWriter stderr = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                GameHost.Start(GameHost.NewSaveFolder(), typeof(CGameInitStandalone), true);
                SceneManager.LoadScene("Scn_Forest", LoadSceneMode.Additive);
                GameHost.Run(2);
                Assert.NotNull(CCCMatchManagerBase.Instance.LocalPlayerFortress);
                Assert.NotNull(CCCMatchManagerBase.Instance.OtherPlayerFortress);
                Vector2 start = CCamera2DMatch.Instance.Position;
                // D is held for one frame only; the camera position is compared 30 frames after
                // the release.
                EngineHost.KeyDown(KeyCode.D);
                GameHost.Run(1);
                EngineHost.KeyUp(KeyCode.D);
                GameHost.Run(30);
                Assert.NotEqual(start, CCamera2DMatch.Instance.Position);
                EngineHost.KeyDown(KeyCode.S);
                GameHost.Run(1);
                EngineHost.KeyUp(KeyCode.S);
                Assert.True(CCamera2DMatch.Instance.ActiveScreenShake);
                // Another 600 frames run so that anything logged later still reaches the captured
                // text before it is checked.
                GameHost.Run(600);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.DoesNotContain("Exception", log.ToString());
        }
    }
}
