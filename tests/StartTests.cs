/*
 * Checks that a shelf and a stockpile each list the storage tab and then the mod's tab, while a
 * thing whose def lists no tabs, here steel, shows none.
 */
using System.Linq;
using Example;
using RimWorld;
using Verse;
using Xunit;

namespace Tests
{
	public class StartTests : ModTest
	{
		[Fact]
		public void storesEndWithTheModTab()
		{
			Map map = new Map();
			Building_Storage building = new Building_Storage(map, new IntVec3(0, 0, 0)) { def = Program.shelf };
			Zone_Stockpile zone = new Zone_Stockpile(map, new IntVec3(5, 0, 5));
			string[] expected = { "ITab_Storage", "ITab_StorageTweaks" };
			Assert.Equal(expected, building.GetInspectTabs().Select(t => t.GetType().Name));
			Assert.Equal(expected, zone.GetInspectTabs().Select(t => t.GetType().Name));
			Assert.Empty(new Thing { def = Program.steel }.GetInspectTabs());
		}
	}
}
