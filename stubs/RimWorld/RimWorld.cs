// Stand-in for the game's RimWorld namespace, which cannot run here: only the members that the mod and
// the example call, worked out from their input.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
	public enum StoragePriority
	{
		Unstored,
		Low,
		Normal,
		Preferred,
		Important,
		Critical
	}

	public class StorageSettings
	{
		public ISlotGroupParent owner;
		public List<ThingDef> allowed = new List<ThingDef>();
		private StoragePriority priorityInt = StoragePriority.Normal;

		public StoragePriority Priority
		{
			get { return priorityInt; }
			set { priorityInt = value; }
		}

		public bool AllowedToAccept(Thing t)
		{
			return allowed.Contains(t.def);
		}
	}

	public static class StorageSettingsClipboard
	{
		private static StorageSettings copied;

		public static void Copy(StorageSettings s)
		{
			copied = new StorageSettings { Priority = s.Priority, allowed = s.allowed.ToList() };
		}

		public static void PasteInto(StorageSettings s)
		{
			if (copied != null)
			{
				s.Priority = copied.Priority;
				s.allowed = copied.allowed.ToList();
			}
		}
	}

	public class HaulDestinationManager
	{
		public List<SlotGroup> AllGroupsListForReading = new List<SlotGroup>();
		// the game rebuilds its caches when told; the stand-in counts the calls
		public int priorityChanges;

		public SlotGroup SlotGroupAt(IntVec3 cell)
		{
			return AllGroupsListForReading.FirstOrDefault(g => g.CellsList.Contains(cell));
		}

		public void Notify_HaulDestinationChangedPriority()
		{
			priorityChanges++;
		}
	}

	public class ITab_Storage : ITab
	{
		public ITab_Storage()
		{
			labelKey = "TabStorage";
		}

		protected override void FillTab()
		{
		}
	}

	public class Building_Storage : Thing, ISlotGroupParent
	{
		public SlotGroup slotGroup;

		public Building_Storage(Map map, params IntVec3[] cells)
		{
			Map = map;
			slotGroup = new SlotGroup(this, map, cells);
		}

		SlotGroup ISlotGroupParent.GetSlotGroup()
		{
			return slotGroup;
		}

		public virtual void ExposeData()
		{
		}
	}

	public class Zone_Stockpile : ISlotGroupParent
	{
		public SlotGroup slotGroup;

		public Zone_Stockpile(Map map, params IntVec3[] cells)
		{
			slotGroup = new SlotGroup(this, map, cells);
		}

		public SlotGroup GetSlotGroup()
		{
			return slotGroup;
		}

		public virtual void ExposeData()
		{
		}

		public virtual IEnumerable<InspectTabBase> GetInspectTabs()
		{
			return new InspectTabBase[] { new ITab_Storage() };
		}
	}

	public static class StoreUtility
	{
		// the best store above currentPriority, other than the one holding t, then its cell closest to t
		public static bool TryFindBestBetterStoreCellFor(Thing t, Pawn carrier, Map map, StoragePriority currentPriority, out IntVec3 foundCell)
		{
			StoragePriority best = currentPriority;
			int bestDistance = int.MaxValue;
			foundCell = new IntVec3();
			foreach (SlotGroup group in map.haulDestinationManager.AllGroupsListForReading)
			{
				StoragePriority priority = group.Settings.Priority;
				if (priority <= currentPriority || priority < best || group == t.GetSlotGroup() || !group.Settings.AllowedToAccept(t))
				{
					continue;
				}
				foreach (IntVec3 cell in group.CellsList)
				{
					int distance = (cell - t.PositionHeld).LengthHorizontalSquared;
					if ((priority > best || distance < bestDistance) && cellTakes(map, cell, t))
					{
						best = priority;
						bestDistance = distance;
						foundCell = cell;
					}
				}
			}
			return best > currentPriority;
		}

		// an empty cell, or one with a smaller stack of the thing's def
		private static bool cellTakes(Map map, IntVec3 cell, Thing t)
		{
			return map.things.All(other => !other.Position.Equals(cell) || other.def == t.def && other.stackCount < t.def.stackLimit);
		}
	}

	public static class ListerMergeables
	{
		// a stack in a store, below its stack limit
		public static bool ShouldBeMergeable(Thing t)
		{
			return t.GetSlotGroup() != null && t.stackCount < t.def.stackLimit;
		}
	}
}
