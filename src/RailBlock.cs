/*
 * Models a red rail block that fades in and out instead of switching instantly. MakeVisible and
 * MakeInvisible only set a flag. Update moves alpha toward 1 or 0 over time, and Draw uses alpha
 * as the tint, so Update must run every frame for a visibility change to show. A new block starts
 * hidden with alpha 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace FendaLin
{
    class RailBlock
    {
        Texture2D texture;
        Vector2 origin;
        public int GridX
        {
            get { return gridX; }
        }
        int gridX;
        public int GridY
        {
            get { return gridY; }
        }
        int gridY;
        public bool IsVisible
        {
            get { return isVisible; }
        }
        bool isVisible = false;
        public float Alpha
        {
            get { return alpha; }
        }
        /// <summary>
        /// Kept between 0 and 1 by Update; at 1.5 per second a full fade either way takes about
        /// 0.67 seconds.
        /// </summary>
        float alpha = 0.0f;
        Vector2 position;
        public Level Level
        {
            get { return level; }
        }
        Level level;
        public Vector2 Position
        {
            get { return position; }
        }

        public Circle BoundingCircle
        {
            get { return new Circle(Position, Tile.Width * 2.0f / 3.0f); }
        }

        public Rectangle BoundingRectangle
        {
            // Built from the position truncated to whole pixels and one tile's size, 64 by 47.
            get {return new Rectangle((int)position.X, (int)position.Y,Tile.Width, Tile.Height); }
        }

        public RailBlock(Level level, Vector2 position, int gridX, int gridY)
        {
            this.level = level;
            this.position = position;
            this.gridX = gridX;
            this.gridY = gridY;

            LoadContent();
        }

        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Tiles/railblock_red");
            origin = new Vector2(texture.Width / 2.0f, texture.Height / 2.0f);
        }

        public void MakeVisible()
        {
            isVisible = true;
        }

        public void MakeInvisible()
        {
            isVisible = false;
        }

        public void Update(GameTime gameTime)
        {
            float elapsedGameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isVisible == true)
            {
                // At 60 frames per second elapsed is about 0.0167 s, so alpha rises by about 0.025
                // per frame.
                alpha += 1.5f * elapsedGameTime;
                // Clamping after each step keeps alpha from growing past 1 while the block stays
                // visible, so a later fade-out starts at once.
                alpha = MathHelper.Clamp(alpha, 0.0f, 1.0f);
            }
            else
            {
                alpha -= 1.5f * elapsedGameTime;
                alpha = MathHelper.Clamp(alpha, 0.0f, 1.0f);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Scaling white by alpha fades color and transparency together, so at alpha 0 the
            // block draws nothing visible.
            Color barrierColor = Color.White * this.alpha;
            spriteBatch.Draw(texture, Position, null, barrierColor, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
