// Stands in for the installer's cleaner program: prints its arguments and working directory, exits with code 3.
using System;

static class Program
{
    static int Main(string[] args)
    {
        Console.WriteLine("cleaner args: [" + string.Join(" ", args) + "]");
        Console.WriteLine("cleaner cwd: " + Environment.CurrentDirectory);
        return 3;
    }
}
