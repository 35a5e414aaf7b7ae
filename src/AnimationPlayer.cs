using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    // Used for playing Animations.
    struct AnimationPlayer
    {
        // The animation the this plays.
        private Animation animation;
        /// <summary>
        /// This is a struct, so the owner must keep it in a field and call it in place. A copy
        /// would advance its own frame and time separately.
        /// </summary>
        public Animation Animation
        {
            get { return animation; }
        }

        // Gets the index to the current frame in the animation.
        private int frameIndex;
        public int FrameIndex
        {
            get { return frameIndex; }
        }

        private float time;

        /// Gets the origin of the current animation frame.
        public Vector2 Origin
        {
            get
            {
                // Bottom centre of the frame, so position marks where the sprite's feet are.
                return new Vector2(this.Animation.FrameWidth / 2.0f, this.Animation.FrameHeight);
            }
        }

        /// <summary>
        /// Begins or continues playback of an animation.
        /// </summary>
        public void PlayAnimation(Animation animation)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;

            // Start the new animation.
            this.animation = animation;
            this.frameIndex = 0;
            this.time = 0.0f;
        }


        /// <summary>
        /// Draws the animation with its origin of the sprite
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color color, bool isPaused)
        {
            if (Animation == null)
                throw new NotSupportedException("No animation is currently playing.");

            // Process passing time.
            if (!isPaused)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // A loop rather than an if, so a long frame advances several frames. With
                // FrameTime 0.1 and elapsed 0.25, it advances two frames and carries 0.05.
                while (time > Animation.FrameTime)
                {
                    time -= Animation.FrameTime;

                    // Advance the frame index; looping or clamping as appropriate.
                    if (Animation.IsLooping && Animation.FrameCount > 0)
                    {
                        frameIndex = (frameIndex + 1) % Animation.FrameCount;
                    }
                    else
                    {
                        // A non-looping animation holds on its last frame.
                        frameIndex = Math.Min(frameIndex + 1, Animation.FrameCount - 1);
                    }
                }
            }
            // Calculate the source rectangle of the current frame.
            int adjustWidth = Animation.FrameWidth;
            // Frames after SwitchFrame use FrameWidth2 as the stride. A value of -1 turns this
            // off.
            if (Animation.SwitchFrame > -1 && Animation.SwitchFrame < FrameIndex) adjustWidth = Animation.FrameWidth2;

            Rectangle source;
            // Multi-row sheets are read as a grid. With FramesWide 4, frame 6 is column 2, row 1.
            // Single-row sheets add SkipWidth between frames.
            if (Animation.FrameCount > Animation.FramesWide)
                source = new Rectangle(FrameIndex % Animation.FramesWide * adjustWidth, Animation.FrameHeight * (FrameIndex / Animation.FramesWide), Animation.FrameWidth, Animation.FrameHeight);
            else source = new Rectangle(FrameIndex * (adjustWidth + Animation.SkipWidth), 0, Animation.FrameWidth, Animation.FrameHeight);

            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture, position, source, color, 0.0f, Origin, 1.0f, spriteEffects, 0.0f);
        }

        //scales up the animation size by sizeScale * original scale - uses more processing resources
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color color, float sizeScale, bool isPaused)
        {
            if (Animation == null)
                throw new NotSupportedException("No animation is currently playing.");

            // Process passing time.
            if (!isPaused) time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (Animation.IsLooping && Animation.FrameCount > 0)
                {
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    frameIndex = Math.Min(frameIndex + 1, Animation.FrameCount - 1);
                }
            }
            // Calculate the source rectangle of the current frame.
            int adjustWidth = Animation.FrameWidth;
            if (Animation.SwitchFrame > -1 && Animation.SwitchFrame < FrameIndex) adjustWidth = Animation.FrameWidth2;

            Rectangle source;
            if (Animation.FrameCount > Animation.FramesWide)
                source = new Rectangle(FrameIndex % Animation.FramesWide * adjustWidth, Animation.FrameHeight * (FrameIndex / Animation.FramesWide), Animation.FrameWidth, Animation.FrameHeight);
            else source = new Rectangle(FrameIndex * (adjustWidth + Animation.SkipWidth), 0, Animation.FrameWidth, Animation.FrameHeight);


            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture, position, source, color, 0.0f, Origin, sizeScale, spriteEffects, 0.0f);
        }

        /// <summary>
        /// Draws with a white tint, meaning the texture's own colours unchanged.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, bool isPaused)
        {
            Draw(gameTime, spriteBatch, position, spriteEffects, Color.White, isPaused);
        }
    }
}
