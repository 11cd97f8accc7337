using System;
using System.IO;

/// <summary>
/// The game's start: loads the first scene and runs the host's commands, one a line, from standard
/// input or from the file named as the first argument.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Host.Boot();
        string line;
        while ((line = input.ReadLine()) != null)
            if (!Host.Execute(line)) break;
        return 0;
    }
}
