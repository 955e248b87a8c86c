using UnityEngine;
namespace HearthHarvest {
public enum RequestKind{Kitchen=0,Garden=1}
/// <summary>
/// The board piece. Its encoded board is kept on the piece's ZDO; only the ZDO's owner writes it,
/// applying each sent board against the revision the sender had loaded.
/// </summary>
internal sealed class Board : MonoBehaviour, Interactable {
 internal const string Key="HH_Board";
 ZNetView nview;
 internal bool Ready=>nview&&nview.IsValid();
 /// <summary>
 /// "" when nothing is kept, which BoardCodec reads as an empty board.
 /// </summary>
 internal string Raw=>Ready?nview.GetZDO().GetString(Key,""):"";
 void Awake(){nview=GetComponent<ZNetView>();if(!Ready)return;nview.Register<int,string,int>("HH_Save",RPC_Save);nview.Register<int,string,string>("HH_Saved",RPC_Saved);}
 /// <summary>
 /// False when the local player may not use the board. Encode throws on invalid or oversized data,
 /// which the caller catches.
 /// </summary>
 internal bool Send(int expected,BoardData proposed,int token){if(!Access.Allowed(this,Player.m_localPlayer))return false;var encoded=BoardCodec.Encode(proposed);nview.InvokeRPC(nview.GetZDO().GetOwner(),"HH_Save",expected,encoded,token);return true;}
 /// <summary>
 /// Runs on the owner. The answer always carries the kept data, so the sender loads what is on the
 /// board whether or not the edit was kept.
 /// </summary>
 void RPC_Save(long sender,int expected,string encoded,int token){if(!nview.IsOwner())return;string message;
  if(BoardCodec.TryDecode(Raw,out var current)&&BoardCodec.TryDecode(encoded,out var proposed)&&BoardCodec.TryApply(current,expected,proposed,out var next)){nview.GetZDO().Set(Key,BoardCodec.Encode(next));message="Board saved (revision "+next.Revision+").";}
  else message=current!=null&&current.Revision!=expected?"Someone saved first. Their board is loaded; check it before saving again.":"The board refused this edit. Nothing was changed.";
  nview.InvokeRPC(sender,"HH_Saved",token,message,Raw);}
 void RPC_Saved(long sender,int token,string message,string data){Plugin.Instance?.UI.Acknowledge(this,token,message,data);}
 /// <summary>
 /// A hold never opens the panel, nor does the press that just closed it.
 /// </summary>
 public bool Interact(Humanoid user,bool hold,bool alt){if(hold||Time.frameCount<=BoardUI.SuppressThrough||!Access.Allowed(this,user as Player))return false;Plugin.Instance.UI.Show(this);return true;}
}
}
