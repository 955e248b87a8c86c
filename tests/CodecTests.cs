/*
 * Tests the board codec against small worked values. A board must survive encoding and decoding
 * unchanged, and Valid and Encode must refuse the same malformed boards. TryDecode must reject
 * hand-built byte layouts that Encode would never write. One and Bytes each build an input that
 * differs from a valid case in one respect, so every refusal traces to a single rule.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace HearthHarvest.Tests {
    public class CodecTests {

        [Fact]
        public void RoundTripKeepsEveryField() {
            var board = new BoardData { Revision = 3 };
            // The optional fields are set by hand so that the tuple comparison below covers all
            // ten fields.
            var row = Host.Row(RequestKind.Kitchen, "Berry jam", "Recipe_BerryJam", 6, 2); row.Prefab = "BerryJam"; row.Note = "For the feast"; row.Checks = 5; row.Complete = true;
            board.Entries.Add(row); board.Entries.Add(Host.Row(RequestKind.Garden, "Carrots", "", 6, 2));
            Assert.True(BoardCodec.TryDecode(BoardCodec.Encode(board), out var back));
            Assert.Equal(3, back.Revision);
            // Encoding the decoded board again must give identical text, so the output depends
            // only on the board's contents.
            Assert.Equal(BoardCodec.Encode(board), BoardCodec.Encode(back));
            var first = back.Entries[0];
            Assert.Equal((row.Id, row.Kind, row.Title, row.Prefab, row.Recipe, row.Note, row.Target, row.Progress, row.Checks, row.Complete),
                (first.Id, first.Kind, first.Title, first.Prefab, first.Recipe, first.Note, first.Target, first.Progress, first.Checks, first.Complete));
        }
    
        /// <summary>
        /// Builds a one-row board that passes Valid, then applies one change, so each bad case
        /// below breaks exactly one rule.
        /// </summary>
        static BoardData One(Action<Entry> change) { var d = new BoardData(); var e = Host.Row(RequestKind.Garden, "Flax", "", 6, 2); change(e); d.Entries.Add(e); return d; }

        [Fact]
        public void ValidRefusesBadIdsKindsRangesTextAndRowCounts() {
            // Each case breaks one bound: a non-Guid or dash-formatted Id, kind 2, target 0 or
            // 10000, progress below 0 or above the target of 6, negative checks, an empty or
            // tagged title, a 65-character title, a note with a line break or 161 characters, a
            // null recipe, and a negative revision.
            var bad = new[] {
                One(e => e.Id = "not-a-guid"), One(e => e.Id = Guid.NewGuid().ToString("D")), One(e => e.Kind = (RequestKind)2), One(e => e.Target = 0),
                One(e => e.Target = 10000), One(e => e.Progress = -1), One(e => e.Progress = 7), One(e => e.Checks = -1), One(e => e.Title = ""),
                One(e => e.Title = "<b>Flax</b>"), One(e => e.Title = new string('a', 65)), One(e => e.Note = "line\nbreak"), One(e => e.Note = new string('a', 161)),
                One(e => e.Recipe = null), new BoardData { Revision = -1 },
            };
            // Valid and Encode must agree, so whatever Valid refuses, Encode throws for instead of
            // writing.
            Assert.All(bad, d => { Assert.False(BoardCodec.Valid(d)); Assert.Throws<InvalidDataException>(() => BoardCodec.Encode(d)); });
            // The copied row repeats an Id, and 25 rows exceed the cap; removing one row, leaving
            // 24, passes.
            var twice = One(e => { }); twice.Entries.Add(twice.Entries[0].Copy());
            var many = new BoardData(); for (int i = 0; i < 25; i++) many.Entries.Add(Host.Row(RequestKind.Kitchen, "Jam", "", 6, 2));
            Assert.False(BoardCodec.Valid(twice) || BoardCodec.Valid(many));
            many.Entries.RemoveAt(0); Assert.True(BoardCodec.Valid(many));
        }

        /// <summary>Writes the codec's layout by hand, so that input Encode would refuse can be made.</summary>
        static string Bytes(Action<BinaryWriter> rows, int count = 1, byte version = 1) {
            var ms = new MemoryStream();
            // The header is a version byte, a four-byte int revision of 0 and a one-byte row
            // count, followed by the rows.
            using (var w = new BinaryWriter(ms, new UTF8Encoding(false))) { w.Write(version); w.Write(0); w.Write((byte)count); rows(w); }
            return Convert.ToBase64String(ms.ToArray());
        }
        /// <summary>
        /// A valid row: an N-format Guid, a kind byte, the title Flax, three empty strings, the
        /// ints 1, 0 and 0, and false.
        /// </summary>
        static void Good(BinaryWriter w, byte kind = 1) { w.Write(Guid.NewGuid().ToString("N")); w.Write(kind); w.Write("Flax"); w.Write(""); w.Write(""); w.Write(""); w.Write(1); w.Write(0); w.Write(0); w.Write(false); }

        [Fact]
        public void TryDecodeReadsEmptyAsABlankBoardAndRefusesMalformedInput() {
            Assert.True(BoardCodec.TryDecode(Bytes(w => Good(w)), out var ok) && ok.Entries.Count == 1);
            Assert.True(BoardCodec.TryDecode("", out var blank) && blank.Revision == 0 && blank.Entries.Count == 0);
            // Refused in order: a stray byte after the row, version 2, kind 2, a count of 25 with
            // no rows, a count of 2 with one row, a title written as length 2 followed by two raw
            // bytes, text that is not Base64, and text longer than MaxEncoded.
            var refused = new[] {
                Bytes(w => { Good(w); w.Write((byte)0); }), Bytes(w => Good(w), version: 2), Bytes(w => Good(w, 2)), Bytes(w => { }, 25), Bytes(w => Good(w), 2),
                Bytes(w => { w.Write(Guid.NewGuid().ToString("N")); w.Write((byte)0); w.Write((byte)2); w.Write((byte)0xC3); w.Write((byte)0x28); w.Write(""); w.Write(""); w.Write(""); w.Write(1); w.Write(0); w.Write(0); w.Write(false); }),
                "not base64!", new string('A', BoardCodec.MaxEncoded + 4),
            };
            // A refusal must also leave the output null, never a partly read board.
            Assert.All(refused, r => Assert.False(BoardCodec.TryDecode(r, out var d) || d != null));
        }

        [Fact]
        public void TryApplyNeedsTheCurrentRevisionAndStopsAtIntMax() {
            var current = One(e => { }); current.Revision = 5;
            var proposed = One(e => e.Title = "Oats"); proposed.Revision = 99;
            // Applying against the matching revision 5 gives revision 6; the proposed board's own
            // 99 is ignored.
            Assert.True(BoardCodec.TryApply(current, 5, proposed, out var next));
            Assert.Equal((6, "Oats"), (next.Revision, next.Entries[0].Title));
            Assert.False(BoardCodec.TryApply(current, 4, proposed, out next) || next != null);
            current.Revision = int.MaxValue;
            // At int.MaxValue the next revision would overflow, so the apply is refused.
            Assert.False(BoardCodec.TryApply(current, int.MaxValue, proposed, out next));
        }

        [Fact]
        public void CleanDropsTagsAndControlsAndBatchesRoundUp() {
            // The angle brackets and the tab are dropped, the line break is removed before the cut
            // to three characters, and null becomes empty.
            Assert.Equal(("b red/b ok", "abc", ""), (BoardCodec.Clean("<b red</b>\t ok", 64), BoardCodec.Clean("a\nbcdef", 3), BoardCodec.Clean(null, 5)));
            // Batches rounds up: 7 over 3 gives 3 and 1 over 5 gives 1, while 0 portions or a
            // batch size of 0 both give 0.
            Assert.Equal((3, 1, 0, 0), (BoardCodec.Batches(7, 3), BoardCodec.Batches(1, 5), BoardCodec.Batches(0, 3), BoardCodec.Batches(4, 0)));
        }
    }
}
