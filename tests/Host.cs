using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace HearthHarvest.Tests {
    /// <summary>The stand-in world with the plug-in loaded as the loader does, a board built from the hammer, and the panel driven through the stand-in GUI.</summary>
    static class Host {
        internal static Plugin Load() { World.Quit(); World.Create(); var plugin = World.Load<Plugin>(); Engine.Step(); return plugin; }
        internal static Board Build(float x = 2, float z = 0) {
            var board = World.Build(World.HammerPiece(Plugin.PieceName), new Vector3(x, 0, z)).GetComponent<Board>();
            Engine.Step(); return board;
        }
        internal static BoardUI UI => Plugin.Instance.UI;
        internal static void Use() => Engine.Step(() => World.Use());
        internal static void Click(string text) { Assert.True(World.Click(text), text); Engine.Step(); }
        /// <summary>Clicks the nth text field, erases that many characters and types the text.</summary>
        internal static void Type(int field, string text, int erase = 0) {
            Assert.True(World.Field(field)); Engine.Step();
            for (int i = 0; i < erase; i++) Engine.Key(KeyCode.Backspace);
            Engine.Type(text); Engine.Step();
        }
        internal static bool Shows(string text) => Engine.Screen.Any(d => d.Text.StartsWith(text, System.StringComparison.Ordinal));
        /// <summary>The encoded board kept on the board's ZDO, as its owner keeps it.</summary>
        internal static void Keep(Board board, string raw) => board.GetComponent<ZNetView>().GetZDO().Set(Board.Key, raw);
        internal static BoardData Kept(Board board) { Assert.True(BoardCodec.TryDecode(board.Raw, out var data)); return data; }
        internal static Entry Row(RequestKind kind, string title, string recipe = "", int target = 1, int progress = 0) =>
            new Entry { Id = System.Guid.NewGuid().ToString("N"), Kind = kind, Title = title, Recipe = recipe, Target = target, Progress = progress };
        /// <summary>A label's text, or null while it is hidden.</summary>
        internal static string Label(Board board, string name) {
            var text = board.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.name == name);
            return text.enabled ? text.text : null;
        }
    }
}
