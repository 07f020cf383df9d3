/*
 * Sits on generated static grips. On Awake it remembers the object's layer and moves it to layer
 * 15. Each time settings are applied, it either enables the grip and keeps layer 15, or disables
 * the grip and restores the original layer.
 */
using ModThatIsNotMod;
using UnityEngine;
using ModThatIsNotMod.Extensions;
using StressLevelZero.Interaction;
using StressLevelZero.Data;

namespace Spiderman.MonoBehaviours {
	public class SpiderGripManager : MonoBehaviour {
		public Grip grip;
		public int startLayer;

		public SpiderGripManager(System.IntPtr intPtr) : base(intPtr) { }

		public void Awake() {
			grip = GetComponent<Grip>();
			startLayer = gameObject.layer;
			gameObject.layer = 15;

			ModOptions._OnSettingsApplied += OnSettingsChanged;
		}
		public void OnSettingsChanged() {
			if(!grip) {
				return;
			}

			if(ModOptions._StickyHands) {
				grip.EnableInteraction();
				gameObject.layer = 15;
			} else {
				grip.DisableInteraction();
				gameObject.layer = startLayer;
			}
		}
	}
}
