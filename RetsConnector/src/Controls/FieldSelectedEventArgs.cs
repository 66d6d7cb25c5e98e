using System;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Field is the metadata field selected in the field list.
    /// </summary>
    public class FieldSelectedEventArgs : EventArgs
    {
        private Field field;

        public FieldSelectedEventArgs(Field field)
        {
            this.field = field;
        }

        public Field Field
        {
            get { return field; }
        }
    }
}
