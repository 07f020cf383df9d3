using System.IO;
using System.Linq;
using Boneworks;
using MelonLoader;
using ModThatIsNotMod.BoneMenu;
using Spiderman.MonoBehaviours;
using Spiderman.Stats;
using StressLevelZero.Rig;
using UnityEngine;
using Xunit;

//The mod keeps its state in statics: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spiderman.Tests {
	//The host's part, as the start program does it; each test begins with the default settings
	public abstract class GameTest {
		static GameTest() {
			if(Directory.Exists("UserData")) {
				Directory.Delete("UserData", true);
			}
			Loader.LoadMod(typeof(Manager).Assembly);
		}
		protected GameTest() {
			foreach(var field in typeof(ModOptions).GetFields()) {
				field.FieldType.GetMethod("ResetEntryValue")?.Invoke(field.GetValue(null), null);
			}
		}

		protected static BaseController Controller => PlayerScripts._PhysicsRig.leftHand.controller;
		protected static WebShooter Shooter => PlayerScripts._HandL.GetComponent<WebShooter>();
		protected static MenuElement Menu(string name) => MenuManager.categories[ModOptions.categoryName].elements.First(e => e.name == name);

		protected static GameObject Box(Vector3 position, int layer = 0) {
			var go = new GameObject("Box") { layer = layer };
			go.transform.position = position;
			go.AddComponent<Collider>();
			return go;
		}
		//A wall 10 m ahead of the player, its face at z = 9.75
		protected static GameObject Wall() {
			var wall = Box(new Vector3(0, 1.5f, 10));
			wall.GetComponent<Collider>().size = new Vector3(10, 5, 0.5f);
			return wall;
		}
		protected static void Load(params GameObject[] level) {
			SceneLoader.Load("Test", level);
			Frames(30);
		}
		protected static void Frames(int count) {
			for(int i = 0; i < count; i++) {
				Time.RunFrame();
			}
		}
		//Grip with the left hand and press B twice
		protected static WebShooter Shoot() {
			Controller.grip = true;
			Controller.PressB();
			Frames(2);
			Controller.PressB();
			Frames(2);
			return Shooter;
		}
	}
}
