/*
 * Holds one input's metadata, null when that input lacked it, together with the index of the
 * earliest input it matches, which MdDiff sets after comparing.
 */
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Client
{
    public class MdDiffElement
    {
        protected MetadataBase md;
        protected int sameAs;

        public MdDiffElement(MetadataBase md, int sameAs)
        {
            this.md = md;
            this.sameAs = sameAs;
        }

        public int SameAs
        {
            get { return sameAs; }
            internal set { sameAs = value; }
        }

        public MetadataBase Md
        {
            get { return md; }
        }
    }
}
