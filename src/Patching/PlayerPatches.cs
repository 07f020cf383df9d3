/*
 * Harmony postfix on ControllerRig.Jump. When the body is grounded and super jump is on, it adds
 * an upward velocity change of _JumpMultipler to the pelvis rigidbody.
 */
using HarmonyLib;
using ModThatIsNotMod;
using UnityEngine;
using ModThatIsNotMod.Extensions;
using StressLevelZero.Rig;

namespace Spiderman.Patching {
	[HarmonyPatch(typeof(ControllerRig), "Jump")]
	public static class PlayerPatches {
		public static void Postfix(this ControllerRig __instance) {
			var body = __instance.manager.physicsRig.physBody;

			if(body.physG.isGrounded && ModOptions._SuperJump) {
				body.rbPelvis.AddForce(Vector3.up * ModOptions._JumpMultipler, ForceMode.VelocityChange);
			}
		}
	}
}
