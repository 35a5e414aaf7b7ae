using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace FendaLin
{
    /// <summary>
    /// An object that moves back and forth along a rail.
    /// </summary>
    class RailObject
    {
        private Texture2D solidTexture;
        private Vector2 origin;
        private Vector2 positionStart;
        private Vector2 positionEnd;


        private bool goingRight = true;

        Vector2 position;
        

        Level level;

        public Level Level
        {
            get { return level; }
        }

        /// <summary>
        /// Gets the current position.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gets a rectangle which bounds this rail object in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // The box begins 8 units up-left of the position and is a fixed 192 by 80,
                // whatever the texture.
                return new Rectangle(
                (int)position.X - 0 - 8,
                (int)position.Y - 0 - 8,
                192,
                80);
            }
        }

        /// <summary>
        /// Constructs a new rail object.
        /// </summary>
        public RailObject(Level level, Vector2 positionStart, Vector2 positionEnd)
        {
            this.level = level;
            this.positionStart = positionStart;
            this.positionEnd = positionEnd;
            // Starts at the rail's start moving right.
            position = positionStart;
            LoadContent();
        }

        /// <summary>
        /// Loads the rail object's texture.
        /// </summary>
        public void LoadContent()
        {
            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");
            origin = new Vector2(0, 0);
        }

        /// <summary>
        /// Sets the end position of the rail.
        /// </summary>
        /// <param name="newPos">new end position of the rail</param>
        public void SetEnd(Vector2 newPos)
        {
            // Takes effect on the next turn check; if the new end lies behind the object it turns
            // back on the next update.
            positionEnd = newPos;
        }

        /// <summary>
        /// Moves the object back and forth between the start and end of the rail.
        /// </summary>
        /// <param name="gameTime">time the game has been running</param>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (goingRight) 
            { 
                // Moves 100 units per second, scaled by elapsed time.
                position += new Vector2(elapsed * 100, 0);
                // Turns 140 units short of the end, keeping the object's body within the rail; a
                // rail shorter than 140 makes it turn on the first step.
                if (position.X > positionEnd.X - 140) goingRight = false;
            }
            else 
            { 
                position -= new Vector2(elapsed * 100, 0);
                // Turns once it passes the start, so it can overshoot by up to one frame's step.
                if (position.X < positionStart.X) goingRight = true;
            }
        }

        /// <summary>
        /// Draws nothing; the object is only used through its bounds.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }
    }
}
