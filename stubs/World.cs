// Stand-in for the game's world, which the example and the tests share: a scene holding the game's
// "sign" piece and spice rack, an item and recipe database, localization, shaders, a local player,
// and one call each to build a piece, a chest or another player's ward. Not the game's content.
using System.Linq;
using TMPro;
using UnityEngine;

namespace StandIn {
    public static class World {
        public const long PlayerId = 1001, OtherPlayerId = 2002;
        public static readonly string[] SpiceRackPieces = { "spicerackDestruction.01_Cube.082_Cube.011", "spicerackDestruction.10_Cube.082_Cube.168", "spicerackDestruction.02_Cube.082_Cube.019", "spicerackDestruction.06_Cube.082_Cube.061" };

        /// <summary>Ends the game: destroys every object, including those kept across worlds, such as loaded plug-ins.</summary>
        public static void Quit() { foreach (var root in GameObject.live.Where(g => g.transform.parent == null).ToList()) Object.Destroy(root); }

        /// <summary>Ends the last world, keeping only what was kept with DontDestroyOnLoad, and builds a new one, with the local player at the origin.</summary>
        public static void Create() {
            foreach (var root in GameObject.live.Where(g => g.transform.parent == null && !g.kept).ToList()) Object.Destroy(root);
            GUIUtility.keyboardControl = GUIUtility.hotControl = 0;
            Shader.Register("Standard", "_Color", "_MainTex", "_BumpMap", "_Glossiness", "_Metallic", "_EmissionColor");
            Shader.Register("Custom/StaticRock", "_Color", "_MainTex", "_BumpMap", "_Glossiness");
            Shader.Register("TextMeshPro/Distance Field", "_FaceColor", "_FaceDilate", "_OutlineSoftness", "_ZTestMode", "_GlowPower", "_GlowColor");
            Shader.Register("TextMeshPro/Mobile/Distance Field", "_FaceColor", "_FaceDilate", "_OutlineSoftness", "_ZTestMode");

            // Prefabs wait under an inactive holder, so they never wake.
            var holder = new GameObject("_Prefabs"); holder.SetActive(false);
            var scene = new GameObject("_NetScene", typeof(ZNetScene)).GetComponent<ZNetScene>();
            var sign = Child(holder, "sign", typeof(ZNetView), typeof(Piece), typeof(Sign));
            sign.GetComponent<Piece>().m_name = "$piece_sign";
            var widget = Child(sign, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            widget.font = new TMP_FontAsset { name = "Norse" };
            widget.fontSharedMaterial = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = "Norse SDF" };
            sign.GetComponent<Sign>().m_textWidget = widget;
            Model(Child(sign, "New", typeof(MeshFilter), typeof(MeshRenderer)), new Vector3(1, .5f, .1f), new Material(Shader.Find("Custom/StaticRock")) { name = "sign" });
            var rack = Child(holder, "cauldron_ext1_spice");
            var destruction = Child(rack, "Destruction");
            var herbs = new Material(Shader.Find("Standard")) { name = "spice herbs" };
            foreach (var piece in SpiceRackPieces) Model(Child(destruction, piece, typeof(MeshFilter), typeof(MeshRenderer)), new Vector3(.3f, .5f, .1f), herbs);
            foreach (var prefab in new[] { sign, rack }) { scene.m_prefabs.Add(prefab); scene.m_namedPrefabs[prefab.name] = prefab; }

            var db = new GameObject("_ObjectDB", typeof(ObjectDB)).GetComponent<ObjectDB>();
            Item(db, holder, "Hammer", "Hammer", 0).m_buildPieces = new PieceTable { m_pieces = { sign } };
            foreach (var (id, text, food) in new[] { ("Raspberry", "Raspberries", 7f), ("Blueberries", "Blueberries", 8f), ("Honey", "Honey", 8f), ("RawMeat", "Raw meat", 0f), ("Mushroom", "Mushroom", 7f), ("Carrot", "Carrot", 0f), ("Wood", "Wood", 0f),
                ("BerryJam", "Berry jam", 30f), ("CookedMeat", "Cooked meat", 25f), ("MushroomStew", "Mushroom stew", 35f), ("CarrotSoup", "Carrot soup", 20f), ("UncookedPie", "Uncooked berry pie", 0f), ("MeadBaseHoney", "Honey mead base", 0f), ("Club", "Club", 0f) })
                Item(db, holder, id, text, food);
            CraftingStation cauldron = Station(holder, "piece_cauldron"), fire = Station(holder, "piece_cookingstation"), bench = Station(holder, "piece_workbench");
            Recipe(db, "BerryJam", 2, cauldron, ("Raspberry", 4), ("Blueberries", 2));
            Recipe(db, "CookedMeat", 1, fire, ("RawMeat", 1));
            Recipe(db, "UncookedPie", 1, cauldron, ("Blueberries", 3), ("Honey", 1));
            Recipe(db, "MeadBaseHoney", 1, cauldron, ("Honey", 10), ("Raspberry", 5));
            Recipe(db, "MushroomStew", 1, cauldron, ("Mushroom", 2), ("Carrot", 1)).m_requireOnlyOneIngredient = true;
            Recipe(db, "CarrotSoup", 1, cauldron, ("Carrot", 3)).m_enabled = false;
            Recipe(db, "Club", 1, bench, ("Wood", 6));

            var player = new GameObject("Player", typeof(Player)).GetComponent<Player>();
            player.m_playerID = PlayerId; Player.m_localPlayer = player;
            new GameObject("_GameMain", typeof(GameCamera));
        }

