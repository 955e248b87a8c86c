// The host's part, and no more: builds the stand-in game's world, loads the plug-in as the loader
// does, runs one frame, then runs one command a line from standard input, each followed by one frame
// step. End of input ends the run.
using System;
using System.Globalization;
using System.Linq;
using HearthHarvest;
using StandIn;
using TMPro;
using UnityEngine;

// Each input line is split on spaces and passed to Run, which switches on the first word. Run
// returns false for an unknown or malformed command, and the usage line is printed. Parse and
// index failures in the arguments are caught and also print the usage line. Commands that change
// the world or queue input end with one Engine.Step. The use, wait, screen and board commands step
// frames themselves and return early.
const string Usage = "usage: build X Z | chest X Z ITEM COUNT [ITEM COUNT ...] | ward X Z RADIUS | walk X Z | use | click TEXT | field N | type TEXT | key NAME | wait SECONDS | config KEY VALUE | screen | board";
World.Create();
var plugin = World.Load<Plugin>();
Engine.Step();
string line;
while ((line = Console.ReadLine()) != null) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // rest is the line after the command word with its inner spacing kept, so "click Save  all"
    // gives click and type the text "Save  all" where words would lose the double space.
    var rest = line.Trim().Substring(words[0].Length).TrimStart();
    try { if (!Run(words, rest)) Console.WriteLine(Usage); }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine(Usage); }
}

bool Run(string[] w, string rest) {
    float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
    Vector3 At() => new Vector3(F(1), 0, F(2));
    switch (w[0]) {
        case "build": World.Build(World.HammerPiece("HH_RequestBoard"), At()); break;
        case "chest":
            // A chest needs X, Z and at least one ITEM COUNT pair, so an odd number of words, five
            // or more. Every word at an odd index from 3 is an item name, checked with ObjectDB
            // before anything is placed. For "chest 1 2 Wood 5 Stone 3", seven words give (7 - 3)
            // / 2 = 2 pairs.
            if (w.Length < 5 || w.Length % 2 == 0 || w.Where((_, i) => i >= 3 && i % 2 == 1).Any(item => !ObjectDB.instance.GetItemPrefab(item))) return false;
            World.Chest(At(), Enumerable.Range(0, (w.Length - 3) / 2).Select(i => (w[3 + i * 2], int.Parse(w[4 + i * 2]))).ToArray()); break;
        case "ward": World.Ward(At(), F(3)); break;
        case "walk": World.Walk(At()); break;
        case "use":
            bool used = false;
            // World.Use runs as the frame's input, ahead of Update and OnGUI, and no second step
            // follows.
            Engine.Step(() => used = World.Use());
            if (!used) Console.WriteLine("Nothing was opened.");
            return true;
        case "click": if (!World.Click(rest)) Console.WriteLine("No control on screen starts with \"" + rest + "\"."); break;
        case "field": if (!World.Field(int.Parse(w[1]))) Console.WriteLine("No such text field on screen."); break;
        case "type": Engine.Type(rest); break;
        case "key": Engine.Key(Enum.Parse<KeyCode>(w[1], true)); break;
        // Wait has already stepped frames, so the closing step is skipped.
        case "wait": Engine.Wait(F(1)); return true;
        case "config":
            var entry = w.Length == 3 ? plugin.Config[w[1]] : null;
            if (entry == null) return false;
            entry.SetSerializedValue(w[2]); break;
        case "screen":
            Engine.Step();
            // Carved text is drawn twice, a shadow and the text over it: one line for both.
            Drawn last = null;
            foreach (var d in Engine.Screen.Where(d => d.Text.Length > 0 || d.Kind == "field" || d.Kind == "area")) { if (last == null || last.Kind != d.Kind || last.Text != d.Text) Console.WriteLine(d); last = d; }
            return true;
        case "board":
            Engine.Step();
            foreach (var piece in UnityEngine.Object.FindObjectsOfType<Piece>().Where(p => p.name == "HH_RequestBoard")) {
                Console.WriteLine("Board at " + piece.transform.position);
                foreach (var text in piece.GetComponentsInChildren<TMP_Text>(true).Where(t => t.name.StartsWith("HH_")))
                    Console.WriteLine("  " + text.name + (text.enabled ? ":\n    " + text.text.Replace("\n", "\n    ") : ": (hidden)"));
            }
            return true;
        default: return false;
    }
    Engine.Step();
    return true;
}
