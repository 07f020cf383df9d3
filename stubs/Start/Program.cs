// The start, standing in for the host: loads Spiderman.dll as MelonLoader does, loads a small level with the
// player in it, runs frames, then runs the player's actions from standard input, one a line, and prints what each changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Boneworks;
using MelonLoader;
using ModThatIsNotMod;
using ModThatIsNotMod.BoneMenu;
using Spiderman;
using Spiderman.MonoBehaviours;
using StressLevelZero.Interaction;
using StressLevelZero.Rig;
using UnityEngine;

static class Program {
	const string help = "actions: grip L|R on|off, b L|R, curl L|R index middle ring pinky, trackpad L|R force, touch L|R on|off, aim L|R x y z, move L|R x y z, frames N, menu, use N [down], jump, load, state";

	static RigManager Rig => Player.GetRigManager().GetComponent<RigManager>();

	static void Main() {
		// LoadMod takes the first MelonMod subclass in Spiderman.dll, applies its Harmony patches
		// and calls OnApplicationStart, with no other mod loaded beside it.
		Loader.LoadMod(Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Spiderman.dll")));
		LoadLevel();
		Console.WriteLine(help);

		string line;
		while((line = Console.ReadLine()) != null) {
			var before = State();
			try {
				Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			} catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) {
				Console.WriteLine($"can't read \"{line}\"; {help}");
				continue;
			}
			foreach(var changed in State().Except(before)) {
				Console.WriteLine("  " + changed);
			}
		}
	}

	static void LoadLevel() {
		var crate = Box("Crate", new Vector3(2, 0.5f, 4), Vector3.one);
		crate.AddComponent<Rigidbody>().mass = 10;
		var trigger = Box("Trigger", new Vector3(0, 1.2f, 3), Vector3.one);
		trigger.GetComponent<Collider>().isTrigger = true;

		SceneLoader.Load("Level", Box("Wall", new Vector3(0, 1.5f, 10), new Vector3(10, 5, 0.5f)), crate, trigger, Box("UI panel", new Vector3(-3, 1, 2), Vector3.one, 5));
		RunFrames(60);
	}
	static GameObject Box(string name, Vector3 position, Vector3 size, int layer = 0) {
		var go = new GameObject(name) { layer = layer };
		go.transform.position = position;
		go.AddComponent<Collider>().size = size;
		return go;
	}
	static void RunFrames(int count) {
		for(int i = 0; i < count; i++) {
			// Each call is one 1/60 s frame of this engine, and Start, Update and coroutine steps
			// run only inside these calls, never between input lines.
			Time.RunFrame();
		}
	}
	static Vector3 Point(string[] words) => new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]));

	static void Run(string[] words) {
		Hand hand = words.Length < 2 ? null : words[1] == "L" ? Rig.physicsRig.leftHand : words[1] == "R" ? Rig.physicsRig.rightHand : null;
		var controller = hand?.controller;
		var menu = MenuManager.categories[ModOptions.categoryName].elements;

		switch(words.FirstOrDefault()) {
			case "grip" when hand: controller.grip = words[2] == "on"; break;
			case "b" when hand: controller.PressB(); break;
			case "curl" when hand:
				controller.indexCurl = float.Parse(words[2]);
				controller.middleCurl = float.Parse(words[3]);
				controller.ringCurl = float.Parse(words[4]);
				controller.pinkyCurl = float.Parse(words[5]);
				break;
			case "trackpad" when hand: controller.trackpadForce = float.Parse(words[2]); break;
			case "touch" when hand: controller.touchpad = words[2] == "on"; break;
			case "aim" when hand: hand.transform.rotation = Quaternion.LookRotation(Point(words) - hand.transform.position); break;
			case "move" when hand: hand.transform.position = Point(words); break;
			case "frames": RunFrames(int.Parse(words[1])); break;
			case "menu":
				for(int i = 0; i < menu.Count; i++) {
					Console.WriteLine($"{i} {Show(menu[i])}");
				}
				break;
			case "use":
				var element = menu[int.Parse(words[1])];
				element.Use(words.Length > 2 && words[2] == "down" ? -1 : 1);
				Console.WriteLine(Show(element));
				break;
			case "jump": Rig.ControllerRig.Jump(); break;
			case "load": LoadLevel(); break;
			case "state": State().ForEach(line => Console.WriteLine("  " + line)); break;
			default: throw new FormatException();
		}
	}

	static string Show(MenuElement element) => element.name + (element.value == null ? "" : " = " + element.value);

	static List<string> State() {
		var rig = Rig;
		var lines = new List<string>();
		foreach(var hand in new[] { rig.physicsRig.leftHand, rig.physicsRig.rightHand }) {
			var shooter = hand.GetComponent<WebShooter>();
			var joint = shooter._WebJoint;
			var physHand = hand.physHand;
			lines.Add($"{hand.gameObject.name}: web {(joint ? $"to {shooter.GetWorldConnected(joint)} ({shooter._WebbedCollider.gameObject.name}), limit {joint.linearLimit.limit:0.##}" : "none")}");
			lines.Add($"{hand.gameObject.name}: line {(shooter._LineRenderer.gameObject.activeSelf ? "shown" : "hidden")}, crosshair {(shooter._WebHint.gameObject.activeSelf ? "at " + shooter._WebHint.position : "hidden")}");
			// timesPlayed counts Play calls on this engine's AudioSource; Unity's AudioSource has
			// no such count.
			lines.Add($"{hand.gameObject.name}: shoot sounds {shooter._WebShootSource.timesPlayed}, release sounds {shooter._WebReleaseSource.timesPlayed}");
			lines.Add($"{hand.gameObject.name}: forces +({physHand.xPosForce}, {physHand.yPosForce}, {physHand.zPosForce}) -({physHand.xNegForce}, {physHand.yNegForce}, {physHand.zNegForce}), newton damp {physHand.newtonDamp}, dampening {physHand.dampening}, ang dampening {physHand.angDampening}, max torque {physHand.maxTorque}, low friction {physHand.lowFriction.name}");
		}
		lines.Add($"rig: max acceleration {rig.ControllerRig.maxAcceleration}, max velocity {rig.ControllerRig.maxVelocity}");
		lines.Add($"regen: wait {rig.playerHealth.wait_Regen_t:0.###}, duration {rig.playerHealth.totalRegenDuration:0.###}");
		var grips = UnityEngine.Object.FindObjectsOfType<Grip>();
		lines.Add($"sticky grips enabled: {grips.Count(grip => grip.interactionEnabled)} of {grips.Length}");
		lines.Add($"pelvis velocity: {rig.physicsRig.physBody.rbPelvis.velocity}");
		return lines;
	}
}
