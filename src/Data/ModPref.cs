/*
 * Wraps one MelonPreferences entry with a cached value and a default, so callers can read the
 * value directly or through the implicit conversion. CreateEntry must run before the setters,
 * because SetEntryValue writes the preference and then calls Save on the entry that CreateEntry
 * stored.
 */
using System;
using Spiderman;
using MelonLoader;
using UnityEngine;
using ModThatIsNotMod;

namespace Spiderman.Data {
    public class ModPref<T> {
		string categoryName { get; set; }
		string entryName { get; set; }
		MelonPreferences_Category parentCategory { get; set; }
		MelonPreferences_Entry<T> entry { get; set; }
		public T value { get; private set; }
		public T defaultValue { get; }

		public ModPref(string categoryName, string entryName, T defaultValue = default) {
			this.categoryName = categoryName;
			this.entryName = entryName;

			value = defaultValue;
			this.defaultValue = defaultValue;
		}

		//Let us ignore the .value bit if we just need the variable value :)
		public static implicit operator T(ModPref<T> pref) => pref.value;

		// - ENTRY FUNCTIONS - //
		public void CreateEntry() {
			// Looks the category up by name, so it must already exist.
			parentCategory = MelonPreferences.GetCategory(categoryName);
			CreateEntry(parentCategory);
		}
		public void CreateEntry(MelonPreferences_Category parentCategory) {
			entry = parentCategory.CreateEntry(entryName, value);
		}
		public void LoadEntry() {
			value = MelonPreferences.GetEntryValue<T>(categoryName, entryName);
		}
		public void SetEntryValue(T value) {
			// A null value is ignored, and neither the cached value nor the stored preference
			// changes.
			if(value == null) {
				return;
			}

			this.value = value;

			MelonPreferences.SetEntryValue<T>(categoryName, entryName, value);
			entry.Save();
		}
		public void SaveEntryValue() {
			SetEntryValue(value);
		}
		public void ResetEntryValue() {
			SetEntryValue(defaultValue);
		}
		/// <summary>
		/// The cached value has a private setter, so this only writes back whatever value is
		/// current after the optional action runs.
		/// </summary>
		public void ModifyEntryValue(Action action) {
			if(action != null)
				action();
			SaveEntryValue();
		}
    }
}
