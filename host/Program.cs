using System;
using System.Linq;
using BeachTennis.Host;

// dotnet run --project host -- [LEVEL] [--src PAGE-URL] [--scores SERVER-URL] [--peer]; then one command a line on standard input
string level = "Loading", src = null, scores = null;
bool peer = false;
for (int i = 0; i < args.Length; i++) {
	// A flag given last has no value, so it sets null.
	if (args[i] == "--src") src = args.ElementAtOrDefault(++i);
	else if (args[i] == "--scores") scores = args.ElementAtOrDefault(++i);
	else if (args[i] == "--peer") peer = true;
	else level = args[i];
}
Game.Start(level, src, scores, peer);
string line;
// Commands are read until standard input ends. A failing command is reported and the loop goes on.
while ((line = Console.ReadLine()) != null) {
	try { Game.Run(line); }
	catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}
// This runs only after standard input has ended.
UnityEngine.WWW.Finish();
