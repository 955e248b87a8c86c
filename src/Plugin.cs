using System.IO; using System.Reflection; using BepInEx; using BepInEx.Configuration; using UnityEngine;
namespace HearthHarvest {
/// <summary>
/// The start that BepInEx calls. While a game world is up and lacks the board piece, the piece is
/// registered: a copy of the game's sign, kept under an inactive holder so that it never wakes.
/// </summary>
[BepInPlugin("hearthharvest.requestboard","Hearth & Harvest","1.0.0")]
public sealed class Plugin : BaseUnityPlugin {
 internal const string PieceName="HH_RequestBoard",AtlasResource="HearthHarvest.Art.board-atlas.png";
 public static Plugin Instance{get;private set;}
 public ConfigEntry<bool> ShowStorage{get;private set;}
 internal readonly BoardUI UI=new BoardUI(); readonly OwnedArt art=new OwnedArt(); GameObject holder,prefab;
 void Awake(){Instance=this;ShowStorage=Config.Bind("General","ShowStorage",true,"Count nearby chests against the board's requests.");}
 void Update(){var scene=ZNetScene.instance;if(scene&&ObjectDB.instance&&!scene.GetPrefab(PieceName))Register(scene);BoardFace.Tick();UI.Tick();}
 void OnGUI(){UI.Draw();}
 void OnDestroy(){UI.Dispose();art.Dispose();}
 /// <summary>
 /// The piece's art is built once and shared by every board; the world's lookup and the hammer's
 /// build pieces get the same prefab. Removing Sign leaves Board as the piece's Interactable.
 /// </summary>
 void Register(ZNetScene scene){
  if(!prefab){var sign=scene.GetPrefab("sign");if(!sign)return;if(!holder){holder=new GameObject("HH prefabs");holder.SetActive(false);DontDestroyOnLoad(holder);}
   prefab=Instantiate(sign,holder.transform);prefab.name=PieceName;prefab.GetComponent<Piece>().m_name="Request board";var text=prefab.GetComponent<Sign>();
   BoardVisuals.Build(prefab,text,art,scene,Atlas());DestroyImmediate(text);prefab.AddComponent<Board>();prefab.AddComponent<BoardFace>();}
  scene.m_prefabs.Add(prefab);scene.m_namedPrefabs[PieceName]=prefab;
  var pieces=ObjectDB.instance.GetItemPrefab("Hammer")?.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_buildPieces?.m_pieces;if(pieces!=null&&!pieces.Contains(prefab))pieces.Add(prefab);}
 /// <summary>
 /// The painted board texture, or null when the resource can't be read; Build then makes the
 /// generated board.
 /// </summary>
 Texture2D Atlas(){using(var resource=Assembly.GetExecutingAssembly().GetManifestResourceStream(AtlasResource)){if(resource==null)return null;using(var ms=new MemoryStream()){resource.CopyTo(ms);var texture=art.Own(new Texture2D(2,2,TextureFormat.RGBA32,false){name="HH board atlas"});return ImageConversion.LoadImage(texture,ms.ToArray())?texture:null;}}}
}
/// <summary>
/// Keeps each material and mesh made for the board piece. They are shared by every board, so only
/// the plug-in's unload destroys them.
/// </summary>
internal sealed class OwnedArt {
 readonly System.Collections.Generic.List<UnityEngine.Object> owned=new System.Collections.Generic.List<UnityEngine.Object>();
 internal T Own<T>(T item) where T:UnityEngine.Object{owned.Add(item);return item;}
 internal void Dispose(){foreach(var item in owned)UnityEngine.Object.Destroy(item);owned.Clear();}
}
}
