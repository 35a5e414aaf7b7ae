/*
 * A timed score-multiplier pickup that bobs in place and disappears after a countdown. The
 * constructor fixes its values (30 points, multiplier 2, white tint), picks the countdown and
 * loads the texture and sound. Update, run each frame, advances the countdown and a wobble clock
 * while the level is unpaused, then sets IsGone once the countdown reaches zero. Position and
 * BoundingCircle add the current wobble offset to the base position, so drawing and collision
 * follow the bobbing. OnCollected only plays the sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// A score multiplier pickup that fades away after a while.
    /// </summary>
    class UpgradeScore
    {
        Texture2D texture;
        Vector2 origin;
        SoundEffect collectedSound;

        public readonly int PointValue;

        public readonly int ScoreMultiplier;

        public readonly Color Color;

        private float wobbleX;
        private float wobbleY;
        /// <summary>
        /// Per-instance phase shift, so neighbouring pickups bob out of step.
        /// </summary>
        private float wobshift;
        /// <summary>
        /// Seconds of unpaused time left; the constructor overwrites this value.
        /// </summary>
        private float fadeAwayTime = 10.0f;
        private bool isGone = false;
        private float wobbleTime = 0.0f;

        public bool IsGone
        {
            get { return isGone; }
        }

        Vector2 basePosition;
        Level level;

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
                // The radius is a third of a tile width, centred on the wobbled Position.
                return new Circle(Position, Tile.Width / 3.0f);
            }
        }

        /// <summary>
        /// Constructs a new UpgradeScore.
        /// </summary>
        public UpgradeScore(Level level, Vector2 position, float wobs)
        {
            this.level = level;
            basePosition = position;
            wobshift = wobs;
            // Turbo mode shortens the lifetime from 10 to 6.5 seconds.
            if (level.TurboMode) fadeAwayTime = 6.5f;
            else fadeAwayTime = 10.0f;

            PointValue = 30;
            ScoreMultiplier = 2;
            Color = Color.White;

            LoadContent();
        }

        /// <summary>
        /// Loads the multiplier texture and sound.
        /// </summary>
        public void LoadContent()
        {

            texture = Level.Content.Load<Texture2D>("Sprites/Multiplier");
            // The centre origin makes Position the sprite's centre, matching the bounding circle.
            origin = new Vector2(texture.Width / 2.0f, texture.Height / 2.0f);

            // Load sound.
            collectedSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_levelup");
        }

        /// <summary>
        /// Bounces up and down in the air to entice collection.
        /// </summary>
        /// <param name="gameTime">Time elapsed.</param>
        public void Update(GameTime gameTime)
        {
            if (!level.IsPaused)
            {
                fadeAwayTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                wobbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Clamping keeps the timer at zero, so IsGone stays true and is never reset.
            fadeAwayTime = Math.Max(0, fadeAwayTime);
            if (fadeAwayTime <= 0) isGone = true;


            double wobbleTime2 = wobbleTime * 12 + 74.130f * wobshift;
            double wobbleTime3 = wobbleTime * 12 + 45.920f * wobshift;

            // The vertical swing is 0.2 of the texture width at 6 rad/s; the horizontal swing is
            // 0.05 at 14.4 rad/s. For a 40-pixel texture that is ±8 and ±2 pixels.
            wobbleY = ((float)Math.Cos(0.5 * wobbleTime3)) * 0.2f * texture.Width;
            wobbleX = ((float)Math.Cos(1.2 * wobbleTime2)) * 0.05f * texture.Width;
        }

        /// <summary>
        /// Called when this score upgrade has been collected by the player.
        /// </summary>
        public void OnCollected()
        {
            if (!level.IsMuted) collectedSound.Play();
        }

        /// <summary>
        /// Draws an upgrade score
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, null, Color,
                0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
