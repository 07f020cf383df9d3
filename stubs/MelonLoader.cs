// Stand-in for MelonLoader, the mod loader that hosts src/ in the game, and for its class injector
// (UnhollowerRuntimeLib): the members that src/ calls, plus Loader.LoadMod, which does the loader's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace MelonLoader {
	public abstract class MelonMod {
		public virtual void OnApplicationStart() { }
		public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }
	}

	public static class Loader {
		public static List<MelonMod> mods = new List<MelonMod>();

		//As MelonLoader loads a mod: create its MelonMod, apply its Harmony patches, start it
		public static MelonMod LoadMod(Assembly assembly) {
			var mod = (MelonMod)Activator.CreateInstance(assembly.GetTypes().First(t => t.IsSubclassOf(typeof(MelonMod))));
			new Harmony(assembly.GetName().Name).PatchAll(assembly);
			mods.Add(mod);
			mod.OnApplicationStart();
			return mod;
		}
	}

	public static class MelonLogger {
		public static void Msg(ConsoleColor color, string txt) {
			Console.ForegroundColor = color;
			Console.WriteLine(txt);
			Console.ResetColor();
		}
	}

	public static class MelonCoroutines {
		static List<IEnumerator> running = new List<IEnumerator>();

		public static void Start(IEnumerator routine) {
			running.Add(routine);
		}
		//Called once a frame by the engine: each coroutine runs to its next yield
		internal static void Step() {
			// Each frame advances every coroutine one step, whatever it yields, so a yielded
			// WaitForSeconds or nested routine waits just one frame, unlike MelonLoader.
			running.RemoveAll(routine => !routine.MoveNext());
		}
	}

	public static class MelonPreferences {
		static Dictionary<string, MelonPreferences_Category> categories = new Dictionary<string, MelonPreferences_Category>();

		public static MelonPreferences_Category CreateCategory(string identifier) {
			return categories[identifier] = new MelonPreferences_Category(identifier);
		}
		public static MelonPreferences_Category GetCategory(string identifier) {
			return categories.GetValueOrDefault(identifier);
		}
		public static T GetEntryValue<T>(string category_identifier, string entry_identifier) {
			return ((MelonPreferences_Entry<T>)categories[category_identifier].entries[entry_identifier]).Value;
		}
		public static void SetEntryValue<T>(string category_identifier, string entry_identifier, T value) {
			((MelonPreferences_Entry<T>)categories[category_identifier].entries[entry_identifier]).Value = value;
		}
	}

	public class MelonPreferences_Category {
		internal Dictionary<string, object> entries = new Dictionary<string, object>();
		//The saved values, a line each: "entry = value"
		public string FilePath => Path.Combine("UserData", Identifier + ".cfg");
		public string Identifier { get; }
		Dictionary<string, string> saved;

		public MelonPreferences_Category(string identifier) {
			Identifier = identifier;
			// Each category reads and writes its own file of "entry = value" lines, where
			// MelonLoader keeps all categories in one TOML file, MelonPreferences.cfg.
			saved = File.Exists(FilePath) ? File.ReadLines(FilePath).Select(line => line.Split(" = ")).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
		}
		public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value) {
			T value = !saved.TryGetValue(identifier, out var text) ? default_value : typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			var entry = new MelonPreferences_Entry<T> { Category = this, Value = value };
			entries[identifier] = entry;
			return entry;
		}
		internal void Save() {
			Directory.CreateDirectory("UserData");
			File.WriteAllLines(FilePath, entries.Select(pair => pair.Key + " = " + (string)Convert.ToString(((dynamic)pair.Value).Value, CultureInfo.InvariantCulture)));
		}
	}

	public class MelonPreferences_Entry<T> {
		public MelonPreferences_Category Category { get; internal set; }
		public T Value { get; set; }

		public void Save() {
			Category.Save();
		}
	}
}

namespace UnhollowerRuntimeLib {
	public static class ClassInjector {
		public static HashSet<Type> registered = new HashSet<Type>();

		public static void RegisterTypeInIl2Cpp<T>() {
			// This only records the type, where the real injector registers it with the IL2CPP
			// runtime.
			registered.Add(typeof(T));
		}
	}
}
