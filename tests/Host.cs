using HearthHarvest;
using StandIn;
using UnityEngine;

namespace HearthHarvest.Tests {
    /// <summary>The stand-in world with the plug-in loaded as the loader does, and a board built from the hammer.</summary>
    static class Host {
        internal static Plugin Load() { World.Create(); var plugin = World.Load<Plugin>(); Engine.Step(); return plugin; }
        internal static Board Build(float x = 2, float z = 0) {
            var board = World.Build(World.HammerPiece(Plugin.PieceName), new Vector3(x, 0, z)).GetComponent<Board>();
            Engine.Step(); return board;
        }
        internal static string Label(Board board, string name) {
            foreach (var text in board.GetComponentsInChildren<TMPro.TMP_Text>(true)) if (text.name == name) return text.enabled ? text.text : null;
            return null;
        }
    }
}
