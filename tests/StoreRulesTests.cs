/*
 * Sets one of the mod's values on a store directly, then checks where the store search sends
 * steel, how much a haul job carries, when a stack on the shelf may merge, how stored amounts are
 * counted, and which rule wins when several apply.
 */
using System.Linq;
using RimWorld;
using StorageTweaks;
using Verse;
using Verse.AI;
using Xunit;
using static Example.Program;

namespace Tests
{
	public class StoreRulesTests : ModTest
	{
		[Fact]
		public void fillLimitCutsTheHaulAndPassesAFullShelf()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			takingSteel(new Zone_Stockpile(map, row(10, 0, 2)));
			Thing stored = put(map, 60, 0, 0);
			Thing loose = put(map, 30, 3, 0);
			Pawn pawn = new Pawn { Map = map };
			// Half of 150 is 75; with 60 held, 15 fit.
			data(building).storageLimit = 0.5f;
			Assert.Equal(new IntVec3(1, 0, 0), search(loose));
			Assert.Equal(15, HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), false).count);
			Assert.Equal(30, HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), true).count);
			stored.stackCount = 75;
			Assert.Equal(1, HaulAIUtility.HaulToCellStorageJob(pawn, loose, new IntVec3(1, 0, 0), false).count);
			// At 75 held the shelf is full for its limit, so the search moves on to the stockpile.
			Assert.Equal(new IntVec3(10, 0, 0), search(loose));
		}

		[Fact]
		public void thresholdTakesOnlyFullStacksOnceReached()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 4);
			takingSteel(new Zone_Stockpile(map, row(10, 0, 2)));
			put(map, 75, 0, 0);
			Thing stored = put(map, 25, 1, 0);
			Thing partial = put(map, 30, 5, 0);
			Thing full = put(map, 75, 5, 1);
			// Half of 300 is 150; holding 100, the partial stack goes to (3, 0), the free cell
			// nearest (5, 0).
			data(building).haulThreshold = 0.5f;
			Assert.Equal(new IntVec3(3, 0, 0), search(partial));
			// At 150 the threshold is reached, and from then on only a full stack is taken.
			stored.stackCount = 75;
			Assert.Equal(new IntVec3(10, 0, 0), search(partial));
			Assert.Equal(new IntVec3(3, 0, 0), search(full));
			put(map, 75, 2, 0);
			put(map, 5, 3, 0);
			Assert.Equal(new IntVec3(10, 0, 0), search(full));
		}

		[Fact]
		public void localStorePullsNearItemsAndHoldsThem()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			takingSteel(new Zone_Stockpile(map, row(4, 3, 2)));
			Zone_Stockpile preferred = takingSteel(new Zone_Stockpile(map, row(20, 0, 2)));
			Thing near = put(map, 30, 3, 3);
			Thing far = put(map, 30, 8, 8);
			data(building).localStorage = 5;
			// The pull happens at tick 100; at 104 the steel is still held, and at 105 it may go
			// to the Preferred stockpile.
			Find.TickManager.TicksGame = 100;
			Assert.Equal(new IntVec3(1, 0, 0), search(near));
			Assert.Equal(new IntVec3(5, 0, 3), search(far));
			near.Position = new IntVec3(1, 0, 0);
			preferred.slotGroup.Settings.Priority = StoragePriority.Preferred;
			Find.TickManager.TicksGame = 104;
			Assert.Null(search(near));
			Find.TickManager.TicksGame = 105;
			Assert.Equal(new IntVec3(20, 0, 0), search(near));
			// The priorities end as they were set, after two calls to
			// Notify_HaulDestinationChangedPriority.
			Assert.Equal("Normal Normal Preferred", string.Join(" ", map.haulDestinationManager.AllGroupsListForReading.Select(g => g.Settings.Priority)));
			Assert.Equal(2, map.haulDestinationManager.priorityChanges);
		}

		[Fact]
		public void mergingWaitsForTheDelay()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			Thing stack = put(map, 30, 0, 0);
			data(building).mergingDelay = 2;
			// With a 2 second delay, the stack is mergeable at tick 1000 and again 120 ticks
			// later, but not in between or just after.
			Assert.Equal(new[] { true, false, false, true, false }, new[] { 1000, 1001, 1119, 1120, 1121 }.Select(tick =>
			{
				Find.TickManager.TicksGame = tick;
				return ListerMergeables.ShouldBeMergeable(stack);
			}));
			data(building).mergingDelay = 0;
			Assert.True(ListerMergeables.ShouldBeMergeable(stack));
			data(building).mergingDelay = 13;
			Find.TickManager.TicksGame = 5000;
			Assert.False(ListerMergeables.ShouldBeMergeable(stack));
			Assert.False(ListerMergeables.ShouldBeMergeable(put(map, 30, 5, 5)));
		}

		[Fact]
		public void amountsCountOneDefInTheStoreAndRoundUp()
		{
			Map map = new Map();
			SlotGroup storage = newShelf(map, 4).slotGroup;
			Thing thing = put(map, 75, 0, 0);
			put(map, 70, 1, 0);
			put(map, 40, 9, 9);
			map.things.Add(new Thing { def = new ThingDef { stackLimit = 75 }, stackCount = 50, Position = new IntVec3(2, 0, 0), Map = map });
			// Only steel on the shelf's cells counts: 75 + 70 = 145, leaving out the 40 at (9, 9)
			// and the other def's 50.
			Assert.Equal(145, StorageTweaksUtility.storedOfThing(thing, storage));
			// 300 × 0.125 = 37.5, rounded up to 38.
			Assert.Equal(38, StorageTweaksUtility.maxStoredOfThing(thing, storage, 0.125f));
			// At 50%, 150 − 145 = 5; at 25%, the 75 allowed is below what is held, which gives 0
			// rather than a negative.
			Assert.Equal(5, StorageTweaksUtility.amountToAccept(thing, storage, 0.5f));
			Assert.Equal(0, StorageTweaksUtility.amountToAccept(thing, storage, 0.25f));
		}

		[Fact]
		public void limitThenThresholdThenLocal()
		{
			Map map = new Map();
			Building_Storage building = newShelf(map, 2);
			takingSteel(new Zone_Stockpile(map, row(4, 3, 2)));
			put(map, 75, 0, 0);
			Thing loose = put(map, 30, 3, 3);
			data(building).localStorage = 5;
			data(building).storageLimit = 0.5f;
			// A reached fill limit keeps local storage from pulling, so the steel goes to (4, 3).
			Assert.Equal(new IntVec3(4, 0, 3), search(loose));
			data(building).storageLimit = 1;
			data(building).haulThreshold = 0.5f;
			// A reached haul threshold likewise keeps the 30 partial stack off the shelf, until
			// the threshold is lifted below.
			Assert.Equal(new IntVec3(4, 0, 3), search(loose));
			data(building).haulThreshold = 1;
			Assert.Equal(new IntVec3(1, 0, 0), search(loose));
		}
	}
}
