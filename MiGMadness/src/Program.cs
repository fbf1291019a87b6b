namespace MiGMadness
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (MiGMadnessGame game = MiGMadnessGame.Instance)
            {
                game.Run();
            }
        
        }
    }
#endif
}
