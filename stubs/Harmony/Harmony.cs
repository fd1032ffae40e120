// Stand-in for Harmony 1.x, which is not served: the part of its API that the mod calls, handing the
// work on to Lib.Harmony 2.4.3 (HarmonyLib).
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace Harmony
{
	// the patched class, or the patched method's name
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class HarmonyPatch : Attribute
	{
		public Type type;
		public string methodName;

		public HarmonyPatch(Type type)
		{
			this.type = type;
		}

		public HarmonyPatch(string methodName)
		{
			this.methodName = methodName;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class HarmonyPrefix : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class HarmonyPostfix : Attribute
	{
	}

	public class HarmonyInstance
	{
		private HarmonyLib.Harmony harmony;

		public static HarmonyInstance Create(string id)
		{
			return new HarmonyInstance { harmony = new HarmonyLib.Harmony(id) };
		}

		// patches the method that each class's [HarmonyPatch] names, where it is declared
		public void PatchAll(Assembly assembly)
		{
			foreach (Type patch in assembly.GetTypes())
			{
				HarmonyPatch[] names = (HarmonyPatch[])patch.GetCustomAttributes(typeof(HarmonyPatch), false);
				Type type = names.Select(n => n.type).FirstOrDefault(t => t != null);
				string methodName = names.Select(n => n.methodName).FirstOrDefault(m => m != null);
				if (type != null && methodName != null)
				{
					harmony.Patch(AccessTools.GetDeclaredMember(AccessTools.Method(type, methodName)), fix<HarmonyPrefix>(patch), fix<HarmonyPostfix>(patch));
				}
			}
		}

		private static HarmonyMethod fix<T>(Type patch) where T : Attribute
		{
			MethodInfo method = patch.GetMethods().FirstOrDefault(m => m.IsDefined(typeof(T), false));
			return method == null ? null : new HarmonyMethod(method);
		}
	}

	public class Traverse
	{
		private HarmonyLib.Traverse traverse;

		public static Traverse Create(object root)
		{
			return new Traverse { traverse = HarmonyLib.Traverse.Create(root) };
		}

		public Traverse Field(string name)
		{
			return new Traverse { traverse = traverse.Field(name) };
		}

		public Traverse SetValue(object value)
		{
			traverse.SetValue(value);
			return this;
		}
	}
}
