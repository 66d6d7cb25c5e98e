using System;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Text is the note that explains the selected group of fields.
    /// </summary>
    public class GroupSelectedEventArgs : EventArgs
    {
        private string text;

        public GroupSelectedEventArgs(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return text; }
        }
    }
}
