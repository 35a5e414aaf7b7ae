/*
 * A door at a grid cell that stays solid while its countdown is above zero. Because solidTime
 * starts at 2.5 seconds, the door begins solid. ShutUp re-arms or extends the countdown, and
 * Update drains it and derives isSolid from it. Draw makes the door more opaque the more time
 * remains.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FendaLin
{
    class BlastDoor
    {
        // Animations
        Texture2D texture;

        private System.TimeSpan solidTime = System.TimeSpan.FromSeconds(2.5);
        private int threshold = 4;
        private Vector2 origin;
        private bool isSolid;
        private int gridX;
        private int gridY;

        public Color BarrierColor;

        private Vector2 basePosition;
        private Level level;

        public System.TimeSpan SolidTime
        {
            get { return solidTime; }
        }

        public bool IsSolid
        {
            get { return isSolid; }
        }

        public int GridX
        {
            get { return gridX; }
        }
        public int GridY
        {
            get { return gridY; }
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
                    return new Circle(Position, Tile.Width * 2.0f / 3.0f);
            }
        }

        
        public BlastDoor(Level level, Vector2 position, int gridX, int gridY)
        {
            this.level = level;
            basePosition = position;
            this.gridX = gridX;
            this.gridY = gridY;

            LoadContent();
        }

        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Tiles/BlastDoor");
            origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
        }

        public void ShutUp()
        {
            // With more than 1.5 seconds left, the timer resets to the 2.5 cap; otherwise one
            // second is added. For example, 0.4 becomes 1.4, 2.0 becomes 2.5, 1.5 exactly becomes
            // 2.5, and -0.1 becomes 0.9.
            if (solidTime > System.TimeSpan.FromSeconds(1.5))
                solidTime = System.TimeSpan.FromSeconds(2.5);
            else
                solidTime += System.TimeSpan.FromSeconds(1.0);
            // Setting the flag here makes the door read as solid straight away, before the next
            // Update.
            isSolid = true;
        }

        public void Update(GameTime gameTime)
        {
            // The last decrement can leave solidTime slightly below zero. The next call then sees
            // it as not positive and clears isSolid.
            if (solidTime > System.TimeSpan.FromSeconds(0))
            {
                solidTime -= gameTime.ElapsedGameTime;
                isSolid = true;
            }
            else isSolid = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            float alpha = 0.15f;

            // Opacity is 0.3 plus 0.28 per remaining second: 2.5 seconds gives 1.0, 1 second gives
            // 0.58, and near zero gives 0.3. A non-solid door stays at 0.15.
            if (isSolid) alpha = 0.3f + (0.28f * (float)solidTime.TotalSeconds);

            BarrierColor = Color.White * alpha;

            spriteBatch.Draw(texture, Position, null, BarrierColor, 0, origin, 1.0f, SpriteEffects.None, 0);
        }
    }
}
