using System;
using System.IO;

/// <summary>The start: plays the input script named on the command line.</summary>
public static class Program {
    public static int Main(string[] args) {
        if (args.Length != 1) {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCRIPT");
            return 2;
        }
        var host = new Host();
        foreach (string line in File.ReadLines(args[0])) {
            string shown = host.Run(line);
            if (shown != null) {
                Console.WriteLine(shown);
            }
        }
        return 0;
    }
}
