// Stand-in for the phone's touch screen: reads the person's commands, one a line, and prints the screen after each.
using System;
using NewsExchangeDevice;

using (var phone = new Phone())
{
    Console.WriteLine(phone.Start());
    string line;
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    {
        if (line.TrimStart().StartsWith("#"))
        {
            continue;
        }
        if (Console.IsInputRedirected)
        {
            Console.WriteLine("$ " + line.Trim());
        }
        Console.WriteLine(phone.Run(line));
    }
}
