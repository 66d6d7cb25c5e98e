/*
 * Compares several RETS metadata trees side by side and reports where they differ. The public
 * constructor takes one metadata object per input plus display names. The private constructor
 * recurses, building a child MdDiff for each named sub-metadata, and each child is fully built
 * before its parent compares its own inputs, so the child SameAs results are ready when the parent
 * needs them. Each input gets an MdDiffElement whose SameAs is the index of the earliest input
 * equal to it. CollectChanges then walks the tree from the root and turns differing properties,
 * item counts and missing items into rows of a DataTable with one column per input.
 */
using System;
using System.Collections.Generic;
using Zendavan.Rets.Metadata;
using System.Data;

namespace Zendavan.Rets.Client
{
    public class MdDiff
    {
        /// <summary>
        /// The top of the diff tree; the root points to itself, and every child shares it so Name
        /// can read the root's names.
        /// </summary>
        MdDiff root;
        MetadataBase md;
        /// <summary>
        /// One entry per input, in input order; every node in a tree has the same number of
        /// entries, since children are built from arrays of length pars.Length.
        /// </summary>
        MdDiffElement[] elements;
        /// <summary>
        /// Child diffs keyed by property name or item name; stays null when every input is null.
        /// </summary>
        Dictionary<string, MdDiff> subs;

        /// <summary>
        /// Display names per input, set only on the root; children read them through Name.
        /// </summary>
        string[] names;

        public MdDiff Root
        {
            get { return root; }
        }

        public MetadataBase Md
        {
            get { return md; }
        }

        public MdDiffElement this[int index]
        {
            get { return elements[index]; }
        }

        public Dictionary<string, MdDiff> Subs
        {
            get { return subs; }
        }

        /// <summary>
        /// Reads from the root so it works on any node of the tree; i is an input position, the
        /// same index the indexer takes.
        /// </summary>
        public string Name(int i)
        {
            return root.names[i];
        }

        public Type MdType
        {
            get { return md.GetType(); }
        }

        public int Count
        {
            get
            {
                return elements.Length;
            }
        }


        /// <summary>
        /// names should line up with pars by index, since CollectChanges uses Name(i) as the header
        /// of input i's column.
        /// </summary>
        public MdDiff(MetadataBase[] pars, string[] names) : this(null, pars)
        {
            this.names = names;
        }

        /// <summary>
        /// Builds one node: root is null only for the top call, and pars holds the matching
        /// metadata from each input, with null where an input lacks it.
        /// </summary>
        private MdDiff(MdDiff root, params MetadataBase[] pars)
        {
            this.root = root;
            if (root == null)
                this.root = this;

            elements = new MdDiffElement[pars.Length];

            //load elements and check types
            //after this, md will be defined
            if (Count < 1) throw new System.ArgumentException("Cannot diff less than 1 metadatas", "pars");
            int first;
            int second;
            // A null input records the index of the first null input, so nulls start out matching
            // each other; the final loop below overwrites every SameAs anyway.
            int firstNullIndex = -1;
            for (first = 0; first < pars.Length; first++)
            {
                if (pars[first] == null)
                {
                    if (firstNullIndex < 0)
                        firstNullIndex = first;
                    elements[first] = new MdDiffElement(null, firstNullIndex);
                    continue;
                }

                elements[first] = new MdDiffElement(pars[first], first);

                // The first non-null input fixes md and the type every other non-null input must
                // have; subs being null doubles as the flag that no non-null input has been seen
                // yet, and if all inputs are null md stays null and no children are built.
                if (subs == null)
                {
                    subs = new Dictionary<string, MdDiff>();
                    md = pars[first];
                }
                else
                {
                    if(!pars[first].GetType().Equals(MdType))
                        throw new System.ArgumentException("All metadata must be of the same type", "pars");
                }
            }

            //the map of sub metadatas
            if (md is MetadataItem) //basic items
            {
                // Only the property names of the first non-null item are scanned; a child is made
                // for a name when any input holds a MetadataBase there, taking each input's value
                // for that name, or null where the input is null or the value is not metadata.
                foreach (string name in (md as MetadataItem).ContentsNames)
                {
                    if (!subs.ContainsKey(name))
                        for (first = 0; first < pars.Length; first++)
                        {
                            MetadataItem cmd = pars[first] as MetadataItem;
                            if (cmd != null && cmd.ContentsValue(name) is MetadataBase)
                            {
                                MetadataBase[] m = new MetadataBase[Count];
                                for (int i = 0; i < Count; i++)
                                {
                                    if (pars[i] == null)
                                        m[i] = null;
                                    else
                                        m[i] = (pars[i] as MetadataItem).ContentsValue(name) as MetadataBase;
                                }
                                subs.Add(name, new MdDiff(this.root, m));
                                break;
                            }
                        }
                }
            }
            else if (md is MetadataContainer) //container
            {
                // Children come from the union of item names across all inputs, so an item present
                // in only some inputs still gets a child diff; the ContainsKey check stops a name
                // from being added twice.
                for (first = 0; first < Count; first++)
                {
                    if (pars[first] == null)
                        continue;
                    foreach (MetadataItem met in (pars[first] as MetadataContainer).MetadataContents)
                    {
                        if (!subs.ContainsKey(met.Name))
                        {
                            MetadataBase[] m = new MetadataBase[pars.Length];
                            for (int i = 0; i < pars.Length; i++)
                            {
                                if (pars[i] == null)
                                    m[i] = null;
                                else
                                    m[i] = (pars[i] as MetadataContainer).Sub(met.Name);
                            }
                            subs.Add(met.Name, new MdDiff(this.root, m));
                        }
                    }
                }
            }

            // Input i points to the lowest earlier index j whose shallow comparison matches and
            // whose children all have equal SameAs at j and i; if none match, the inner loop runs
            // out with second == first and i points to itself. Example: inputs A, B, C where only
            // C equals A give SameAs 0, 1, 0.
            for (first = 0; first < Count; first++)
            {
                for (second = 0; second < first; second++)
                {
                    bool same = Equal(pars[second], pars[first], true);
                    if (same && subs != null)
                    {   //deep search only at this level, the subs will take care of their subs
                        foreach (MdDiff sub in subs.Values)
                        {
                            // Children's SameAs values are compared instead of comparing whole
                            // subtrees again; this works because every child was built, with its
                            // SameAs set, earlier in this constructor.
                            if (sub[first].SameAs != sub[second].SameAs)
                            {
                                same = false;
                                break;
                            }
                        }
                        if (same) break;
                    }
                }
                elements[first].SameAs = second;
            }

        }

