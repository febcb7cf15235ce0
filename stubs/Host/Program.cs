// Stand-in for the Android head: starts CALVIRIX in the host and reads screen commands from stdin.
// Usage: Host [--fresh] [--notification <text>]
using System;
using System.Linq;
using CALVIRIX.Host;

var fresh = args.Contains("--fresh");
var at = Array.IndexOf(args, "--notification");
var notification = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
var echo = Console.IsInputRedirected;

using var driver = new Driver();
Console.WriteLine(driver.Start(fresh, notification));
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
        continue;
    if (line.Trim() == "quit")
        break;
    if (echo)
        Console.WriteLine("> " + line);
    Console.WriteLine(driver.Run(line));
}
