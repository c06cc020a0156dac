// The start: loads the Game scene and plays it with the commands typed one a line on standard input.
using System;

GameHost.Start();
Console.WriteLine(GameHost.Show());
for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine($"> {line}\n{GameHost.Command(line)}");
}
