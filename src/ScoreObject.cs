/*
 * Shows a floating text popup: each Update lifts it 2 px and counts down a 60-update lifetime,
 * after which MarkedForRemoval tells the owner to drop it. Draw prints the value, or "Damage!" for
 * a boss hit, in yellow with an optional " seconds" suffix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FendaLin
{
    class ScoreObject
    {
        // Physics state

        Vector2 origin;

        Vector2 basePosition;

        SpriteFont hudFont;
        private bool markForRemoval;
        public bool MarkedForRemoval
        {
            get { return markForRemoval; }
        }

        /// <summary>
        /// Gets the number of points shown by this score popup.
        /// </summary>
        private int value;
        public int Value
        {
            get { return value; }
        }
        /// <summary>
        /// Counted in Update calls, not seconds: 60 calls lift the text 120 px in total.
        /// </summary>
        private int persistance = 60;
        public readonly Color Color;

        /// <summary>
        /// Gets the level which this GameObject belongs to.
        /// </summary>
        Level level;
        public Level Level
        {
            get { return level; }
        }

        private bool seconds;

        public Vector2 Position
        {
            get
            {
                return basePosition;
            }
        }

        public ScoreObject(Level level, Vector2 position, int value, bool seconds)
        {
            this.level = level;
            basePosition = position;
            this.seconds = seconds;
            this.value = value;

            Color = Color.Yellow;

            LoadContent();
        }

        public void LoadContent()
        {
            origin = new Vector2(5, 5);

            hudFont = Level.Content.Load<SpriteFont>("Fonts/SydnieFont24");
        }

        public void Update(GameTime gameTime)
        {
            persistance--;
            basePosition += new Vector2(0, -2);
            if (persistance <= 0) markForRemoval = true;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool boss)
        {
            string switchText;
            // Each format has as many zeros as the values in its range have digits, so no leading
            // zeros appear; 42 uses "00" and prints 42.
            if (value < 10) switchText = value.ToString("0");
            else if (value < 100) switchText = value.ToString("00");
            else if (value < 1000) switchText = value.ToString("000");
            else if (value < 10000) switchText = value.ToString("0000");
            else if (value < 100000) switchText = value.ToString("00000");
            else switchText = value.ToString("000000");
            // The boss flag replaces the number entirely.
            if (boss) switchText = "Damage!";
            spriteBatch.DrawString(hudFont, switchText, basePosition, Color.Yellow);
            // The suffix is placed a fixed 30 px right of the text start.
            if (seconds) spriteBatch.DrawString(hudFont, " seconds", basePosition + new Vector2(30, 0), Color.Yellow);
        }
    }
}
