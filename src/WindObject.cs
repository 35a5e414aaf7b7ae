using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// A gust of wind that blows across the screen.
    /// </summary>
    class WindObject
    {
        bool markForRemoval = false;

        public bool MarkedForRemoval
        {
            get { return markForRemoval; }
        }
        
        Vector2 position;

        public Level Level
        {
            get { return level; }
        }
        Level level;
        
        /// <summary>
        /// Gets the current position.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
        }

        private bool large;
        private bool blowingRight;
        private Texture2D textureSmall;
        private Texture2D textureLarge;
        /// <summary>
        /// Each gust has its own unseeded Random, so gusts built in the same instant still pick
        /// their heights apart.
        /// </summary>
        private Random rand = new Random();

        public WindObject(Level level, bool large, bool blowingRight)
        {
            this.level = level;
            this.large = large;
            this.blowingRight = blowingRight;
            if (blowingRight)
            {
                // Rightward gusts start 250 units left of zero and leftward ones at 1500, so each
                // enters from off screen; the vertical spot is 0 to 799.
                position = new Vector2(-250, rand.Next(800));
            }
            else
            {
                position = new Vector2(1500, rand.Next(800));
            }
            LoadContent();
        }

        /// <summary>
        /// Loads the wind textures for the blowing direction.
        /// </summary>
        public void LoadContent()
        {
            if (blowingRight)
            {
                textureSmall = Level.Content.Load<Texture2D>("Sprites/WindSmall_Flip");
                textureLarge = Level.Content.Load<Texture2D>("Sprites/WindLarge_Flip");
            }
            else
            {
                textureSmall = Level.Content.Load<Texture2D>("Sprites/WindSmall");
                textureLarge = Level.Content.Load<Texture2D>("Sprites/WindLarge");
            }
        }

        /// <summary>
        /// Updates the wind's position and marks it for removal once it leaves the screen.
        /// </summary>
        /// <param name="gameTime">time the game has been running</param>
        public void Update(GameTime gameTime)
        {
            // Speed is per update call, not scaled by elapsed time, so gust speed follows the
            // frame rate.
            float windSpeed = 10;
            // Large gusts move 25 units per update leftward, against 10 for small ones.
            if (large) windSpeed *= 2.5f;
            if (blowingRight)
            {
                // Rightward gusts move 1.3 times faster: 13 per update when small, 32.5 when
                // large.
                position += new Vector2(windSpeed * 1.3f, 0);
                // Removal bounds match the spawn points, so a gust is marked only after crossing
                // the whole screen.
                if (position.X > 1500) markForRemoval = true;
            }
            else
            {
                position -= new Vector2(windSpeed, 0);
                if (position.X < -250) markForRemoval = true;
            }
        }

        /// <summary>
        /// Draws the wind.
        /// </summary>
        /// <param name="gameTime">elapsed time</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            if (large)
            {
                color = new Color(1f, 1f, 1f, .3f);
                // A large gust draws the large texture at 30% opacity, and then the small texture
                // on top with that same color.
                spriteBatch.Draw(textureLarge, position, color);
            }
            else color = new Color(1f, 1f, 1f, .85f);
            spriteBatch.Draw(textureSmall, position, color);
        }
    }
}
