using Example;
using StorageTweaks;
using Verse;
using Xunit;

// the mod keeps static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// starts the mod as the example does, before a test method that calls a patched method is compiled
	public abstract class ModTest
	{
		protected ModTest()
		{
			Program.start("../../../..");
		}

		protected static StorageTweaksData data(ISlotGroupParent store)
		{
			return StorageTweaks.StorageTweaks.registry.data(store);
		}
	}
}
