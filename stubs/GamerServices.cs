// Stand-in for Microsoft.Xna.Framework.GamerServices, which MonoGame does not have.
// Sign-in is not rebuilt: every pad has a local gamer and the guide never shows.
// Guide.IsTrialMode is the game's trial check and answers trial (unpaid) unless a test sets it.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// The guide overlay never shows on this machine.
        public static bool IsVisible { get { return false; } }

        /// True until a test of the full version sets SimulateTrialMode to false.
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        internal static bool SimulateTrialMode { get; set; } = true;

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = { new SignedInGamer(), new SignedInGamer(), new SignedInGamer(), new SignedInGamer() };

        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }
    }
}
