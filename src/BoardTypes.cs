/*
 * Defines the request board's data model and its compact serialized form. Encode validates a board
 * and writes it as versioned binary, then Base64, within a size limit. TryDecode reverses this and
 * rejects anything malformed, oversized or invalid. TryApply performs a revision-checked update,
 * accepting a proposal only against the expected revision and returning a copy one revision higher
 * that is known to encode.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HearthHarvest {
    public sealed class Entry {
        public string Id = "", Title = "", Prefab = "", Recipe = "", Note = "";
        public RequestKind Kind;
        public int Target = 1, Progress, Checks;
        public bool Complete;
        /// <summary>
        /// A memberwise copy suffices because every field is a string or a value type.
        /// </summary>
        public Entry Copy(){return (Entry)MemberwiseClone();}
    }
    public sealed class BoardData {
        public int Revision;
        public List<Entry> Entries = new List<Entry>();
        public BoardData Copy(){var b=new BoardData{Revision=Revision};foreach(var e in Entries)b.Entries.Add(e.Copy());return b;}
    }
    public static class BoardCodec {
        public const int MaxRows=24, MaxEncoded=16000;
        static readonly UTF8Encoding Utf8=new UTF8Encoding(false,true);
        /// <summary>
        /// Drops control characters, lone surrogates and angle brackets so text cannot carry TextMeshPro
        /// tags and always encodes; stops once max characters are kept, never inside a surrogate pair,
        /// and null gives "".
        /// </summary>
        public static string Clean(string s,int max){if(s==null)return "";var b=new StringBuilder();for(int i=0;i<s.Length;i++){char c=s[i];if(char.IsHighSurrogate(c)&&i+1<s.Length&&char.IsLowSurrogate(s[i+1])){if(b.Length+2>max)break;b.Append(c).Append(s[++i]);}else if(!char.IsSurrogate(c)&&!char.IsControl(c)&&c!='<'&&c!='>')b.Append(c);if(b.Length==max)break;}return b.ToString();}
        /// <summary>
        /// Kind must be 0 or 1, Target 1 to 9999, and Progress no more than Target; Ids must be
        /// unique 32-digit hex GUIDs and the title non-empty.
        /// </summary>
        public static bool Valid(BoardData d){if(d==null||d.Revision<0||d.Entries==null||d.Entries.Count>MaxRows)return false;var ids=new HashSet<string>(System.StringComparer.Ordinal);foreach(var e in d.Entries){if(e==null||!System.Guid.TryParseExact(e.Id,"N",out _)||!ids.Add(e.Id)||(int)e.Kind<0||(int)e.Kind>1||e.Target<1||e.Target>9999||e.Progress<0||e.Progress>e.Target||e.Checks<0)return false;if(!Text(e.Title,64)||e.Title.Length==0||!Text(e.Note,160)||!Text(e.Prefab,100)||!Text(e.Recipe,100))return false;}return true;}
        /// <summary>
        /// A string passes only if it is within n characters and Clean leaves it unchanged.
        /// </summary>
        static bool Text(string s,int n){return s!=null&&s.Length<=n&&Clean(s,n)==s;}
        /// <summary>
        /// The row count is written as one byte, which MaxRows keeps in range; strings carry
        /// BinaryWriter length prefixes.
        /// </summary>
        public static string Encode(BoardData d){if(!Valid(d))throw new InvalidDataException("Invalid board data");using(var ms=new MemoryStream()){using(var w=new BinaryWriter(ms,Utf8,true)){w.Write((byte)1);w.Write(d.Revision);w.Write((byte)d.Entries.Count);foreach(var e in d.Entries){w.Write(e.Id);w.Write((byte)e.Kind);w.Write(e.Title);w.Write(e.Prefab);w.Write(e.Recipe);w.Write(e.Note);w.Write(e.Target);w.Write(e.Progress);w.Write(e.Checks);w.Write(e.Complete);}}var s=System.Convert.ToBase64String(ms.ToArray());if(s.Length>MaxEncoded)throw new InvalidDataException("Board too large");return s;}}
        /// <summary>
        /// Empty input is a valid empty board. Trailing bytes reject the value, and the filter
        /// catches truncated data, bad Base64 and invalid UTF-8 from the strict decoder.
        /// </summary>
        public static bool TryDecode(string value,out BoardData d){d=null;if(string.IsNullOrEmpty(value)){d=new BoardData();return true;}if(value.Length>MaxEncoded)return false;try{using(var ms=new MemoryStream(System.Convert.FromBase64String(value)))using(var r=new BinaryReader(ms,Utf8)){if(r.ReadByte()!=1)return false;var x=new BoardData{Revision=r.ReadInt32()};int n=r.ReadByte();if(n>MaxRows)return false;for(int i=0;i<n;i++)x.Entries.Add(new Entry{Id=r.ReadString(),Kind=(RequestKind)r.ReadByte(),Title=r.ReadString(),Prefab=r.ReadString(),Recipe=r.ReadString(),Note=r.ReadString(),Target=r.ReadInt32(),Progress=r.ReadInt32(),Checks=r.ReadInt32(),Complete=r.ReadBoolean()});if(ms.Position!=ms.Length||!Valid(x))return false;d=x;return true;}}catch(System.Exception e) when(e is IOException||e is System.FormatException||e is System.ArgumentException){return false;}}
        /// <summary>
        /// The update fails when the current revision differs from expected or is already
        /// int.MaxValue. The Encode call rejects a result that would exceed the size limit.
        /// </summary>
        public static bool TryApply(BoardData current,int expected,BoardData proposed,out BoardData next){next=null;if(!Valid(current)||!Valid(proposed)||current.Revision!=expected||current.Revision==int.MaxValue)return false;next=proposed.Copy();next.Revision=current.Revision+1;try{Encode(next);return true;}catch(InvalidDataException){next=null;return false;}}
        /// <summary>
        /// Ceiling division; any count or yield below 1 gives 0 batches.
        /// </summary>
        public static int Batches(int units,int yield){return units<1||yield<1?0:(units+yield-1)/yield;}
    }
}
