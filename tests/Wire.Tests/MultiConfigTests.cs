using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Wire.Tests
{
    public class MultiConfigTests
    {
        [Fact]
        public void SharpDpzListsTheDrawingsConfigurationsAndTheChosenOneIsTheCurrent()
        {
            string connector = "{ \"name\": \"连接器\", \"entities\": [ { \"type\": \"AttributeDefinition\", \"tag\": \"选项\", \"position\": [0, 0] } ] }";
            // The options are "B/A", "ALL", "C" and an empty one. The expected list shows that "/"
            // splits an option, "ALL" and "" add nothing, and the names come out sorted.
            Drawing.Open(string.Join(",", new[] { "B/A", "ALL", "C", "" }.Select((o, i) =>
                "{ \"type\": \"Insert\", \"block\": \"连接器\", \"position\": [0, " + 20 * i + "], \"attributes\": { \"选项\": \"" + o + "\" } }")), connector);
            Lisp.Call("wire:sharp-dpz");
            Assert.True(MultiConfig.ps.Visible);
            ListBox list = (ListBox)MultiConfig.mycontrol.Controls.Find("listConfig", true)[0];
            Assert.Equal(new[] { "A", "B", "C" }, list.Items.Cast<string>());
            // Before anything is chosen, the first listed configuration is the current one.
            Assert.Equal("A", Lisp.CallText("wire:dpz-get-config"));
            list.SelectedItem = "C";
            Assert.Equal("C", MultiConfig.CurrentConfig());

            // a drawing without configurations leaves the palette empty and none chosen
            Drawing.Open("");
            Lisp.Call("wire:sharp-dpz");
            Assert.Empty(list.Items);
            Assert.Equal("", MultiConfig.CurrentConfig());
        }
    }
}
