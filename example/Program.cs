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

		private static string tabs(System.Collections.Generic.IEnumerable<InspectTabBase> tabs)
		{
			return tabs.Any() ? string.Join(", ", tabs.Select(t => t.GetType().Name + " \"" + t.labelKey.Translate() + "\"")) : "(none)";
		}
	}
}
