/*
 * Drives the fortress editor on the hub with simulated clicks, drags and key presses, then checks
 * coins, TotalAp and TotalHp, anchor point rules, the saved fortress and popup texts. Each test
 * first calls LoginTests.StartServer and logs in with a save folder from GameHost.NewSaveFolder.
 * LogInToHub, BuyCannonOnLeftWall, Part, ScreenPoint and PopupText are the shared steps, and
 * GameHost.Run or RunUntil lets frames pass between steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace CannonCracker.Tests
{
    // The fortress editor on the hub, logged in to the game server stand-in (in-process, free ports).
    public class EditorTests : System.IDisposable
    {
        /// <summary>
        /// xUnit disposes the test class instance after each test, so the server is stopped after
        /// every test.
        /// </summary>
        public void Dispose()
        {
            CGameServer.Stop();
        }

        static void LogInToHub(string _Save)
        {
            GameHost.Start(_Save);
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            // the editor screen has started when it is the instance
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null && CLogicManager.Instance.GetLogic<CCCGuiEditor>() == CCCGuiEditor.GetInstance()));
            GameHost.Run(30);
        }

        static Vector3 ScreenPoint(Component _Object)
        {
            // A GUI element is drawn by its own camera, so its screen point comes from that
            // camera, while other objects use the main camera. The depth is then zeroed to give a
            // plain screen point for clicks and drags.
            CGuiElement element = _Object.GetComponent<CGuiElement>();
            Vector3 point = (element != null ? element.GetCamera() : Camera.main).WorldToScreenPoint(_Object.transform.position);
            point.z = 0;
            return point;
        }

        static CCCFortressEditorObject Part(string _Name)
        {
            // Takes the first editor object whose name starts with the prefix, so
            // "Medieval_Holder" would match "Medieval_Holder_00_A(Clone)". If nothing matches,
            // First throws InvalidOperationException.
            return CCCFortressEditorManager.Instance.EditorObjectDict.Values.First(o => o.name.StartsWith(_Name));
        }

        // Opens the weapons tab, drags the cannon from the inventory onto the left wall and pays for it.
        static void BuyCannonOnLeftWall()
        {
            GameHost.Click("GuiButton_Editor");
            GameHost.Click("GuiButton_Rider_Weapons_Active");
            GameHost.Run(10);
            // Only a visible inventory item counts: the one whose child component is named
            // starting with Medieval_Cannon_00_A.
            CCMonoBehaviour.CCCEditorItem cannon = Object.FindObjectsOfType<CCMonoBehaviour.CCCEditorItem>().First(i => i.IsVisible() && i.GetComponentInChildren<CCCComponent>().name.StartsWith("Medieval_Cannon_00_A"));
            GameHost.Drag(ScreenPoint(cannon), ScreenPoint(Part("Medieval_WallBase")));
            // Dropping the item opens the currency request popup with the editor's buy identifier,
            // and BtnBuy then confirms the purchase.
            Assert.Equal(CCCGuiEditor.m_IdentResultBuyRequester, CLogicManager.Instance.GetLogic<CCCPopupCurrencyRequest>().Identifier);
            GameHost.Click("BtnBuy");
        }

        [Fact]
        public void AWeaponBoughtFromTheInventoryCostsItsPriceAndAddsItsApAndHp()
        {
            LoginTests.StartServer();
            LogInToHub(GameHost.NewSaveFolder());
            int coins = CGameManager.Instance.IngameCoins;
            CCCBaseFortressConfiguration before = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0);

            BuyCannonOnLeftWall();

            CCCBaseFortressConfiguration after = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0);
            // The cannon costs 300 coins, adds its ammo damage (from component 4's base) to
            // TotalAp and adds 150 to TotalHp.
            Assert.Equal(coins - 300, CGameManager.Instance.IngameCoins);
            Assert.Equal(before.TotalAp + (int)CCCInventoryManager.Instance.GetAmmoDamage(CCCEditableComponent.Manager.GetById(4).Base), after.TotalAp);
            Assert.Equal(before.TotalHp + 150, after.TotalHp);
            CCCFortressEditorObjectMovable wall = (CCCFortressEditorObjectMovable)Part("Medieval_WallBase");
            // Single also requires the wall to carry exactly one attached component, and that
            // component must be id 4.
            Assert.Equal(4, wall.ComponentScript.ComponentFull.Anchorpoints.Single(a => a.AttachedComponent != null).AttachedComponent.Id);
        }

        [Fact]
        public void AWeaponIsNotAttachedToAnAnchorPointThatTakesNoWeapon()
        {
            LoginTests.StartServer();
            LogInToHub(GameHost.NewSaveFolder());
            CCCFortressEditorObjectMovable cannon = (CCCFortressEditorObjectMovable)Part("Medieval_Cannon");
            CCCComponent wall = Part("Medieval_WallBase").ComponentScript;

            // the wall's own base point takes nothing; its top takes weapons
            Assert.False(cannon.AddToAnchorPoint(wall, wall.ComponentFull.Anchorpoints.First(a => a.Anchorpoint.Id == 5)));
            // After the refusal, the cannon is still linked to the holder it started on.
            Assert.Equal("Medieval_Holder_00_A(Clone)", cannon.LinkedParentComponent.name);
            Assert.True(cannon.AddToAnchorPoint(wall, wall.ComponentFull.Anchorpoints.First(a => a.Anchorpoint.Id == 6)));
        }

        [Fact]
        public void TheSavedFortressComesBackAfterARestart()
        {
            LoginTests.StartServer();
            string save = GameHost.NewSaveFolder();
            LogInToHub(save);
            BuyCannonOnLeftWall();
            int coins = CGameManager.Instance.IngameCoins;
            byte[] fortress = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0).Components;
            string name = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0).Name;
            Assert.NotEmpty(name);
            bool sent = false;
            // The fortress is sent to the server, and the test waits for a successful callback
            // before logging in again.
            CCCLocalDataStorageSync.SendToServer(_Ok => sent = _Ok, false);
            Assert.True(GameHost.RunUntil(() => sent));

            // Logging in again with the same save folder acts as the restart, so coins, fortress
            // bytes and name must all match.
            LogInToHub(save);

            Assert.Equal(coins, CGameManager.Instance.IngameCoins);
            Assert.Equal(fortress, CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0).Components);
            Assert.Equal(name, CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(0).Name);
            CCCFullComponent tree = CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(fortress);
            // The decoded fortress has, at anchor point 2, a component whose single attached
            // component is the cannon, id 4.
            Assert.Equal(4, tree.Anchorpoints.First(a => a.Anchorpoint.Id == 2).AttachedComponent.Anchorpoints.Single(a => a.AttachedComponent != null).AttachedComponent.Id);
        }

        static string PopupText(string _Popup, string _Text)
        {
            return CUnityUtils.FindScript<CGuiTextBox>(GameObject.Find(_Popup), _Text).Text;
        }

        [Fact]
        public void APlacedWeaponsInfoAndUpgradePopupsShowItsNameAndTexts()
        {
            LoginTests.StartServer();
            LogInToHub(GameHost.NewSaveFolder());
            Vector3 cannon = Camera.main.WorldToScreenPoint(((CCCFortressEditorObjectMovable)Part("Medieval_Cannon")).CenterPosition);

            // the pointer over the cannon a frame before its click, as a mouse is
            EngineHost.SetMousePosition(cannon);
            GameHost.Run(1);
            GameHost.Click(cannon);
            GameHost.Run(10);
            GameHost.Click("GuiButton_Info");
            GameHost.Run(30);
            Assert.Equal("Cannon", PopupText("GuiElement_PopupInfo", "GuiTextBox_Headline"));
            Assert.Equal("Fires iron cannonballs on a flat arc.", PopupText("GuiElement_PopupInfo", "GuiTextBox_DetailText"));

            // Escape is held for one frame between checking the info popup and pressing the
            // upgrade button.
            EngineHost.KeyDown(KeyCode.Escape);
            GameHost.Run(1);
            EngineHost.KeyUp(KeyCode.Escape);
            GameHost.Run(30);
            GameHost.Click("GuiButton_Upgrade");
            GameHost.Run(30);
            Assert.Equal("Upgrade Cannon", PopupText("GuiElement_PopupUpgrade", "GuiTextBox_Headline"));
            Assert.Equal("Next: Level 2 of 2", PopupText("GuiElement_PopupUpgrade", "GuiTextBox_UpgradeButtonHead"));
        }
    }
}
