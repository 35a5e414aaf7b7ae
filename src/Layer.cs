/*
 * A parallax background layer that loads one texture or a numbered set of segments. Draw places
 * two neighbouring segments so that together they fill the view, scrolling at ScrollRate times the
 * camera position. The verticalLevel flag picks the scroll axis. The alpha passed to the second
 * constructor only applies to horizontal drawing.
 */
namespace FendaLin {
    class Layer {
        float alphaValue;
        public Microsoft.Xna.Framework.Graphics.Texture2D[] Textures { get; private set; }
        public float ScrollRate { get; private set; }

        public Layer(Microsoft.Xna.Framework.Content.ContentManager content, string basePath, float scrollRate, int numberOfSegments) {
            // With more than one segment, the names get the suffixes "_0", "_1" and so on; a count
            // of 3 loads three textures. A count of 1 or less loads basePath unchanged.
            if (numberOfSegments > 1) {
                Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[numberOfSegments];
                for (int i = 0; i < numberOfSegments; i++)
                    Textures[i] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(basePath + "_" + i);
            } else {
                Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[1];
                Textures[0] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(basePath);
            }

            ScrollRate = scrollRate;
            // The first constructor draws the layer fully opaque.
            alphaValue = 1f;
        }
        public Layer(Microsoft.Xna.Framework.Content.ContentManager content, string basePath, float scrollRate, int numberOfSegments, float alpha) {
            if (numberOfSegments > 1) {
                Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[numberOfSegments];
                for (int i = 0; i < numberOfSegments; i++)
                    Textures[i] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(basePath + "_" + i);
            } else {
                Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[1];
                Textures[0] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(basePath);
            }

            ScrollRate = scrollRate;
            alphaValue = alpha;
        }

        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, float cameraPosition, bool verticalLevel) {
            if (!verticalLevel) {
                // All segments are assumed to have the first segment's width.
                int width = Textures[0].Width;
                float left = cameraPosition * ScrollRate;

                // Example: camera at 1000, rate 0.5 and width 800 give a scaled position of 500
                // and index 0. The offset is then -500, so segment 0 is drawn at -500 and segment
                // 1 at 300.
                int textureIndex = (int)System.Math.Floor(left / width);
                int textureIndex2 = textureIndex + 1;

                // The fractional part of the segment position times -width gives an offset in
                // (-width, 0], which keeps the second copy covering the gap.
                left = ((left / width) - textureIndex) * -width;

                // The modulo wraps the index, so the segments repeat in order for non-negative
                // positions.
                spriteBatch.Draw(Textures[textureIndex % Textures.Length],
                                    new Microsoft.Xna.Framework.Vector2(left, 0.0f),
                                    new Microsoft.Xna.Framework.Color(1.0f, 1.0f, 1.0f, alphaValue));
                spriteBatch.Draw(Textures[textureIndex2 % Textures.Length],
                                    new Microsoft.Xna.Framework.Vector2(left + width, 0.0f),
                                    new Microsoft.Xna.Framework.Color(1.0f, 1.0f, 1.0f, alphaValue));
            } else {
                int height = Textures[0].Height;
                float left = cameraPosition * ScrollRate;

                int textureIndex = (int)System.Math.Floor(left / height);
                int textureIndex2 = textureIndex + 1;

                left = ((left / height) - textureIndex) * -height;

                // Vertical layers use Color.White, so they ignore alphaValue and draw opaque.
                spriteBatch.Draw(Textures[textureIndex % Textures.Length],
                                    new Microsoft.Xna.Framework.Vector2(0.0f, left),
                                    Microsoft.Xna.Framework.Color.White);
                spriteBatch.Draw(Textures[textureIndex2 % Textures.Length],
                                    new Microsoft.Xna.Framework.Vector2(0.0f, left + height),
                                    Microsoft.Xna.Framework.Color.White);
            }
        }
    }
}
