// The start on the headless phone: runs the app and reads one command a line from standard input (which may
// be piped, so a whole job runs from a file); the end of input quits.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main()
        {
            var device = new Device();
            device.Start();
            Console.WriteLine(device.Screen());
            while (!device.HasQuit)
            {
                Console.Write("> ");
                var command = Console.ReadLine();
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine(command ?? "quit");
                }

                Console.WriteLine(device.Run(command));
            }

            device.Stop();
        }
    }
}