        /// <summary>
        /// Compares one level only. For items, every property value that is not itself metadata
        /// must match, and metadata-valued properties are left to the child diffs. Containers
        /// always match here because their items are compared through the children.
        /// </summary>
        static bool Equal(Object md1, Object md2, bool ignoreVersionsAndDates)
        {
            if (md1 == null && md2 == null)
                return true;
            else if (md1 == null || md2 == null)
                return false;

            if (md1.GetType() != md2.GetType())
                return false;

            if (md1 is MetadataItem)
            {
                MetadataItem m1 = md1 as MetadataItem;
                MetadataItem m2 = md2 as MetadataItem;

                // Only m1's property names are walked; both objects have the same type by this
                // point.
                foreach (string name in m1.ContentsNames)
                {
                    // With the flag set, properties whose names end in Date or Version are
                    // skipped, so timestamps and version stamps alone never make two inputs
                    // differ.
                    if ((name.EndsWith("Date") & ignoreVersionsAndDates) ||
                        (name.EndsWith("Version") & ignoreVersionsAndDates))
                        continue;

                    object c1 = m1.ContentsValue(name);
                    object c2 = m2.ContentsValue(name);

                    if (c1 == null && c2 == null)
                        continue;
                    if (c1 == null || c2 == null)
                        return false;

                    if (c1.GetType() != c2.GetType())
                        return false;

                    if (!(c1 is MetadataBase))
                        if (!c1.Equals(c2))
                            return false;
                }
                return true;
            }

            if (md1 is MetadataContainer)
            {
                return true;
            }

            return md1.Equals(md2);
        }


        /// <summary>
        /// Builds the report table with three fixed columns (Type, Position, Property) followed by
        /// one column per input, headed by its name or by "(error i)" when that input is null, then
        /// fills it by walking the tree from this node.
        /// </summary>
        public DataTable CollectChanges()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("Type");
            ret.Columns.Add("Position");
            ret.Columns.Add("Property");

            for (int i = 0; i < elements.Length; i++)
                if (elements[i].Md == null)
                    ret.Columns.Add(String.Format("(error {0})", i));
                else
                    ret.Columns.Add(String.Format("{0}", this.Name(i)));

            this.CollectChanges(ret);

            return ret;
        }

