// The stand-in phone's program: dotnet run --project stubs/Device -- [--data DIR] [--api URL]
// Reads one command a line (tap N | tap TEXT | back | scroll Y | quit) and prints the screen after each.
using System;
using System.Text;

namespace TravelGuideDevice;

static class Program
{
    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Phone phone;
        try { phone = new Phone(args, Console.Out); }
        catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
        phone.Start();
        string line;
        while (!phone.Finished && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            phone.Send(line);
        }
        phone.Quit();
        return 0;
    }
}
