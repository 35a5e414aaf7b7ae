/*
 * Represents a level door tied to a grid cell and a parity flag, drawn green or red and dimmed
 * depending on the level's difficulty. The constructor stores its arguments and loads both
 * textures at once, so the level's content manager must be ready before construction. Draw picks
 * texture and tint again on every call from the flag and the current difficulty.
 */
using System;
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
    class EvenOddDoor
    {
        Texture2D texturegreen;
        Texture2D texturered;
        Texture2D texture;
        public TimeSpan SolidTime
        {
            get { return solidTime; }
        }
        TimeSpan solidTime = TimeSpan.FromSeconds(2.5);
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
        public bool OpenEven
        {
            get { return openeven; }
        }
        bool openeven;
        /// <summary>
        /// Rewritten on every Draw call, so it holds the tint of the latest draw: full white, or
        /// white scaled to a quarter.
        /// </summary>
        public Color BarrierColor;
        Vector2 basePosition;
        Level level;
        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get { return basePosition; }
        }

        public Circle BoundingCircle
        {
            // Radius is two thirds of a tile width, 64 * 2 / 3, about 42.7 pixels, around the
            // point the sprite is centered on.
            get { return new Circle(Position, Tile.Width * 2.0f / 3.0f); }
        }

        public EvenOddDoor(Level level, Vector2 position, int gridX, int gridY, bool openeven)
        {
            this.level = level;
            basePosition = position;
            this.gridX = gridX;
            this.gridY = gridY;
            this.openeven = openeven;
            LoadContent();
        }

        public void LoadContent()
        {
            texturegreen = Level.Content.Load<Texture2D>("Tiles/EvenOddStaticGreen");
            texturered = Level.Content.Load<Texture2D>("Tiles/EvenOddStaticRed");
            origin = new Vector2(texturegreen.Width / 2.0f, texturegreen.Height / 2.0f);
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            texture = texturered;
            if (openeven) texture = texturegreen;
            float tint = 1.0f;
            // Dims the door when difficulty parity matches the flag; with openeven true and
            // Difficulty 4, 4 % 2 is 0, so tint drops to 0.25, while Difficulty 3 leaves it at
            // 1.0.
            if ((openeven && (level.Difficulty % 2 == 0)) || (!openeven && (level.Difficulty % 2 == 1))) tint = 0.25f;
            BarrierColor = Color.White * tint;
            spriteBatch.Draw(texture, Position, null, BarrierColor, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
