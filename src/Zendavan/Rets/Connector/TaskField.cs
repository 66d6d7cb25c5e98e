/*
 * Keeps a serializable snapshot of a metadata Field: its five names, its criteria type and a hash
 * of its lookup values. A saved task can then be matched against metadata fetched later. Assigning
 * Field refreshes the snapshot. The live Field and the name option are not serialized, so after
 * deserialization Field stays null until FindField or a SetMetadata overload rebinds it. FindField
 * tolerates renames, MdChanges describes what differs, and both SetMetadata overloads rebind only
 * when every compared attribute still agrees.
 */
using Zendavan.Rets.Metadata;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Only the fields not marked NonSerialized are persisted: the name strings, the criteria type
	/// and the lookup hash.
	/// </summary>
	[Serializable]
    public class TaskField
    {
        /// <summary>
        /// The live metadata object is not persisted, so after a load it is null until a
        /// SetMetadata overload assigns it.
        /// </summary>
        [NonSerialized]
        private Field field;

        /// <summary>
        /// Not persisted, so after a load it holds the enum's default value until it is set again.
        /// </summary>
        [NonSerialized]
        private FieldNameOption nameOption;

        private string systemName;

        private string longName;

        private string shortName;

        private string dbName;

        private string standardName;

        private CriteriaType type;

        /// <summary>
        /// Base64 MD5 of the sorted, tab-joined lookup values, or null when the field has no lookup
        /// list; it lets a lookup change be detected without storing the values.
        /// </summary>
        private string lookupHash;

        /// <summary>
        /// The <see cref="Field"/> reference that this Task step deals with.
        /// </summary>
        public Field Field
        {
            get { return field; }
            set
            {
                field = value;
                // Assigning null keeps the previous snapshot values; only a non-null Field
                // overwrites them.
                if (field != null)
                {
                    systemName = field.SystemName;
                    longName = field.LongName;
                    shortName = field.ShortName;
                    dbName = field.DBName;
                    standardName = field.StandardName;
                    type = Criterion.CriterionType(field);
                    lookupHash = FieldLookupHash(field);
                }
            }
        }

        public FieldNameOption NameOption
        {
            get { return nameOption; }
            set { nameOption = value; }
        }

        public string SystemName
        {
            get { return systemName; }
        }

        public string LongName
        {
            get { return longName; }
        }

        public string ShortName
        {
            get { return shortName; }
        }

        public string DbName
        {
            get { return dbName; }
        }

        public string StandardName
        {
            get { return standardName; }
        }

        public CriteriaType CriteriaType
        {
            get { return type; }
        }

        public string LookupHash
        {
            get { return lookupHash; }
        }

        public static string FieldLookupHash(Field field)
        {
            if(field == null)
            {
                return null;
            }
            // The lookup is resolved on the field's grandparent (the parent of its class) by the
            // field's LookupName.
            Lookup lk = field.Parent.Parent.Lookup(field.LookupName);
            if (lk != null && lk.LookupTypeList != null)
            {
                string[] lvs = new string[lk.LookupTypeList.Count];
                int lvx = 0;
                foreach (LookupType lv in lk.LookupTypeList)
                {
                    lvs[lvx++] = lv.Value;
                }
                // Sorting makes the hash independent of the order the server lists values in; for
                // example, values B, A and A, B both hash the string "A\tB". An empty list still
                // yields a hash, not null.
                Array.Sort(lvs);
                MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider();
                return Convert.ToBase64String(csp.ComputeHash(Encoding.ASCII.GetBytes(string.Join("\t", lvs))));
            }
            return null;
        }
        public TaskField(Field field)
        {
            Field = field;
        }

        /// <summary>
        /// Find the field based on our member data. System name is the primary key, but names may also be
        /// used to find the [hopefully] corresponding field.
        /// </summary>
        /// <param name="cls"></param>
        /// <returns></returns>
        public Field FindField(Class cls, FieldNameOption selectedName)
        {
            if (cls == null)
            {
                return null;
            }
            if (cls.FieldList == null)
            {
                return null;
            }
            // An exact system-name hit wins outright, before any name comparison is done.
            Field f = cls.Field(systemName);
            if (f != null)
                return f;
            Field cf = null;
            Field ef = null;
            Field asf = null;
            int nameCounter = 0;
            int caseInsensitiveCounter = 0;
            // A count of -1 turns off standard-name matching when this snapshot has none, so
            // fields lacking a standard name are not all counted as matches.
            int standardNameCounter = string.IsNullOrEmpty(StandardName) ? -1 : 0;
            string name = Name(selectedName);
            foreach (Field i in cls.FieldList)
            {
                // Each candidate is wrapped in a TaskField only so that Name(selectedName) can be
                // reused on it.
                TaskField fd = new TaskField(i);
                if (string.Compare(fd.Name(selectedName), name) == 0)
                {
                    // The post-increment records the first match and merely counts later ones, so
                    // a duplicate is detected without losing the candidate.
                    if (nameCounter++ == 0)
                    {
                        cf = i;
                    }
                }
                if (string.Compare(fd.Name(selectedName), name, true) == 0)
                {
                    if (caseInsensitiveCounter++ == 0)
                    {
                        ef = i;
                    }
                }
                if (standardNameCounter >= 0 && string.Compare(i.StandardName, StandardName, true) == 0)
                {
                    if (standardNameCounter++ == 0)
                    {
                        asf = i;
                    }
                }
            }
            // A kind of match is accepted only if it was unique, tried in this order:
            // case-sensitive name, case-insensitive name, standard name. For example, if two
            // fields share the long name exactly, the result is null even if one also matches
            // case-insensitively elsewhere.
            if (nameCounter == 1)
                return cf;
            if (caseInsensitiveCounter == 1)
                return ef;
            if (standardNameCounter == 1)
                return asf;
            return null;
        }

        /// <summary>
        /// Log the differences between a Field read from the RETS MetaData vs this definition, indicating what aspects have changed.
        /// </summary>
        /// <param name="prospect">A field retrieved by a get field list task, but corresponding to this step's metadata field</param>
        /// <param name="step">The step being executed, which indicates how narrow to be about which attributes of the field are actually
        /// used.</param>
        /// <returns></returns>
        public string MdChanges(Field prospect, TaskStep step)
        {
            Class cls = prospect.Parent;
            StringBuilder sb = new StringBuilder();
            // Names are reported only if the step uses that name option. Short and DB names are
            // skipped while the snapshot value is null, since those are filled in later. In the
            // format, {1} is the old snapshot value and {0} the server's, e.g. "Long name changed
            // from X to Y."
            if (prospect.LongName != LongName && step.Uses(FieldNameOption.Long))
            {
                sb.AppendFormat("Long name changed from {1} to {0}. ", prospect.LongName, LongName);
            }
            if (prospect.ShortName != ShortName && ShortName != null && step.Uses(FieldNameOption.Short))
            {
                sb.AppendFormat("Short name changed from {1} to {0}. ", prospect.ShortName, ShortName);
            }
            if (prospect.DBName != DbName && DbName != null && step.Uses(FieldNameOption.Db))
            {
                sb.AppendFormat("DB name changed from {1} to {0}. ", prospect.DBName, DbName);
            }
            if (prospect.StandardName != StandardName && step.Uses(FieldNameOption.Standard))
            {
                sb.AppendFormat("Standard name changed from {1} to {0}. ", prospect.StandardName, StandardName);
            }
            // Criteria type and lookup values are checked regardless of which names the step uses.
            if (Criterion.CriterionType(prospect) != type)
            {
                sb.AppendFormat("Data type changed from {1} to {0}. ", prospect.DataType, type);
            }
            if (FieldLookupHash(prospect) != lookupHash)
            {
                sb.Append("List of available lookup values has changed. ");
            }
            // Returns null rather than an empty string when nothing differs, so callers can test
            // for null.
            if (sb.Length == 0)
            {
                return null;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebinds to the field with the same system name only if long name, standard name,
        /// criteria type and lookup hash all match. Short and DB names must also match unless the
        /// snapshot has none, in which case the server's values are adopted. Returns false and
        /// leaves everything unchanged otherwise.
        /// </summary>
        public bool SetMetadata(Class cls)
        {
            if (cls == null)
            {
                return false;
            }
            if (cls.FieldList == null)
            {
                return false;
            }
            Field f = cls.Field(systemName);
            if (f != null && f.LongName == LongName)
            {
                if (f.ShortName == ShortName || ShortName == null)
                {
                    if (f.DBName == DbName || DbName == null)
                    {
                        if (f.StandardName == StandardName && Criterion.CriterionType(f) == type && FieldLookupHash(f) == lookupHash)
                        {
                            // Assigned to the backing field, not the property, so the snapshot is
                            // not overwritten; only null short and DB names are filled in below.
                            field = f;
                            if (ShortName == null)
                                shortName = f.ShortName;
                            if (DbName == null)
                                dbName = f.DBName;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool SetMetadata(Criterion crit, Class cls, MetadataProblemsSolver mps)
        {
            if (cls == null)
            {
                return false;
            }
            if (cls.FieldList == null)
            {
                return false;
            }
            Field f = cls.Field(systemName);
            // After the fallback, the check below still requires the snapshot's system name, long
            // name and other attributes to agree before anything is bound.
            if (f == null)   // system name match takes priority, but if not found, we can use matching long name.
            {
                foreach (Field i in cls.FieldList)
                {
                    if (i.LongName == LongName)
                    {
                        f = i;
                        break;
                    }
                }
            }
            if (f != null && f.SystemName == systemName && f.LongName == LongName)
            {
                if (f.ShortName == ShortName || ShortName == null)
                {
                    if (f.DBName == DbName || DbName == null)
                    {
                        // Unlike the other overload, this one also requires the field to be
                        // searchable, because it binds a field for use in a criterion.
                        if (f.StandardName == StandardName && Criterion.CriterionType(f) == type && FieldLookupHash(f) == lookupHash && f.IsSearchable)
                        {
                            // A null criterion rejects an otherwise valid match, before any
                            // snapshot value or binding is changed.
                            if (crit == null)
                            {
                                return false;
                            }
                            // TaskField.ShortName is null if it didn't have one when task was created. In which
                            // case we want to update the TaskField object with what the server says.
                            if (crit.SetDirty(ShortName == null))
                            {
                                shortName = f.ShortName;
                            }
                            // The same pattern as for the short name: the server's DB name is
                            // adopted when SetDirty, given whether the snapshot lacks one, returns
                            // true.
                            if (crit.SetDirty(DbName == null))
                            {
                                dbName = f.DBName;
                            }
                            field = f;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override string ToString()
        {
            // Shows the name chosen by nameOption. If that is empty, it falls back in parentheses
            // to the short name, then the long name, then the system name; for example, Db
            // selected with no DB name and short name "LP" gives "(LP)".
            string title = Name(nameOption);
            if (string.IsNullOrEmpty(title))
            {
                title = "(" + (!string.IsNullOrEmpty(ShortName) ? ShortName : !string.IsNullOrEmpty(LongName) ? LongName : SystemName) + ")";
            }
            return title;
        }

        /// <summary>
        /// Any option not listed falls back to the system name; the result is null whenever the
        /// snapshot lacks that name.
        /// </summary>
        public string Name(FieldNameOption type)
        {
            switch (type)
            {
                case FieldNameOption.System:
                    return SystemName;
                case FieldNameOption.Standard:
                    return StandardName;
                case FieldNameOption.Long:
                    return LongName;
                case FieldNameOption.Short:
                    return ShortName;
                case FieldNameOption.Db:
                    return DbName;
                default:
                    return SystemName;
            }
        }

        /// <summary>
        /// Null counts as blank. When blank is not allowed, only the system name is used as the
        /// parenthesised fallback, e.g. "(ListPrice)", unlike ToString's short-then-long
        /// preference.
        /// </summary>
        public string Name(FieldNameOption type, bool allowBlank)
        {
            string name = Name(type) ?? "";
            if (name.Length == 0 && !allowBlank)
            {
                name = "(" + SystemName + ")";
            }
            return name;
        }

        /// <summary>
        /// Two instances bound to the same live Field are equal at once. Otherwise all seven
        /// snapshot values must match. The name option never takes part.
        /// </summary>
        public override bool Equals(object obj)
        {
            TaskField tf = obj as TaskField;
            if (tf == null)
            {
                return false;
            }
            if (this.field != null && this.field == tf.field)
            {
                return true;
            }
            if (tf.systemName != this.systemName)
            {
                return false;
            }
            if (tf.shortName != this.shortName)
            {
                return false;
            }
            if (tf.longName != this.longName)
            {
                return false;
            }
            if (tf.standardName != this.standardName)
            {
                return false;
            }
            if (tf.dbName != this.dbName)
            {
                return false;
            }
            if (tf.type != this.type)
            {
                return false;
            }
            if (tf.lookupHash != this.lookupHash)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Hashes the bound Field when there is one, otherwise falls back to the object's own
        /// identity hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (field != null)
            {
                return field.GetHashCode();
            }
            return base.GetHashCode();
        }

    }
}
