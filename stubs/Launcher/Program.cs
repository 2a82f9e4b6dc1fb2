// Stand-in for the phone: the launcher starts the app and the console is its screen.
using System;
using System.Linq;
using System.Threading;
using Android.StandIn;

namespace NORTALIX.Launcher
{
    /// <summary>
    /// Configures the server and starts the app, then runs typed commands, printing each answer or
    /// error and the redrawn screen until quit, end of input or the app ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = Launcher.Configure();
            Console.WriteLine("server " + server + " (its state: " + server + "/admin/state)");
            Screen.Message += line => Console.WriteLine("> " + line);
            // The replacement server started here texts the receivers' codes to this console.
            if (Server.ServerHost.Store != null)
                Server.ServerHost.Store.TextSent += (number, text) => Console.WriteLine("> SMS to " + number + ": " + text);
            UiThread.Crashed += e => Console.WriteLine("! " + string.Join("\n", e.ToString().Split('\n').Take(4)));
            var ended = new ManualResetEventSlim();
            ActivityHost.EndedChanged += () => { if (ActivityHost.Ended) ended.Set(); };
            Launcher.Start();
            UiThread.WaitIdle(300);
            Console.WriteLine(ConsoleScreen.Render());
            Console.WriteLine("type help for the commands");
            string line;
            while (!ended.IsSet && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                try
                {
                    var answer = ConsoleScreen.Execute(line);
                    if (answer.Length > 0)
                        Console.WriteLine(answer);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e.InnerException ?? e).Message);
                }
                if (!ended.IsSet)
                    Console.WriteLine(ConsoleScreen.Render());
            }
            return 0;
        }
    }
}
