/*
 * Drives a web shooter with simulated controller input and stepped frames against a wall, a crate
 * and a target that is destroyed or hidden. It checks the joint the shooter creates, its limit,
 * the line renderer, the crosshair hint, the sounds and the release. Most tests fire through Shoot
 * and then move the shooter, change input or remove the target before stepping frames. The last
 * test writes WAV files to check how the audio bank plays them.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NAudio.Wave;
using Spiderman.MonoBehaviours;
using StressLevelZero.Interaction;
using UnityEngine;
using Xunit;
using static Spiderman.ModOptions;

namespace Spiderman.Tests {
	public class WebTests : GameTest {
		/// <summary>
		/// Expected point where a web cast from the right hand meets the wall that Wall builds.
		/// </summary>
		static readonly Vector3 wallHit = new Vector3(-0.3f, 1.2f, 9.75f);

		[Fact]
		public void DoubleBWhileGrippingWebsToTheWallUntilLettingGo() {
			Load(Wall());
			var shooter = Shoot();
			var joint = shooter._WebJoint;

			Assert.True(joint);
			// A null connected body means the joint is anchored to a world point on the static
			// wall rather than to a rigidbody.
			Assert.Null(joint.connectedBody);
			Assert.Equal(wallHit, shooter.GetWorldConnected(joint));
			Assert.Equal(9.75f - 0.3f - WebShooter._WebCastRadius, joint.linearLimit.limit, 4);
			Assert.Equal(ConfigurableJointMotion.Limited, joint.zMotion);
			Assert.Equal(1, shooter._WebShootSource.timesPlayed);
			Assert.True(shooter._LineRenderer.gameObject.activeSelf);
			Assert.Equal(wallHit, shooter._LineRenderer.positions[1]);

			// Letting go of grip for one frame must remove the joint, play the release sound at
			// the hit point and hide the web line.
			Controller.grip = false;
			Frames(1);
			Assert.False(shooter._WebJoint);
			Assert.Equal(1, shooter._WebReleaseSource.timesPlayed);
			Assert.Equal(wallHit, shooter._WebReleaseSource.transform.position);
			Assert.False(shooter._LineRenderer.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(WebControls.DoubleB)]
		[InlineData(WebControls.DoubleGrip)]
		[InlineData(WebControls.Gesture)]
		[InlineData(WebControls.Trackpad)]
		[InlineData(WebControls.Touchpad)]
		public void EachBindingShootsOnlyWhileGripping(WebControls binding) {
			_Controls.SetEntryValue(binding);
			Load(Wall());
			// For every binding except DoubleGrip, the input alone without grip must not shoot;
			// DoubleGrip is itself a grip input, so that check is skipped for it.
			if(binding != WebControls.DoubleGrip) {
				Input(binding);
				Assert.False(Shooter._WebJoint);
			}
			Controller.grip = true;
			Input(binding);
			Assert.True(Shooter._WebJoint);
		}
		/// <summary>
		/// Raises the input that the given binding listens for, then steps two frames so the
		/// shooter's update can react.
		/// </summary>
		static void Input(WebControls binding) {
			switch(binding) {
				case WebControls.DoubleB:
					Controller.PressB();
					Frames(2);
					Controller.PressB();
					break;
				case WebControls.DoubleGrip:
					// Releasing and regripping with frames in between counts as a second grip
					// press.
					Frames(2);
					Controller.grip = false;
					Frames(2);
					Controller.grip = true;
					break;
				case WebControls.Gesture:
					Controller.middleCurl = Controller.ringCurl = 0.8f;
					break;
				case WebControls.Trackpad:
					Controller.trackpadForce = 0.4f;
					break;
				case WebControls.Touchpad:
					Controller.touchpad = true;
					break;
			}
			Frames(2);
		}

		[Fact]
		public void DoubleBNeedsTwoPressesWithinTheWaitTime() {
			Load(Wall());
			Controller.grip = true;
			Controller.PressB();
			// Thirty frames between presses is too long, so the first press expires; the second
			// press then starts a new pair, and only the third press completes it.
			Frames(30);
			Assert.False(Shooter._WebJoint);

			Controller.PressB();
			Frames(2);
			Assert.False(Shooter._WebJoint);

			Controller.PressB();
			Frames(2);
			Assert.True(Shooter._WebJoint);
		}

		[Fact]
		public void WebLimitShrinksToTheShortestDistanceReached() {
			Load(Wall());
			var shooter = Shoot();
			// Moving 2 units toward the wall shrinks the limit to 7.45; moving 4 units back leaves
			// it there, because the limit only ever shrinks.
			shooter.transform.position += new Vector3(0, 0, 2);
			Frames(1);
			Assert.Equal(7.45f, shooter._WebJoint.linearLimit.limit, 4);

			shooter.transform.position -= new Vector3(0, 0, 4);
			Frames(1);
			Assert.Equal(7.45f, shooter._WebJoint.linearLimit.limit, 4);
			// The line's start point follows the shooter as it moves.
			Assert.Equal(shooter.transform.position, shooter._LineRenderer.positions[0]);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void WebIsReleasedWhenItsTargetGoesInactiveOrAway(bool destroyed) {
			var wall = Wall();
			Load(wall);
			var shooter = Shoot();

			// Destroying the wall and deactivating it must both count as losing the target and
			// release the web.
			if(destroyed) {
				Object.Destroy(wall);
			} else wall.SetActive(false);
			Frames(1);

			Assert.False(shooter._WebJoint);
			Assert.Equal(1, shooter._WebReleaseSource.timesPlayed);
			Assert.False(shooter._LineRenderer.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(true, true, false)]
		[InlineData(true, false, false)]
		[InlineData(false, true, false)]
		[InlineData(true, true, true)]
		public void CrosshairAndWebsFollowTheirSettings(bool slinging, bool crosshair, bool holding) {
			_WebSlinging.SetEntryValue(slinging);
			_WebHint.SetEntryValue(crosshair);
			Load(Wall());
			if(holding) {
				// An attached interactable marks the hand as holding something, which must hide
				// the hint and block shooting.
				Shooter._Hand.attachedInteractable = new GameObject().AddComponent<Interactable>();
				Frames(1);
			}

			bool shown = slinging && crosshair && !holding;
			Assert.Equal(shown, Shooter._WebHint.gameObject.activeSelf);
			if(shown) {
				Assert.Equal(wallHit, Shooter._WebHint.position);
			}
			Assert.Equal(slinging && !holding, (bool)Shoot()._WebJoint);
		}

		[Theory]
		[InlineData(true, 50 * 500 * 2)]
		[InlineData(false, 50)]
		public void WebToACrateIsConnectedToItsRigidbody(bool pully, float spring) {
			_PullyRopes.SetEntryValue(pully);
			_WebPullStrength.SetEntryValue(2);
			var crate = Box(new Vector3(-0.3f, 1.2f, 4));
			var body = crate.AddComponent<Rigidbody>();
			body.mass = 10;
			Load(crate);
			var joint = Shoot()._WebJoint;

			Assert.Same(body, joint.connectedBody);
			// The crate is centred at z 4, and its near face is expected to be hit at z 3.5.
			Assert.Equal(3.5f, Shooter.GetWorldConnected(joint).z, 4);
			Assert.Equal(spring, joint.xDrive.positionSpring);
			Assert.Equal(500000 * 100 * 2, joint.linearLimitSpring.damper);
		}

		[Fact]
		public void PlayWebSoundRewindsAndPlaysALoadedSound() {
			// Each file is 1600 bytes of silence, which is 800 samples or 0.1 seconds at 8000 Hz,
			// 16 bit mono.
			Directory.CreateDirectory("scripts/Spiderman/Audio");
			foreach(var name in new[] { "web_shooter1.wav", "web_shooter3.wav" }) {
				using(var writer = new WaveFileWriter("scripts/Spiderman/Audio/" + name, new WaveFormat(8000, 16, 1))) {
					writer.Write(new byte[1600], 0, 1600);
				}
			}
			// The loaded sounds sit in a private static list and are read by reflection.
			var sounds = (List<AudioFile>)typeof(AudioBank).GetField("_webShooterSounds", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.Equal(2, sounds.Count);
			// Moving every channel to byte 800, halfway through, lets the test see whether
			// playback rewinds.
			sounds.ForEach(sound => sound.Channel.Position = 800);

			// With audio not enabled, playing must leave every volume at 1; once enabled, a sound
			// must be played at half volume from the start.
			AudioBank.PlayWebSound();
			Assert.All(sounds, sound => Assert.Equal(1, sound.Channel.Volume));

			AudioBank.UseAudio = true;
			AudioBank.PlayWebSound();
			Assert.Contains(sounds, sound => sound.Channel.Volume == 0.5f && sound.Channel.Position == 0);
		}
	}
}
