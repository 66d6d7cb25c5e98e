/*
 * Strongly typed list of ScheduledTask items built on CollectionBase. Each member forwards to the
 * untyped List, and the indexer getter casts the stored item back to ScheduledTask.
 */
using System;
using System.Collections;

namespace Zendavan.Rets.Connector.Scheduler
{
	internal class ScheduledTasks : CollectionBase
	{
		public ScheduledTasks()
		{
		}

		public ScheduledTask this[int index]
		{
			get { return (ScheduledTask) List[index]; }
			set { List[index] = value; }
		}

		public int Add(ScheduledTask item) { return List.Add(item); }

		public int IndexOf(ScheduledTask item) { return List.IndexOf(item); }

		public void Insert(int index, ScheduledTask item) { List.Insert(index, item); }

		public void Remove(ScheduledTask item) { List.Remove(item); }

		public bool Contains(ScheduledTask item) { return List.Contains(item); }
	}
}
