/*
 * Models search conditions as a tree of Criterion nodes. A leaf holds a field, an operation code
 * and string values, and a combined node holds children joined by AND, OR or NOT_OR. DMQL2 walks
 * the tree recursively to build the query text, quoting tokens through TokenList and
 * QuoteIfNeeded. Dirty state travels up through parent links to the root's TaskStep, and
 * ResetDirty clears it downward. critType is not serialized, so a tree restored from settings
 * needs SetMetadata before its types are right. Operations maps each Code to a display name by its
 * ordinal position.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{

	[Serializable]
	public class Criterion
	{
		[NonSerialized] // Not to store in settings
		private bool isDirty = false;

		private TaskField field;

		private TaskStep step;

		private Operations.Code oper;

		private string[] critValue;

		private List<Criterion> subs;

		private string name = "";

		/// <summary>
		/// Set by Add and Replace and cleared by Remove; SetDirty follows this link up to the root.
		/// </summary>
		private Criterion parent;

		/// <summary>
		/// After deserialization this holds the enum's default value until SetMetadata recomputes
		/// it, which is why DMQL2 also tests for zero.
		/// </summary>
		[NonSerialized]
		private CriteriaType critType;		// calculated field derived from field data type

		/// <summary>
		/// Marks the new criterion dirty without raising any event. It leaves subs null, so only
		/// the combined constructor produces a node that Add can extend.
		/// </summary>
		public Criterion(TaskField field, Operations.Code oper, CriteriaType type, String[] value, TaskStep step)
		{
			this.isDirty = true;
			this.step = step;
			this.field = field;
			this.critType = type;

			this.oper = oper;
			this.critValue = value;
		}

		/// <summary>
		/// Derives the criteria type from the metadata field through CriterionType.
		/// </summary>
		public Criterion(TaskField field, Operations.Code oper, String[] value, TaskStep step)
			: this(field, oper, CriterionType(field.Field), value, step)
		{
		}

		public Criterion(Field field, Operations.Code oper, String[] value, TaskStep step)
			: this(new TaskField(field), oper, value, step)
		{
		}

		public Criterion(Class cls, string field, Operations.Code oper, String[] value, TaskStep step)
			: this(cls.Field(field), oper, value, step)
		{
		}

		/// <summary>
		/// Starts a fresh criterion with the first operation listed for the field's type and a
		/// single empty value.
		/// </summary>
		public Criterion(Field field, TaskStep step)
			: this(field, AvailableOperations(CriterionType(field))[0], new string[] { "" }, step)
		{
		}

		/// <summary>
		/// The field is null and the value array is empty. Each child goes through Add so its
		/// parent link is set; isDirty is already true here, so these Add calls raise no event.
		/// </summary>
		public Criterion(Operations.Code oper, TaskStep step, params Criterion[] subs)
			: this((TaskField)null, oper, CriteriaType.Combined, new String[0], step)
		{
			this.subs = new List<Criterion>();
			foreach (Criterion c in subs)
				Add(c);
		}

		/// <summary>
		/// Copies references: the field, step, value array and child objects are shared with the
		/// source, and only the list itself is new. The children keep their parent link to the
		/// source, the copy's parent is null, and the copy starts not dirty.
		/// </summary>
		public Criterion(Criterion that)
		{
			this.field = that.field;
			this.step = that.step;
			this.oper = that.oper;
			this.critValue = that.critValue;
			this.name = that.name;
			this.critType = that.critType;

			if (that.subs != null)
				this.subs = new List<Criterion>(that.subs);
		}

		public bool IsDirty
		{
			// True if this node or any descendant is dirty, checked recursively.
			get
			{
				if (subs != null)
					foreach (Criterion sub in subs)
						if (sub.IsDirty)
							return true;
				return isDirty;
			}
		}

		/// <summary>
		/// Acts only on the transition from clean to dirty and then forwards up the parent chain.
		/// Only the root raises the step event, and a parent that is already dirty stops the
		/// propagation.
		/// </summary>
		public void SetDirty()
		{
			if (!isDirty)
			{
				isDirty = true;

				if (parent != null)
					parent.SetDirty();
				else
					RaiseDirtyFlagEvent();
			}
		}

		/// <summary>
		/// Returns the condition so setters can write "if (SetDirty(changed)) assign". The flag is
		/// set before the new value is stored.
		/// </summary>
		public bool SetDirty(bool condition)
		{
			if (condition)
				SetDirty();
			return condition;
		}

		/// <summary>
		/// Clears the whole subtree. Every node raises its own step event, so a tree of three nodes
		/// calls RaiseDirtyFlagEvent three times.
		/// </summary>
		public void ResetDirty()
		{
			isDirty = false;

			if (subs != null)
				foreach (Criterion sub in subs)
					sub.ResetDirty();

			RaiseDirtyFlagEvent();
		}

		internal void RaiseDirtyFlagEvent()
		{
			if (step != null)
				step.RaiseDirtyFlagEvent();
		}

		public CriteriaType Type
		{
			get { return critType; }
		}

		public Field Field
		{
			get { return field != null ? field.Field : null; }
		}

		public string FieldName(FieldNameOption type)
		{
            return field != null ? field.Name(type, false) : null;
		}

		public TaskField TaskField
		{
			get { return field; }
		}

		public IEnumerable<Criterion> Subs
		{
			get
			{
				if (subs != null)
					foreach (var sub in subs)
						yield return sub;
			}
		}

		public int SubsCount
		{
			get { return subs != null ? subs.Count : 0; }
		}

		public Criterion Parent
		{
			get { return parent; }
		}

		public TaskStep Step
		{
			get { return step; }
		}

		public Operations.Code Operation
		{
			get { return oper; }
			set
			{
				if (SetDirty(value != oper))
					this.oper = value;
			}
		}

		public String[] Value
		{
			get { return critValue; }
			// Compares array references. A new array with the same contents still marks the node
			// dirty, while changing elements in place does not.
			set
			{
				if (SetDirty(value != critValue))
					critValue = value;
			}
		}

		public String Name
		{
			get
			{
				// With no explicit name, the text is built from field, operation and values
				// separated by tabs. Text longer than 100 characters is cut to 98 characters plus
				// "...", giving 101.
				if (name.Length == 0)
				{
					string name = string.Format("{0} \t{1} \t{2}", field, oper, ValueString());
					return name.Length <= 100 ? name : name.Substring(0, 98) + "...";
				}
				else
					return name;
			}
			set
			{
				// Storing null as "" makes clearing the name fall back to the generated text.
				if (value == null) value = "";
				if (SetDirty(name != value))
					name = value;
			}
		}

		/// <summary>
		/// Needs a non-null subs list, so it works only on combined nodes. Returns this to allow
		/// chained calls.
		/// </summary>
		public Criterion Add(Criterion sub)
		{
			subs.Add(sub);
			sub.parent = this;
			SetDirty();
			return this;
		}

		/// <summary>
		/// Passing the same object for both arguments counts as success without any change.
		/// Otherwise the new child takes the old one's index.
		/// </summary>
		public bool Replace(Criterion oldCrit, Criterion newCrit)
		{
			if (oldCrit == newCrit)
				return true;

			if (subs == null)
				return false;

			int i = subs.IndexOf(oldCrit);
			if (i >= 0)
			{
				subs.RemoveAt(i);
				subs.Insert(i, newCrit);
				oldCrit.parent = null;
				newCrit.parent = this;
				SetDirty();
				return true;
			}

			return false;
		}

		public bool Remove(Criterion sub)
		{
			if (!subs.Remove(sub))
				return false;

			sub.parent = null;
			SetDirty();
			return true;
		}

		/// <summary>
		/// Detaches this node from its parent; a root node returns false.
		/// </summary>
		public bool Remove()
		{
			return parent != null && parent.Remove(this);
		}

		/// <summary>
		/// For a combined node, each child's output is prefixed with the separator and the first
		/// separator is then stripped. An AND of (A=1) and (B=2) gives "((A=1),(B=2))", and NOT_OR
		/// of the same children gives "~((A=1)|(B=2))".
		/// </summary>
		public string DMQL2(FieldNameOption fieldNameOption)
		{
			// Combined critTyp must also have more that one sub
			if (critType == CriteriaType.Combined || (critType == 0 && SubsCount > 1))
			{
				StringBuilder dmql = new StringBuilder();
				string sep;

				switch (Operation)
				{
				case Operations.Code.AND:
					sep = ",";
					break;

				case Operations.Code.OR:
					sep = "|";
					break;

				case Operations.Code.NOT_OR:
					sep = "|";
					break;

				default:
					if (critType == CriteriaType.Combined)
						throw new ApplicationException("Incorrect criteria operation: " + Operation + " cannot be in Combined criteria");
					else
						throw new ApplicationException("Incorrect criteria operation: " + Operation + " cannot have sub-criteria");
				}

				foreach (Criterion sub in subs)
					dmql.Append(sep).Append(sub.DMQL2(fieldNameOption));

				// With zero children the builder is empty at this point and Remove throws
				// ArgumentOutOfRangeException.
				dmql.Remove(0, sep.Length);
				dmql.Insert(0, "(").Append(")");

				if (Operation == Operations.Code.NOT_OR)
					dmql.Insert(0, "~");

				return dmql.ToString();
			}

			if (this.field == null)
				throw new ApplicationException("Incorrect criteria type: " + Operation + " is missing a field");

			// Uses the name chosen by the option and falls back to SystemName when that name is
			// empty.
			string field = this.field.Name(fieldNameOption, true);
			if (string.IsNullOrEmpty(field))
				field = this.field.SystemName;

			// Switches on the TaskField's own CriteriaType, not on critType.
			switch (this.field.CriteriaType)
			{

			case CriteriaType.Text:

				switch (Operation)
				{
				case Operations.Code.EQ:
					// A missing or empty first value becomes the .EMPTY. test, so EQ with [""] on
					// field F gives "(F=.EMPTY.)".
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("({0}=.EMPTY.)", field)
						: String.Format("({0}={1})", field, QuoteIfNeeded(Value[0]));

				case Operations.Code.NOT_EQ:
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("~({0}=.EMPTY.)", field)
						: String.Format("~({0}={1})", field, QuoteIfNeeded(Value[0]));

				case Operations.Code.START:
					// START, END and CONTAINS read Value[0] without a length check, so they need
					// at least one element.
					return String.Format("({0}={1}*)", field, QuoteIfNeeded(Value[0]));

				case Operations.Code.END:
					return String.Format("({0}=*{1})", field, QuoteIfNeeded(Value[0]));

				case Operations.Code.CONTAINS:
					return String.Format("({0}=*{1}*)", field, QuoteIfNeeded(Value[0]));

				case Operations.Code.ISANY:
					string[] qvalues = new string[Value.Length];
					for (int i = 0; i < Value.Length; i++)
						qvalues[i] = QuoteIfNeeded(Value[i]);
					// Values ["A", "B C"] on field F give (F=A,"B C").
					return String.Format("({0}={1})", field, String.Join(",", qvalues));

				case Operations.Code.ANY:
					string[] qvalues2 = new string[Value.Length];
					for (int i = 0; i < Value.Length; i++)
						qvalues2[i] = "*" + QuoteIfNeeded(Value[i]) + "*";
					// Each value is wrapped in wildcards, so ["A", "B C"] gives (F=*A*,*"B C"*).
					return String.Format("({0}={1})", field, String.Join(",", qvalues2));

				case Operations.Code.LIKE:
					return String.Format("({0}={1})", field, TokenList(Value));
				}
				break;

			case CriteriaType.Number:

				switch (Operation)
				{
				case Operations.Code.EQ:
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("({0}=.EMPTY.)", field)
						: String.Format("({0}={1})", field, Value[0]);

				case Operations.Code.NOT_EQ:
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("~({0}=.EMPTY.)", field)
						: String.Format("~({0}={1})", field, Value[0]);

				case Operations.Code.LE:
					return String.Format("({0}={1}-)", field, Value[0]);

				case Operations.Code.LT:
					// Less-than is written as less-or-equal and not equal; value 5 gives
					// ((F=5-),~(F=5)).
					return String.Format("(({0}={1}-),~({0}={1}))", field, Value[0]);

				case Operations.Code.GE:
					return String.Format("({0}={1}+)", field, Value[0]);

				case Operations.Code.GT:
					return String.Format("(({0}={1}+),~({0}={1}))", field, Value[0]);

				case Operations.Code.BTW:
					// Needs two values; 1 and 9 give (F=1-9).
					return String.Format("({0}={1}-{2})", field, Value[0], Value[1]);

				case Operations.Code.ISANY:
					// Number values are joined as they are, without quoting.
					return String.Format("({0}={1})", field, String.Join(",", Value));
				}
				break;

			case CriteriaType.Lookup:
			case CriteriaType.LookupMulti:
				switch (Operation)
				{
				case Operations.Code.EQ:
					// Here only an empty array, not an empty string, produces .EMPTY.; [""] passes
					// through TokenList as an empty token.
					return Value.Length == 0
						? String.Format("({0}=.EMPTY.)", field)
						: String.Format("({0}={1})", field, TokenList(Value));

				case Operations.Code.NOT_EQ:
					return Value.Length == 0
						? String.Format("~({0}=.EMPTY.)", field)
						: String.Format("~({0}={1})", field, TokenList(Value));

				case Operations.Code.ANY:
					// ANY, ALL and NONE use the |, * and ~ prefixes in front of the token list.
					return String.Format("({0}=|{1})", field, TokenList(Value));

				case Operations.Code.ALL:
					return String.Format("({0}=*{1})", field, TokenList(Value));

				case Operations.Code.NONE:
					return String.Format("({0}=~{1})", field, TokenList(Value));
				}
				break;

			case CriteriaType.Boolean:
				switch (Operation)
				{
				case Operations.Code.EQ:
					return String.Format("({0}={1})", field, Value[0]);

				case Operations.Code.NOT_EQ:
					return String.Format("~({0}={1})", field, Value[0]);
				}
				break;

			case CriteriaType.DateTime:
			case CriteriaType.Time:
			case CriteriaType.Date:
				switch (Operation)
				{
				// These operations leave the switch and end up returning the empty string.
				case Operations.Code.ISANY:
				case Operations.Code.LIKE:
				case Operations.Code.START:
				case Operations.Code.END:
					break;

				case Operations.Code.EQ:
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("({0}=.EMPTY.)", field)
						: String.Format("({0}={1})", field, Value[0]);

				case Operations.Code.NOT_EQ:
					return Value.Length == 0 || string.IsNullOrEmpty(Value[0])
						? String.Format("~({0}=.EMPTY.)", field)
						: String.Format("~({0}={1})", field, Value[0]);

				case Operations.Code.LE:
					return String.Format("({0}={1}-)", field, Value[0]);

				case Operations.Code.LT:
					return String.Format("(({0}={1}-),~({0}={1}))", field, Value[0]);

				case Operations.Code.GE:
					return String.Format("({0}={1}+)", field, Value[0]);

				case Operations.Code.GT:
					return String.Format("(({0}={1}+),~({0}={1}))", field, Value[0]);

				case Operations.Code.BTW:
					return String.Format("({0}={1}-{2})", field, Value[0], Value[1]);
				}
				break;

			case CriteriaType.Unknown:
				break;
			}

			// Invalid criteria Type
			return "";
		}

		/// <summary>
		/// Joins the quoted tokens with commas; ["A", "B"] gives "A,B" and an empty array gives "".
		/// </summary>
		public static string TokenList(String[] tokens)
		{
			string toks = "";
			if (tokens.Length == 0) return "";
			foreach (String token in tokens)
				toks += "," + QuoteIfNeeded(token);
			return toks.Substring(1);
		}

		/// <summary>
		/// Quotes the token if any character is not a letter, digit or underscore. "N_1" stays as
		/// it is, while "St. Louis" becomes "\"St. Louis\"". An empty string is returned unchanged.
		/// </summary>
		private static string QuoteIfNeeded(string token)
		{
			string check = token;
			for (var i = 0; i < check.Length; i++)
			{
				if (!char.IsLetterOrDigit(check[i]) && check[i] != '_')
				{
					return "\"" + token + "\"";
				}
			}
			return token;
		}

		/// <summary>
		/// Set Metadata when task loaded from Settings
		/// </summary>
		/// <param name="metadata"></param>
		/// <param name="mps"></param>
		/// <returns></returns>
		public bool SetMetadata(Class metadata, MetadataProblemsSolver mps)
		{
			try
			{
				// Subs - combined criteria
				if (subs != null)
				{
					// Visits every child even after a failure, so the solver sees all problems,
					// and then fixes the type as Combined.
					bool ok = true;
					foreach (Criterion c in subs)
						if (!c.SetMetadata(metadata, mps))
							ok = false;
					critType = CriteriaType.Combined;
					return ok;
				}

				if (field == null)
				{
					mps.Error("Unable to recreate criteria, probably due to an old file format.");
					return false;
				}

				// Lookup value
				if (!field.SetMetadata(this, metadata, mps))
					return false;

				// For lookup fields, gathers values not found in the field's lookup table and
				// passes them to the solver as one comma-separated list. Missing A and B reach it
				// as "A,B".
				switch (field.CriteriaType)
				{
				case CriteriaType.Lookup:
				case CriteriaType.LookupMulti:
					// Now check for nonexistent lookup values
					StringBuilder missing = new StringBuilder();
					foreach (String val in critValue)
						if (field.Field.Parent.Parent.Lookup(field.Field.LookupName).LookupType(val) == null)
							missing.Append(",").Append(val);
					if (missing.Length > 0 && !mps.SolveMissingLookupValues(this, missing.ToString().Substring(1)))
						return false;
					break;
				}
				// Recomputes the type that was not restored by deserialization.
				critType = CriterionType(field.Field);
				return true;
			}
			catch (Exception ex)
			{
				// Any exception is handed to the solver and reported as a failure.
				mps.Exception(ex);
				return false;
			}
		}

		public void FinalCheck(MetadataProblemsSolver mps)
		{
			// Recurses through combined nodes only; a leaf does nothing here.
			if (this.critType == CriteriaType.Combined)
				foreach (Criterion sub in subs)
					sub.FinalCheck(mps);
		}

		public static CriteriaType CriterionType(Field field)
		{
			if (field == null) return CriteriaType.Unknown;

			// Interpretation is checked before DataType, both case-insensitively, so an "Int"
			// field with interpretation "Lookup" is treated as Lookup. A null field gives Unknown.
			String interp = field.Interpretation.ToUpper();
			if (interp == "LOOKUP" ||
				interp == "BITSTRING" ||
				interp == "BITMASK"
				)
				return CriteriaType.Lookup;
			if (interp == "LOOKUPMULTI")
				return CriteriaType.LookupMulti;
			else

				switch (field.DataType.ToUpper())
				{
				case "CHARACTER":
					return CriteriaType.Text;

				case "BOOLEAN":
					return CriteriaType.Boolean;

				case "DECIMAL":
				case "INT":
				case "SMALL":
				case "TINY":
				case "LONG":
					return CriteriaType.Number;

				case "DATETIME":
					return CriteriaType.DateTime;

				case "DATE":
					return CriteriaType.Date;

				case "TIME":
					return CriteriaType.Time;
				}

			return CriteriaType.Unknown;
		}

		/// <summary>
		/// Indexed by (int)CriteriaType, so the row order must match the enum order. There are ten
		/// rows.
		/// </summary>
		private static Operations.Code[][] OperationCodes = new Operations.Code[][]
		{
			new Operations.Code[] { Operations.Code.EQ },

			new Operations.Code[] { Operations.Code.ANY, Operations.Code.NONE },

			new Operations.Code[] { Operations.Code.ANY, Operations.Code.ALL, Operations.Code.NONE },
			
			new Operations.Code[] { Operations.Code.EQ },

			// number
			new Operations.Code[] { Operations.Code.EQ,
									Operations.Code.LE,
									Operations.Code.GE,
									Operations.Code.BTW,
									Operations.Code.ISANY},

			new Operations.Code[] { Operations.Code.EQ,
									Operations.Code.LE,
									Operations.Code.GE,
									Operations.Code.BTW},

			// text
			new Operations.Code[]{	Operations.Code.EQ,
									Operations.Code.ISANY,
									Operations.Code.START,
									Operations.Code.CONTAINS,
									Operations.Code.ANY,
									Operations.Code.LIKE,
									},

			new Operations.Code[] { Operations.Code.EQ,
									Operations.Code.LE,
									Operations.Code.GE,
									Operations.Code.BTW },

			new Operations.Code[] { Operations.Code.EQ,
									Operations.Code.LE,
									Operations.Code.GE,
									Operations.Code.BTW },

			// combined
			new Operations.Code[]{ Operations.Code.AND, Operations.Code.OR, Operations.Code.NOT_OR },
		};

		public static Operations.Code[] AvailableOperations(CriteriaType ctype)
		{
			// Casts the type straight to a row index; a value past the last row throws
			// IndexOutOfRangeException.
			return OperationCodes[(int)ctype];
		}

		public override string ToString()
		{
			return this.Name;
		}

		// For combined criteria yields list of sub criteria
		public string ToString(FieldNameOption fno)
		{
			// A combined node prints its operation name and child count, such as "Satisfies all
			// conditions in a set of 2" for AND with two children.
			if (subs != null)
				return String.Format("{0} of {1}", Operations.Name(oper), subs.Count);
			else
				return string.Format("{0} {1} {2}", FieldName(fno), Operations.Name(oper).ToLower(), ValueString());
		}

		/// <summary>
		/// Single-value operations show the first value, BTW shows "a, b", and list operations join
		/// all values with ", ". AND, OR and NOT_OR give "".
		/// </summary>
		public string ValueString()
		{
			switch (oper)
			{
			case Operations.Code.EQ:
			case Operations.Code.LT:
			case Operations.Code.LE:
			case Operations.Code.GT:
			case Operations.Code.GE:
			case Operations.Code.START:
			case Operations.Code.END:
			case Operations.Code.NOT_EQ:
				return critValue.Length < 1 ? "" : critValue[0];

			case Operations.Code.BTW:
				return critValue.Length < 2 ? "" : String.Format("{0}, {1}", critValue[0], critValue[1]);

			case Operations.Code.ISANY:
			case Operations.Code.LIKE:
			case Operations.Code.CONTAINS:
			case Operations.Code.ANY:
			case Operations.Code.ALL:
			case Operations.Code.NONE:
				return string.Join(", ", critValue);
			}
			return "";
		}
	}

	/// <summary>
	/// Display names are stored at the index equal to each Code's numeric value, 18 entries from EQ
	/// to NOT_OR, so the array and the enum must stay in the same order.
	/// </summary>
	public class Operations
	{
		private static string[] names = new string[] {
			"Equals to",
			"Is less than",
			"Is less or equal to",
			"Is greater than",
			"Is greater or equal to",
			"Is any of",
			"Is like any of",
			"Starts with",
			"Ends with",
			"Is between",
			"Contains",
			"Contains any of",
			"Contains all of",
			"Contains none of",
			"Does not equal to",
			"Satisfies all conditions in a set",
			"Satisfies at least one condition in a set",
			"Satisfies none of the conditions in a set"
		};

		public enum Code
		{
			EQ, LT, LE, GT, GE, ISANY, LIKE, START, END, BTW, CONTAINS, ANY, ALL, NONE, NOT_EQ, AND, OR, NOT_OR,
			// Names used by the search criteria controls; a set of alternatives is an OR, and a
			// set nested in one restricts it (AND).
			Equals = EQ, Less_Than = LT, Less_Than_Or_Equals = LE, Greater_Than = GT, Greater_Than_Or_Equals = GE,
			Between = BTW, In = ISANY, Alternate = OR, Restrict = AND
		}

		/// <summary>
		/// Values outside the array fall back to the enum's own text, so (Code)(-1) gives "-1".
		/// </summary>
		public static string Name(Code code)
		{
			int i = (int)code;
			return i < 0 || i >= names.Length ? code.ToString() : names[i];
		}

		/// <summary>
		/// Reverse lookup by exact, case-sensitive display text. An unknown name returns
		/// (Code)(-1), which Name turns back into "-1".
		/// </summary>
		public static Code Get(string name)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] == name)
					return (Code)i;
			return (Code)(-1);
		}

		/// <summary>
		/// Converts any object, such as a selected list item, through ToString before the lookup.
		/// </summary>
		public static Code Get(object name)
		{
			return Get(name.ToString());
		}

	}

}
