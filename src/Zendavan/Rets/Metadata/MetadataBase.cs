/*
 * Defines the abstract tree node behind the metadata classes: each node exposes its parent through
 * Ancestor and walks up that chain to find the METADATA root or to build a colon-joined FullName.
 * Build receives the parent and a shared error list, runs BeforeBuilding, then AfterBuilding, and
 * ANDs the results so later steps still run after a failure. Containers and items override
 * FullName to keep only item names.
 */
using System.Collections.Generic;

namespace Zendavan.Rets.Metadata
{
    public abstract class MetadataBase
    {
        public abstract bool Build(MetadataBase parent, List<string> errors);

        protected virtual bool BeforeBuilding(List<string> errors)
        {
            return true;
        }

        protected virtual bool AfterBuilding(List<string> errors)
        {
            return true;
        }

        public METADATA Root
        {
            get
            {
                // Walks upward from this node and returns the nearest METADATA, or null when the
                // chain ends without one.
                for (MetadataBase mb = this; mb != null; mb = mb.Ancestor)
                    if (mb is METADATA)
                        return mb as METADATA;
                return null;
            }
        }

        public SYSTEM RootSystem
        {
            get { return Root.METADATASYSTEM.System; }
        }

        public abstract MetadataBase Ancestor { get; }

        public virtual System.Collections.Generic.IEnumerable<object> MetadataContents
        {
            get { yield break; }
        }

        public abstract string _Name { get; }

        public virtual string Name
        {
            get { return _Name; }
        }

        public virtual string FullName
        {
            get
            {
                // Recursion stops at the node with no ancestor; for example, ancestor FullName "A"
                // and Name "B" give "A:B".
                if (Ancestor == null)
                    return Name;
                return Ancestor.FullName + ":" + Name;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public abstract class MetadataContainer : MetadataBase
    {
        public abstract MetadataItem Sub(string name);
        public abstract MetadataItem Sub(int index);

        public abstract int Count { get; }

        public override string FullName
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Starts above this container and stops at a METADATASYSTEM or at the topmost
                // node, prepending each item's name with a colon.
                for (MetadataBase mb = this.Ancestor; mb.Ancestor != null & !(mb is METADATASYSTEM); mb = mb.Ancestor)
                    if (mb is MetadataItem)
                        sb.Insert(0, mb.Name).Insert(0, ":");
                if (sb.Length > 0)
                    sb.Remove(0, 1);
                // For example, path "R:C" and Name "Table" give "TableList R:C".
                sb.Insert(0, "List ").Insert(0, this.Name);
                return sb.ToString();
            }
        }
    }

    public abstract class MetadataItem : MetadataBase
    {
        public abstract IEnumerable<string> ContentsNames { get; }
        public abstract object ContentsValue(string name);

        public override string FullName
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Includes this item but stops before the topmost node, so the root's name never
                // appears.
                for (MetadataBase mb = this; mb.Ancestor != null; mb = mb.Ancestor)
                    if (mb is MetadataItem)
                        sb.Insert(0, mb.Name).Insert(0, ":");
                if (sb.Length > 0)
                    sb.Remove(0, 1);
                // For example, a Field named F under items R and C gives "Field R:C:F".
                sb.Insert(0, " ").Insert(0, this.GetType().Name);
                return sb.ToString();
            }
        }
    }
}
