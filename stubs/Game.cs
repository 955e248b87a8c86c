// Stand-in for the game's own types that the plug-in calls, in the global namespace as the game has
// them: players, pieces, items and recipes, the networked object store with its RPCs, containers,
// wards, localization and input. Written from the plug-in's calls; the game itself can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class Character : MonoBehaviour { }

public class Humanoid : Character { }

public class Player : Humanoid {
    public static Player m_localPlayer;
    public long m_playerID;
    public float m_maxInteractDistance = 5f;
    public long GetPlayerID() => m_playerID;
    public Vector3 GetEyePoint() => transform.position + Vector3.up * 1.6f;
}

public interface Interactable {
    bool Interact(Humanoid user, bool hold, bool alt);
}

public class Sign : MonoBehaviour {
    public TextMeshProUGUI m_textWidget;
}

public class GameCamera : MonoBehaviour {
    public static GameCamera instance;
    void Awake() => instance = this;
    /// <summary>Frees or captures the mouse as the game's menus need; there is no mouse capture here.</summary>
    public void UpdateMouseCapture() { }
}

public static class ZInput {
    /// <summary>True for the keys the host pressed this frame.</summary>
    public static bool GetKeyDown(KeyCode key, bool logWarning = true) => StandIn.Engine.keysDown.Contains(key);
}

public sealed class Localization {
    public static Localization instance { get; } = new Localization();
    readonly Dictionary<string, string> words = new Dictionary<string, string>();
    public void AddWord(string key, string value) => words[key] = value;
    /// <summary>Replaces each $token that the table holds; an unknown token stays as it is.</summary>
    public string Localize(string text) => Regex.Replace(text ?? "", @"\$(\w+)", m => words.TryGetValue(m.Groups[1].Value, out var w) ? w : m.Value);
}

public class ZNetScene : MonoBehaviour {
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<string, GameObject> m_namedPrefabs = new Dictionary<string, GameObject>();
    void Awake() => instance = this;
    void OnDestroy() { if (instance == this) instance = null; }
    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name, out var prefab) && prefab ? prefab : null;
}

public class ObjectDB : MonoBehaviour {
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    void Awake() => instance = this;
    void OnDestroy() { if (instance == this) instance = null; }
    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(i => i && i.name == name);
}

public class ItemDrop : MonoBehaviour {
    public ItemData m_itemData = new ItemData();
    public class ItemData {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public GameObject m_dropPrefab;
        public class SharedData {
            public string m_name = "";
            public float m_food;
            public Sprite[] m_icons = new Sprite[0];
            public PieceTable m_buildPieces;
        }
    }
}

public class PieceTable {
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Piece : MonoBehaviour {
    public string m_name = "";
    public Requirement[] m_resources = new Requirement[0];
    long m_creator;
    public long GetCreator() => m_creator;
    public void SetCreator(long playerID) => m_creator = playerID;
    public class Requirement {
        public ItemDrop m_resItem;
        public int m_amount = 1, m_amountPerLevel;
        /// <summary>The amount at a quality level: the base amount, plus the per-level amount for each level past the first.</summary>
        public int GetAmount(int qualityLevel) => m_amount + Math.Max(0, qualityLevel - 1) * m_amountPerLevel;
    }
}

public class CraftingStation : MonoBehaviour {
    public string m_name = "";
}

public class Recipe : ScriptableObject {
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true, m_requireOnlyOneIngredient;
    public CraftingStation m_craftingStation;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

/// <summary>A networked object's data: string values by key, and the peer that owns it.</summary>
public sealed class ZDO {
    readonly Dictionary<string, string> strings = new Dictionary<string, string>();
    long owner;
    public ZDO(long owner) { this.owner = owner; }
    public string GetString(string key, string defaultValue = "") => strings.TryGetValue(key, out var v) ? v : defaultValue;
    public void Set(string key, string value) => strings[key] = value;
    public long GetOwner() => owner;
    public void SetOwner(long peer) => owner = peer;
}

public class ZNetView : MonoBehaviour {
    public const long Everybody = 0;
    /// <summary>This peer's id; the only peer in the stand-in world.</summary>
    public static long LocalPeer = 1;
    ZDO m_zdo;
    Dictionary<string, Action<long, object[]>> handlers;
    /// <summary>A piece that wakes while the world is up gets a new object, owned by this peer.</summary>
    void Awake() { handlers = new Dictionary<string, Action<long, object[]>>(); if (ZNetScene.instance) m_zdo = new ZDO(LocalPeer); }
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo != null && m_zdo.GetOwner() == LocalPeer;
    public void Register<T1, T2, T3>(string name, Action<long, T1, T2, T3> handler) => handlers[name] = (sender, a) => handler(sender, (T1)a[0], (T2)a[1], (T3)a[2]);
    /// <summary>Reaches this object's handler, with this peer as the sender, when addressed to this peer or to everybody; else dropped.</summary>
    public void InvokeRPC(long target, string method, params object[] args) {
        if ((target == Everybody || target == LocalPeer) && handlers.TryGetValue(method, out var handler)) handler(LocalPeer, args);
    }
}

public class Inventory {
    readonly List<ItemDrop.ItemData> items = new List<ItemDrop.ItemData>();
    public List<ItemDrop.ItemData> GetAllItems() => items;
    public void AddItem(GameObject prefab, int amount) {
        var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        items.Add(new ItemDrop.ItemData { m_shared = shared, m_stack = amount, m_dropPrefab = prefab });
    }
}

public class Container : MonoBehaviour {
    /// <summary>A private chest opens only for the player who built it.</summary>
    public bool m_private;
    Inventory m_inventory;
    void Awake() => m_inventory = new Inventory();
    public Inventory GetInventory() => m_inventory;
    public bool CheckAccess(long playerID) => !m_private || GetComponent<Piece>()?.GetCreator() == playerID;
}

public class PrivateArea : MonoBehaviour {
    public float m_radius = 10f;
    public bool m_enabled = true;
    List<long> permitted;
    void Awake() => permitted = new List<long>();
    public bool IsEnabled() => m_enabled;
    public bool IsPermitted(long playerID) => permitted.Contains(playerID);
    public void AddPermitted(long playerID) => permitted.Add(playerID);
    public long GetCreator() => GetComponent<Piece>().GetCreator();
}
