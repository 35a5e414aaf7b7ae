/*
 * A bobbing pickup that floats around its base position and disappears after 10 s, or 6.5 s in
 * turbo mode. Its timers freeze while the game is paused. Position, and the circle built from it,
 * follow the bob, so collisions track the drawn sprite. OnDetonate only plays the sound unless
 * muted; using the pickup up is the caller's job.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    class PickupKaboom
    {
        Texture2D texture;
        Vector2 origin;

        SoundEffect kaboomSound;

        float wobbleX;
        float wobbleY;

        float wobshift;

        Vector2 basepos;

        public bool IsGone { get { return isGone; } }
        /// <summary>
        /// The reported position sits 5 px above the base, plus the current wobble.
        /// </summary>
        public Vector2 Position { get { return basepos + new Vector2(wobbleX, wobbleY - 5f); } }

        public Circle BoundingCircle { get { return new Circle(Position, 20f); } }

        Level level;
        public Level Level { get { return level; } }

        float fadeAwayTime = 10f;
        bool isGone = false;
        float wobbleTime = 0f;

        public PickupKaboom(Level level, Vector2 position, float wobs)
        {
            this.level = level;
            basepos = position;
            // wobs shifts the wobble phases, so pickups created with different values bob out of
            // step.
            wobshift = wobs;
            if (level.TurboMode) fadeAwayTime = 6.5f;
            else fadeAwayTime = 10f;

            LoadContent();
        }

        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Sprites/nuke");
            origin = new Vector2(texture.Width / 2.0f, texture.Height / 2.0f);
            kaboomSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_levelup");
        }

        public void Update(GameTime gameTime)
        {
            if (!level.IsPaused)
            {
                fadeAwayTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                wobbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Clamping at zero keeps the timer from going negative, since it is also read while
            // paused.
            fadeAwayTime = Math.Max(0f, fadeAwayTime);
            if (fadeAwayTime <= 0f)
                isGone = true;

            double wobarg1 = wobbleTime * 12f + 74.13f * wobshift;
            double wobarg2 = wobbleTime * 12f + 45.92f * wobshift;

            // Vertical bob is cos(6t) with an amplitude of 20% of the texture width, a period of
            // about 1.05 s. Horizontal sway is cos(14.4t) with an amplitude of 5% of the width, a
            // period of about 0.44 s. A 40 px wide texture bobs ±8 px vertically and ±2 px
            // horizontally.
            wobbleY = ((float)Math.Cos(0.5 * wobarg2)) * 0.2f * texture.Width;
            wobbleX = ((float)Math.Cos(1.2 * wobarg1)) * 0.05f * texture.Width;
        }
        
        public void OnDetonate()
        {
            if(!level.IsMuted)
                kaboomSound.Play();
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, null, Color.White, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
