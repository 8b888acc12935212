using System.Collections.Generic;
using System.Windows.Forms;

namespace Wire
{
    /// <summary>
    /// The palette of the configuration switch: the configurations of the drawing in a list;
    /// the one chosen is what wire:dpz-get-config gives.
    /// </summary>
    public class SwitchConfig : UserControl
    {
        private readonly ListBox _configs = new ListBox();

        public SwitchConfig()
        {
            _configs.Name = "listConfig";
            _configs.Dock = DockStyle.Fill;
            _configs.SelectedIndexChanged += (s, e) => Current = _configs.SelectedItem as string;
            Controls.Add(_configs);
        }

        /// <summary>The chosen configuration, null when none is.</summary>
        public string Current { get; private set; }

        public void FeedConfig(List<string> configs)
        {
            _configs.Items.Clear();
            Current = null;
            foreach (string config in configs)
                _configs.Items.Add(config);
        }

        /// <summary>Chooses the configuration at the index; an index out of the list chooses none.</summary>
        public void SelectConfig(int index)
        {
            if (index >= 0 && index < _configs.Items.Count)
                _configs.SelectedIndex = index;
        }
    }
}
