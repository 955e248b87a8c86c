using StandIn;
using Xunit;

namespace HearthHarvest.Tests {
    public class PluginTests {
        [Fact]
        public void LoadedPluginRegistersTheBoardAndItsLabelsShow() {
            Host.Load();
            var board = Host.Build();
            Engine.Step(); Engine.Step();
            Assert.Equal("MEAL REQUESTS\n\nNo requests", Host.Label(board, "HH_KitchenText"));
        }
    }
}
