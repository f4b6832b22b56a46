using System;
using System.IO;

/// <summary>
/// The start: plays the host that Unity would be. It registers the scenes, loads the loader and runs
/// the typed commands, one a line, from the file named on the command line or from standard input.
/// </summary>
public static class Program {

	public static int Main(string[] args) {
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Scenes.Boot();
		string line;
		while((line = input.ReadLine()) != null) {
			Commands.Execute(line, Console.Out);
		}
		return 0;
	}
}
