using System;

namespace Phonics.Example
{
    /// <summary> Starts the game and plays the commands typed on standard input, one a line. </summary>
    public static class Program
    {
        public static void Main()
        {
            var host = new Host();
            host.Start();
            Console.WriteLine(host.Execute("look"));
            string line;
            while (!host.Ended && (line = Console.ReadLine()) != null)
            {
                var output = host.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
        }
    }
}
