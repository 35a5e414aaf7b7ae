/*
 * Declares a class with only an empty parameterless constructor, so creating one sets up no state.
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
    class BossLevel
    {
        public BossLevel()
        {
        }
    }
}
