using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FendaLin
{
    /// <summary>
    /// The boss that moves along a track and fires at the player.
    /// </summary>
    class Boss
    {
        // Animations
        Animation normalAnim;
        Animation bit16Anim;
        Animation bit16Laugh;

        private int damageCount;

        public Level Level
        {
            get { return level; }
        }
        Level level;

        public int DamageCount
        {
            get { return damageCount; }
        }

        Vector2 position;
        Vector2 basePosition1;
        Vector2 basePosition2;
        SpriteEffects flip = SpriteEffects.None;
        float trackTime = 0.0f;
        float maxTrackTime = 5.0f;
        float shotTime = 1.0f;

        // shooting info
        private bool makeFireball;
        private Vector2 fireballVelocity;

        public Vector2 Position
        {
            get { return position; }
        }

        public float TrackTime
        {
            get { return trackTime; }
        }

        public bool MakeFireball
        {
            get { return makeFireball; }
        }

        public Vector2 FireballVelocity
        {
            get { return fireballVelocity; }
        }

        /// <summary>
        /// Gets a rectangle which bounds this boss in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // Subtracting 128 treats Position as offset 128 from the frame's top-left before
                // the local bounds are added.
                int left = (int)Math.Round(Position.X - 128) + localBounds.X;
                int top = (int)Math.Round(Position.Y - 128) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        // The bounds of the boss
        Rectangle localBounds;

        private AnimationPlayer sprite;

        /// <summary>
        /// Constructs a new boss and loads its animations.
        /// </summary>
        /// <param name="position1"></param>
        /// <param name="position2"></param>
        public Boss(Level level, Vector2 position1, Vector2 position2)
        {
            basePosition1 = position1;
            this.level = level;
            basePosition2 = position2;
            LoadContent();
        }

        /// <summary>
        /// Load the boss's animations for this level.
        /// </summary>
        public void LoadContent()
        {
            // Load animated textures.
            string basePath = "Sprites/Chaos/";
            normalAnim = new Animation(Level.Content.Load<Texture2D>(basePath + "Chaos1_attack"), 0.125f, true, 256, 201, 11, 4);
            bit16Anim = new Animation(Level.Content.Load<Texture2D>(basePath + "Chaos2_attack"), 0.125f, true, 360, 360, 12, 4);
            bit16Laugh = new Animation(Level.Content.Load<Texture2D>(basePath + "Chaos2_laugh"), 1 / 12f, true, 256, 256, 18, 5);

            // Width and height are both taken from the frame width: 256 gives a box 89 wide and
            // 179 tall, sitting at the bottom of the 201-high frame.
            int width = (int)(normalAnim.FrameWidth * 0.35);
            int left = (normalAnim.FrameWidth - width) / 2;
            int height = (int)(normalAnim.FrameWidth * 0.7);
            int top = (normalAnim.FrameHeight - height);

            localBounds = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Handle basic updates - move along the track, then handle firing.
        /// </summary>
        /// <param name="gameTime">Time elapsed</param>
        public void Update(GameTime gameTime)
        {
            MoveOnTrack(gameTime);

            HandleFiring(gameTime);
        }

        /// <summary>
        /// Moves the boss along the track.
        /// </summary>
        /// <param name="gameTime"></param>
        public void MoveOnTrack(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;


            // Track time counts down to zero and is clamped there, so a finished sweep leaves pos
            // at 0.
            if (trackTime > 0)
            {
                trackTime -= elapsed;
            }
            else trackTime = 0;

            // Difficulty 1 and below keep the boss fixed at the first base position.
            if (Level.Difficulty <= 1) position = basePosition1;
            else
            {
                // pos goes from 1 down to 0 over the 5 second sweep started by LevelUp.
                float pos = trackTime / maxTrackTime;

                float bounceFactor = -500.0f;
                if (Level.Difficulty % 2 == 1)  // odd # difficulty. Leftmost start
                {
                    // Arc offset is 4 * -500 * (1 - pos) * pos: zero at both ends and -500 at pos
                    // 0.5, so the boss rises 500 units mid-sweep.
                    position.Y = basePosition1.Y + 4.0f * bounceFactor * (1.0f - pos) * pos;
                    // Odd difficulties move X from the second base position toward the first as
                    // pos falls; even difficulties do the reverse.
                    position.X = pos * basePosition2.X + (1 - pos) * basePosition1.X;
                }
                else  // even # difficulty.  Rightmost start.
                {
                    position.Y = basePosition2.Y + 4.0f * bounceFactor * (1.0f - pos) * pos;
                    position.X = pos * basePosition1.X + (1 - pos) * basePosition2.X;
                }
            }
        }

        /// <summary>
        /// Handles the boss shooting.
        /// </summary>
        /// <param name="gametime"></param>
        public void HandleFiring(GameTime gametime)
        {
            // Cleared each update so a fireball is requested only on the frame a shot fires.
            makeFireball = false;
            float elapsed = (float)gametime.ElapsedGameTime.TotalSeconds;

            shotTime -= elapsed;
            if (shotTime <= 0)
            {
                shotTime = 0.3f;
                // Farther targets slow the fire rate: 0.3 seconds plus 0.01 times the root of the
                // distance, so 400 units away gives 0.5 seconds.
                shotTime += 0.01f * ((float)Math.Sqrt((Vector2.Distance(Level.Player.Position, Position))));
                fireballVelocity = Level.Player.Position - Position;
                // Normalizes the aim to 200 units per second; the player standing exactly on the
                // boss makes the distance zero and the velocity non-finite.
                fireballVelocity = 200.0f * fireballVelocity / Vector2.Distance(Level.Player.Position, Position);
                makeFireball = true;
                if (Level.TurboMode) fireballVelocity *= 1.2f; // claw must go faster in turbo mode.
            }
        }

        /// <summary>
        /// Makes the claw track the player.
        /// </summary>
        public void LevelUp()
        {
            // Restarts the full 5 second sweep along the track.
            trackTime = maxTrackTime;
        }

        /// <summary>
        /// Draws the boss platformer
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            flip = SpriteEffects.None;

            // Difficulties 0 to 3 use the first attack sheet, 4 to 6 the second, 7 and up the
            // laugh; the flips face the sprite toward its sweep direction.
            if (Level.Difficulty < 4)
            {
                sprite.PlayAnimation(normalAnim);
                if (Level.Difficulty == 1 || Level.Difficulty == 3) flip = SpriteEffects.FlipHorizontally;
            }
            else if (Level.Difficulty < 7)
            {
                sprite.PlayAnimation(bit16Anim);
                if (Level.Difficulty == 5) flip = SpriteEffects.FlipHorizontally;
            }
            else sprite.PlayAnimation(bit16Laugh);

            // Above difficulty 3 the larger sheets are drawn 20 units lower.
            if (this.Level.Difficulty > 3)
                sprite.Draw(gameTime, spriteBatch, position + new Vector2(0, 20), flip, Color.White, level.IsPaused);
            else
                sprite.Draw(gameTime, spriteBatch, position, flip, Color.White, level.IsPaused);
        }

        /// <summary>
        /// Sets the claw's damage count to start lower for easier levels.
        /// </summary>
        /// <param name="count"></param>
        public void SetDamageCount(int count)
        {
            // Only stores the count; nothing in this class raises or checks it.
            damageCount = count;
        }
    }
}
