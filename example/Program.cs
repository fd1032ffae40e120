// The game's part, which cannot run here: from the repo root it loads the mod as the game does at
// startup, builds a small map and prints what the mod shows or changes there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using RimWorld;
using Verse;
using Verse.AI;

namespace Example
{
	/// <summary>
	/// Loads the mod into a small world and prints what each of its features does; the tests reuse
	/// start and the helpers below.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The stack limit of 75 sets every capacity in the traces below: a shelf of n cells holds
		/// 75n steel, because cellTakes refuses a cell whose stack has reached the limit.
		/// </summary>
		public static ThingDef steel = new ThingDef { defName = "Steel", stackLimit = 75 };
		/// <summary>
		/// Thing.GetInspectTabs returns the def's own list, so every shelf made with this def
		/// shares this one list of tabs.
		/// </summary>
		public static ThingDef shelf = new ThingDef { defName = "Shelf", inspectorTabs = { new ITab_Storage() } };
		// the mod's tab, as the stores show it
		private static InspectTabBase tab;

		// loads the mod's Keyed strings and assembly, then runs its [StaticConstructorOnStartup] classes
		public static void start(string root)
		{
			// Each child element of a file's root becomes one key, named by the element, with its
			// inner text as the value; a key seen again overwrites the earlier text.
			foreach (string file in Directory.GetFiles(Path.Combine(root, "Languages/English/Keyed"), "*.xml"))
			{
				XmlDocument language = new XmlDocument();
				language.Load(file);
				foreach (XmlElement entry in language.DocumentElement.OfType<XmlElement>())
				{
					Translator.keyed[entry.Name] = entry.InnerText;
				}
			}
			Assembly mod = Assembly.LoadFrom(Path.Combine(root, "Assemblies/StorageTweaks.dll"));
			foreach (Type type in mod.GetTypes().Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
			{
				// The runtime runs a type's static constructor at most once, so calling start
				// again, as each test's constructor does, only reloads the strings.
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			}
		}

		// the patched methods are called only from methods compiled after the start
		public static void Main()
		{
			start(".");
			// showTabs must run first, because it fills tab, which showSettings and every drag
			// draw.
			showTabs();
			showSettings();
			showFillLimit();
			showHaulThreshold();
			showLocalStorage();
			showMergingDelay();
		}

		/// <summary>
		/// For example, row(10, 0, 2) gives (10, 0, 0) and (11, 0, 0); y is always 0.
		/// </summary>
		public static IntVec3[] row(int x, int z, int width)
		{
			return Enumerable.Range(x, width).Select(i => new IntVec3(i, 0, z)).ToArray();
		}

		public static T takingSteel<T>(T store) where T : ISlotGroupParent
		{
			store.GetSlotGroup().Settings.allowed.Add(steel);
			return store;
		}

		// a shelf of `width` cells in a row from (0, 0), taking steel
		public static Building_Storage newShelf(Map map, int width)
		{
			return takingSteel(new Building_Storage(map, row(0, 0, width)) { def = shelf });
		}

		public static Thing put(Map map, int count, int x, int z)
		{
			// Both Map and map.things are needed: GetSlotGroup finds the store from Map and
			// Position, and cellTakes and SlotGroup.HeldThings scan map.things.
			Thing thing = new Thing { def = steel, stackCount = count, Position = new IntVec3(x, 0, z), Map = map };
			map.things.Add(thing);
			return thing;
		}

		// the game's store search for the thing, from the priority of the store holding it; null when it stays
		public static IntVec3? search(Thing t)
		{
			IntVec3 cell;
			// A loose thing has no holder, so it is searched from Unstored, below every store; a
			// stored thing starts from its own store's priority.
			SlotGroup holder = t.GetSlotGroup();
			return StoreUtility.TryFindBestBetterStoreCellFor(t, null, t.Map, holder == null ? StoragePriority.Unstored : holder.Settings.Priority, out cell) ? cell : (IntVec3?)null;
		}

		// the game's save (Saving) or load (LoadingVars) of one object's node, a new one when none is given
		public static XmlElement scribe(LoadSaveMode mode, Action exposeData, XmlElement node = null)
		{
			// Scribe_Values.Look reads the static mode and node, so both are set before exposeData
			// runs, and the mode goes back to Inactive afterwards so that later Look calls do
			// nothing.
			Scribe.mode = mode;
			Scribe.node = node ?? new XmlDocument().CreateElement("thing");
			exposeData();
			Scribe.mode = LoadSaveMode.Inactive;
			return Scribe.node;
		}

		private static void showTabs()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0), new IntVec3(1, 0, 0)) { def = shelf };
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(10, 0, 0), new IntVec3(11, 0, 0));
			Thing item = new Thing { def = steel, stackCount = 30, Position = new IntVec3(5, 0, 5), Map = map };
			Console.WriteLine("== Inspector tabs");
			Console.WriteLine("shelf: " + tabs(building.GetInspectTabs()));
			Console.WriteLine("stockpile: " + tabs(zone.GetInspectTabs()));
			Console.WriteLine("steel: " + tabs(item.GetInspectTabs()));
			// Keeps the last tab of the stockpile; the tests find the same instance last on a
			// shelf too, so it draws whichever store is selected.
			tab = zone.GetInspectTabs().Last();
		}

		private static void showSettings()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0), new IntVec3(2, 0, 0)) { def = shelf };
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(10, 0, 0), new IntVec3(11, 0, 0));
			Find.Selector.SingleSelectedObject = building;
			Console.WriteLine("\n== The shelf's tab while the user drags its sliders to 0.437, 4.6, 0.5 and 13");
			// Keys are slider positions in drawing order; the tests map 0 to the fill limit, 1 to
			// local storage, 2 to the haul threshold and 3 to the merging delay.
			Listing_Standard.dragged[0] = 0.437f;
			Listing_Standard.dragged[1] = 4.6f;
			Listing_Standard.dragged[2] = 0.5f;
			Listing_Standard.dragged[3] = 13f;
			tab.DoTabGUI();
			Console.WriteLine("\n== The same tab drawn again, then its update");
			// Once the listing has ended, Listing_Standard.End has emptied dragged, so this draw
			// shows the values the first draw stored.
			tab.DoTabGUI();
			tab.TabUpdate();
			XmlElement saved = scribe(LoadSaveMode.Saving, building.ExposeData);
			Console.WriteLine("\n== The shelf saved: " + saved.OuterXml);
			Building_Storage loaded = new Building_Storage(null);
			scribe(LoadSaveMode.LoadingVars, loaded.ExposeData, saved);
			Console.WriteLine("== Loaded into a new shelf, then saved again: " + scribe(LoadSaveMode.Saving, loaded.ExposeData).OuterXml);
			StorageSettingsClipboard.Copy(building.slotGroup.Settings);
			StorageSettingsClipboard.PasteInto(zone.slotGroup.Settings);
			Console.WriteLine("\n== The stockpile's tab after the shelf's settings are copied and pasted into it");
			Find.Selector.SingleSelectedObject = zone;
			tab.DoTabGUI();
		}

		// the user drags one slider of the store's tab; the drawing is not shown
		private static void drag(object store, int slider, float value)
		{
			// Output goes to TextWriter.Null while the tab is drawn and is restored afterwards, so
			// the only effect is the stored value.
			TextWriter console = Console.Out;
			Console.SetOut(TextWriter.Null);
			Find.Selector.SingleSelectedObject = store;
			Listing_Standard.dragged[slider] = value;
			tab.DoTabGUI();
			Console.SetOut(console);
		}

		private static string where(Thing t)
		{
			IntVec3? cell = search(t);
			return cell == null ? "stays" : "goes to " + cell + (t.Map.haulDestinationManager.SlotGroupAt(cell.Value).parent is Zone_Stockpile ? " in a stockpile" : " on the shelf");
		}

		private static void showFillLimit()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			takingSteel(new Zone_Stockpile(map, row(10, 0, 2)));
			Thing stored = put(map, 60, 0, 0);
			Thing loose = put(map, 30, 3, 0);
			Pawn pawn = new Pawn { Map = map };
			Console.WriteLine("\n== Fill limit: the shelf at (0, 0) (2 cells) holds 60 steel; 30 steel lie at " + loose.Position);
			// With no limit, the free shelf cell nearest (3, 0) is (1, 0), at squared distance 4
			// against 9 for (0, 0), and the job carries the whole 30.
			Console.WriteLine("no limit: it " + where(loose) + "; a haul job there carries " + HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), false).count);
			drag(building, 0, 0.5f);
			// At 50%, the shelf may hold 75 of its 150 and already holds 60, so the tests expect
			// the job to carry the 15 that fit, or all 30 when it fits in the cell.
			Console.WriteLine("limit 50%: it " + where(loose) + "; a haul job there carries " + HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), false).count
				+ " (" + HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), true).count + " when it fits in the cell)");
			// At 75 the limit is reached, so the shelf is passed over and the steel goes to (10,
			// 0), at squared distance 49 against 64 for (11, 0).
			stored.stackCount = 75;
			Console.WriteLine("the shelf holding 75, its limit: it " + where(loose));
		}

		private static void showHaulThreshold()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 4);
			takingSteel(new Zone_Stockpile(map, row(10, 0, 2)));
			put(map, 75, 0, 0);
			Thing stored = put(map, 25, 1, 0);
			Thing partial = put(map, 30, 5, 0);
			Thing full = put(map, 75, 5, 1);
			// Four cells hold 300, so a 50% threshold is 150; holding 100, the shelf takes the 30
			// steel at (3, 0), the free cell nearest (5, 0).
			drag(building, 2, 0.5f);
			Console.WriteLine("\n== Haul threshold 50%: the shelf at (0, 0) has room for 300 steel");
			Console.WriteLine("holding 100: 30 loose steel " + where(partial) + ", 75 " + where(full));
			// Now holding 150, the threshold is reached: the tests send the partial 30 to the
			// stockpile, while a full stack of 75 still goes to (3, 0).
			stored.stackCount = 75;
			Console.WriteLine("holding 150: 30 loose steel " + where(partial) + ", 75 " + where(full));
			// 75 + 75 + 75 + 5 = 230 leaves room for 70, which is less than a full stack, so that
			// stack goes to the stockpile.
			put(map, 75, 2, 0);
			put(map, 5, 3, 0);
			Console.WriteLine("holding 230, no room for 75: 75 loose steel " + where(full));
		}

		private static void showLocalStorage()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			takingSteel(new Zone_Stockpile(map, row(4, 3, 2)));
			Zone_Stockpile preferred = takingSteel(new Zone_Stockpile(map, row(20, 0, 2)));
			Thing near = put(map, 30, 3, 3);
			Thing far = put(map, 30, 8, 8);
			Console.WriteLine("\n== Local storage: the shelf at (0, 0), stockpiles at (4, 3) and (20, 0); steel at (3, 3) and (8, 8)");
			Console.WriteLine("not local: the steel at (3, 3) " + where(near));
			// With radius 5, the tests expect the shelf to pull the steel at (3, 3) onto (1, 0),
			// at squared distance 13, while the steel at (8, 8) still goes to the stockpile cell
			// (5, 3).
			drag(building, 1, 5f);
			Console.WriteLine("shelf local, radius 5: it " + where(near) + "; the steel at (8, 8) " + where(far));
			near.Position = new IntVec3(1, 0, 0);
			preferred.slotGroup.Settings.Priority = StoragePriority.Preferred;
			Console.WriteLine("put on the shelf, the stockpile at (20, 0) made Preferred:");
			// The tests see the steel still held 4 ticks after the pull and sent to (20, 0) after
			// 5.
			for (int tick = 1; tick <= 5; tick++)
			{
				Find.TickManager.TicksGame++;
				Console.WriteLine("  " + tick + " tick(s) later it " + where(near));
			}
			Console.WriteLine("priorities after the searches: " + string.Join(", ", map.haulDestinationManager.AllGroupsListForReading.Select(g => g.Settings.Priority))
				+ "; the game was told " + map.haulDestinationManager.priorityChanges + " times that they changed");
		}

		private static void showMergingDelay()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			Thing stack = put(map, 30, 0, 0);
			Console.WriteLine("\n== Merging delay: may the 30 steel on the shelf be merged?");
			Console.WriteLine("no delay: " + ListerMergeables.ShouldBeMergeable(stack));
			drag(building, 3, 2f);
			// Offsets count from the current tick; with a 2 second delay, the tests get true at
			// offsets 0 and 120 and false at 1, 119 and 121.
			int start = Find.TickManager.TicksGame;
			foreach (int ticks in new[] { 0, 1, 119, 120, 121 })
			{
				Find.TickManager.TicksGame = start + ticks;
				Console.WriteLine("2 sec delay, " + ticks + " tick(s) later: " + ListerMergeables.ShouldBeMergeable(stack));
			}
			drag(building, 3, 13f);
			Console.WriteLine("never: " + ListerMergeables.ShouldBeMergeable(stack) + "; 30 loose steel: " + ListerMergeables.ShouldBeMergeable(put(map, 30, 5, 5)));
		}

		private static string tabs(IEnumerable<InspectTabBase> tabs)
		{
			// Labels go through the Keyed strings, and a missing key comes back unchanged; an
			// empty list prints (none).
			return tabs.Any() ? string.Join(", ", tabs.Select(t => t.GetType().Name + " \"" + t.labelKey.Translate() + "\"")) : "(none)";
		}
	}
}
