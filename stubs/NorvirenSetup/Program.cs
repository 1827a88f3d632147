// Stands in for the installer's setup program: prints its arguments and working directory, exits with code 4.
using System;

static class Program
{
    static int Main(string[] args)
    {
        Console.WriteLine("setup args: [" + string.Join(" ", args) + "]");
        Console.WriteLine("setup cwd: " + Environment.CurrentDirectory);
        return 4;
    }
}
