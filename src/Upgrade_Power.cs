/*
 * A 250-point orange pickup that bobs around a base position, can fall, and expires after a timer.
 * Update advances the timers only while the level is unpaused. It clamps the remaining time, sets
 * isGone once the time reaches zero, and recomputes the wobble offsets that Position adds to the
 * base. Draw tints the texture and centres it on Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FendaLin
{
    class Upgrade_Power
    {
        // Animations
        Texture2D texture;

        private float fadeAwayTime = 10.0f;
        private bool isGone = false;
        private Vector2 origin;
        public readonly int PointValue;
        public readonly Color Color;
        private bool falling;

        private float wobbleTime = 0.0f;
        private float wobbleX;
        private float wobbleY;
        private float wobshift;

        private Vector2 basePosition;
        private Level level;

        public bool IsGone
        {
            get { return isGone; }
        }

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get
            {
                return basePosition + new Vector2(wobbleX, wobbleY);
            }
        }

        public Circle BoundingCircle
        {
            get
            {
                    // The radius is a third of a tile width and follows the wobbling Position, not
                    // the base.
                    return new Circle(Position, Tile.Width / 3.0f);
            }
        }

        public Upgrade_Power(Level level, Vector2 position, bool falling, float wobs)
        {
            this.level = level;
            basePosition = position;
            this.falling = falling;
            wobshift = wobs;
            // Turbo mode shortens the lifetime from 10 to 6.5 seconds.
            if (level.TurboMode) fadeAwayTime = 6.5f;
            else fadeAwayTime = 10.0f;

            PointValue = 250;
            Color = Color.Orange;

            LoadContent();
        }

        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Sprites/level_3_pickup");
            origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
        }


        public void Update(GameTime gameTime)
        {
            if (!level.IsPaused) {
                fadeAwayTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                wobbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Clamping keeps the remaining time at zero or above.
            fadeAwayTime = System.Math.Max(0.0f, fadeAwayTime);

            if (fadeAwayTime <= 0.0f) isGone = true;

            // wobshift shifts the phase, so pickups with different values do not bob in step. The
            // X and Y waves use different multipliers, which makes their phases differ too.
            double wobbleTime2 = wobbleTime * 12f + 74.13f * wobshift;
            double wobbleTime3 = wobbleTime * 12f + 45.92f * wobshift;
            // The vertical swing is 0.2 of the texture width and the horizontal one 0.05, so a
            // 32-pixel texture moves ±6.4 and ±1.6. The Y wave is cos(6t), a period of about 1.05
            // seconds; the X wave is cos(14.4t), about 0.44 seconds.
            wobbleY = (float)System.Math.Cos(0.5 * wobbleTime3) * 0.2f * texture.Width;
            wobbleX = (float)System.Math.Cos(1.2 * wobbleTime2) * 0.05f * texture.Width;

            if (falling && !level.IsPaused) {
                // Moves 3 units per unpaused Update call (180 a second at the fixed 60 updates).
                basePosition.Y += 3f;
            }
        }
        public void OnCollected()
        {
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The texture is drawn around its centre origin, using the readonly orange Color.
            spriteBatch.Draw(texture, Position, null, Color, 0, origin, 1.0f, SpriteEffects.None, 0);
        }
    }
}
