/*
 * Builds and draws the board window's textured look. The constructor crops embedded PNG images
 * into textures it owns and copies the given GUISkin, then fits the copy's button, text and toggle
 * styles with them. The drawing helpers lay those textures out with nine-slice scaling and draw
 * bold text over an offset shadow. Dispose destroys every texture Load created, plus the copied
 * skin.
 */
using System; using System.Collections.Generic; using System.IO; using System.Reflection; using UnityEngine;
namespace HearthHarvest { internal sealed class BoardUIArt {
 /// <summary>
 /// owned collects every texture Load makes so Dispose can destroy them.
 /// </summary>
 internal Texture2D board,paper,woodButton,squareButton,title;internal GUISkin Skin;internal GUIStyle Row,Square;GUIStyle clearButton,clearSquare;static readonly Color Ink=new Color(.13f,.102f,.075f),Ivory=new Color(1f,.91f,.70f); readonly List<Texture2D> owned=new List<Texture2D>();
 /// <summary>
 /// Crop bounds are pixels measured from the image's top-left, and the output height keeps the
 /// crop's aspect ratio: engraved-header, 2148x387 cropped to width 1024, gives 184. Sampling at
 /// pixel centres and counting v from the bottom matches Unity's bottom-up texture rows. A missing
 /// or undecodable resource throws InvalidDataException.
 /// </summary>
 Texture2D Load(string name,int left,int top,int right,int bottom,int width){var full=new Texture2D(2,2,TextureFormat.RGBA32,false);using(var resource=Assembly.GetExecutingAssembly().GetManifestResourceStream("HearthHarvest.UI."+name+".png")){if(resource==null)throw new InvalidDataException(name);using(var ms=new MemoryStream()){resource.CopyTo(ms);if(!ImageConversion.LoadImage(full,ms.ToArray()))throw new InvalidDataException(name);}}int height=Math.Max(1,(bottom-top)*width/(right-left));var destination=new Texture2D(width,height,TextureFormat.RGBA32,false);var pixels=new Color[width*height];for(int y=0;y<height;y++)for(int x=0;x<width;x++)pixels[y*width+x]=full.GetPixelBilinear((left+(x+.5f)*(right-left)/width)/full.width,(full.height-bottom+(y+.5f)*(bottom-top)/height)/full.height);destination.SetPixels(pixels);destination.Apply(false,true);destination.wrapMode=TextureWrapMode.Clamp;destination.filterMode=FilterMode.Bilinear;destination.name="HH UI "+name;owned.Add(destination);UnityEngine.Object.Destroy(full);return destination;}
 /// <summary>
 /// Sets the texture and colour on all eight states, then overrides hover and active text so the
 /// control visibly reacts.
 /// </summary>
 GUIStyle Style(GUIStyle original,Texture2D tex,Color color,int size,RectOffset border,RectOffset padding){var s=new GUIStyle(original){fontSize=size,richText=false,border=border,padding=padding,overflow=new RectOffset(),contentOffset=Vector2.zero,fixedWidth=0,fixedHeight=0,stretchWidth=true,stretchHeight=true};foreach(var state in new[]{s.normal,s.hover,s.active,s.focused,s.onNormal,s.onHover,s.onActive,s.onFocused}){state.background=tex;state.textColor=color;}s.hover.textColor=color==Ink?new Color(.25f,.14f,.04f):Color.white;s.active.textColor=new Color(1,.75f,.3f);s.focused.textColor=color;return s;}
 /// <summary>
 /// Instantiating a copy leaves the source skin unchanged. textArea has no background because Note
 /// draws its own parchment behind it.
 /// </summary>
 internal BoardUIArt(GUISkin source){title=Load("engraved-header",12,168,2160,555,1024);board=Load("hh_board_panel",17,16,1519,1008,1024);paper=Load("hh_parchment_panel",21,14,1512,1008,768);var wood=woodButton=Load("hh_wood_button",51,121,2120,601,512);var parchment=Load("hh_parchment_field",17,93,2154,628,512);var square=squareButton=Load("hh_square_button",101,105,1153,1156,128);Skin=UnityEngine.Object.Instantiate(source);Skin.button=Style(source.button,wood,Ivory,16,new RectOffset(12,12,8,8),new RectOffset(5,5,2,2));Skin.button.fontStyle=FontStyle.Bold;Skin.textField=Style(source.textField,parchment,Ink,18,new RectOffset(14,14,14,14),new RectOffset(9,9,4,4));Skin.textArea=Clear(new GUIStyle(Skin.textField){wordWrap=true,alignment=TextAnchor.UpperLeft,padding=new RectOffset(),border=new RectOffset(),contentOffset=Vector2.zero});Skin.toggle=new GUIStyle(source.toggle){fontSize=17,richText=false,wordWrap=true};foreach(var state in new[]{Skin.toggle.normal,Skin.toggle.hover,Skin.toggle.active,Skin.toggle.focused,Skin.toggle.onNormal,Skin.toggle.onHover,Skin.toggle.onActive,Skin.toggle.onFocused})state.textColor=Ink;Row=Style(source.button,parchment,Ink,17,new RectOffset(14,14,14,14),new RectOffset(12,12,5,5));Row.wordWrap=true;Row.alignment=TextAnchor.MiddleLeft;Square=Style(source.button,square,Ivory,20,new RectOffset(8,8,8,8),new RectOffset(3,3,3,3));}
 /// <summary>
 /// The shadow is drawn first, 1.5 units down-right, so the main text sits on top. dark switches to
 /// a brown-on-orange palette.
 /// </summary>
 internal void CarvedText(Rect rect,string text,int size,bool dark){var style=new GUIStyle(GUI.skin.label){fontSize=size,fontStyle=FontStyle.Bold,alignment=TextAnchor.MiddleCenter,richText=false,clipping=TextClipping.Clip};var shadow=rect;shadow.x+=1.5f;shadow.y+=1.5f;style.normal.textColor=dark?new Color(.85f,.51f,.20f):new Color(.06f,.025f,.008f);GUI.Label(shadow,text,style);style.normal.textColor=dark?new Color(.19f,.075f,.018f):new Color(.93f,.76f,.47f);GUI.Label(rect,text,style);}
 internal void Title(){GUI.DrawTexture(new Rect(240,-34,620,112),title,ScaleMode.ScaleToFit,true);}
 /// <summary>
 /// The text area is inset 14 by 12 so typing stays inside the parchment's border.
 /// </summary>
 internal string Note(Rect rect,string text,int limit){Slice(paper,rect,new RectOffset(55,55,85,40),new RectOffset(12,12,12,12));return GUI.TextArea(new Rect(rect.x+14,rect.y+12,rect.width-28,rect.height-24),text,limit,Skin.textArea);}
 internal void Plaque(Rect rect,string text,int size=19){Slice(woodButton,rect,new RectOffset(35,35,24,24),new RectOffset(10,10,8,8));CarvedText(rect,text,size,false);}
 /// <summary>
 /// Row buttons use their style directly. Other buttons draw a tinted nine-slice texture (grey when
 /// disabled, warm on hover), place an invisible button over it for the click, and draw carved text
 /// last. The clear styles are built on first use.
 /// </summary>
 internal bool Button(Rect rect,string text,GUIStyle custom=null){if(custom==Row)return GUI.Button(rect,text,Row);if(clearButton==null){clearButton=Clear(Skin.button);clearSquare=Clear(Square);}bool small=custom==Square;var prev=GUI.color;bool hover=rect.Contains(Event.current.mousePosition);GUI.color=!GUI.enabled?new Color(.65f,.65f,.65f,.8f):hover?new Color(1,.9f,.7f):Color.white;Slice(small?squareButton:woodButton,rect,small?new RectOffset(20,20,20,20):new RectOffset(35,35,24,24),new RectOffset(10,10,8,8));GUI.color=prev;var style=small?clearSquare:clearButton;bool clicked=GUI.Button(rect,GUIContent.none,style);CarvedText(rect,text,style.fontSize,false);return clicked;}
 static GUIStyle Clear(GUIStyle source){var s=new GUIStyle(source);foreach(var state in new[]{s.normal,s.hover,s.active,s.focused,s.onNormal,s.onHover,s.onActive,s.onFocused})state.background=null;return s;}
 /// <summary>
 /// The board's origin of (-25,-50) matches the offsets in BoardUI.Draw's matrix.
 /// </summary>
 internal void Background(){Slice(board,new Rect(-25,-50,1150,840),new RectOffset(60,60,162,84),new RectOffset(50,50,142,65));Slice(paper,new Rect(15,94,382,565),new RectOffset(55,55,85,40),new RectOffset(20,20,38,20));Slice(paper,new Rect(399,94,670,581),new RectOffset(55,55,85,40),new RectOffset(20,20,38,20));}
 /// <summary>
 /// Cuts the texture into a 3x3 grid using src insets in texture pixels from the top, and the
 /// target rect using dst insets. Corners keep a fixed size while edges and centre stretch; v is
 /// flipped because texture coordinates start at the bottom.
 /// </summary>
 static void Slice(Texture2D t,Rect r,RectOffset src,RectOffset dst){float[] sx={0,src.left,t.width-src.right,t.width},sy={0,src.top,t.height-src.bottom,t.height},dx={r.x,r.x+dst.left,r.xMax-dst.right,r.xMax},dy={r.y,r.y+dst.top,r.yMax-dst.bottom,r.yMax};for(int y=0;y<3;y++)for(int x=0;x<3;x++)GUI.DrawTextureWithTexCoords(new Rect(dx[x],dy[y],dx[x+1]-dx[x],dy[y+1]-dy[y]),t,new Rect(sx[x]/t.width,1-sy[y+1]/t.height,(sx[x+1]-sx[x])/t.width,(sy[y+1]-sy[y])/t.height),true);}
 /// <summary>
 /// Destroys only the textures and skin this object created; the source skin is left untouched.
 /// </summary>
 internal void Dispose(){foreach(var texture in owned)UnityEngine.Object.Destroy(texture);owned.Clear();if(Skin)UnityEngine.Object.Destroy(Skin);}
}}
