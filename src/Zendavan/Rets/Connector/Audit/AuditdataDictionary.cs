/*
 * Keeps audit values keyed by column type T, storing only those the current user audits. The
 * constructor maps T to a numeric category, and each Set call passes that category and the key's
 * integer value to AppUser.Current.IsAuditing before storing. Serializing and deserializing hand
 * the whole dictionary to an AuditDataSerializer.
 */
namespace Zendavan.Rets.Connector.Audit {
	using System.Collections.Generic;
    using Zendavan.Rets.UserAuth;
    using System;

	/// <summary>
	/// The Base data to which any Audit Data message must be derived from
	/// </summary>

    public class AuditdataDictionary<T> : Dictionary<T, string> where T : IConvertible{

        /// <summary>
        /// 0 to 3 for the four known column types, -1 for any other type.
        /// </summary>
        private int category;

        protected AuditdataDictionary()
        {
            SetCategory(typeof(T));
        }

        protected AuditdataDictionary(params Column<T>[] columns)
            : this()
        {
            // Entries go through Set, so columns the user does not audit are dropped.
            foreach (Column<T> c in columns) Set(c);
        }

        protected void Deserialize(AuditDataSerializer s)
        {
            s.DeserializeDict<T>(this);
        }

        #region "Serialize"
        public virtual void Serialize(AuditDataSerializer s)
        {
            s.SerializeDict<T>(this);
        }
        #endregion

        private void SetCategory(Type type)
        {
            if (type == null) this.category = -1;
            else if (type.Equals(typeof(StatusColumn)))  this.category = 0;
            else if (type.Equals(typeof(UserColumn)))    this.category = 1;
            else if (type.Equals(typeof(TaskColumn)))    this.category = 2;
            else if (type.Equals(typeof(SearchColumn))) this.category = 3;
            else this.category = -1;
        }

        public void Set(Column<T> c)
        {
            // The key is converted to int for the check; the indexer assignment overwrites a
            // duplicate key instead of throwing.
            if (AppUser.Current.IsAuditing(this.category, (int)Convert.ChangeType(c.Key, typeof(int))))
                base[c.Key] = c.Value;
        }

        public int Category
        {
            get { return category; }
        }
        
    }
}
