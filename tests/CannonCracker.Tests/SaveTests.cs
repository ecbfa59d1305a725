/*
 * Starts the game host on a save folder, then calls Start again on the same folder to stand for a
 * restart, and checks what the memory database holds afterwards. The first test makes a player and
 * starter fortress on a first start and expects the player, coins, fortress and components to come
 * back. The second writes a version 1 player info block by hand and expects Start alone to load it
 * and upgrade it to version 2. The third stamps the file with an older file version and expects
 * everything to be dropped.
 */
using System.IO;
using Xunit;

namespace CannonCracker.Tests
{
    public class SaveTests
    {
        // The start after login: balancing data, then the save; a first start gets its player and starter fortress,
        // which the data manager writes in the next frame.
        static void LoadSave(bool _FirstStart)
        {
            CCCDataManager.Instance.LoadXmlFiles();
            CCCMemoryDB.LoadFromFile();
            if (_FirstStart)
            {
                CGameManager.Instance.OnFirstStart();
                // These are set after OnFirstStart, so they replace the first start's own values;
                // the first test expects exactly these values after the restart.
                CCCMemoryDB.LastPlayer.Id = 42;
                CCCMemoryDB.LastPlayer.Name = "Anna";
                CTimeManager.Instance.Init(1700000000, null, null);
                GameHost.Run(1);
            }
        }

        [Fact]
        public void PlayerCoinsAndStarterFortressComeBack()
        {
            string save = GameHost.NewSaveFolder();
            GameHost.Start(save);
            LoadSave(true);
            // NONE means the frame run in LoadSave left no data unwritten, so the fortress bytes
            // kept here are the ones on disk.
            Assert.Equal(DirtyFlags.NONE, CCCMemoryDB.Dirty);
            byte[] fortress = CCCMemoryDB.FortressConfigurations[0].Components;

            GameHost.Start(save);
            LoadSave(false);

            Assert.False(CCCMemoryDB.FirstStart);
            Assert.Equal(42, CCCMemoryDB.LastPlayer.Id);
            Assert.Equal("Anna", CCCMemoryDB.LastPlayer.Name);
            Assert.Equal(CCCBaseConfiguration.Instance.StartMoneyIngame, CCCMemoryDB.LastPlayer.IngameCoins);
            // Assert.Single checks that there is exactly one fortress and returns it, so its bytes
            // can be compared with those kept before the restart.
            Assert.Equal(fortress, Assert.Single(CCCMemoryDB.FortressConfigurations).Components);
            Assert.Equal(5, CCCMemoryDB.PlayerComponents.Count);
        }

        [Fact]
        public void OldPlayerInfoBlockIsUpgradedOnLoad()
        {
            string save = GameHost.NewSaveFolder();
            GameHost.Start(save);
            CCCBasePlayer player = new CCCBasePlayer();
            player.Id = 7;
            player.Name = "Old";
            player.IngameCoins = 900;
            MemoryStream stream = new MemoryStream();
            player.WriteToStream(stream);
            // version 1 ends before the energy values and the build list
            byte[] version1 = stream.ToArray()[..^16];
            // The file version is current, so only the player block is old; the third test shows
            // that an older file version wipes the save instead.
            CCCMemoryDB.WriteFileVersionIntoFile(CCCMemoryDB.FILE_VERSION);
            // The last argument stores block version 1; after the restart the block is expected to
            // read as version 2.
            CCCLocalDataStorage.Instance.WriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_INFO, version1, version1.Length, 1);

            GameHost.Start(save);

            Assert.Equal(2, CCCLocalDataStorage.Instance.GetDataBlockVersion((byte)CCCLocalDataStorageBlocks.PLAYER_INFO));
            Assert.False(CCCMemoryDB.PlayerInfoBlockOutdated);
            Assert.Equal(7, CCCMemoryDB.LastPlayer.Id);
            Assert.Equal("Old", CCCMemoryDB.LastPlayer.Name);
            Assert.Equal(900, CCCMemoryDB.LastPlayer.IngameCoins);
        }

        [Fact]
        public void SaveOfAnotherFileVersionIsWiped()
        {
            string save = GameHost.NewSaveFolder();
            GameHost.Start(save);
            LoadSave(true);
            // FILE_VERSION - 1 differs from the version the load expects, and Flush writes it
            // before the restart.
            CCCMemoryDB.WriteFileVersionIntoFile(CCCMemoryDB.FILE_VERSION - 1);
            CCCLocalDataStorage.Instance.Flush();

            GameHost.Start(save);
            LoadSave(false);

            // After the wipe the start counts as a first start again, the player has id 0, and no
            // player info block is left.
            Assert.True(CCCMemoryDB.FirstStart);
            Assert.Equal(0, CCCMemoryDB.LastPlayer.Id);
            Assert.Empty(CCCMemoryDB.FortressConfigurations);
            Assert.Null(CCCLocalDataStorage.Instance.GetDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_INFO));
        }
    }
}
