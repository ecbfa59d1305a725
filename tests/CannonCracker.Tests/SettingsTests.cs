using UnityEngine;
using Xunit;

namespace CannonCracker.Tests
{
    // Settings, account, coupon and shop screens of a player on the editor hub, with the server stand-in in-process.
    public class SettingsTests
    {
        static void StartOnHub(string _SaveFolder)
        {
            GameHost.Start(_SaveFolder);
            // This is set before the Start click, so it already applies to the login that the
            // click begins.
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            // RunUntil returns false if the editor logic never appears, which fails the test here
            // rather than at a later click; 30 further frames follow for the hub to load.
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null));
            GameHost.Run(30);
        }

        // a click, then the frames a screen it opens takes to load
        static void Click(string _Name)
        {
            GameHost.Click(_Name);
            GameHost.Run(10);
        }

        static bool Popup(string _Identifier)
        {
            CCCPopupRequester popup = CLogicManager.Instance.GetLogic<CCCPopupRequester>();
            // This is false when no popup logic is open, so a RunUntil on it keeps polling until
            // the named popup shows.
            return popup != null && popup.Identifier == _Identifier;
        }

        static void EnterCoupon(string _Code)
        {
            Click("GuiButton_Options");
            Click("GuiButton_Profile");
            Click("GUIButton_Coupon");
            Click("GuiButton_Code");
            // The text goes into the field opened by the Code click, and two frames run before OK
            // is pressed.
            EngineHost.SetKeyboardText(_Code);
            GameHost.Run(2);
            Click("GuiButton_Ok");
        }

        [Fact]
        public void CouponPaysItsGiftOnceAndIsRefusedTheSecondTime()
        {
            LoginTests.StartServer();
            StartOnHub(GameHost.NewSaveFolder());
            int gold = CGameManager.Instance.IngameCoins;

            EnterCoupon("GOLD50");
            Assert.True(GameHost.RunUntil(() => Popup("CouponValid_AddBonusObj")));
            // A first use of GOLD50 is expected to add 500 coins, so 1000 coins become 1500.
            Assert.Equal(gold + 500, CGameManager.Instance.IngameCoins);
            // This closes the message box, so the second entry starts again from the Options
            // button.
            Click("Scn_MessageBox/GUIElement_ItemContainer/BtnOkCenter");

            EnterCoupon("GOLD50");
            Assert.True(GameHost.RunUntil(() => Popup("CouponInvalid")));
            // A second use gets CouponInvalid, and the coins stay at gold + 500.
            Assert.Equal(gold + 500, CGameManager.Instance.IngameCoins);
        }

        [Fact]
        public void NameAnotherPlayerHasIsRefused()
        {
            LoginTests.StartServer();
            CGameServer.Users.Create("knight@example.com", "secret1").m_Name = "Knight";
            StartOnHub(GameHost.NewSaveFolder());
            string name = CGameManager.Instance.LocalPlayerName;

            Click("GuiButton_Options");
            Click("GuiButton_Profile");
            Click("GUIButton_Playername");
            Click("GuiButton_Name");
            EngineHost.SetKeyboardText("Knight");
            GameHost.Run(2);
            Click("GuiButton_Continue");

            Assert.True(GameHost.RunUntil(() => Popup("username_already_used")));
            Assert.Equal(name, CGameManager.Instance.LocalPlayerName);
            // The name stays unchanged locally and also in the server's record for this player's
            // own user id.
            Assert.Equal(name, CGameServer.Users.Get(CConnectionManager.Instance.OwnUserId()).m_Name);
        }

        [Fact]
        public void PurchaseTheStoreAnswersUnpaidGrantsNothing()
        {
            LoginTests.StartServer();
            StartOnHub(GameHost.NewSaveFolder());
            Click("GuiButton_AddRC");
            // The diamonds are read after the shop screen is open, so only the product click can
            // change them.
            int diamonds = CGameManager.Instance.PremiumCoins;

            Click("GUIElement_Product_01");

            Assert.Equal(diamonds, CGameManager.Instance.PremiumCoins);
            Assert.Null(CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase());
            // The purchase leaves no current purchase and no active request behind.
            Assert.False(CPaymentManager.Instance.ActiveRequestPurchase);
        }

        [Fact]
        public void MusicMuteIsKeptAcrossARestart()
        {
            LoginTests.StartServer();
            string save = GameHost.NewSaveFolder();
            StartOnHub(save);
            Click("GuiButton_Options");
            Click("GUIButton_Music");
            Click("GuiButton_Back");
            // Only the mute right after Back is checked here; 30 frames run before the restart.
            Assert.True(CAudioManager.Instance.GetCategoryMute(AudioCategory.MENU_MUSIC));
            GameHost.Run(30);

            GameHost.Start(save);

            Assert.True(CAudioManager.Instance.GetCategoryMute(AudioCategory.MENU_MUSIC));
            // Only menu music is muted; game sound effects stay on, so the toggle works per
            // category.
            Assert.False(CAudioManager.Instance.GetCategoryMute(AudioCategory.GAME_SFX));
        }
    }
}
