/*
 * Drives the mod's tab by setting the selection and the dragged slider values, captures what it
 * prints and checks the stored values, labels, tips and ring. It then saves and loads through the
 * example's scribe and copies and pastes through the clipboard, checking that the values survive
 * and that each store keeps its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Example;
using RimWorld;
using StorageTweaks;
using Verse;
using Xunit;

namespace Tests
{
	public class StoreSettingsTests : ModTest
	{
		private static float[] values(ISlotGroupParent store)
		{
			// The order is haul threshold, fill limit, local storage, merging delay.
			return new[] { data(store).haulThreshold, data(store).storageLimit, data(store).localStorage, data(store).mergingDelay };
		}

		private static string output(Action action)
		{
			// Captures everything written to the console while the action runs.
			TextWriter console = Console.Out;
			StringWriter text = new StringWriter();
			Console.SetOut(text);
			action();
			Console.SetOut(console);
			return text.ToString();
		}

		[Fact]
		public void tabEditsTheSelectedStoreOnly()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0), new IntVec3(2, 0, 2)) { def = Program.shelf };
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(4, 0, 4), new IntVec3(6, 0, 6));
			InspectTabBase tab = building.GetInspectTabs().Last();
			Assert.Same(tab, zone.GetInspectTabs().Last());
			foreach (ISlotGroupParent store in new ISlotGroupParent[] { building, zone })
			{
				// Each store starts at 1, 1, 0, 0, and no ring is drawn while local storage is 0.
				Assert.Equal(new float[] { 1, 1, 0, 0 }, values(store));
				Find.Selector.SingleSelectedObject = store;
				string before = output(() => { tab.DoTabGUI(); tab.TabUpdate(); });
				Assert.DoesNotContain("[ring]", before);
				Listing_Standard.dragged[0] = 0.437f;
				Listing_Standard.dragged[1] = 4.6f;
				Listing_Standard.dragged[3] = 13f;
				// This draw uses up the drags; the captured draw after it shows the stored values.
				tab.DoTabGUI();
				string shown = output(() => { tab.DoTabGUI(); tab.TabUpdate(); });
				// Values are rounded to 5 places so the floats compare: 0.437 is stored as 0.45
				// and 4.6 as 5, while the undragged threshold stays 1.
				Assert.Equal(new float[] { 1, 0.45f, 5, 13 }, values(store).Select(v => (float)Math.Round(v, 5)));
				Assert.Contains("[label] Fill limit: 45%", shown);
				Assert.Contains("[label] Local storage: 5 cells", shown);
				Assert.Contains("[label] Merging delay: never merge", shown);
				Assert.Equal(4, Regex.Matches(shown, @"\[tip, y \d+ to \d+\] \w").Count);
				// Translate returns a key it cannot find unchanged, so this catches any key
				// containing ST_ that lacks a Keyed string.
				Assert.DoesNotContain("ST_", before + shown);
				// Local storage 5 draws a ring of radius 4 around the store's center.
				Assert.Contains("[ring] center " + StorageTweaksUtility.storageCenter(store.GetSlotGroup()) + ", radius 4", shown);
			}
			Find.Selector.SingleSelectedObject = zone;
			// At local storage 1 no ring is drawn.
			Listing_Standard.dragged[1] = 1f;
			tab.DoTabGUI();
			Assert.DoesNotContain("[ring]", output(() => { tab.DoTabGUI(); tab.TabUpdate(); }));
		}

		[Fact]
		public void settingsAreSavedAndLoaded()
		{
			Building_Storage building = new Building_Storage(null);
			Zone_Stockpile zone = new Zone_Stockpile(null);
			StorageTweaks.StorageTweaks.registry.replace(building, new StorageTweaksData(0.35f, 0.45f, 3, 7, 0, 0));
			StorageTweaks.StorageTweaks.registry.replace(zone, new StorageTweaksData(0, 0.1f, 16, 13, 0, 0));
			XmlElement savedBuilding = Program.scribe(LoadSaveMode.Saving, building.ExposeData);
			XmlElement savedZone = Program.scribe(LoadSaveMode.Saving, zone.ExposeData);
			Building_Storage loadedBuilding = new Building_Storage(null);
			Zone_Stockpile loadedZone = new Zone_Stockpile(null);
			Program.scribe(LoadSaveMode.LoadingVars, loadedBuilding.ExposeData, savedBuilding);
			Program.scribe(LoadSaveMode.LoadingVars, loadedZone.ExposeData, savedZone);
			Assert.Equal(values(building), values(loadedBuilding));
			Assert.Equal(values(zone), values(loadedZone));
			// сохранено до мода: значения по умолчанию
			Building_Storage older = new Building_Storage(null);
			// Loading an empty node puts back the defaults over this 0.5, since Scribe_Values.Look
			// returns defaultValue for each missing label.
			data(older).storageLimit = 0.5f;
			Program.scribe(LoadSaveMode.LoadingVars, older.ExposeData);
			Assert.Equal(new float[] { 1, 1, 0, 0 }, values(older));
		}

		[Fact]
		public void pasteGivesTheCopiedSettings()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0));
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(4, 0, 4));
			StorageTweaks.StorageTweaks.registry.replace(zone, new StorageTweaksData(0.5f, 0.5f, 2, 3, 0, 0));
			// With nothing copied yet, the paste leaves the values as they are.
			StorageSettingsClipboard.PasteInto(zone.slotGroup.Settings);
			Assert.Equal(new float[] { 0.5f, 0.5f, 2, 3 }, values(zone));
			StorageTweaks.StorageTweaks.registry.replace(building, new StorageTweaksData(0.25f, 0.75f, 4, 6, 0, 0));
			StorageSettingsClipboard.Copy(building.slotGroup.Settings);
			// A change made after copying does not reach the paste.
			data(building).storageLimit = 0.1f;
			StorageSettingsClipboard.PasteInto(zone.slotGroup.Settings);
			Assert.Equal(new float[] { 0.25f, 0.75f, 4, 6 }, values(zone));
			// An edit to the pasted store does not reach the source either.
			data(zone).mergingDelay = 1;
			Assert.Equal(6, data(building).mergingDelay);
		}
	}
}
