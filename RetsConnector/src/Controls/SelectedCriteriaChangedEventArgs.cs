using System;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// The criterion now selected in the criteria summary; null when none is.
    /// </summary>
    public class SelectedCriteriaChangedEventArgs : EventArgs
    {
        private Criterion criterion;

        public SelectedCriteriaChangedEventArgs(Criterion criterion)
        {
            this.criterion = criterion;
        }

        public Criterion Criterion
        {
            get { return criterion; }
        }
    }
}
