/*
 * Drives the plug-in end to end through the Host, Engine and World helpers. Loading registers the
 * board piece once, and built boards show five text labels drawn from the kept data. Using a board
 * opens an editing panel; each test's clicks and typing are checked through what Host.Kept reads
 * back after Save. Engine.Step and Engine.Wait advance frames and time so that pending updates
 * have run before each assertion.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace HearthHarvest.Tests {
    /// <summary>One test a job, through the plug-in as the loader and the game join it.</summary>
    public class PluginTests {
        /// <summary>
        /// These are the five label objects every board must carry, whichever way its art was made,
        /// and the label tests read them by these names.
        /// </summary>
        static readonly string[] Anchors = { "HH_KitchenText", "HH_GardenText", "HH_StockText", "HH_MealText", "HH_NotesText" };

        [Fact]
        public void RegistersThePieceOncePerWorldAndBuildsBothBoards() {
            // A single frame after loading is enough for the piece to be registered.
            Host.Load(); Engine.Step();
            Assert.Single(ZNetScene.instance.m_prefabs, p => p.name == Plugin.PieceName);
            var painted = World.HammerPiece(Plugin.PieceName).transform.Find("HH carved board");
            // Under the carved board, the hammer's piece carries four spice-rack pieces, each
            // named by its index and its World.SpiceRackPieces entry.
            Assert.Equal(4, Enumerable.Range(0, 4).Count(i => painted.Find("HH native spice herbs " + i + "/" + World.SpiceRackPieces[i])));
            Assert.True(painted.Find("carved header face") == null && painted.Find("Batched HH matte parchment"));
            Assert.All(Anchors, a => Assert.NotNull(painted.Find(a)));
            Assert.Null(World.HammerPiece(Plugin.PieceName).GetComponent<Sign>());

            // A copy of the sign prefab built with OwnedArt gets a HEARTH & HARVEST child in place
            // of the spice pieces, yet still carries every anchor.
            var copy = Object.Instantiate(ZNetScene.instance.GetPrefab("sign"), World.HammerPiece(Plugin.PieceName).transform.parent);
            BoardVisuals.Build(copy, copy.GetComponent<Sign>(), new OwnedArt(), ZNetScene.instance);
            var generated = copy.transform.Find("HH carved board");
            Assert.True(generated.Find("HEARTH & HARVEST") && !generated.Find("HH native spice herbs 0"));
            Assert.All(Anchors, a => Assert.NotNull(generated.Find(a)));

            // Creating a second world must not register the piece twice, and the hammer must still
            // offer it.
            World.Create(); Engine.Step(); Engine.Step();
            Assert.Single(ZNetScene.instance.m_prefabs, p => p.name == Plugin.PieceName);
            Assert.NotNull(World.HammerPiece(Plugin.PieceName));
        }

        [Fact]
        public void LabelsShowRequestsShortagesProgressAndNotes() {
            Host.Load();
            World.Chest(new Vector3(4, 0, 0), ("Raspberry", 5));
            var board = Host.Build();
            var data = new BoardData();
            var jam = Host.Row(RequestKind.Kitchen, "Berry jam", "Recipe_BerryJam", 6, 2); jam.Note = "Bring jars";
            data.Entries.Add(jam); data.Entries.Add(Host.Row(RequestKind.Garden, "Carrots", "", 10, 3));
            Host.Keep(board, BoardCodec.Encode(data));
            Engine.Wait(3);
            // A target of 6 less progress of 2 leaves 4 wanted.
            Assert.Equal("MEAL REQUESTS\n\nBerry jam\n4 still wanted", Host.Label(board, "HH_KitchenText"));
            Assert.Equal("GARDEN REQUESTS\nCarrots\n3 / 10", Host.Label(board, "HH_GardenText"));
            // Four portions at a batch of 2 make 2 batches. The ingredients test shows a batch
            // takes 2 blueberries and 4 raspberries, so 4 blueberries are short and 8 raspberries
            // less the chest's 5 leave 3.
            Assert.Equal("SHORTAGES\nBlueberries x 4\nRaspberries x 3", Host.Label(board, "HH_StockText"));
            Assert.Equal("PROGRESS\nBerry jam\n2 / 6 prepared", Host.Label(board, "HH_MealText"));
            // The notes label ends with an elapsed time, the chest count and the row's note.
            Assert.EndsWith("s ago\n1 accessible chests\nBring jars", Host.Label(board, "HH_NotesText"));
        }

        [Fact]
        public void UsingTheBoardOpensThePanelAndXEscapeOrWalkingAwayCloseIt() {
            Host.Load(); Host.Build();
            Host.Use(); Assert.True(Host.UI.Open);
            Host.Click("X"); Assert.False(Host.UI.Open);
            Host.Use(); Assert.False(Host.UI.Open); // the press that closed it
            Host.Use(); Assert.True(Host.UI.Open);
            // Escape closes the panel on the next frame, and one more frame passes before Use can
            // open it again.
            Engine.Key(KeyCode.Escape); Engine.Step(); Assert.False(Host.UI.Open);
            Engine.Step(); Host.Use(); Assert.True(Host.UI.Open);
            // Walking to x 9 closes the panel.
            World.Walk(new Vector3(9, 0, 0)); Engine.Step(); Assert.False(Host.UI.Open);
        }

        [Fact]
        public void PinsAKitchenDishFromTheRecipePickerAfterASearch() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Kitchen dish");
            // Field 1 is the recipe search; upper-case JAM still finds Berry jam, so matching
            // ignores case.
            Host.Type(1, "JAM");
            Assert.True(Host.Shows("Berry jam (batch: 2)") && !Host.Shows("Cooked meat"));
            Host.Click("Berry jam (batch");
            // Picking a recipe selects a new kitchen row titled after the dish, with a target of
            // 1.
            Assert.True(Host.Shows("> Berry jam\nMeal: 0 / 1") && Host.Shows("MEAL REQUEST"));
            Host.Click("Save changes");
            var row = Host.Kept(board).Entries.Single();
            Assert.Equal((RequestKind.Kitchen, "Berry jam", "Recipe_BerryJam", "BerryJam", 1), (row.Kind, row.Title, row.Recipe, row.Prefab, row.Target));
        }

        [Fact]
        public void PinsAGardenRequest() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Garden request");
            Assert.True(Host.Shows("> New garden request\nGarden: 0 / 1") && Host.Shows("GARDEN REQUEST") && !Host.Shows("Ingredients & stock"));
            Host.Click("Save changes");
            var row = Host.Kept(board).Entries.Single();
            Assert.Equal((RequestKind.Garden, "New garden request", "", ""), (row.Kind, row.Title, row.Recipe, row.Prefab));
        }

        [Fact]
        public void EditsTitleTargetProgressCompletedAndNoteThenRemoves() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Garden request");
            // The title in field 1 and then the target in field 2 are typed over their defaults.
            Host.Type(1, "Turnips", "New garden request".Length);
            Host.Type(2, "12", 1);
            // Two +1 clicks and one -1 click leave progress at 1.
            Host.Click("+1"); Host.Click("+1"); Host.Click("-1");
            Host.Click("[ ] Completed");
            Host.Type(3, "By <b>Friday");
            Host.Click("Save changes");
            var row = Host.Kept(board).Entries.Single();
            // The note keeps its text with the angle brackets dropped, as Clean does.
            Assert.Equal(("Turnips", 12, 1, true, "By bFriday"), (row.Title, row.Target, row.Progress, row.Complete, row.Note));
            // Clicking the row's list entry selects it so that Remove acts on it; the removal
            // stays local until saved.
            Host.Click("Turnips\n"); Host.Click("Remove request");
            Assert.True(Host.Shows("Request removed locally."));
            Host.Click("Save changes");
            Assert.Empty(Host.Kept(board).Entries);
        }

        [Fact]
        public void IngredientsTabShowsBatchesKeepsTicksAndCountsANearbyChest() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Kitchen dish"); Host.Click("Berry jam");
            Host.Type(2, "6", 1);
            Host.Click("Ingredients & stock");
            // A target of 6 at a batch of 2 gives 3 batches.
            Assert.True(Host.Shows("3 batch(es), 6 portions."));
            Host.Click("[ ] Blueberries x 6");
            World.Chest(new Vector3(4, 0, 0), ("Raspberry", 7), ("Raspberry", 2));
            Host.Click("Refresh nearby supplies");
            // Nearby sums both raspberry stacks, 7 and 2, and the Blueberries tick survives the
            // refresh.
            Assert.True(Host.Shows("[ ] Raspberries x 12  |  Nearby: 9") && Host.Shows("[x] Blueberries x 6  |  Nearby: 0") && Host.Shows("1 accessible chest(s)"));
            Host.Click("Save changes");
            // Ticking only the Blueberries line is stored as Checks 2.
            Assert.Equal(2, Host.Kept(board).Entries.Single().Checks);
        }

        [Fact]
        public void SaveIsKeptByTheOwnerWhoseAnswerThePanelLoads() {
            Host.Load(); var board = Host.Build(); Host.Use();
            Host.Click("+ Garden request"); Host.Click("Save changes");
            Assert.True(Host.Shows("Board saved (revision 1).") && Host.Shows("New garden request\nGarden: 0 / 1"));
            Assert.Equal(1, Host.Kept(board).Revision);
            // With nothing left unsaved, the Save button is drawn disabled.
            Assert.False(Engine.Screen.Last(d => d.Text == "Save changes").Enabled);
        }

        [Fact]
        public void ReloadDiscardsLocalEdits() {
            Host.Load(); var board = Host.Build();
            var data = new BoardData(); data.Entries.Add(Host.Row(RequestKind.Garden, "Flax"));
            Host.Keep(board, BoardCodec.Encode(data));
            Host.Use(); Host.Click("+ Garden request");
            // The counter shows rows against the cap of 24, local edits included.
            Assert.True(Host.Shows("2 / 24"));
            Host.Click("Reload");
            Assert.True(Host.Shows("1 / 24") && Host.Shows("Reloaded. Unsaved edits discarded.") && !Host.Shows("> New garden"));
        }
    }
}