        /// <summary>
        /// Adds rows for this node and, where needed, its children; value cells start at column 3,
        /// matching the headers made by the public overload.
        /// </summary>
        void CollectChanges(DataTable table)
        {
            if (this.Md is MetadataItem)
            {
                MetadataItem md = this.Md as MetadataItem;
                int pos = -1;
                bool same = true;
                bool anyNull = false;
                // pos takes the SameAs of the first non-null input; same stays true only if every
                // non-null input has that SameAs, which by the constructor's rule means they all
                // match, children included.
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i] == null)
                        anyNull = true;
                    else if (elements[i].Md == null)
                        anyNull = true;
                    else if (pos == -1)
                        pos = elements[i].SameAs;
                    else if (pos != elements[i].SameAs)
                        same = false;
                }
                if (same)
                {
                    // All present inputs are identical, so the only difference is that the item is
                    // missing from some inputs: one row lists the item's name under each input
                    // that has it and blanks elsewhere. When nothing is missing no row is added
                    // and the children are not visited.
                    if (anyNull)
                    {
                        DataRow row = table.NewRow();

                        row[0] = this.Md.GetType().Name;
                        // Position drops the first two ':'-separated parts of FullName; for
                        // example "A:B:C:D" splits into four parts and the substring starts after
                        // "A:B:" (1 + 1 + 2 characters), giving "C:D". Names with two parts or
                        // fewer get an empty position.
                        string[] parts = this.Md.FullName.Split(':');
                        if(parts.Length > 2)                        
                            row[1] = this.Md.FullName.Substring(parts[0].Length + parts[1].Length + 2);
                        else row[1] = "";
                        row[2] = "";

                        for (int i = 0; i < elements.Length; i++)
                        {
                            if (elements[i] == null) row[3 + i] = "";
                            else if (elements[i].Md == null) row[3 + i] = "";
                            else row[3 + i] = elements[i].Md.Name;
                        }

                        table.Rows.Add(row);

                    }
                }
                else
                {
                    // The inputs differ somewhere, so each property is compared on its own,
                    // skipping Date and Version names just as the constructor's comparison does.
                    foreach (string name in md.ContentsNames)
                    {
                        if (name.EndsWith("Date") || name.EndsWith("Version"))
                            continue;

                        DataRow row = table.NewRow();

                        row[0] = md.GetType().Name;
                        string[] parts = md.FullName.Split(':');
                        if (parts.Length > 2)
                            row[1] = md.FullName.Substring(parts[0].Length + parts[1].Length + 2);
                        else row[1] = "";
                        row[2] = name;

                        string first = null;
                        same = true;
                        // A null value or null input leaves an empty cell and takes no part in the
                        // comparison, so a row is added only when two present values render to
                        // different strings.
                        for (int i = 0; i < elements.Length; i++)
                        {
                            String str = "";
                            if (elements[i] != null)
                                if (elements[i].Md is MetadataItem)
                                {
                                    if ((elements[i].Md as MetadataItem).ContentsValue(name) != null)
                                    {
                                        str = (elements[i].Md as MetadataItem).ContentsValue(name).ToString();

                                        if (first == null)
                                            first = str;
                                        else if (str != first)
                                            same = false;
                                    }
                                }
                            row[3 + i] = str;
                        }
                        if (!same)
                            table.Rows.Add(row);
                    }

                    // Children are visited whenever this item differs, even if the difference lies
                    // only below it.
                    foreach (MdDiff sub in this.Subs.Values)
                        sub.CollectChanges(table);
                }
            }
            else if (this.Md is MetadataContainer)
            {
                // A container reports its item count per input as one row, positioned by its
                // ancestor's FullName.
                DataRow row = table.NewRow();

                row[0] = this.Md.Name + " List";
                string[] parts = this.Md.Ancestor.FullName.Split(':');
                if (parts.Length > 2)
                    row[1] = this.Md.Ancestor.FullName.Substring(parts[0].Length + parts[1].Length + 2);
                else row[1] = "";

                row[2] = "# items";

                string first = null;
                bool same = true;
                bool someChildDif = false;
                int pos = -1;
                // Unlike the item branch, empty cells for null inputs count in the comparison
                // here, so a container missing from one input also makes the row differ.
                for (int i = 0; i < elements.Length; i++)
                {
                    String str = "";
                    if (elements[i] != null)
                    {
                        if (elements[i].Md != null)
                        {
                            str = (elements[i].Md as MetadataContainer).Count.ToString();

                            // someChildDif is set when the non-null inputs do not all share one
                            // SameAs; only then are the children walked.
                            if (pos == -1)
                                pos = elements[i].SameAs;
                            else if (pos != elements[i].SameAs)
                                someChildDif = true;
                        }
                    }
                    row[3 + i] = str;

                    if (first == null)
                        first = str;
                    else if (str != first)
                        same = false;
                }

                if (!same)
                    table.Rows.Add(row);

                if (someChildDif)
                {
                    foreach (MdDiff sub in this.Subs.Values)
                        sub.CollectChanges(table);
                }
            }
        }
    }
}
