// A script: the primes below the input 'limit', written to the console and set to the output 'count'.
using System;
using System.Linq;

var primes = Enumerable.Range(2, Math.Max(0, limit - 2))
    .Where(n => Enumerable.Range(2, (int)Math.Sqrt(n) - 1).All(d => n % d != 0))
    .ToArray();
Console.WriteLine(string.Join(" ", primes));
count = primes.Length;
