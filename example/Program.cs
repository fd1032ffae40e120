// The game's part, which cannot run here: from the repo root it loads the mod as the game does at
// startup, builds a small map and prints what the mod shows or changes there.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using RimWorld;
using Verse;

namespace Example
{
	public static class Program
	{
		public static ThingDef steel = new ThingDef { defName = "Steel", stackLimit = 75 };
		public static ThingDef shelf = new ThingDef { defName = "Shelf", inspectorTabs = { new ITab_Storage() } };

		// loads the mod's Keyed strings and assembly, then runs its [StaticConstructorOnStartup] classes
		public static void start(string root)
		{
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
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			}
		}

		// the patched methods are called only from methods compiled after the start
		public static void Main()
		{
			start(".");
			showTabs();
			showSettings();
		}

		// the game's save (Saving) or load (LoadingVars) of one object's node, a new one when none is given
		public static XmlElement scribe(LoadSaveMode mode, Action exposeData, XmlElement node = null)
		{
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
		}

		private static void showSettings()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0), new IntVec3(2, 0, 0)) { def = shelf };
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(10, 0, 0), new IntVec3(11, 0, 0));
			InspectTabBase tab = building.GetInspectTabs().Last();
			Find.Selector.SingleSelectedObject = building;
			Console.WriteLine("\n== The shelf's tab while the user drags its sliders to 0.437, 4.6, 0.5 and 13");
			Listing_Standard.dragged[0] = 0.437f;
			Listing_Standard.dragged[1] = 4.6f;
			Listing_Standard.dragged[2] = 0.5f;
			Listing_Standard.dragged[3] = 13f;
			tab.DoTabGUI();
			Console.WriteLine("\n== The same tab drawn again, then its update");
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

		private static string tabs(System.Collections.Generic.IEnumerable<InspectTabBase> tabs)
		{
			return tabs.Any() ? string.Join(", ", tabs.Select(t => t.GetType().Name + " \"" + t.labelKey.Translate() + "\"")) : "(none)";
		}
	}
}
