using UnityEngine;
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
    }
}
