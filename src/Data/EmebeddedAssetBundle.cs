/*
 * Reads a named manifest resource from an assembly into a byte array and loads it as a Unity
 * AssetBundle from memory, logging before and after. It returns null when the assembly has no
 * resource with exactly that name.
 */
using System;
using Spiderman;
using MelonLoader;
using UnityEngine;
using ModThatIsNotMod;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Spiderman.Data {
    public static class EmebeddedAssetBundle {
        public static AssetBundle LoadFromAssembly(Assembly assembly, string name) {
            if(assembly.GetManifestResourceNames().Contains(name)) {
                MelonLogger.Msg(ConsoleColor.DarkCyan, $"Loading embedded bundle {name}...");
                byte[] resourceBytes;

				using(Stream resFilestream = assembly.GetManifestResourceStream(name)) {
					using(MemoryStream ms = new MemoryStream()) {
						// The whole stream is buffered because LoadFromMemory takes a byte array.
						resFilestream.CopyTo(ms);
						resourceBytes = ms.ToArray();
					}
				}

                MelonLogger.Msg(ConsoleColor.DarkCyan, "Done!");
                return AssetBundle.LoadFromMemory(resourceBytes);
			}

            return null;
        }
    }
}
