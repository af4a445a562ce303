using System;

namespace Home
{

    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The using block disposes the game and its graphics resources once Run returns.
            using (var game = new Home())
                game.Run();
        }
    }
}
