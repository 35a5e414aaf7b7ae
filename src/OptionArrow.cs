/*
 * Tracks and draws a menu cursor: a selected row index that wraps around a settable option count,
 * a separate counter that cycles through three values, and an active flag. setNumberOfOptions must
 * be called before MoveDown or MoveUp, because the count starts at zero and integer modulo by zero
 * throws. Draw places the arrow 45 pixels lower for each row below the base position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace FendaLin
{
    class OptionArrow
    {
        Texture2D texture;

        Vector2 origin;
        Vector2 basePosition;

        int spot;
        int loadWhich;
        bool isActive;
        int numberOfOptions;

        public int Spot
        {
            get { return spot; }
        }
        public int LoadWhich
        {
            get { return loadWhich; }
        }
        public bool IsActive
        {
            get { return isActive; }
        }

        /// <summary>
        /// Constructs a option arrow.
        /// </summary>
        public OptionArrow(Vector2 position, Texture2D texture)
        {
            basePosition = position;
            loadWhich = 1;
            this.texture = texture;
            LoadContent();
        }

        /// <summary>
        /// Loads a particular option arrow image.
        /// </summary>
        public void LoadContent()
        {
            origin = new Vector2(texture.Width / 2.0f, texture.Height / 2.0f);
        }

        public void Update(GameTime gameTime)
        {
        }

        public void MoveDown()
        {
            // With 3 options, spot 2 becomes 3, then 3 % 3 wraps it back to 0, the first row.
            spot = (++spot) % numberOfOptions;
        }
        public void MoveUp()
        {
            // Adding numberOfOptions-1 instead of subtracting 1 keeps the result non-negative;
            // with 3 options, spot 0 gives (0+2)%3 = 2, the last row.
            spot = (spot+(numberOfOptions-1)) % numberOfOptions;
        }

        public void Reset()
        {
            spot = 0;
        }

        public void ChangeWhichLevel()
        {
            // Starting from the constructor's value of 1, repeated calls give 2, 0, 1, 2.
            loadWhich = ++loadWhich % 3;
        }

        public void setNumberOfOptions (int number)
        {
            numberOfOptions = number;
        }
        public void setBasePosition(Vector2 newpos)
        {
            basePosition = newpos;
        }

        public void Activate()
        {
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Spot 2 draws at the base position plus (20, 80), with the texture pivoted at (20,
            // 20) rather than at the computed origin.
            spriteBatch.Draw(texture, basePosition+ new Vector2(20.0f, -10.0f+45.0f*spot), null, Color.White, 0.0f, new Vector2(20.0f,20.0f), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
