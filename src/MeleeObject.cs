using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// The Melee object is a lethal blow emitted from Doc when he breaks
    /// a block or other item that can be destroyed.
    /// </summary>
    class MeleeObject
    {
        private AnimationPlayer sprite;

        Animation meleeAnimation;
        Animation meleeAnimForward;
        Animation meleeAnimDown;
        Animation meleeAnimUp;
        Animation blankAnimation;

        private Texture2D solidTexture;
        private Vector2 origin;
        private Vector2 offset;

        Vector2 position;

        private float zoneInflation;

        private float topEdge;
        private float leftEdge;
        private bool holdingdown;
        private bool holdingup;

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
        /// Gets a rectangle which bounds this Melee in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // Independent of the melee position: a 250-square box centered on the player
                // horizontally and reaching 180 above to 70 below.
                return new Rectangle(
                (int)level.Player.Position.X - 125,
                (int)level.Player.Position.Y - 0 - 180,
                250,
                250);
            }
        }

        /// <summary>
        /// Gets a rectangle which bounds the kill zone in world space.
        /// </summary>
        public Rectangle KillZone
        {
            get
            {
                // Zone widens by a sixth of the player's horizontal speed in either direction,
                // split evenly on both sides.
                return new Rectangle(
                    (int)Position.X - ((int)zoneInflation / 2) - 30,
                    (int)Position.Y - 0 - 52,
                    180 + (int)zoneInflation,
                    180);
            }
        }

        /// <summary>
        /// Constructs a new melee block object.
        /// </summary>
        public MeleeObject(Level level, Vector2 position, bool holdingup, bool holdingdown)
        {
            this.level = level;
            this.position = position;
            this.holdingup = holdingup;
            this.holdingdown = holdingdown;
            LoadContent();
        }

        /// <summary>
        /// Loads the melee animations.
        /// </summary>
        public void LoadContent()
        {
            meleeAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/doc_melee_arc_only"),
                                    1 / 16f, true, 240, 240, 16, 4);

            meleeAnimForward = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Melee_Yellow_Forward"),
                                    1 / 32f, true, 128, 128, 4, 4);

            meleeAnimUp = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Melee_Yellow_Up"),
                                    1 / 32f, true, 128, 128, 4, 1);

            meleeAnimDown = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Melee_Yellow_Down"),
                                    1 / 32f, true, 128, 128, 4, 1);

            blankAnimation = new Animation(Level.Content.Load<Texture2D>("Overlays/solid"),
                                1, false, 1, 1, 1, 1);

            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");
            origin = new Vector2(0, 0);
        }

        /// <summary>
        /// Updates the Melee zone to properly surround the player.
        /// </summary>
        /// <param name="gameTime">time the game has been running</param>
        public void Update(GameTime gameTime)
        {
            holdingup = level.HoldingUp;
            holdingdown = level.HoldingDown;
            
            // Left edge sits 105 left of the player, or 5 right when facing right, so the zone
            // lies ahead of the player.
            leftEdge = level.Player.Position.X - 105;
            if (level.Player.FacingRight) leftEdge += 110;

            topEdge = level.Player.Position.Y - 75;

            position = new Vector2(leftEdge, topEdge);

            // Forward plays only with neither direction held; if both are held, down is applied
            // last and wins.
            if (!holdingup && !holdingdown) sprite.PlayAnimation(meleeAnimForward);
            offset = new Vector2(0, 0);
            if (holdingup) 
            {
                sprite.PlayAnimation(meleeAnimUp);
                // Up and down shifts move the zone 75 units and 50 back toward the player,
                // mirrored by facing.
                if(level.Player.FacingRight) offset = new Vector2(-50, -75);
                else offset = new Vector2(50, -75);
            }
            if (holdingdown) 
            {
                sprite.PlayAnimation(meleeAnimDown);
                if (level.Player.FacingRight) offset = new Vector2(-50, 75);
                else offset = new Vector2(50, 75);
            }
            
            zoneInflation = Math.Abs(level.Player.Velocity.X) / 6;
            // Inflation uses the velocity before the offset is applied; the two are independent.
            position += offset;

            // restart the animation if melee has just started
            if (level.MeleeTime <= TimeSpan.FromSeconds(0))
            {
                sprite.PlayAnimation(blankAnimation);
                sprite.PlayAnimation(meleeAnimation);
            }
        }

        /// <summary>
        /// Draws the Melee.
        /// </summary>
        /// <param name="gameTime">elapsed time</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Color colorOfMelee = Color.White * 0.6f;
            // Higher power levels tint the strike; all tints are drawn at 60% opacity.
            if (level.PowerLevel == 1) colorOfMelee = Color.PaleGreen * 0.6f;
            if (level.PowerLevel == 2) colorOfMelee = Color.PaleGoldenrod * 0.6f;
            if (level.PowerLevel >= 3) colorOfMelee = Color.PaleVioletRed * 0.6f;

            // Undoes the offset so the sprite is placed from the base zone position, with down
            // strikes dropped 80 more.
            Vector2 spriteOffset = position + new Vector2(100, 80);
            if (level.Player.FacingRight) spriteOffset += new Vector2(-100, 0);
            if (holdingdown) spriteOffset += new Vector2(0, 80);
            spriteOffset -= offset;
            // Draws only while the level reports the strike in range, flipping the sheet when
            // facing right.
            if (level.MeleeRange)
            {
                if (!level.Player.FacingRight)
                {
                    sprite.Draw(gameTime, spriteBatch, spriteOffset, SpriteEffects.None, colorOfMelee, 1.0f, level.IsPaused);
                }

                if (level.Player.FacingRight)
                {
                    sprite.Draw(gameTime, spriteBatch, spriteOffset, SpriteEffects.FlipHorizontally, colorOfMelee, 1.0f, level.IsPaused);
                }
            }
        }
    }
}
