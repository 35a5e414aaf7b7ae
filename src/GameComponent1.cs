using Microsoft.Xna.Framework;

namespace FendaLin
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GameComponent1 : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// Does no work beyond the XNA base class; it must still be added to the game's component
        /// list before Initialize and Update are ever called on it.
        /// </summary>
        public GameComponent1(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            // Keep the base call last so any setup added above it runs before the base
            // initialization.
            base.Initialize();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Keep the base call so any XNA-side per-frame bookkeeping still runs.
            base.Update(gameTime);
        }
    }
}
