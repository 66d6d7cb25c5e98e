/*
 * Carries one read-only flag, fixed at construction, telling event handlers whether something is
 * dirty.
 */
using System;

namespace Zendavan.Rets.Connector
{
    public class DirtyFlagEventArgs : EventArgs
    {
        public bool IsDirty { get; }

        public DirtyFlagEventArgs(bool isDirty)
        {
            IsDirty = isDirty;
        }
    }
}