        static GameObject Child(GameObject parent, string name, params System.Type[] types) {
            var go = new GameObject(name, types); go.transform.SetParent(parent.transform, false); return go;
        }
        static void Model(GameObject go, Vector3 size, Material material) {
            var h = size * .5f; var mesh = new Mesh { name = go.name };
            mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)).ToArray();
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            mesh.RecalculateBounds();
            go.GetComponent<MeshFilter>().sharedMesh = mesh;
            go.GetComponent<MeshRenderer>().sharedMaterial = material;
        }
        static ItemDrop.ItemData.SharedData Item(ObjectDB db, GameObject holder, string id, string text, float food) {
            var item = Child(holder, id, typeof(ItemDrop));
            var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_name = "$item_" + id.ToLowerInvariant(); shared.m_food = food;
            Localization.instance.AddWord("item_" + id.ToLowerInvariant(), text);
            db.m_items.Add(item);
            return shared;
        }
        static CraftingStation Station(GameObject holder, string id) {
            var station = Child(holder, id, typeof(CraftingStation)).GetComponent<CraftingStation>();
            station.m_name = "$" + id; return station;
        }
        static Recipe Recipe(ObjectDB db, string item, int amount, CraftingStation station, params (string item, int amount)[] resources) {
            var recipe = new Recipe {
                name = "Recipe_" + item, m_item = db.GetItemPrefab(item).GetComponent<ItemDrop>(), m_amount = amount, m_craftingStation = station,
                m_resources = resources.Select(r => new Piece.Requirement { m_resItem = db.GetItemPrefab(r.item).GetComponent<ItemDrop>(), m_amount = r.amount }).ToArray()
            };
            db.m_recipes.Add(recipe);
            return recipe;
        }

        /// <summary>Loads a plug-in as the loader does: a game object with the plug-in component.</summary>
        public static T Load<T>() where T : BepInEx.BaseUnityPlugin {
            var manager = new GameObject("BepInEx_Manager"); Object.DontDestroyOnLoad(manager);
            return manager.AddComponent<T>();
        }

        /// <summary>The local player builds a piece from a prefab, here: a new networked object that this peer owns, with the player as its creator.</summary>
        public static GameObject Build(GameObject prefab, Vector3 at) {
            var go = Object.Instantiate(prefab, at, Quaternion.identity);
            go.name = prefab.name;
            go.GetComponent<Piece>()?.SetCreator(Player.m_localPlayer.GetPlayerID());
            return go;
        }
        /// <summary>The hammer's build piece of that name.</summary>
        public static GameObject HammerPiece(string name) =>
            ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.FirstOrDefault(p => p && p.name == name);

        /// <summary>A chest that the local player built, holding these stacks.</summary>
        public static Container Chest(Vector3 at, params (string item, int count)[] stacks) {
            var go = new GameObject("piece_chest_wood", typeof(ZNetView), typeof(Piece), typeof(Container));
            go.transform.position = at; go.GetComponent<Piece>().SetCreator(PlayerId);
            var chest = go.GetComponent<Container>();
            foreach (var (item, count) in stacks) chest.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(item), count);
            return chest;
        }
        /// <summary>An enabled ward made by another player.</summary>
        public static PrivateArea Ward(Vector3 at, float radius) {
            var go = new GameObject("guard_stone", typeof(ZNetView), typeof(Piece), typeof(PrivateArea));
            go.transform.position = at; go.GetComponent<Piece>().SetCreator(OtherPlayerId);
            var ward = go.GetComponent<PrivateArea>(); ward.m_radius = radius; return ward;
        }
        public static void Walk(Vector3 to) => Player.m_localPlayer.transform.position = to;

        /// <summary>The interact key: the nearest piece within the player's reach is used through its Interactable.</summary>
        public static bool Use() {
            var player = Player.m_localPlayer;
            var piece = Object.FindObjectsOfType<Piece>().OrderBy(p => Vector3.Distance(p.transform.position, player.transform.position)).FirstOrDefault();
            if (!piece || Vector3.Distance(piece.transform.position, player.transform.position) > player.m_maxInteractDistance) return false;
            return piece.GetComponentInParent<Interactable>()?.Interact(player, false, false) ?? false;
        }

        /// <summary>Clicks the centre of the first control of the last repaint whose text starts with the prefix.</summary>
        public static bool Click(string prefix) {
            var control = Engine.Screen.FirstOrDefault(d => d.Text.StartsWith(prefix, System.StringComparison.Ordinal));
            if (control == null) return false;
            Engine.Click(control.Rect.center); return true;
        }
        /// <summary>Clicks the nth (from 1) text field or text area of the last repaint.</summary>
        public static bool Field(int n) {
            var field = Engine.Screen.Where(d => d.Kind == "field" || d.Kind == "area").Skip(n - 1).FirstOrDefault();
            if (field == null) return false;
            Engine.Click(field.Rect.center); return true;
        }
    }
}
