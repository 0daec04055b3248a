// Headless start of the app (stand-in for src/WinUI/Program.cs): prints the screen, then runs
// one typed command a line from standard input and prints the screen after each.
using GalraTia.Host;

var host = HeadlessHost.Start(Console.Out);
Console.Write(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (!string.IsNullOrWhiteSpace(line))
        Console.Write(host.Run(line));
}
