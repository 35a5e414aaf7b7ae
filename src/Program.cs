namespace FendaLin
{
#if WINDOWS || XBOX
    static class Program
    {
        /// The main entry point for the application.
        static void Main(string[] args)
        {
            using (PlatformerGame game = new PlatformerGame())
            {
                VirtualGamePad.Attach();
                game.Run();
            }
        }
    }
#endif
}
