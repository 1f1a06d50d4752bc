/*
 * Builds a session for an optional scene name, prints its screen, then runs each nonblank input
 * line, echoing it before the result.
 */
using System;

var session = new Session(args.Length > 0 ? args[0] : null);
Console.WriteLine(session.Screen());
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim() == "") continue;
    Console.WriteLine("> " + line);
    Console.WriteLine(session.Run(line));
}
