/*
 * A teleport pad with a cooldown, a destination set from outside, and a track number that picks
 * its tint. OnUsed starts a 6 second cooldown and raises Activated, and Update clears Activated at
 * the end of every call. Activated therefore has to be read between OnUsed and the next Update.
 * GlobalCooldown lets the caller hold a pad off for at least 3 seconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FendaLin
{
    class Teleporter
    {
        // Animations
        Animation idleanim;
        Animation teleanim;
        AnimationPlayer sprite;

        private Vector2 position;
        private Vector2 destination;
        private float cooldownTime;
        private bool activated;

        private int track;
        private int spot;

        private Level level;

        public Vector2 Position
        {
            get { return position; }
        }
        public Vector2 Destination
        {
            get { return destination; }
        }
        public float CooldownTime
        {
            get { return cooldownTime; }
        }
        public bool Activated
        {
            get { return activated; }
        }
        public int Track
        {
            get { return track; }
        }
        public int Spot
        {
            get { return spot; }
        }
        public Level Level
        {
            get { return level; }
        }

        public Circle BoundingCircle
        {
            get
            {
                // The radius is a fixed 30 units and does not depend on the tile size.
                return new Circle(Position, 30.0f);
            }
        }

        public Teleporter(Level level, Vector2 position, int track, int spot)
        {
            this.level = level;
            this.position = position;
            this.track = track;
            this.spot = spot;

            LoadContent();
        }

        public void LoadContent()
        {
            idleanim = new Animation(this.Level.Content.Load<Texture2D>("Sprites/teleporter_idle"), 0.1f, false, 96, 96, 1, 1);
            // A frame time of 3/11 second makes the 11 frames of 96×96 last 3 seconds in total.
            teleanim = new Animation(this.Level.Content.Load<Texture2D>("Sprites/teleporter"), 3 * (1/11.0f), true, 96, 96, 11, 4);
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            // The teleport animation plays for as long as any cooldown remains; otherwise the idle
            // one plays.
            if (cooldownTime > 0.0f)
            {
                cooldownTime -= elapsed;
                sprite.PlayAnimation(teleanim);
            }
            else
                sprite.PlayAnimation(idleanim);

            // Cleared on every call, so Activated is true for at most one step after a successful
            // OnUsed.
            activated = false;
        }

        public void OnUsed()
        {
            // Only a pad whose cooldown has expired fires. A second use within 6 seconds leaves
            // activated false and does not restart the timer.
            if (cooldownTime <= 0.0f)
            {
                cooldownTime = 6.0f;
                activated = true;
            }
            else
                activated = false;
        }

        public void GlobalCooldown()
        {
            // This only raises the cooldown: 1 second becomes 3, while 5 stays 5.
            if (cooldownTime < 3.0f) cooldownTime = 3.0f;
        }

        public void SetDestination(Vector2 setDest)
        {
            destination = setDest;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Color color = Color.PaleTurquoise;
            // Track 1 is tinted gold and track 2 violet-red; any other track stays turquoise.
            if (track == 1) color = Color.PaleGoldenrod;
            if (track == 2) color = Color.PaleVioletRed;

            // The sprite is drawn 54 pixels below Position.
            sprite.Draw(gameTime, spriteBatch, Position + new Vector2(0, 54), SpriteEffects.None, color, level.IsPaused);
        }
    }
}
