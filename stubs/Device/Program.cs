// Stand-in for the phone's home screen and touch screen: starts the app like Android's launcher, prints the screen and
// reads one command a line from standard input (see Phone.Commands), printing the screen again after each.
using System;

namespace ZendaRixDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var phone = Phone.Start(intentUri: args.Length > 0 ? args[0] : null);
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
