// Stand-in for the game's Verse namespace, which cannot run here: only the members that the mod and the
// example call. The renderer's part prints one line of what it would draw; the host sets the input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using RimWorld;
using UnityEngine;

namespace Verse
{
	[AttributeUsage(AttributeTargets.Class)]
	public class StaticConstructorOnStartup : Attribute
	{
	}

	public interface IExposable
	{
		void ExposeData();
	}

	public struct IntVec3
	{
		public int x, y, z;

		public IntVec3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public int LengthHorizontalSquared
		{
			get { return x * x + z * z; }
		}

		public static IntVec3 operator -(IntVec3 a, IntVec3 b)
		{
			return new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public override string ToString()
		{
			return "(" + x + ", " + z + ")";
		}
	}

	public class ThingDef
	{
		public string defName;
		public int stackLimit = 1;
		public List<InspectTabBase> inspectorTabs = new List<InspectTabBase>();
	}

	public class Thing
	{
		public ThingDef def;
		public int stackCount = 1;
		public IntVec3 Position;
		public Map Map;

		public IntVec3 PositionHeld
		{
			get { return Position; }
		}

		// the store whose cells hold the thing on its map, else null
		public SlotGroup GetSlotGroup()
		{
			return Map == null ? null : Map.haulDestinationManager.SlotGroupAt(Position);
		}

		public virtual IEnumerable<InspectTabBase> GetInspectTabs()
		{
			return def.inspectorTabs;
		}
	}

	public class Pawn : Thing
	{
	}

	public class Map
	{
		public List<Thing> things = new List<Thing>();
		public HaulDestinationManager haulDestinationManager = new HaulDestinationManager();
	}

	public interface ISlotGroupParent
	{
		SlotGroup GetSlotGroup();
	}

	public class SlotGroup
	{
		public ISlotGroupParent parent;
		public StorageSettings Settings;
		public List<IntVec3> CellsList;
		private Map map;

		// registers the store's cells on the map, as the game does when a store is placed
		public SlotGroup(ISlotGroupParent parent, Map map, IntVec3[] cells)
		{
			this.parent = parent;
			this.map = map;
			Settings = new StorageSettings { owner = parent };
			CellsList = cells.ToList();
			if (map != null)
			{
				map.haulDestinationManager.AllGroupsListForReading.Add(this);
			}
		}

		public IEnumerable<Thing> HeldThings
		{
			get { return map.things.Where(t => CellsList.Contains(t.Position)); }
		}
	}

	public class TickManager
	{
		public int TicksGame;
	}

	public class Selector
	{
		public object SingleSelectedObject;
	}

	public static class Find
	{
		public static TickManager TickManager = new TickManager();
		public static Selector Selector = new Selector();
	}

	public enum LoadSaveMode
	{
		Inactive,
		Saving,
		LoadingVars
	}

	// the host sets the mode and the XML node of the object being saved or loaded
	public static class Scribe
	{
		public static LoadSaveMode mode;
		public static XmlElement node;
	}

	public static class Scribe_Values
	{
		public static void Look<T>(ref T value, string label, T defaultValue)
		{
			if (Scribe.mode == LoadSaveMode.Saving)
			{
				object boxed = value;
				// "R" keeps every bit of a float
				string text = boxed is float ? ((float)boxed).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(boxed, CultureInfo.InvariantCulture);
				Scribe.node.AppendChild(Scribe.node.OwnerDocument.CreateElement(label)).InnerText = text;
			}
			else if (Scribe.mode == LoadSaveMode.LoadingVars)
			{
				XmlElement saved = Scribe.node[label];
				value = saved == null ? defaultValue : (T)Convert.ChangeType(saved.InnerText, typeof(T), CultureInfo.InvariantCulture);
			}
		}
	}

	public static class Translator
	{
		// the Keyed strings that the host loaded from the mods' language files
		public static Dictionary<string, string> keyed = new Dictionary<string, string>();

		public static string Translate(this string key)
		{
			string text;
			return keyed.TryGetValue(key, out text) ? text : key;
		}
	}

	public abstract class InspectTabBase
	{
		public Vector2 size;
		public string labelKey;

		// the host calls it to draw the tab
		public void DoTabGUI()
		{
			FillTab();
		}

		protected abstract void FillTab();

		public virtual void TabUpdate()
		{
		}
	}

	public abstract class ITab : InspectTabBase
	{
		protected object SelObject
		{
			get { return Find.Selector.SingleSelectedObject; }
		}
	}

	public static class GenUI
	{
		public static Rect ContractedBy(this Rect rect, float margin)
		{
			return new Rect(rect.x + margin, rect.y + margin, rect.width - 2 * margin, rect.height - 2 * margin);
		}
	}

	public class Listing_Standard
	{
		// the input: the value that the user dragged each slider to, by its order in the listing
		public static Dictionary<int, float> dragged = new Dictionary<int, float>();
		public float ColumnWidth;
		public float CurHeight;
		private int sliders;

		public void Begin(Rect rect)
		{
			CurHeight = 0f;
		}

		public void End()
		{
			dragged.Clear();
		}

		public Rect GetRect(float height)
		{
			Rect rect = new Rect(0f, CurHeight, ColumnWidth, height);
			CurHeight += height;
			return rect;
		}

		public void Label(string label)
		{
			GetRect(22f);
			Console.WriteLine("[label] " + label);
		}

		public float Slider(float value, float min, float max)
		{
			GetRect(22f);
			float result;
			if (!dragged.TryGetValue(sliders++, out result))
			{
				result = value;
			}
			Console.WriteLine("[slider " + min + ".." + max + "] " + result);
			return result;
		}
	}

	public static class TooltipHandler
	{
		public static void TipRegion(Rect rect, string tip)
		{
			Console.WriteLine("[tip, y " + rect.y + " to " + (rect.y + rect.height) + "] " + tip);
		}
	}

	public static class GenDraw
	{
		public static void DrawRadiusRing(IntVec3 center, float radius)
		{
			Console.WriteLine("[ring] center " + center + ", radius " + radius);
		}
	}
}

namespace Verse.AI
{
	public class Job
	{
		public int count;
	}

	public static class HaulAIUtility
	{
		// carries the whole stack
		public static Job HaulToCellStorageJob(Pawn p, Thing t, IntVec3 storeCell, bool fitInStoreCell)
		{
			return new Job { count = t.stackCount };
		}
	}
}
