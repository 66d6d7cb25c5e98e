/*
 * Tracks whether each group of a class's required fields is satisfied. ReqFieldGroups reads every
 * field's Required value as a group number. AddField and RemoveField pass each change to that
 * group's ReqFieldGroup and then recompute AllUsed. AllUsed is true only when every group is used
 * or empty.
 */
using System;
using System.Collections.Generic;

namespace Zendavan.Rets.Metadata
{
	public class ReqField
	{
		private Field field;
		private bool used;

		public ReqField(Field field)
		{
			this.field = field;
			this.used  = false;
		}

		public bool Used
		{
			get { return used; }
			set { used = value; }
		}

		public Field Field
		{
			get { return field; }
		}
	}
	

	public class ReqFieldGroup : List<ReqField>
    {
		private bool used;
		private int  name;

		public ReqFieldGroup(int name)
		{
			this.name = name;
		}

		public int Name
		{
			get { return name; }
		}

		public bool Used
		{
			// An empty group, such as group 0 or a skipped number, counts as satisfied.
			get { return used  ||  Count == 0; }
		}

		public void FieldAdded(Field field)
		{
			foreach (ReqField f in this)
			{
				if (f.Field == field)
				{
					f.Used = true;
					used = true;
					return;
				}
			}
		}

		public void FieldRemoved(Field field)
		{
			// The group is rebuilt from scratch: it stays used only if another field in it is
			// still marked used.
			used = false;
			foreach (ReqField f in this)
			{
				if (f.Field == field)
					f.Used = false;
				else
				if (f.Used)
					used = true;
			}
		}
	}

	public class ReqFieldGroups : List<ReqFieldGroup>
    {
		private bool used;

		public ReqFieldGroups(Class cls) : base()
		{
			// Gather the REQUIRED fields with their indices
			foreach (Field f in cls.FieldList)
			{
				int ix = GroupIndex(f);
				if (ix > 0)
				{
					// Groups are indexed by number, so Required "3" creates groups 0 to 3 if
					// missing, and group 0 stays empty.
					while (Count <= ix)
						this.Add(new ReqFieldGroup(Count));
					this[ix].Add(new ReqField(f));
				}
			}

			used = (Count == 0);
		}

		public static int GroupIndex(Field field)
		{
			int ix = 0;
			try
			{
				// Non-numeric, empty or null Required values give 0, meaning not required, because
				// the exception is swallowed.
				if (field.Required.Length > 0)
					ix = int.Parse(field.Required);
			}
			catch (Exception ) {}

			return ix;
		}

		public void AddField(Field field)
		{
			int ix = GroupIndex(field);
			if (ix > 0)
			{
				this[ix].FieldAdded(field);
				used = true;
				foreach (ReqFieldGroup g in this)
				{
					if (!g.Used)
						used = false;
				}
			}
		}
		
		public void RemoveField(Field field)
		{
			int ix = GroupIndex(field);
			if (ix > 0)
			{
				this[ix].FieldRemoved(field);
				used = true;
				foreach (ReqFieldGroup g in this)
				{
					if (!g.Used)
						used = false;
				}
			}
		}
		
		public void RemoveAllFields()
		{
			foreach (ReqFieldGroup g in this)
			{
				foreach (ReqField f in g)
				{
					g.FieldRemoved(f.Field);
				}
			}
			used = (Count == 0);
		}

		public bool AllUsed
		{
			get { return used; }
		}
	}
}
