// The start, doing the host's part: registers the build list, loads the menu and runs the typed
// commands read from standard input until they end or the game quits.
using System;
using UnityEngine;

Engine.reset();
Scenes.register();
Engine.start(0);
Engine.run(Console.In);
