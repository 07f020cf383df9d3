/*
 * Checks what loading a scene does to the player under different ModOptions settings: web shooters
 * on both hands, scaled hand forces, rig speed and regen, sticky grips on eligible colliders, and
 * the super jump impulse. Each test sets its preferences before calling Load, so the scene is
 * built with those values. The toggling test then drives the bone menu, and its changes take
 * effect only after "Apply Bite!" is used.
 */
using System.Linq;
using Spiderman.MonoBehaviours;
using Spiderman.Stats;
using StressLevelZero.Interaction;
using UnityEngine;
using Xunit;

namespace Spiderman.Tests {
	public class PlayerTests : GameTest {
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SceneLoadPutsWebShootersOnTheHandsAndAppliesTheSettings(bool on) {
			foreach(var pref in new[] { ModOptions._SpideyStrength, ModOptions._SuperSpeed, ModOptions._SpideyRegen, ModOptions._StickyHands }) {
				pref.SetEntryValue(on);
			}
			ModOptions._ArmPullStrength.SetEntryValue(2);
			Load();

			Assert.NotNull(PlayerScripts._HandL.GetComponent<WebShooter>());
			var hand = PlayerScripts._HandR;
			Assert.NotNull(hand.GetComponent<WebShooter>());
			// With the settings on, every linear force and damping value is expected 400 times
			// larger, so zPosForce 340 becomes 136000, while angular damping and max torque grow
			// tenfold, so 30 becomes 300; with them off the base values stay.
			float mult = on ? 400 : 1, torque = on ? 10 : 1;
			Assert.Equal(new[] { 90 * mult, 90 * mult, 340 * mult, 90 * mult, 200 * mult, 360 * mult, 80 * mult, 0.2f * mult, torque, 30 * torque },
				new[] { hand.xPosForce, hand.yPosForce, hand.zPosForce, hand.xNegForce, hand.yNegForce, hand.zNegForce, hand.newtonDamp, hand.dampening, hand.angDampening, hand.maxTorque });
			Assert.Equal(on ? 10.5f : 7, PlayerScripts._ControllerRig.maxAcceleration);
			Assert.Equal(on ? 3 : 2, PlayerScripts._ControllerRig.maxVelocity);
			// Regen on divides both timings by 7, so the 10 second regen duration becomes about
			// 1.43 seconds and the 3 second wait about 0.43.
			float regen = on ? 1f / 7f : 1;
			Assert.Equal(3 * regen, PlayerScripts._RigManager.playerHealth.wait_Regen_t);
			Assert.Equal(10 * regen, PlayerScripts._RigManager.playerHealth.totalRegenDuration);
			Assert.Equal(on ? "HandHighFriction" : "HandLowFriction", hand.lowFriction.name);
		}

		[Fact]
		public void StickyGripsGoOnlyOnStaticCollidersOnValidLayers() {
			// Of the six objects, only the wall and the kinematic box should get grips; a dynamic
			// rigidbody, a trigger, a layer 5 object and an existing Interactable are all expected
			// to be skipped.
			var wall = Wall();
			var kinematic = Box(new Vector3(3, 0, 3));
			kinematic.AddComponent<Rigidbody>().isKinematic = true;
			var crate = Box(new Vector3(-3, 0, 3));
			crate.AddComponent<Rigidbody>();
			var trigger = Box(new Vector3(0, 0, 3));
			trigger.GetComponent<Collider>().isTrigger = true;
			// The second Box argument is the layer, here 5.
			var ui = Box(new Vector3(0, 3, 3), 5);
			var interactable = Box(new Vector3(0, -3, 3));
			interactable.AddComponent<Interactable>();
			Load(wall, kinematic, crate, trigger, ui, interactable);

			foreach(var go in new[] { wall, kinematic }) {
				Assert.True(go.GetComponent<InteractableHost>().isStatic);
				Assert.NotNull(go.GetComponent<Interactable>());
				var grip = go.GetComponent<GenericGrip>();
				Assert.Same(Manager.spiderClimb_Pose, grip.handPose);
				Assert.True(grip.interactionEnabled);
				Assert.NotNull(go.GetComponent<SpiderGripManager>());
				// Grip-carrying objects are moved onto layer 15.
				Assert.Equal(15, go.layer);
			}
			Assert.All(new[] { crate, trigger, ui, interactable }, go => Assert.Null(go.GetComponent<Grip>()));
		}

		[Fact]
		public void NoStickyGripsWhenHandGripBatchesIsZero() {
			// Zero grip batches must stop grips even on a plain wall that would otherwise qualify.
			ModOptions._StickyBatch.SetEntryValue(0);
			var wall = Wall();
			Load(wall);
			Assert.Null(wall.GetComponent<Grip>());
		}

		[Fact]
		public void StickyHandsOffDisablesTheGripsAndGivesBackTheirLayer() {
			Load(Wall());
			var wall = Box(Vector3.zero, 3);
			Load(wall);
			// After two loads the settings-applied event must still hold a single handler, so
			// reloading does not stack subscriptions.
			Assert.Single(ModOptions._OnSettingsApplied.GetInvocationList());

			// The menu toggle alone changes nothing; the grip is disabled and the object goes back
			// to its own layer 3 only after Apply Bite.
			Menu("Sticky Hands").Use();
			Menu("Apply Bite!").Use();
			Assert.False(wall.GetComponent<Grip>().interactionEnabled);
			Assert.Equal(3, wall.layer);

			Menu("Sticky Hands").Use();
			Menu("Apply Bite!").Use();
			Assert.True(wall.GetComponent<Grip>().interactionEnabled);
			Assert.Equal(15, wall.layer);
		}

		[Theory]
		[InlineData(true, true, 15)]
		[InlineData(false, true, 0)]
		[InlineData(true, false, 0)]
		public void SuperJumpAddsVelocityWhenOnAndGrounded(bool superJump, bool grounded, float up) {
			ModOptions._SuperJump.SetEntryValue(superJump);
			Load();
			var body = PlayerScripts._PhysicsRig.physBody;
			body.physG.isGrounded = grounded;

			PlayerScripts._ControllerRig.Jump();
			Assert.Equal(new Vector3(0, up, 0), body.rbPelvis.velocity);
		}
	}
}
