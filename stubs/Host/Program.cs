// Stand-in for the Unity player's executable: `dotnet run --project stubs/Host` starts the game at
// the main menu and runs one typed command a line from standard input (see GameHost).
using System;

public static class Program
{
    public static void Main()
    {
        GameHost.Start(GameHost.DefaultSaveFolder());
        bool echo = Console.IsInputRedirected;
        string line;
        while (!GameHost.quit && (line = Console.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
            }
            string output = GameHost.Run(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        // The end of input quits too.
        if (!GameHost.quit)
        {
            GameHost.Run("quit");
        }
    }
}
