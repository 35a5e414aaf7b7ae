using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// A very simple gem that bobs on the screen.
    /// </summary>
    class Gem
    {
        Texture2D texture;
        Texture2D solidTexture;

        Vector2 origin;

        public readonly int PointValue;
        public readonly Color Color;

        // Stores the time the gem has been wobbling.
        float wobbleTime = 0.0f;

        // This is the position of the gem ignoring any active wobbling.
        Vector2 basePosition;

        float wobbleX;
        float wobbleY;

        float wobshift;

        Level level;

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            // The drawn and collided position sits 5 pixels above the base point, so the wobble
            // centres slightly higher than the spawn point.
            get { return basePosition + new Vector2(wobbleX,wobbleY-5); }
        }

        public Circle BoundingCircle
        {
            // Collision radius is fixed and does not follow the texture size.
            get { return new Circle(Position, Tile.Width / 3.0f); }
        }

        /// <summary>
        /// The wobshift value offsets the wobble phase so gems placed side by side do not bob in
        /// step.
        /// </summary>
        public Gem(Level level, Vector2 position, int wobshift)
        {
            this.level = level;
            basePosition = position;
            this.wobshift = wobshift;

            PointValue = 250;
            Color = Color.Yellow;

            LoadContent();
        }

        /// <summary>
        /// Loads a particular gem image.
        /// </summary>
        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Sprites/clock1");
            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");

            origin = new Vector2(texture.Width / 2.0f, texture.Height / 2.0f);
        }

        /// <summary>
        /// Bounces up and down in the air to entice players to collect them.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Wobble time stops while the level is paused, so the gem freezes in place instead of
            // jumping when play resumes.
            if (!level.IsPaused) wobbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Wobble!
            double wobbleTime2 = wobbleTime * 12 + 74.13f*wobshift;
            double wobbleTime3 = wobbleTime * 12 + 45.92f*wobshift;

            // Vertical bob swings by 0.2 of the texture width at half the base rate; with a 32
            // pixel texture that is about 6.4 pixels each way.
            wobbleY = (float)Math.Cos(.5*wobbleTime3 ) * .2f * texture.Width;
            // Horizontal sway is a quarter as wide as the bob and faster, so the path is a loop
            // rather than a straight line.
            wobbleX= (float)Math.Cos(1.2*wobbleTime2 ) * .05f * texture.Width;

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, null, Color, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
