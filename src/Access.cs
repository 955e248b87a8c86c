using System; using System.Collections.Generic; using System.Linq; using UnityEngine;
namespace HearthHarvest {
internal static class Access {
 /// <summary>
 /// How near, in metres, a player must stand to use a board; under the 12 units at which BoardFace
 /// hides its labels.
 /// </summary>
 internal const float Reach=5f;
 /// <summary>
 /// False inside an enabled ward that was neither made by the player nor permits them.
 /// </summary>
 internal static bool Ward(Vector3 position,long playerId){foreach(var area in UnityEngine.Object.FindObjectsOfType<PrivateArea>())if(area.IsEnabled()&&Vector3.Distance(area.transform.position,position)<=area.m_radius&&area.GetCreator()!=playerId&&!area.IsPermitted(playerId))return false;return true;}
 internal static bool Allowed(Board board,Player player){return board&&player&&board.Ready&&Vector3.Distance(player.transform.position,board.transform.position)<=Reach&&Ward(board.transform.position,player.GetPlayerID());}
}
/// <summary>
/// Item counts, by prefab name, over the chests near a board that the local player may open.
/// </summary>
internal sealed class StorageSnapshot {
 internal const float Radius=15f;
 readonly Dictionary<string,int> counts=new Dictionary<string,int>(StringComparer.Ordinal);
 internal int Included{get;private set;} internal string Status{get;private set;}
 internal int Count(string prefabName){return counts.TryGetValue(prefabName,out var n)?n:0;}
 /// <summary>
 /// Throws without a board or a local player; both callers catch it.
 /// </summary>
 internal static StorageSnapshot Scan(Board board){var player=Player.m_localPlayer;if(!board||!player)throw new InvalidOperationException("No board or local player to scan for.");var s=new StorageSnapshot();long id=player.GetPlayerID();
  foreach(var chest in UnityEngine.Object.FindObjectsOfType<Container>()){if(Vector3.Distance(chest.transform.position,board.transform.position)>Radius||!chest.CheckAccess(id)||!Access.Ward(chest.transform.position,id))continue;s.Included++;foreach(var item in chest.GetInventory().GetAllItems())if(item!=null&&item.m_dropPrefab)s.counts[item.m_dropPrefab.name]=s.Count(item.m_dropPrefab.name)+item.m_stack;}
  s.Status=s.Included+" accessible chest(s) within 15m counted. No items are moved or reserved.";return s;}
}
/// <summary>
/// The recipes the panel offers: enabled ones whose item is food, or that are made at the cauldron,
/// where uncooked dishes and mead bases are made. Sorted by their shown name.
/// </summary>
internal static class Catalog {
 const string Cauldron="$piece_cauldron";
 static Recipe[] recipes=new Recipe[0];
 internal static void Refresh(){var db=ObjectDB.instance;recipes=db?db.m_recipes.Where(r=>r&&r.m_enabled&&r.m_item&&(r.m_item.m_itemData.m_shared.m_food>0||(r.m_craftingStation&&r.m_craftingStation.m_name==Cauldron))).OrderBy(r=>Name(r.m_item),StringComparer.OrdinalIgnoreCase).ToArray():new Recipe[0];}
 internal static string Name(ItemDrop item){return item?Localization.instance.Localize(item.m_itemData.m_shared.m_name):"";}
 internal static IEnumerable<Recipe> Recipes(string query){return string.IsNullOrEmpty(query)?recipes:recipes.Where(r=>Name(r.m_item).IndexOf(query,StringComparison.OrdinalIgnoreCase)>=0);}
 internal static Recipe Find(string recipeName){var db=ObjectDB.instance;return db&&!string.IsNullOrEmpty(recipeName)?db.m_recipes.FirstOrDefault(r=>r&&r.name==recipeName):null;}
}
}
