/*
 * A player shot that travels horizontally at 1000 px/s and drifts vertically by 20 px/s per unit
 * of shotTilt. Its position is rounded to whole pixels each update. A fixed-radius circle gives it
 * a collision area, and it is drawn with one of two textures depending on the level's power.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    class Laser
    {
        Texture2D shot1Texture;
        Texture2D shot2Texture;
        public readonly Color Color;
        Vector2 velocity;

        private float shotTilt;

        private Level level;
        public Level Level { get { return level; } }

        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Circle BoundingCircle
        {
            get { return new Circle(Position, 21.333333f); }
        }

        public Laser(Level level, Vector2 position, bool facingRight, float shotTilt)
        {
            this.level = level;
            this.position = position;

            // The shot's horizontal speed is fixed for its whole life. Only the vertical drift is
            // set again in Update.
            if (facingRight) velocity.X = 1000.0f;
            else velocity.X = -1000.0f;
            Color = Color.White;
            this.shotTilt = shotTilt;

            LoadContent();
        }

        public void LoadContent()
        {
            shot1Texture = Level.Content.Load<Texture2D>("Sprites/shot1");
            shot2Texture = Level.Content.Load<Texture2D>("Sprites/shot2");
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // For example, a tilt of 2 gives 40 px/s downward.
            velocity.Y = 20.0f * shotTilt;
            Position += velocity * elapsed;
            Position = new Vector2((float)System.Math.Round(Position.X), (float)System.Math.Round(Position.Y));
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(12, 12);

            // Power levels 1 and 2 draw shot1, and anything above 2 draws shot2. At power 0 or
            // below nothing is drawn, even though the shot still moves.
            if(Level.PowerLevel > 0 && Level.PowerLevel <= 2)        spriteBatch.Draw(shot1Texture, Position, null, Color, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
            if (Level.PowerLevel > 2) spriteBatch.Draw(shot2Texture, Position, null, Color, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
