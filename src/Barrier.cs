/*
 * A block that fades out once the level difficulty reaches its threshold and starts a short
 * destruction countdown after it is hit. Update latches the hit and drains destroyTime each call.
 * Deciding when the timer has run out and removing the block is left to whoever reads DestroyTime.
 * Draw recomputes the tint from the threshold on every call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FendaLin
{
    class Barrier
    {
        // Animations
        Texture2D texture;

        /// <summary>
        /// Starts at 0.15 seconds. Nothing stops it at zero, so it keeps going negative while
        /// Update runs.
        /// </summary>
        private System.TimeSpan destroyTime = System.TimeSpan.FromSeconds(0.15f);
        private int threshold = 4;
        private Vector2 origin;
        public bool toBeDestroyed;

        public Color BarrierColor;

        private Vector2 basePosition;
        private Level level;

        public System.TimeSpan DestroyTime
        {
            get { return destroyTime; }
        }

        public int Threshold
        {
            get { return threshold; }
        }

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get
            {
                return basePosition;
            }
        }

        public Circle BoundingCircle
        {
            get
            {
                    // The radius is two thirds of a tile width, for example 32 when a tile is 48
                    // wide.
                    return new Circle(Position, Tile.Width * 2.0f / 3.0f);
            }
        }

        public Barrier(Level level, Vector2 position, int threshold)
        {
            this.level = level;
            basePosition = position;
            this.threshold = threshold;
            BarrierColor = Color.Black;
            LoadContent();
        }

        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Tiles/Block_solid0");
            // The origin is set to the texture centre, so Position marks the middle of the block
            // rather than its top-left corner.
            origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
        }


        public void Update(bool wasHit, GameTime gameTime)
        {
            // The flag is never cleared, so the countdown continues on later calls even when
            // wasHit is false.
            if (wasHit) toBeDestroyed = true;
            if (toBeDestroyed) destroyTime -= gameTime.ElapsedGameTime;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            float alpha = 1.0f;
            // At or above the threshold the block is drawn at 20% opacity. For example, threshold
            // 5 at difficulty 5 gives Color.Red * 0.2.
            if (level.Difficulty >= threshold) alpha = 0.2f;

            // Threshold 5 is red, 10 is green, and anything else is blue. This replaces the Black
            // set in the constructor on the first Draw.
            if (threshold == 5) BarrierColor = Color.Red * alpha;
            else if (threshold == 10) BarrierColor = Color.Green * alpha;
            else BarrierColor = Color.Blue * alpha;

            spriteBatch.Draw(texture, Position, null, BarrierColor, 0, origin, 1.0f, SpriteEffects.None, 0);
        }
    }
}
