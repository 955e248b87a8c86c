using Xunit;

namespace HearthHarvest.Tests {
    public class CodecTests {
        static Entry Row(RequestKind kind, string title) => new Entry { Id = System.Guid.NewGuid().ToString("N"), Kind = kind, Title = title, Target = 6, Progress = 2 };

        [Fact]
        public void RoundTripKeepsEveryField() {
            var board = new BoardData { Revision = 3 };
            var row = Row(RequestKind.Kitchen, "Berry jam"); row.Prefab = "BerryJam"; row.Recipe = "Recipe_BerryJam"; row.Note = "For the feast"; row.Checks = 5; row.Complete = true;
            board.Entries.Add(row); board.Entries.Add(Row(RequestKind.Garden, "Carrots"));
            Assert.True(BoardCodec.TryDecode(BoardCodec.Encode(board), out var back));
            Assert.Equal(3, back.Revision);
            Assert.Equal(BoardCodec.Encode(board), BoardCodec.Encode(back));
            var first = back.Entries[0];
            Assert.Equal((row.Id, row.Kind, row.Title, row.Prefab, row.Recipe, row.Note, row.Target, row.Progress, row.Checks, row.Complete),
                (first.Id, first.Kind, first.Title, first.Prefab, first.Recipe, first.Note, first.Target, first.Progress, first.Checks, first.Complete));
        }
    }
}
