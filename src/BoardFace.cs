/*
 * Drives the text panels on each registered board from a shared, throttled tick. Each half-second
 * pass hides boards more than 12 units from the local player's eye and redraws the nearer ones. It
 * also picks the single nearest board the player may use for a storage scan. A scan runs at most
 * once every 2 seconds. Each face decodes its board's raw string only when it changes. It then
 * works out ingredient totals for open meal requests, subtracts the latest storage snapshot, and
 * writes the labels only when their text differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

namespace HearthHarvest {
    internal sealed class BoardFace : MonoBehaviour {
        /// <summary>
        /// Faces register while enabled, so Tick only visits active boards.
        /// </summary>
        static readonly HashSet<BoardFace> faces=new HashSet<BoardFace>();
        /// <summary>
        /// nextTick and nextScan are shared by all faces, so the tick cadence and the scan budget
        /// are global rather than per board.
        /// </summary>
        static float nextTick,nextScan;static int totalScans;
        internal static int ScanCount{get{return totalScans;}}
        Board board;TMP_Text kitchen,garden,stockText,meal,notes;
        /// <summary>
        /// lastRender holds the signature of the last full redraw, and clearing it forces the next
        /// Render to rebuild every label; stockTime of -1 marks no snapshot.
        /// </summary>
        string raw,lastRender="";BoardData data;StorageSnapshot stock;float nextRead,stockTime=-1f;long stockPlayer;bool privateView,distant;
        string cachedNote="No notes yet";int cachedUnavailable;sealed class Need{internal string Id,Name;internal long Amount;}

        void Awake(){board=GetComponent<Board>();kitchen=Text("HH_KitchenText");garden=Text("HH_GardenText");stockText=Text("HH_StockText");meal=Text("HH_MealText");notes=Text("HH_NotesText");}
        TMP_Text Text(string name){return GetComponentsInChildren<TMP_Text>(true).FirstOrDefault(t=>t.name==name);}
        void OnEnable(){faces.Add(this);}void OnDisable(){faces.Remove(this);}

        internal static void Tick(){
            // Unscaled time keeps the cadence running while the game's time scale is changed.
            float now=Time.unscaledTime;if(now<nextTick)return;nextTick=now+.5f;
            var local=Player.m_localPlayer;if(!local)return;
            BoardFace scannable=null;float best=float.MaxValue;
            foreach(var f in faces){
                if(!f||!f.board||!f.board.Ready)continue;
                float d=(local.GetEyePoint()-f.transform.position).sqrMagnitude;
                // 144 is 12 squared, compared against the squared distance to avoid a square root.
                if(d>144f){f.DistanceVisible(false);continue;}
                f.DistanceVisible(true);
                bool ward=Access.Ward(f.transform.position,local.GetPlayerID());
                f.Render(now,local,ward);
                // Only a board inside the player's ward and passing Access.Allowed can be scanned;
                // among those the smallest squared distance wins.
                if(ward&&d<best&&Access.Allowed(f.board,local)){best=d;scannable=f;}
            }
            if(!scannable||!Plugin.Instance.ShowStorage.Value||now<nextScan)return;
            // A snapshot taken for the same player within the last 10s is reused.
            if(scannable.stock!=null&&scannable.stockPlayer==local.GetPlayerID()&&now-scannable.stockTime<10f)return;
            nextScan=now+2f; // one bounded scan per cadence across every open board
            // A forced Render shows the new snapshot at once instead of waiting for the one-second
            // read throttle.
            try{scannable.Accept(StorageSnapshot.Scan(scannable.board));totalScans++;scannable.Render(now,local,true,true);}
            catch(Exception){scannable.stock=null;scannable.stockTime=-1f;scannable.Render(now,local,true,true);}
        }
        void DistanceVisible(bool visible){
            // Acts only on a change of state, so repeated calls at the same distance cost nothing.
            if(distant==!visible)return;distant=!visible;
            foreach(var label in new[]{kitchen,garden,stockText,meal,notes})if(label)label.enabled=visible;
            // Resetting the signature and the read timer makes the first Render after the board
            // reappears draw everything.
            lastRender="";nextRead=0;
            if(!visible){stock=null;stockTime=-1f;}
        }

        /// <summary>
        /// The player id is stored so Render can discard a snapshot taken for someone else; with no
        /// local player it becomes 0.
        /// </summary>
        internal void Accept(StorageSnapshot snapshot){stock=snapshot;stockTime=Time.unscaledTime;stockPlayer=Player.m_localPlayer?Player.m_localPlayer.GetPlayerID():0;lastRender="";}
        internal static void Accept(Board target,StorageSnapshot snapshot){if(target)target.GetComponent<BoardFace>()?.Accept(snapshot);}
        /// <summary>
        /// known is true only when stock is non-null, so stock.Included is safe to read here.
        /// </summary>
        void UpdateNotes(string freshness,bool known){Put(notes,freshness+"\n"+(known?stock.Included+" accessible chests":"No fresh count")+"\n"+(cachedUnavailable>0?cachedUnavailable+" recipe(s) unknown":Short(cachedNote,18)));}
        /// <summary>
        /// Keeps max-1 characters plus an ellipsis, so a 30-character title with max 22 becomes 21
        /// characters and "…".
        /// </summary>
        static string Short(string s,int max){return!string.IsNullOrEmpty(s)&&s.Length>max?s.Substring(0,max-1)+"…":s??"";}
        static void Put(TMP_Text t,string text){if(t&&t.text!=text)t.text=text;}

        void Render(float now,Player p,bool allowed,bool force=false){
            // A forced call bypasses the one-second throttle but still pushes the next read
            // forward.
            if(!force&&now<nextRead)return;nextRead=now+1f;
            if(!allowed){
                // The private placeholder is written once, and leaving the private state forces a
                // full redraw.
                if(!privateView){
                    Put(kitchen,"PRIVATE BOARD");Put(garden,"");Put(stockText,"");Put(meal,"");Put(notes,"Ward access required");privateView=true;
                }
                stock=null;stockTime=-1f;lastRender="";return;
            }
            if(privateView){privateView=false;force=true;}
            string value=board.Raw;bool dataChanged=value!=raw;
            // TryDecode sets data to null on failure, so a bad string shows the unavailable text
            // until the raw value changes again.
            if(dataChanged){raw=value;BoardCodec.TryDecode(raw,out data);}
            if(data==null){Put(kitchen,"BOARD UNAVAILABLE");Put(garden,"");Put(stockText,"");Put(meal,"");Put(notes,"Saved data preserved");return;}
            if(stockPlayer!=p.GetPlayerID()){stock=null;stockTime=-1f;}
            bool showStockEnabled=Plugin.Instance.ShowStorage.Value;
            bool knownStock=showStockEnabled&&stock!=null;int age=knownStock?Math.Max(0,(int)(now-stockTime)):0;
            bool nearAllowedStorage=Access.Allowed(board,p);
            string freshness=!showStockEnabled?"Stock disabled":!knownStock?(nearAllowedStorage?"Refreshing...":"Move closer"):((age>15?"STALE ":"")+age+"s ago"+(nearAllowedStorage?"":"\nOut of reach"));
            string sig=value+"|"+stockTime+"|"+showStockEnabled+"|"+(age>15);
            // When nothing structural changed, only the notes line is refreshed, because its age
            // counter ticks every second.
            if(!force&&!dataChanged&&sig==lastRender){UpdateNotes(freshness,knownStock);return;}
            lastRender=sig;
            var open=data.Entries.Where(e=>!e.Complete).ToArray();
            var meals=open.Where(e=>e.Kind==RequestKind.Kitchen).ToArray();var gardenRows=open.Where(e=>e.Kind==RequestKind.Garden).ToArray();
            Put(kitchen,"MEAL REQUESTS\n\n"+(meals.Length==0?"No requests":string.Join("\n\n",meals.Take(2).Select(e=>Short(e.Title,22)+"\n"+Math.Max(0,e.Target-e.Progress)+" still wanted")))+(meals.Length>2?"\n+ "+(meals.Length-2)+" more":""));
            Put(garden,"GARDEN REQUESTS\n"+(gardenRows.Length==0?"No requests":Short(gardenRows[0].Title,20)+"\n"+gardenRows[0].Progress+" / "+gardenRows[0].Target)+(gardenRows.Length>1?"\n+ "+(gardenRows.Length-1)+" more":""));
            var needed=new Dictionary<string,Need>(System.StringComparer.Ordinal);int unavailable=0;
            // Recipes that are missing, take any one ingredient, or have no positive yield cannot
            // be totalled, so they are counted as unavailable.
            foreach(var request in meals){int remaining=Math.Max(0,request.Target-request.Progress);if(remaining==0)continue;var recipe=Catalog.Find(request.Recipe);if(!recipe||recipe.m_resources==null||recipe.m_requireOnlyOneIngredient||recipe.m_amount<1){unavailable++;continue;}
                // Rounds up: 5 wanted at 2 per batch needs 3 batches.
                int batches=BoardCodec.Batches(remaining,recipe.m_amount);
                foreach(var req in recipe.m_resources){if(req==null||req.m_resItem==null)continue;string id=req.m_resItem.name;
                    if(!needed.TryGetValue(id,out var e)){e=new Need{Id=id,Name=Catalog.Name(req.m_resItem)};needed.Add(id,e);}
                    // Totals are summed per item name in a long and capped at int.MaxValue.
                    e.Amount=Math.Min(int.MaxValue,e.Amount+(long)Math.Max(0,req.GetAmount(1))*batches);}}
            // Without a snapshot the full requirement is listed; with one, only the amounts still
            // missing, largest first and ties by name.
            var shortages=needed.Values.Select(n=>new{Need=n,Amount=knownStock?Math.Max(0L,n.Amount-stock.Count(n.Id)):n.Amount}).Where(x=>x.Amount>0).OrderByDescending(x=>x.Amount).ThenBy(x=>x.Need.Name).ToArray();
            string shortTitle=!knownStock?"NEEDED (stock ?)":(age>15?"LAST SHORTAGES":"SHORTAGES");
            Put(stockText,shortTitle+"\n"+(shortages.Length==0?(unavailable>0?"Recipe unknown":needed.Count==0?"No ingredients":(knownStock?"None in snapshot":"Unknown")):string.Join("\n",shortages.Take(2).Select(x=>BoardSummary.Ingredient(x.Need.Name,x.Amount))))+(shortages.Length>2?"\n+ "+(shortages.Length-2)+" more":""));
            var first=meals.FirstOrDefault();
            Put(meal,"PROGRESS\n"+(first==null?"Nothing requested":Short(first.Title,22)+"\n"+first.Progress+" / "+first.Target+" prepared"));
            // Cached for UpdateNotes, which runs on the cheap path without recomputing the
            // entries.
            cachedNote=open.Select(e=>e.Note).FirstOrDefault(n=>!string.IsNullOrWhiteSpace(n))??"No notes yet";cachedUnavailable=unavailable;
            UpdateNotes(freshness,knownStock);
        }
    }
    internal static class BoardSummary{
        internal static string Ingredient(string name,long amount){
            string suffix=" x "+Math.Max(0L,amount).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Fits name and suffix into 22 characters; with " x 12" the name may use 17, so a
            // 20-character name becomes 16 characters plus ".".
            int max=Math.Max(1,22-suffix.Length);
            name=name??"";
            if(name.Length>max)name=name.Substring(0,max-1)+".";
            return name+suffix;
        }
    }
}
