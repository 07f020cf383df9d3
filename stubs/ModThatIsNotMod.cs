// Stand-in for ModThatIsNotMod, the modding library that src/ uses beside MelonLoader: the player lookup,
// the grip extensions and the in-game menu (BoneMenu), with each element usable as in the game's menu.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using StressLevelZero.Interaction;
using StressLevelZero.Rig;

namespace ModThatIsNotMod {
	public static class Player {
		public static GameObject GetRigManager() {
			return UnityEngine.Object.FindObjectsOfType<RigManager>().FirstOrDefault()?.gameObject;
		}
	}
}

namespace ModThatIsNotMod.Extensions {
	public static class GripExtensions {
		public static void EnableInteraction(this Grip grip) {
			grip.interactionEnabled = true;
		}
		public static void DisableInteraction(this Grip grip) {
			grip.interactionEnabled = false;
		}
	}
}

namespace ModThatIsNotMod.BoneMenu {
	public static class MenuManager {
		public static Dictionary<string, MenuCategory> categories = new Dictionary<string, MenuCategory>();

		public static MenuCategory CreateCategory(string name, Color color) {
			return categories[name] = new MenuCategory { name = name };
		}
	}

	public class MenuCategory {
		public string name;
		public List<MenuElement> elements = new List<MenuElement>();

		MenuElement Add(string name, object value, Func<object, int, object> step, Action<object> action) {
			var element = new MenuElement { name = name, value = value, step = step, action = action };
			elements.Add(element);
			return element;
		}
		public MenuElement CreateFunctionElement(string name, Color color, Action action) {
			return Add(name, null, null, value => action());
		}
		public MenuElement CreateBoolElement(string name, Color color, bool startValue, Action<bool> action) {
			return Add(name, startValue, (value, direction) => !(bool)value, value => action((bool)value));
		}
		public MenuElement CreateEnumElement(string name, Color color, Enum startValue, Action<Enum> action) {
			var values = Enum.GetValues(startValue.GetType());
			return Add(name, startValue, (value, direction) => values.GetValue((Array.IndexOf(values, value) + direction + values.Length) % values.Length), value => action((Enum)value));
		}
		public MenuElement CreateFloatElement(string name, Color color, float startValue, Action<float> action, float increment, float minValue, float maxValue, bool arrowsLoop) {
			return Add(name, startValue, (value, direction) => Step((float)value + direction * increment, minValue, maxValue, arrowsLoop), value => action((float)value));
		}
		public MenuElement CreateIntElement(string name, Color color, int startValue, Action<int> action, int increment, int minValue, int maxValue, bool arrowsLoop) {
			return Add(name, startValue, (value, direction) => (int)Step((int)value + direction * increment, minValue, maxValue, arrowsLoop), value => action((int)value));
		}
		//Past an end, a looping element goes round to the other end; else it stays at the end
		static float Step(float value, float minValue, float maxValue, bool loop) {
			if(value > maxValue) return loop ? minValue : maxValue;
			if(value < minValue) return loop ? maxValue : minValue;
			return value;
		}
	}

	public class MenuElement {
		public string name;
		public object value;
		internal Func<object, int, object> step;
		internal Action<object> action;

		//As in the game's menu: a function pressed, a bool toggled, an enum or number stepped up (1) or down (-1)
		public void Use(int direction = 1) {
			if(step != null) {
				value = step(value, direction);
			}
			action(value);
		}
	}
}
