/*
 * Describes a sprite animation as a texture plus its timing, looping flag, frame size and frame
 * layout, all fixed at construction and read back through getters. The constructors differ in how
 * much of the layout they take as arguments and how much they derive from the texture. When the
 * frame count is derived, it is the texture width divided by the frame width, and the frames are
 * treated as one row. Teleporter builds two animations with the seven-argument form.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FendaLin
{
    class Animation
    {
        Texture2D texture;
        float frameTime;
        bool isLooping;
        int frameWidth;
        int frameHeight;
        int skipWidth;
        int switchFrame;
        int frameWidth2;
        int frameCount;
        int framesWide;

        public Texture2D Texture
        {
            get { return texture; }
        }
        public float FrameTime
        {
            get { return frameTime; }
        }
        public bool IsLooping
        {
            get { return isLooping; }
        }
        public int FrameWidth
        {
            get { return frameWidth; }
        }
        public int FrameHeight
        {
            get { return frameHeight; }
        }
        public int SkipWidth
        {
            get { return skipWidth; }
        }
        public int SwitchFrame
        {
            get { return switchFrame; }
        }
        public int FrameWidth2
        {
            get { return frameWidth2; }
        }
        public int FrameCount
        {
            get { return frameCount; }
        }
        public int FramesWide
        {
            get { return framesWide; }
        }

        /// <summary>
        /// Every layout value is given here, so nothing is checked against the texture. Teleporter
        /// passes 11 frames with 4 wide, so framesWide can be smaller than frameCount.
        /// </summary>
        public Animation(Texture2D texture, float frameTime, bool isLooping, int framewidth, int frameheight, int framecount, int frameswide)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            // switchFrame and frameWidth2 are -1 in each constructor except the last one, which
            // takes them as arguments.
            frameWidth = framewidth; skipWidth = 0; switchFrame = -1; frameWidth2 = -1;

            frameHeight = frameheight;
            frameCount = framecount; framesWide = frameswide;
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            // The frame width is taken from the texture height, so frames are square.
            frameWidth = Texture.Height; skipWidth = 0; switchFrame = -1; frameWidth2 = -1;

            frameHeight = Texture.Height;
            // Integer division drops any partial frame. For example, a 500×48 texture gives
            // 48-wide frames and 10 frames, leaving the last 20 columns unused.
            frameCount = Texture.Width / FrameWidth; framesWide = frameCount;
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping, int framewidth)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            frameWidth = framewidth; skipWidth = 0; switchFrame = -1; frameWidth2 = -1;

            frameHeight = Texture.Height;
            // A frame width of zero makes this integer division throw DivideByZeroException.
            frameCount = Texture.Width / FrameWidth; framesWide = frameCount;
        }
        

        public Animation(Texture2D texture, float frameTime, bool isLooping, int framewidth, int skipwidth)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            // skipWidth is stored, but the frame count is still Width / FrameWidth and does not
            // include it.
            frameWidth = framewidth; skipWidth = skipwidth; switchFrame = -1; frameWidth2 = -1;

            frameHeight = Texture.Height;
            frameCount = Texture.Width / FrameWidth; framesWide = frameCount;
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping, int framewidth1, int switchframe, int framewidth2)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            // skipWidth is not assigned here, so it keeps the field default of 0, and the frame
            // count below uses only framewidth1.
            frameWidth = framewidth1; switchFrame = switchframe; frameWidth2 = framewidth2;

            frameHeight = Texture.Height;
            frameCount = Texture.Width / FrameWidth; framesWide = frameCount;
        }
    }
}
