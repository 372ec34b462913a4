// The start program: plays the game's Android build on this machine, one typed command a line.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = new Session(Console.Out);
            session.Start();
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                try
                {
                    session.Execute(line);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
            session.Quit();
            return 0;
        }
    }
}
