/*
 * Runs an on-screen editor for a board's shared request list. Show decodes the board's raw text
 * into data. Draw edits that local copy and sets dirty. Save sends it with its revision and a
 * fresh token, and the window stays pending until Acknowledge returns that token or Tick's
 * seven-second deadline reloads the latest raw text. Tick and Draw both close the window on
 * Escape, and Tick also closes it once the local player loses access.
 */
using System; using System.Collections.Generic; using System.Linq; using UnityEngine;
namespace HearthHarvest {
internal sealed class BoardUI {
 /// <summary>
 /// Open depends on Target converting to bool, so it turns false as soon as Close clears Target.
 /// </summary>
 internal Board Target; internal bool Open=>Target;
 /// <summary>
 /// amount holds the typed target as text, so invalid input can sit in the field without changing
 /// the entry. token numbers each save attempt, pending blocks editing until a reply arrives, and
 /// dirty marks unsaved edits.
 /// </summary>
 BoardData data; int token; string status="",query="",amount="1"; Vector2 rowsScroll,recipeScroll,detailScroll; int selected=-1,detailTab;bool pending,dirty,adding; float deadline; RequestKind kind; StorageSnapshot stock;
 GUIStyle title,label,small,heading,footer; BoardUIArt art;
 internal static int SuppressThrough;
 internal void Dispose(){Close();art?.Dispose();art=null;}
 internal void Show(Board board){Close();Catalog.Refresh();Target=board;status="Shared requests. Changes are saved only when you press Save.";Load(board.Raw);}
 /// <summary>
 /// When decoding fails, data stays null. Draw then shows only the status and Save returns early,
 /// so nothing can be written back over the stored board.
 /// </summary>
 void Load(string raw){if(!BoardCodec.TryDecode(raw,out data)){data=null;status="This board's saved data is unreadable. Nothing will be overwritten.";} selected=-1;dirty=false;adding=false;}
 /// <summary>
 /// Clearing keyboard and hot control stops a text field or pressed button from keeping focus after
 /// the window is gone. SuppressThrough is set to the next frame number.
 /// </summary>
 internal void Close(){Target=null;data=null;pending=false;stock=null;dirty=false;adding=false;GUIUtility.keyboardControl=0;GUIUtility.hotControl=0;SuppressThrough=Time.frameCount+1;GameCamera.instance?.UpdateMouseCapture();}
 /// <summary>
 /// On timeout the edit is not retried. The board's current raw text replaces local edits so the
 /// user can see what actually stuck.
 /// </summary>
 internal void Tick(){if(!Open)return;if(!Access.Allowed(Target,Player.m_localPlayer)){Close();return;}if(ZInput.GetKeyDown(KeyCode.Escape,true))Close();else if(pending&&Time.unscaledTime>deadline){pending=false;Load(Target.Raw);status="No confirmation received. Latest available board loaded; check before retrying.";}}
 /// <summary>
 /// Only the reply to the newest save is accepted. A reply carrying an older token, coming from
 /// another board, or arriving after Tick's timeout cleared pending is ignored.
 /// </summary>
 internal void Acknowledge(Board source,int request,string message,string canonical){if(Open&&source==Target&&request==token&&pending){pending=false;Load(canonical);status=message;}}
 /// <summary>
 /// The amount check applies only while an entry is selected, because amount belongs to that entry.
 /// Incrementing token before sending means a late reply to an earlier save no longer matches in
 /// Acknowledge. A false return or an exception clears pending at once so the user can retry.
 /// </summary>
 void Save(){if(pending||data==null||!dirty)return;if(selected>=0&&(!int.TryParse(amount,out int target)||target<1||target>9999)){status="Enter a target from 1 to 9999 before saving.";return;}pending=true;deadline=Time.unscaledTime+7f;token++;status="Waiting for board owner...";try{if(!Target.Send(data.Revision,data,token)){pending=false;status="Unable to save: check range and permissions.";}}catch(Exception){pending=false;status="Invalid or oversized board. Edit was not saved.";}}
 /// <summary>
 /// Does nothing once MaxRows entries exist. A null recipe makes a garden request with empty recipe
 /// and prefab names; otherwise the title is the item's display name cut to 64 characters. The new
 /// row is selected and amount is reset to match its Target of 1.
 /// </summary>
 void Add(Recipe recipe){if(data.Entries.Count>=BoardCodec.MaxRows)return;var entry=new Entry{Id=Guid.NewGuid().ToString("N"),Kind=kind,Title=recipe?BoardCodec.Clean(Catalog.Name(recipe.m_item),64):"New garden request",Recipe=recipe?recipe.name:"",Prefab=recipe?recipe.m_item.name:"",Target=1};data.Entries.Add(entry);selected=data.Entries.Count-1;amount="1";adding=false;dirty=true;}
 /// <summary>
 /// Rebuilt on every Draw from whatever skin is active at that moment.
 /// </summary>
 void Styles(){title=new GUIStyle(GUI.skin.label){fontSize=38,alignment=TextAnchor.MiddleCenter,fontStyle=FontStyle.Bold,richText=false};title.normal.textColor=new Color(1,.91f,.70f);label=new GUIStyle(GUI.skin.label){fontSize=17,wordWrap=true,richText=false};label.normal.textColor=new Color(.13f,.102f,.075f);small=new GUIStyle(label){fontSize=14};heading=new GUIStyle(label){fontSize=19,fontStyle=FontStyle.Bold};footer=new GUIStyle(small);footer.normal.textColor=new Color(1f,.91f,.70f);}
 bool Button(Rect r,string text,GUIStyle custom=null){return art.Button(r,text,custom);}
 static void Panel(Rect r,Color c){var prev=GUI.color;GUI.color=c;GUI.DrawTexture(r,Texture2D.whiteTexture);GUI.color=prev;}
 /// <summary>
 /// The Escape event is consumed so it does not reach other GUI code in the same pass.
 /// </summary>
 internal void Draw(){if(!Open)return;var e=Event.current;if(e.type==EventType.KeyDown&&e.keyCode==KeyCode.Escape){e.Use();Close();return;}var prevMatrix=GUI.matrix;var skin=GUI.skin;var prev=GUI.color;var prevBg=GUI.backgroundColor;bool prevEnabled=GUI.enabled;
  // Scales a virtual layout to fit the screen. The +25s and +50s terms cancel Background's origin
  // of (-25,-50), which centres the 1150x840 board. At 1920x1080, s is about 1.227, and the
  // board's left edge lands near 254 pixels.
  float s=Mathf.Min(Screen.width/1190f,Screen.height/880f);GUI.matrix=Matrix4x4.TRS(new Vector3((Screen.width-1150*s)/2+25*s,(Screen.height-840*s)/2+50*s),Quaternion.identity,new Vector3(s,s,1));try{
   if(art==null)art=new BoardUIArt(skin);
   GUI.skin=art.Skin;Styles();art.Background();art.Title();
   // Returning inside the try still runs the finally block, so the skin, matrix, colours and
   // enabled flag are restored.
   if(Button(new Rect(1030,24,38,34),"X",art.Square)){Close();return;}
   if(data==null){GUI.Label(new Rect(35,130,1000,100),status,label);return;}
   GUI.enabled=!pending;art.Plaque(new Rect(48,101,330,35),"REQUEST BOARD",19);GUI.Label(new Rect(299,140,80,23),data.Entries.Count+" / 24",small);
   rowsScroll=GUI.BeginScrollView(new Rect(30,169,360,414),rowsScroll,new Rect(0,0,338,Math.Max(410,data.Entries.Count*67)));
   // Titles longer than 28 characters are cut to 25 plus "...", so a 30-character title shows as
   // 28 characters. Choosing a row copies its Target into amount and drops focus so the field
   // shows the new value.
   for(int i=0;i<data.Entries.Count;i++){var entry=data.Entries[i];GUI.backgroundColor=i==selected?new Color(.55f,.65f,.35f):Color.white;if(Button(new Rect(0,i*67,333,60),(i==selected?"> ":"")+(entry.Title.Length>28?entry.Title.Substring(0,25)+"...":entry.Title)+"\n"+(entry.Kind==RequestKind.Kitchen?"Meal: ":"Garden: ")+entry.Progress+" / "+entry.Target+(entry.Complete?"  [DONE]":""),art.Row)){selected=i;detailTab=0;amount=entry.Target.ToString();adding=false;GUI.FocusControl(null);}}
   GUI.backgroundColor=Color.white;GUI.EndScrollView();
   if(data.Entries.Count==0)GUI.Label(new Rect(47,165,310,130),"Nothing pinned yet. Add a kitchen dish or a garden request for the village.",label);
   // Both add buttons are disabled at MaxRows. The kitchen button opens the recipe picker, while
   // the garden button adds an entry immediately.
   GUI.enabled=!pending&&data.Entries.Count<BoardCodec.MaxRows;if(Button(new Rect(35,603,166,38),"+ Kitchen dish")){Catalog.Refresh();kind=RequestKind.Kitchen;adding=true;query="";selected=-1;}if(Button(new Rect(210,603,166,38),"+ Garden request")){kind=RequestKind.Garden;Add(null);}GUI.enabled=!pending;
   if(adding)AddPanel();else if(selected>=0&&selected<data.Entries.Count)Details();else GUI.Label(new Rect(422,155,620,125),"Choose a request to view its recipe, leave a note or record progress.\n\nNothing here consumes items or crafts automatically.",label);
   GUI.Label(new Rect(34,674,750,48),pending?"Saving...":status,footer);
   GUI.enabled=!pending;if(Button(new Rect(810,683,120,34),"Reload")){Load(Target.Raw);status="Reloaded. Unsaved edits discarded.";}
   // Enables Save with the same amount rule that Save itself checks.
   GUI.enabled=!pending&&dirty&&(selected<0||(int.TryParse(amount,out int targetPreview)&&targetPreview>=1&&targetPreview<=9999));
   if(Button(new Rect(942,683,120,34),"Save changes")){Save();}
  }finally{GUI.skin=skin;GUI.matrix=prevMatrix;GUI.color=prev;GUI.backgroundColor=prevBg;GUI.enabled=prevEnabled;}
 }
 void AddPanel(){
  art.Plaque(new Rect(440,101,590,35),"PIN A KITCHEN REQUEST",19);
  GUI.Label(new Rect(418,140,620,40),"Choose a loaded food, uncooked dish or mead-base recipe.",small);
  query=GUI.TextField(new Rect(420,184,620,30),query,64);
  // The list is capped at 200 recipes, and each row takes 45 units of scroll height.
  var recipes=Catalog.Recipes(query).Take(200).ToArray();recipeScroll=GUI.BeginScrollView(new Rect(414,227,635,380),recipeScroll,new Rect(0,0,605,Math.Max(370,recipes.Length*45)));
  // Stops after Add because adding closes the picker and the loop has nothing further to handle.
  for(int i=0;i<recipes.Length;i++){var r=recipes[i];if(Button(new Rect(0,i*45,596,39),Catalog.Name(r.m_item)+" (batch: "+r.m_amount+")")){Add(r);break;}}
  GUI.EndScrollView();GUI.Label(new Rect(420,616,610,35),"Up to 200 matches. Search to narrow the list. Recipes follow your installed mods.",small);
 }
 void Details(){
  // Typed titles are cleaned and limited to 64 characters before being stored.
  var entry=data.Entries[selected];art.Plaque(new Rect(440,101,590,35),entry.Kind==RequestKind.Kitchen?"MEAL REQUEST":"GARDEN REQUEST",19);string title=GUI.TextField(new Rect(420,146,620,34),entry.Title,64);if(title!=entry.Title){entry.Title=BoardCodec.Clean(title,64);dirty=true;}
  // Only kitchen entries have an ingredients tab, so garden entries are forced back to tab 0.
  if(Button(new Rect(420,198,200,40),(detailTab==0?"> ":"")+"Request details"))detailTab=0;if(entry.Kind==RequestKind.Kitchen&&Button(new Rect(635,198,200,40),(detailTab==1?"> ":"")+"Ingredients & stock"))detailTab=1;if(entry.Kind!=RequestKind.Kitchen)detailTab=0;
  // The other branch lists the recipe's ingredients scaled by BoardCodec.Batches, multiplying in
  // long to avoid int overflow. Ticks are stored in entry.Checks as bit i for ingredient i, so
  // only the first 31 ingredients get toggles. For example, ticking the third ingredient when
  // Checks is 1 gives 5.
  if(detailTab==0){
   // The entry changes only for a valid value. A different target clears the ingredient ticks and
   // the Completed flag, and progress is clamped: progress 8 with a new target of 5 becomes 5.
   GUI.Label(new Rect(420,270,150,30),"Target quantity",label);string a=GUI.TextField(new Rect(580,267,100,36),amount,4);if(a!=amount){amount=a;if(!int.TryParse(a,out int target)||target<1||target>9999)status="Enter a target from 1 to 9999 before saving.";if(int.TryParse(a,out target)&&target>=1&&target<=9999){if(entry.Target!=target){entry.Checks=0;entry.Complete=false;}entry.Target=target;entry.Progress=Math.Min(entry.Progress,target);dirty=true;}}
   // Progress stays between 0 and Target.
   GUI.Label(new Rect(420,330,230,30),"Prepared: "+entry.Progress+" / "+entry.Target,label);if(Button(new Rect(675,325,60,38),"-1")){entry.Progress=Math.Max(0,entry.Progress-1);dirty=true;}if(Button(new Rect(747,325,60,38),"+1")){entry.Progress=Math.Min(entry.Target,entry.Progress+1);dirty=true;}
   bool complete=GUI.Toggle(new Rect(840,331,180,30),entry.Complete,"Completed");if(complete!=entry.Complete){entry.Complete=complete;dirty=true;}GUI.Label(new Rect(420,393,600,28),"Note for the village",heading);string note=art.Note(new Rect(420,433,620,130),entry.Note,160);if(note!=entry.Note){entry.Note=BoardCodec.Clean(note,160);dirty=true;}
   GUI.Label(new Rect(420,580,620,48),"Progress is recorded by hand. Save changes to share this request.",small);
  }else{var recipe=Catalog.Find(entry.Recipe);if(recipe!=null&&!recipe.m_requireOnlyOneIngredient&&recipe.m_amount>0&&recipe.m_resources!=null){int batches=BoardCodec.Batches(entry.Target,recipe.m_amount);GUI.Label(new Rect(420,260,620,46),batches+" batch(es), "+(batches*recipe.m_amount)+" portions. Tick ingredients you have prepared.",label);var needs=recipe.m_resources.Where(x=>x!=null&&x.m_resItem).ToArray();detailScroll=GUI.BeginScrollView(new Rect(416,320,635,200),detailScroll,new Rect(0,0,610,Math.Max(190,needs.Length*40)));for(int i=0;i<needs.Length;i++){var need=needs[i];string line=Catalog.Name(need.m_resItem)+" x "+((long)need.GetAmount(1)*batches)+(stock!=null?"  |  Nearby: "+stock.Count(need.m_resItem.name):"");if(i<31){bool old=(entry.Checks&1<<i)!=0;bool now=GUI.Toggle(new Rect(4,i*40,596,34),old,line);if(now!=old){entry.Checks=now?entry.Checks|1<<i:entry.Checks&~(1<<i);dirty=true;}}else GUI.Label(new Rect(4,i*40,596,34),line,small);}GUI.EndScrollView();}else GUI.Label(new Rect(420,270,615,130),"Recipe is unavailable on this client. Your request and note are preserved.",label);
   // Shown only when the storage option is enabled. A failed scan clears stock, so ingredient
   // lines drop their nearby counts.
   if(Plugin.Instance.ShowStorage.Value){if(Button(new Rect(420,544,270,40),"Refresh nearby supplies")){try{stock=StorageSnapshot.Scan(Target);BoardFace.Accept(Target,stock);}catch(Exception){stock=null;status="Storage scan unavailable. No items were changed.";}}GUI.Label(new Rect(420,597,620,40),stock?.Status??"Reads accessible chests within 15m. No items are moved or reserved.",small);}
  }
  // The removal is local; Reload restores the entry until Save is pressed.
  if(Button(new Rect(880,641,160,30),"Remove request")){data.Entries.RemoveAt(selected);selected=-1;dirty=true;status="Request removed locally. Save to apply, or Reload to undo.";}}
}
}
