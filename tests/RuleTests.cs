/*
 * Checks the rules the jobs rest on. A save against a stale revision loads the other board
 * instead. Saves made from out of reach or without the owner's answer, and boards with invalid
 * targets or unreadable data, write nothing. Labels follow distance, wards and the stock setting,
 * and the catalog and storage scan decide what they count. Board.Raw is read directly to show that
 * the kept text stayed untouched.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace HearthHarvest.Tests {
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests {
        /// <summary>Walks the player away on the first click of a frame, before the plug-in's panel sees it.</summary>
        sealed class Walker : MonoBehaviour {
            /// <summary>
            /// The flag is cleared on the first click, so only that click moves the player.
            /// </summary>
            internal static bool Armed;
            void OnGUI() { if (Armed && Event.current.type == EventType.MouseDown) { Armed = false; World.Walk(new Vector3(40, 0, 0)); } }
        }

        static Board OpenWithGardenRequest() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Garden request");
            return board;
        }

        [Fact]
        public void SaveAfterSomeoneElseSavedLoadsTheirBoardAndSaysSo() {
            var board = OpenWithGardenRequest();
            // Another save kept revision 4 while this panel was still editing from the empty
            // board.
            var theirs = new BoardData { Revision = 4 }; theirs.Entries.Add(Host.Row(RequestKind.Garden, "Fence posts"));
            Host.Keep(board, BoardCodec.Encode(theirs));
            Host.Click("Save changes");
            Assert.True(Host.Shows("Someone saved first.") && Host.Shows("Fence posts\nGarden") && !Host.Shows("New garden request"));
            // The local row was never written, so the kept revision stays 4.
            Assert.Equal(4, Host.Kept(board).Revision);
        }

        [Fact]
        public void SaveByAPlayerOutOfReachIsRefused() {
            // The world is made afresh so that the walker exists before the plug-in is loaded.
            World.Quit(); World.Create();
            new GameObject("walker", typeof(Walker));
            World.Load<Plugin>(); Engine.Step();
            var board = Host.Build(); Host.Use(); Host.Click("+ Garden request");
            // The Save click itself moves the player to x 40, so the save is made from out of
            // range.
            Walker.Armed = true;
            Host.Click("Save changes");
            Assert.True(Host.Shows("Unable to save: check range and permissions."));
            Assert.Equal("", board.Raw);
        }

        [Fact]
        public void WithoutAnAnswerFromTheOwnerThePanelReloadsAfterSevenSeconds() {
            var board = OpenWithGardenRequest();
            // Ownership goes to 99, from which no answer comes back to the save.
            board.GetComponent<ZNetView>().GetZDO().SetOwner(99);
            Host.Click("Save changes");
            Engine.Wait(6);
            Assert.True(Host.Shows("Saving..."));
            Engine.Wait(1.5f);
            // By seven seconds the panel gives up and reloads, so the unsaved row is gone and the
            // count is back to 0.
            Assert.True(Host.Shows("No confirmation received.") && Host.Shows("0 / 24"));
            Assert.Equal("", board.Raw);
        }

        [Fact]
        public void AnInvalidTargetBlocksSave() {
            var board = OpenWithGardenRequest();
            Host.Type(2, "0", 1);
            // The warning shows as soon as the target is 0, before Save is pressed.
            Assert.True(Host.Shows("Enter a target from 1 to 9999 before saving."));
            Host.Click("Save changes");
            Assert.Equal("", board.Raw);
        }

        [Fact]
        public void AnUnreadableBoardIsShownAndNeverWritten() {
            Host.Load(); var board = Host.Build();
            Host.Keep(board, "not a board");
            Host.Use(); Engine.Wait(1.5f);
            // The panel offers no editing, so nothing can be saved over the unreadable text.
            Assert.True(Host.Shows("This board's saved data is unreadable.") && !Host.Shows("+ Garden request"));
            Assert.Equal("BOARD UNAVAILABLE", Host.Label(board, "HH_KitchenText"));
            Assert.Equal("not a board", board.Raw);
        }

        [Fact]
        public void LabelsFollowWardsDistanceAndTheStockSetting() {
            var plugin = Host.Load(); var board = Host.Build();
            plugin.Config["ShowStorage"].SetSerializedValue("false");
            Engine.Wait(1.5f);
            Assert.StartsWith("Stock disabled\n", Host.Label(board, "HH_NotesText"));
            // At (2, 0, 12.5) the labels are hidden and at (2, 0, 11) they show again, so the
            // cut-off lies between those two positions.
            World.Walk(new Vector3(2, 0, 12.5f)); Engine.Wait(1);
            Assert.Null(Host.Label(board, "HH_KitchenText"));
            World.Walk(new Vector3(2, 0, 11)); Engine.Wait(1);
            Assert.StartsWith("MEAL REQUESTS", Host.Label(board, "HH_KitchenText"));
            // A ward of radius 5 over the board makes the labels private until the player is
            // permitted.
            var ward = World.Ward(new Vector3(2, 0, 0), 5); Engine.Wait(1.5f);
            Assert.Equal("PRIVATE BOARD", Host.Label(board, "HH_KitchenText"));
            ward.AddPermitted(World.PlayerId); Engine.Wait(1.5f);
            Assert.StartsWith("MEAL REQUESTS", Host.Label(board, "HH_KitchenText"));
        }

        [Fact]
        public void CatalogOffersFoodAndCauldronRecipesAndCountsOneOfRecipesAsUnknown() {
            Host.Load(); var board = Host.Build();
            Catalog.Refresh();
            Assert.Equal(new[] { "Berry jam", "Cooked meat", "Honey mead base", "Mushroom stew", "Uncooked berry pie" }, Catalog.Recipes("").Select(r => Catalog.Name(r.m_item)));
            // Every space-separated term must appear, ignoring case: Honey mead base and Uncooked
            // berry pie contain both D and B, while Cooked meat has no B and Berry jam no D.
            Assert.Equal(new[] { "Honey mead base", "Uncooked berry pie" }, Catalog.Recipes("D B").Select(r => Catalog.Name(r.m_item)));
            // Find also resolves recipes that Recipes does not offer, and returns null for a name
            // it does not know.
            Assert.NotNull(Catalog.Find("Recipe_Club")); Assert.Null(Catalog.Find("Recipe_Missing"));
            var data = new BoardData(); data.Entries.Add(Host.Row(RequestKind.Kitchen, "Stew", "Recipe_MushroomStew", 3));
            Host.Keep(board, BoardCodec.Encode(data)); Engine.Wait(1.5f);
            // A row naming Recipe_MushroomStew is reported as unknown on both labels, even though
            // Mushroom stew is listed above.
            Assert.EndsWith("\nRecipe unknown", Host.Label(board, "HH_StockText"));
            Assert.EndsWith("\n1 recipe(s) unknown", Host.Label(board, "HH_NotesText"));
        }

        [Fact]
        public void StorageLeavesOutFarLockedAndForeignWardedChests() {
            Host.Load(); var board = Host.Build();
            World.Chest(new Vector3(2, 0, 14), ("Honey", 3), ("Honey", 4));
            World.Chest(new Vector3(2, 0, -16), ("Honey", 50));
            var locked = World.Chest(new Vector3(6, 0, 0), ("Honey", 50)); locked.m_private = true; locked.GetComponent<Piece>().SetCreator(World.OtherPlayerId);
            World.Chest(new Vector3(-9, 0, 0), ("Honey", 50)); World.Ward(new Vector3(-9, 0, 0), 3);
            var stock = StorageSnapshot.Scan(board);
            // Only the chest at z 14 counts, with its stacks of 3 and 4 summed to 7. The chest at
            // z -16, another player's private chest and the chest under the ward are left out.
            Assert.Equal((1, 7, 0), (stock.Included, stock.Count("Honey"), stock.Count("Raspberry")));
            Player.m_localPlayer = null;
            // Scanning with no local player throws instead of returning an empty snapshot.
            Assert.Throws<System.InvalidOperationException>(() => StorageSnapshot.Scan(board));
        }
    }
}
