/*
 * Runs one player character in a tile-based platformer: input, shield timing, physics, tile
 * collision, animation choice, sound and drawing. Each frame Update reads input through GetInput,
 * which also advances the shield timers in UpdateShields. ApplyPhysics then builds the velocity,
 * lets DoJump override its vertical part, moves the player and calls HandleCollisions to push the
 * player out of tiles, after which Update picks an animation. Draw calls SetAnimationLevel to
 * choose the colour set for the current power level, then draws the sprite, any blinking and the
 * shield bubble. Almost every step reads the shared Level object for power level, difficulty,
 * pause state and timers.
 */
namespace FendaLin {
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Per-frame flags such as isJumping and onSlopeLeft/onSlopeRight are written in one method and
    /// cleared at the end of Update, so Update and Draw have to be called in their normal frame
    /// order.
    /// </summary>
    class Player
    {
        // Constants for controling horizontal movement
        private const float MoveStickScale = 1.0f;

        // Constants for controlling vertical movement
        private const float JumpLaunchVelocity = -4000.0f;
        /// <summary>
        /// Added to velocity.Y every physics step in pixels per second squared; at 60 frames per
        /// second (elapsed ≈ 0.0167) that adds about 58 to the downward speed each frame.
        /// </summary>
        private const float GravityAcceleration = 3500.0f;
        /// <summary>
        /// Caps normal falling speed and, negated, upward speed; it is also the first entry of
        /// MaxDiveSpeed.
        /// </summary>
        private const float MaxFallSpeed = 600.0f;
        /// <summary>
        /// Exponent of the jump curve in DoJump: halfway through the ascent 0.5^0.14 ≈ 0.907, so
        /// the velocity is -4000 × 0.093 ≈ -372, while at 1% of the ascent 0.01^0.14 ≈ 0.525 gives
        /// about -1900.
        /// </summary>
        private const float JumpControlPower = 0.14f; 

        /// <summary>
        /// Gamepad that GetInput reads; set by the constructor and by RefreshControl.
        /// </summary>
        private PlayerIndex controllingPlayer = PlayerIndex.One;
        /// <summary>
        /// Dead zone for both thumbsticks on both axes; a stick has to pass ±0.3 before it counts
        /// as a direction.
        /// </summary>
        private float thumbSensitive = 0.3f;

        /// <summary>
        /// runAnimation is the set in use, and runAnimation1–4 hold one set per power level;
        /// SetAnimationLevel copies one of them in. The jump, attack, idle and melee groups follow
        /// the same pattern.
        /// </summary>
        private Animation runAnimation;
        private Animation runAnimation1;
        private Animation runAnimation2;
        private Animation runAnimation3;
        private Animation runAnimation4;

        private Animation jumpAnimation;
        private Animation jumpAnimation1;
        private Animation jumpAnimation2;
        private Animation jumpAnimation3;
        private Animation jumpAnimation4;

        private Animation attackAnimation;
        private Animation attackAnimation1;
        private Animation attackAnimation2;
        private Animation attackAnimation3;
        private Animation attackAnimation4;

        private Animation idleAnimation;
        private Animation idleAnimation1;
        private Animation idleAnimation2;
        private Animation idleAnimation3;
        private Animation idleAnimation4;

        /// <summary>
        /// Still image drawn in place of the animated sprite during parts of the level intro when
        /// sixteen_bit_event is 1.
        /// </summary>
        private Texture2D sixteen_bit_sprite;

        /// <summary>
        /// Picked once in the constructor as 0, 1 or 2; Draw treats only the value 1 specially.
        /// </summary>
        private int sixteen_bit_event;

        private Animation dieAnimation;

        private Animation meleeAnimation;
        private Animation meleeAnimation1;
        private Animation meleeAnimation2;
        private Animation meleeAnimation3;
        private Animation meleeAnimation4;

        private Animation nukeAnimation;

        /// <summary>
        /// Plays whichever Animation was last passed to PlayAnimation; BoundingRectangle uses its
        /// Origin to place the collision box.
        /// </summary>
        AnimationPlayer sprite;

        private Animation upgradePowerAnimation;
        private Animation upgradeAgilityAnimation;

        private Texture2D solidTexture;
        private Texture2D bubbleTexture;

        private SoundEffect powerUpSound;
        private SoundEffect nukeSound;
        private SoundEffect killedSound;
        private SoundEffect jumpSound;
        private SoundEffect doubleJumpSound;
        private SoundEffect shotSound;
        private SoundEffect gemCollectedSound;

        /// <summary>
        /// These instances are played only by PreLoadSounds; gameplay sounds call SoundEffect.Play
        /// directly.
        /// </summary>
        private SoundEffectInstance powerUpSoundInstance;
        private SoundEffectInstance nukeSoundInstance;
        private SoundEffectInstance killedSoundInstance;
        private SoundEffectInstance jumpSoundInstance;
        private SoundEffectInstance doubleJumpSoundInstance;
        private SoundEffectInstance shotSoundInstance;
        private SoundEffectInstance gemCollectedSoundInstance;

        /// <summary>
        /// Kept between frames, so when Velocity.X is exactly 0 the player keeps facing the last
        /// direction.
        /// </summary>
        private SpriteEffects flip = SpriteEffects.None;

        /// <summary>
        /// Set in Update when the melee animation is chosen and cleared at the start of Draw, so it
        /// reads true between those two calls.
        /// </summary>
        bool playingMelee = false;

        private Boolean facingRight = false;
        private Boolean slopeLeft = false;
        private Boolean slopeRight = false;
        /// <summary>
        /// Slope contact from the previous frame; ApplyPhysics skips gravity when either this frame
        /// or the last one touched a slope.
        /// </summary>
        private Boolean wasOnSlope = false;

        /// <summary>
        /// Reset to 1 at the start of Update and raised or lowered for particular animations before
        /// Draw uses it.
        /// </summary>
        float animScale = 1.0f;

        /// <summary>
        /// The constructor replaces this generator with the one passed in.
        /// </summary>
        Random random = new Random(354668);

        // Parameters for adjusting the feel of DocBattle
        private float MoveAcceleration = 2000.0f;
        /// <summary>
        /// MoveAcceleration, MaxMoveSpeed and MaxJumpTime are overwritten by power level on every
        /// ApplyPhysics call, so these starting values matter only before the first physics step.
        /// </summary>
        private float MaxMoveSpeed = 500.0f;
        private float GroundDragFactor = 0.90f;
        private float AirDragFactor = 0.90f;
        private float MaxJumpTime = 0.90f; 
        /// <summary>
        /// Both arrays are indexed by level.PowerLevel in ApplyPhysics, so the dive branch there
        /// needs a power level from 0 to 3.
        /// </summary>
        private float[] DiveAcceleration = new float[4]{GravityAcceleration, 4500.0f, 7000.0f, 9000.0f};
        private float[] MaxDiveSpeed = new float[4] { MaxFallSpeed, 700.0f, 900.0f, 950.0f };

        /// <summary>
        /// Length in seconds of the rising phase of the double jump.
        /// </summary>
        private float maxDoubleJumpTime = 0.30f;

        // Blocking
        Boolean shieldKeyDown = false;
        /// <summary>
        /// While above zero the shield cannot be raised; UpdateShields counts it down at a rate
        /// that depends on recent shooting.
        /// </summary>
        float shieldCoolDown = 0.0f;
        /// <summary>
        /// Seconds of shield left while it is up; it starts at 7 and drains in UpdateShields.
        /// </summary>
        float shieldPowerTime = 7.0f;
        bool shieldUp = false;

        /// <summary>
        /// Set by OnHit and cleared again on the next UpdateShields call.
        /// </summary>
        float hitTimer = 0.0f;

        // Shield and jump buttons
        Buttons shieldbutton = Buttons.LeftTrigger;
        /// <summary>
        /// The constructor replaces this default with its jump argument.
        /// </summary>
        Buttons jumpbutton = Buttons.A;
        Buttons shieldbutton2 = Buttons.B;
        Buttons nukebutton2 = Buttons.Y;

        Level level;
        bool isAlive;
        /// <summary>
        /// Used as a scratch counter inside HandleCollisions; after that method returns it holds
        /// the player's X offset within a tile, which CollisionCount exposes.
        /// </summary>
        int collCount = 0;
        Boolean wasOnGround = false;
        bool isShooting;
        bool isInvincible;

        bool isBlasting;
        bool stillBlasting;

        bool invincibleBlink;

        bool isGoingDownKey;
        bool isGoingDownGP;
        /// <summary>
        /// True while down is held on keys, D-pad or either stick; it turns on the faster dive in
        /// ApplyPhysics.
        /// </summary>
        bool holdingDownTest;

        /// <summary>
        /// Set once the double-jump window has passed or jump is released during it; a landing in
        /// HandleCollisions clears it.
        /// </summary>
        bool doubleJumpUsed;
        float doubleJumpTime;

        // Physics state
        Vector2 position;
        /// <summary>
        /// Bottom edge of the bounds after the last collision pass, used next frame to tell a
        /// landing from the top and to handle one-way platforms.
        /// </summary>
        float previousBottom;
        Vector2 velocity;
        bool isOnGround;
        /// <summary>
        /// Horizontal input of -1, 0 or 1, set by GetInput.
        /// </summary>
        float movement;
        /// <summary>
        /// Jump input for this frame; Update clears it after physics so nothing carries over when
        /// GetInput returns early.
        /// </summary>
        bool isJumping;
        bool wasJumping;
        /// <summary>
        /// Seconds into the current jump ascent; 0 means no ascent is running.
        /// </summary>
        float jumpTime;
        /// <summary>
        /// Set when a jump starts and cleared on landing; DoJump requires it before it allows a
        /// double jump.
        /// </summary>
        bool hasJumped;
        /// <summary>
        /// Set by HandleCollisions when the player touches a slope tile and cleared at the end of
        /// Update, after being copied into wasOnSlope.
        /// </summary>
        bool onSlopeLeft;
        bool onSlopeRight;

        /// <summary>
        /// Collision box relative to the top-left of a frame, computed once in LoadContent from the
        /// idle frame size.
        /// </summary>
        private Rectangle localBounds;

        public bool PlayingMelee
        {
            get { return playingMelee; }
        }

        public int SixteenBitEvent
        {
            get { return sixteen_bit_event; }
        }

        public Boolean FacingRight
        {
            get { return facingRight; }
        }

        public Level Level
        {
            get { return level; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        public int CollisionCount
        {
            get { return collCount; }
        }

        public bool IsShooting
        {
            get { return isShooting; }
        }

        public bool IsInvincible
        {
            get { return isInvincible; }
        }

        public bool IsBlasting
        {
            get { return isBlasting; }
        }
        public bool StillBlasting
        {
            get { return stillBlasting; }
        }

        public float ShieldCoolDown
        {
            get { return shieldCoolDown; }
        }
        public float ShieldPowerTime
        {
            get { return shieldPowerTime; }
        }

        public float HitTimer
        {
            get { return hitTimer; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        // Gets a rectangle which bounds this player in world space.
        public Rectangle BoundingRectangle
        {
            get
            {
                // Position is the sprite origin in world space, so subtracting Origin gives the
                // frame's top-left before adding the local box offset.
                int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        /// <summary>
        /// Needs level.Content ready, because LoadContent runs here; Reset then places the player
        /// at the start but leaves it not alive.
        /// </summary>
        public Player(Level level, Vector2 position, PlayerIndex controllingPlayer, Buttons jump, Random random)
        {
            this.level = level;
            this.controllingPlayer = controllingPlayer;
            jumpbutton = jump;
            this.random = random;
            // Next(3) returns 0, 1 or 2, so the intro image in Draw appears for about one player
            // in three.
            sixteen_bit_event = random.Next(3);

            LoadContent();

            Reset(position);
        }

        /// <summary>
        /// Every asset comes from Level.Content; the idle sets 1–4 reuse the run sheets with
        /// different Animation arguments, and the first two melee sets load the same sheet.
        /// </summary>
        public void LoadContent()
        {
            // Load animated texture.
            idleAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_idle"), 0.1f, true);
            runAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run"), 0.1f, true, 96);
            runAnimation1 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_green"), 0.1f, true, 96, 96, 6, 3);
            runAnimation2 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_blue"), 0.1f, true, 96, 96, 6, 3);
            runAnimation3 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_orange"), 0.1f, true, 96, 96, 6, 3);
            runAnimation4 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_purple"), 0.1f, true, 96, 96, 6, 3);

            idleAnimation1 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_green"), 0.1f, false, 96, 96, 1, 1);
            idleAnimation2 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_blue"), 0.1f, false, 96, 96, 1, 1);
            idleAnimation3 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_orange"), 0.1f, false, 96, 96, 1, 1);
            idleAnimation4 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_run_purple"), 0.1f, false, 96, 96, 1, 1);
            sixteen_bit_sprite = Level.Content.Load<Texture2D>("Sprites/Player/Doc_16bit_128");

            jumpAnimation1 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_jump_green"), 0.1f, false, 74, 96, 11, 4);
            jumpAnimation2 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_jump_blue2"), 0.1f, false, 74, 96, 11, 4);
            jumpAnimation3 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_jump_orange"), 0.1f, false, 74, 96, 11, 4);
            jumpAnimation4 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_jump_purple"), 0.1f, false, 74, 96, 11, 4);

            attackAnimation1 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_shoot_green"), 0.1f, true, 96, 96, 6, 3);
            attackAnimation2 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_shoot_blue"), 0.1f, true, 96, 96, 6, 3);
            attackAnimation3 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_shoot_orange"), 0.1f, true, 96, 96, 6, 3);
            attackAnimation4 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_shoot_purple"), 0.1f, true, 96, 96, 6, 3);

            meleeAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_melee_sans_arc_green"), 1.0f / 16.0f, true, 96, 96, 16, 4);
            meleeAnimation1 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_melee_sans_arc_green"), 1.0f / 16.0f, true, 96, 96, 16, 4);
            meleeAnimation2 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_melee_sans_arc_blue"), 1.0f / 16.0f, true, 96, 96, 16, 4);
            meleeAnimation3 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_melee_sans_arc_orange"), 1.0f / 16.0f, true, 96, 96, 16, 4);
            meleeAnimation4 = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_melee_sans_arc_purple"), 1.0f / 16.0f, true, 96, 96, 16, 4);

            dieAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Doc_fall_resize"), 0.15f, false, 96, 96, 5, 3);

            nukeAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Nuke_anim"), 1.0f / 12.0f, false, 96, 96, 26, 6);

            upgradePowerAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/getpower"), 0.08f, false, 112);
            upgradeAgilityAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/getagility"), 0.08f, false, 112);

            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");
            bubbleTexture = Level.Content.Load<Texture2D>("Sprites/Player/bubble1");

            // Calculate bounds within texture size.            
            int width = (int)(idleAnimation.FrameWidth * 0.4);
            int left = (idleAnimation.FrameWidth - width) / 2;
            int height = (int)(idleAnimation.FrameHeight * 0.8);
            int top = idleAnimation.FrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);

            jumpSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_jump");
            shotSound = Level.Content.Load<SoundEffect>("Sounds/shot_draft");
            doubleJumpSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_jump_double");
            powerUpSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_levelup");
            nukeSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_nuke");
            killedSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_killed");
            gemCollectedSound = Level.Content.Load<SoundEffect>("Sounds/DOC_FX_time_pickup");

            // Instances are created once here so PreLoadSounds has something to start.
            jumpSoundInstance = jumpSound.CreateInstance();
            shotSoundInstance = shotSound.CreateInstance();
            doubleJumpSoundInstance = doubleJumpSound.CreateInstance();
            powerUpSoundInstance = powerUpSound.CreateInstance();
            nukeSoundInstance = nukeSound.CreateInstance();
            killedSoundInstance = killedSound.CreateInstance();
            gemCollectedSoundInstance = gemCollectedSound.CreateInstance();
        }

        /// <summary>
        /// Velocity is zeroed and isAlive set false; BringToLife must be called before the player
        /// counts as alive.
        /// </summary>
        public void Reset(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = false;            
            sprite.PlayAnimation(idleAnimation);
        }
        public void RefreshControl(PlayerIndex idx)
        {
            controllingPlayer = idx;
        }

        /// <summary>
        /// A hit at power level 0 stores 4 and any other level stores 2; the next UpdateShields
        /// call sets it back to 0, so the value shows through HitTimer only until then.
        /// </summary>
        public void OnHit(int powerLev)
        {
            hitTimer = 2.0f;
            if (powerLev == 0) hitTimer = 4.0f;
        }

        /// <summary>
        /// Order per frame: input, then physics, then animation choice, then clearing of per-frame
        /// flags.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            animScale = 1.0f;
            // During the intro text nothing moves and no animation is chosen; only animScale has
            // been reset.
            if (level.IntroTextTime > 0) return;

            // Get analog horizontal movement.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // When paused, elapsed is zero and input is not read, so movement and the shield
            // timers keep their values.
            if (level.IntroTextTime > 0 || level.IsPaused) elapsed = 0;
            else GetInput(elapsed);

            // Apply physics; a paused level holds the player where he is.
            if (!level.IsPaused) ApplyPhysics(gameTime);

            // Animations are chosen by priority: power-up, nuke (not on boss levels), stunned,
            // melee, shooting, then run or idle on the ground; in the air no branch matches and
            // the jump animation started by DoJump keeps playing.
            if (level.AnimatePowerTime > TimeSpan.FromSeconds(0))
            {
                sprite.PlayAnimation(upgradePowerAnimation);
                animScale = 1.1f;
            }
            else if (level.BoomTime > TimeSpan.FromSeconds(0) && !level.BossLevel)
            {
                sprite.PlayAnimation(nukeAnimation);
            }
            else if (level.TimeStunned > TimeSpan.FromSeconds(0))
            {
                animScale = 0.8f;
                sprite.PlayAnimation(dieAnimation);
            }
            else if (isOnGround && !isInvincible && level.MeleeRange)
            {
                sprite.PlayAnimation(meleeAnimation);
                playingMelee = true;
                animScale = 1.1f;
            }
            else if (isShooting && !isInvincible && isOnGround)
                sprite.PlayAnimation(attackAnimation);
            else if (IsOnGround)
            {
                // Runs only when the speed is above 0.02 pixels per second; slower than that
                // counts as standing.
                if (Math.Abs(Velocity.X) - 0.02f > 0)
                    sprite.PlayAnimation(runAnimation);
                else
                    sprite.PlayAnimation(idleAnimation);
            }

            // Clear input.
            isJumping = false;

            // Process slope state
            if (onSlopeLeft || onSlopeRight) wasOnSlope = true;
            else wasOnSlope = false;

            onSlopeRight = false;
            onSlopeLeft = false;
        }

        public void StartInvincible()
        {
            isInvincible = true; 
        }

        public void EndInvincible()
        {
            isInvincible = false;
        }
        
        /// <summary>
        /// Does nothing; isBlasting is set only inside UpdateShields.
        /// </summary>
        public void StartBlasting()
        {
        }

        public void EndBlasting()
        {
        }

        public void StartShooting()
        {
            // A shot request is ignored while the shield is up or the power-up animation runs, so
            // isShooting stays false.
            if (!isBlasting && level.AnimatePowerTime <= TimeSpan.FromSeconds(0)) isShooting = true;
        }

        public void EndShooting()
        {
            isShooting = false;
        }

        public void BringToLife()
        {
            isAlive = true;
        }

        public void Kill()
        {
            isAlive = false;
        }

        public void ShotSound()
        {
            if (!level.IsMuted) 
                shotSound.Play();
        }

        /// <summary>
        /// Returns early while paused or stunned, so during a stun movement keeps its last value
        /// and the shield timers stop.
        /// </summary>
        private void GetInput(float elapsed)
        {
            if (level.IsPaused || level.TimeStunned > TimeSpan.FromSeconds(0)) return;

            // Get analog horizontal movement.
            GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            KeyboardState keyboardState = Keyboard.GetState();

            // Ignore small movements to prevent running in place.
            if (gamePadState.IsButtonDown(Buttons.DPadLeft) || keyboardState.IsKeyDown(Keys.Left) ||
                keyboardState.IsKeyDown(Keys.A) || gamePadState.ThumbSticks.Left.X < -thumbSensitive || gamePadState.ThumbSticks.Right.X < -thumbSensitive)
            {
                movement = -1.0f;
            }
            else if (gamePadState.IsButtonDown(Buttons.DPadRight) || keyboardState.IsKeyDown(Keys.Right) ||
                     keyboardState.IsKeyDown(Keys.D) || gamePadState.ThumbSticks.Left.X > thumbSensitive ||
                     gamePadState.ThumbSticks.Right.X > thumbSensitive)
            {
                movement = 1.0f;
            }
            else movement = 0;

            // Boss difficulties shift the position directly each frame, apart from velocity; for
            // example, difficulty 3 at power level 2 moves left at 75 + 50 = 125 pixels per
            // second.
            if(level.BossLevel && level.Difficulty == 3)
                position.X -= (75.0f + 25.0f * level.PowerLevel)*elapsed;
            if(level.BossLevel && level.Difficulty == 4)
                position.X += (100.0f + 35.0f * level.PowerLevel) * elapsed; // Push Doc forward to simulate effect of moving floor (sliding top)
            // Difficulty 7 moves left 300 pixels per second but never more than 30 pixels in one
            // frame; difficulty 5 below swaps left and right.
            if (level.BossLevel && level.Difficulty == 7)
                position.X -= Math.Min(30.0f,300.0f * elapsed);
            if (level.BossLevel && level.Difficulty == 5)
                movement *= -1;

            // Check for jump.
            isJumping =
                !(keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S) || gamePadState.IsButtonDown(Buttons.DPadDown))
                && gamePadState.ThumbSticks.Left.Y > -thumbSensitive && gamePadState.ThumbSticks.Right.Y > -thumbSensitive
                && (gamePadState.IsButtonDown(jumpbutton) || keyboardState.IsKeyDown(Keys.Space) 
                || (keyboardState.IsKeyDown(Keys.W)
                && (gamePadState.ThumbSticks.Left.Y <= thumbSensitive) && (gamePadState.ThumbSticks.Right.Y <= thumbSensitive)));

            // Unlike isJumping, this down test does not read the S key.
            holdingDownTest = keyboardState.IsKeyDown(Keys.Down)
                || gamePadState.IsButtonDown(Buttons.DPadDown) ||
                gamePadState.ThumbSticks.Left.Y < -thumbSensitive || gamePadState.ThumbSticks.Right.Y < -thumbSensitive;

            // Down plus jump sets these flags, which let HandleCollisions treat one-way platforms
            // as passable.
            isGoingDownGP = (gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.ThumbSticks.Left.Y < -thumbSensitive ||
                gamePadState.ThumbSticks.Right.Y < -thumbSensitive) && gamePadState.IsButtonDown(jumpbutton);
            isGoingDownKey = keyboardState.IsKeyDown(Keys.Down) && keyboardState.IsKeyDown(Keys.Space);

            // Passing only the moment the key goes down means holding the key toggles the shield
            // once, not every frame.
            Boolean wasShieldKeyDown = shieldKeyDown;
            if (gamePadState.IsButtonDown(shieldbutton) || gamePadState.IsButtonDown(shieldbutton2) ||
                keyboardState.IsKeyDown(Keys.C)) shieldKeyDown = true;
            else shieldKeyDown = false;

            UpdateShields((shieldKeyDown & !wasShieldKeyDown), elapsed);
        }
        /// <summary>
        /// Shield state machine: a pending hit restores full shield power and clears the cooldown;
        /// a key press raises the shield once the cooldown is at zero; while up the shield drains;
        /// a second press or running out drops it and starts a cooldown.
        /// </summary>
        public void UpdateShields(Boolean turnedOnOff,float elapsed)
        {
            if (hitTimer > 0) {
                hitTimer = 0;
                shieldPowerTime = 7.0f;
                shieldCoolDown = 0.0f;
                isBlasting = true;
            }
            // By this point hitTimer is at most 0, so isBlasting ends up matching shieldUp.
            if (shieldUp) isBlasting = true;
            else if(hitTimer<=0) isBlasting = false;
            // Decrease shield times
            if (shieldCoolDown <= 0 && !shieldUp && turnedOnOff)
            {
                shieldPowerTime = 7.0f;
                shieldUp = true;
                // Clearing the press here stops the same press from reaching the drop check below
                // and lowering the shield it just raised.
                turnedOnOff = false;
            }
            if (shieldCoolDown > 0 && hitTimer <= 0)
            {
                float decDownFactor = 2.5f;
                // The cooldown normally falls at 2.5 per second, but within 2.5 s of a shot it
                // falls at 0.5 + 0.8 × seconds since the shot; one second after a shot that is 1.3
                // per second.
                if (level.SinceLastShot.TotalSeconds < 2.5) decDownFactor = 0.5f + (float)level.SinceLastShot.TotalSeconds * 0.8f;

                shieldCoolDown -= decDownFactor * elapsed;
                shieldUp = false;
            }
            else if (shieldUp && hitTimer <= 0)
            {
                // Net drain is 1 − 0.1 × PowerLevel per second, plus 0.5 within half a second of a
                // shot; at power level 2 that is 0.8 per second, so a full 7 lasts 8.75 s.
                shieldPowerTime -= elapsed;
                shieldPowerTime += 0.1f * level.PowerLevel * elapsed;
                if (level.SinceLastShot.TotalSeconds < 0.5) shieldPowerTime -= 0.5f * elapsed;
                if (shieldPowerTime <= 0 || turnedOnOff)
                {
                    // The cooldown is 10 minus the power left: dropping it by hand with 3 left
                    // gives 7, and running out gives 10.
                    shieldCoolDown = 10.0f - shieldPowerTime;
                    shieldPowerTime = 0;
                    shieldUp = false;
                    turnedOnOff = false;
                }
            } 
        }
        /// <summary>
        /// Tunes movement by power level, integrates velocity, lets DoJump override vertical speed,
        /// moves and rounds, resolves tile collisions and zeroes velocity on each blocked axis.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {
            if (level.PowerLevel == 0)
            {
                MoveAcceleration = 6000f;
                MaxMoveSpeed = 300.0f;
                MaxJumpTime = 0.4f;
               
            }
            else if (level.PowerLevel == 1)
            {
                MoveAcceleration = 10000f;
                MaxMoveSpeed = 450.00f;
                MaxJumpTime = 0.4f;               
            }
            else
            {
                // Power level 2 and above share these values.
                MoveAcceleration = 15000f;
                MaxMoveSpeed = 600.0f;
                MaxJumpTime = 0.75f;               
            }
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 previousPosition = Position;

            // At power level 0, with movement 1 and 60 frames per second, this adds 100 per frame;
            // with the 0.9 drag the speed would settle near 900 but is clamped to 300.
            velocity.X += movement * MoveAcceleration * elapsed;
            // Gravity is skipped on slope frames and on the frame right after, so the player does
            // not sink or bounce between slope tiles.
            if (!onSlopeLeft && !onSlopeRight && !wasOnSlope) // On a slope, no gravity
            {
                if (level.BossLevel && (level.Difficulty == 3 || level.Difficulty == 4))
                {
                    // On these boss difficulties falling is capped at 360 (0.6 × 600).
                    velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed * .6f);
                }
                else if (holdingDownTest && velocity.Y > 400f)
                {
                    velocity.Y = MathHelper.Clamp(velocity.Y + DiveAcceleration[level.PowerLevel] * elapsed, -MaxFallSpeed, MaxDiveSpeed[level.PowerLevel]);
                }
                else if (level.PowerLevel >= 3 && isJumping)
                    velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -200, 200);
                else
                    velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);
            }
            // Runs after gravity so that an active jump curve replaces the vertical speed gravity
            // just computed.
            velocity.Y = DoJump(velocity.Y, gameTime);

            // A stun or the power-up animation stops horizontal motion, and the power-up animation
            // freezes vertical motion as well.
            if (level.TimeStunned > TimeSpan.FromSeconds(0) || level.AnimatePowerTime > TimeSpan.FromSeconds(0))
                velocity.X = 0f;

            if (level.AnimatePowerTime > TimeSpan.FromSeconds(0))
                velocity.Y = 0f;

            // Apply pseudo-drag horizontally.
            if (IsOnGround) velocity.X *= GroundDragFactor;
            else velocity.X *= AirDragFactor;

            // Prevent the player from running faster than his top speed.            
            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            // Apply velocity.
            Position += velocity * elapsed;
            // Rounding keeps Position on whole pixels, which is what lets the exact equality
            // checks after collision detect a blocked axis.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // If the player is now colliding with the level, separate them.
            HandleCollisions(elapsed);

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
                velocity.X = 0;

            // Standing on the ground leaves Y unchanged after collision, so gravity's added speed
            // is cleared here each frame and does not build up.
            if (Position.Y == previousPosition.Y)
                velocity.Y = 0;
            // If we fall off the bottom for ANY reason, just put us back at the start
            if (position.Y > level.LevelBottom + 100)
            {
                position = level.PlayerStart;
            }
        }

        // Calculates the Y velocity accounting for jumping and
        // animates accordingly.
        private float DoJump(float velocityY, GameTime gameTime)
        {
            if (isJumping)
            {
                // Begin or continue a jump
                if ((!wasJumping && IsOnGround) || jumpTime > 0.0f)
                {
                    // The jump sound plays only on the first frame of the ascent, while jumpTime
                    // is still 0.
                    if (jumpTime == 0.0f && !level.IsMuted)
                        jumpSound.Play(0.85f, 0.0f, 0.0f);

                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    sprite.PlayAnimation(jumpAnimation);
                    hasJumped = true;
                }
                else if (level.PowerLevel >= 3 && ((hasJumped && velocityY > 30f && !wasJumping) || doubleJumpTime > 0))
                {
                    // If we still have that doublejump SP, start up a second jump period
                    if (doubleJumpTime == 0.0f && !level.IsMuted)
                        doubleJumpSound.Play(0.85f, 0.0f, 0.0f);

                    doubleJumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    sprite.PlayAnimation(jumpAnimation);
                    hasJumped = true;
                }
                // If we're in the ascent part of the jump
                if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
                {
                    // Fully override the vertical velocity with a power curve that gives players more control over the top of the jump
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else if (0.0f < doubleJumpTime && doubleJumpTime <= maxDoubleJumpTime && !doubleJumpUsed)
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(doubleJumpTime / maxDoubleJumpTime, JumpControlPower));
                }
                else
                {
                    // Reached the apex of the jump
                    jumpTime = 0.0f;
                }
                // doubleJumpTime is cleared only on a frame where jump is held on the ground, and
                // a landing clears doubleJumpUsed, so the double jump becomes available again
                // after touching down.
                if (doubleJumpTime > maxDoubleJumpTime) doubleJumpUsed = true;
                if (isOnGround) doubleJumpTime = 0;
            }
            else
            {
                // Continues not jumping
                jumpTime = 0.0f;
                if (doubleJumpTime > 0) doubleJumpUsed = true;
            }
            wasJumping = isJumping;

            return velocityY;
        }

        /// <summary>
        /// Tests each tile under the bounds row by row, left to right, and pushes the player out
        /// along the shallower axis, with extra lifting on slope tiles; bounds are recomputed after
        /// each push so later tiles test the moved box.
        /// </summary>
        private void HandleCollisions(float elapsed)
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            // Ceiling minus 1 leaves out a tile the box only touches: with 64-pixel tiles a right
            // edge of 128 gives tile 1, but 129 gives tile 2.
            int rightTile = (int)Math.Ceiling((float)bounds.Right / Tile.Width) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;
            int positionInTile = (int)Math.Floor(position.X) % Tile.Width;
            // X offset within the tile, shifted by 18 and wrapped at 64; positionInTile 10 gives
            // (10 + 46) % 64 = 56.
            int slopePixelY = (positionInTile + 64 - 18) % 64;

            // Remember whether the player has just landed.
            Boolean justLanded = false;
            // Uses the flags from the previous frame, before isOnGround is cleared below.
            if (!wasOnGround && isOnGround) justLanded = true;
            wasOnGround = isOnGround;

            // Reset flag to search for ground collision.
            isOnGround = false;
            collCount = 0;
            Boolean slopeAdjusted = false;
            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                float oldSlopeCorrect = 0;
                collCount = 0;
                // Becomes true once any impassable tile has been seen earlier in the same row,
                // which changes the left-slope correction below.
                Boolean slopeCollide = false;
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    slopeLeft = false;
                    slopeRight = false;

                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);
                    Rectangle tileBounds = Level.GetBounds(x, y);

                    if (collision == TileCollision.Impassable) // Monitor whether or not a straight collision is taking place
                    {
                        slopeCollide = true;
                    }
                    TileCollision slopecheck1 = Level.GetCollision(x + 1, y - 1);
                    TileCollision slopecheck2 = Level.GetCollision(x + 1, y);

                    // Logic for onewaying platform tiles
                    if (collision == TileCollision.Platform && previousBottom > tileBounds.Top || (isGoingDownKey || isGoingDownGP) && collision == TileCollision.Platform)
                    {
                        collision = TileCollision.Passable;
                    } else if(collision == TileCollision.Platform && previousBottom <= tileBounds.Top)
                    {
                        collision = TileCollision.Impassable;
                    }
                    // Slope tiles count as ground and as solid, with their own lift correction
                    // below; slopeLeft and slopeRight apply to this tile only, while onSlopeLeft
                    // and onSlopeRight last for the frame.
                    if (collision == TileCollision.SlopeLeft)
                    {
                        slopeLeft = true;
                        onSlopeLeft = true;
                        isOnGround = true;
                        collision = TileCollision.Impassable;
                    }
                    if (collision == TileCollision.SlopeRight)
                    {
                        collision = TileCollision.Impassable;
                        slopeRight = true;
                        onSlopeRight = true;
                        isOnGround = true;
                    }
                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);
                        
                        if (depth != Vector2.Zero)
                        {
                            collCount*=10;
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Slope tiles are always resolved vertically, whatever the overlap
                            // shape.
                            if (absDepthY<absDepthX || collision == TileCollision.Platform || slopeLeft || slopeRight)
                            {
                                collCount++;
                                // Resolve the collision along the shallow axis.
                                if (previousBottom <= tileBounds.Top)
                                {
                                    isOnGround = true;
                                    hasJumped = false;
                                    doubleJumpUsed = false;
                                }
                                if (collision == TileCollision.Impassable || IsOnGround)
                                {
                                    Vector2 testPos = position;  
                                    if (slopeRight)
                                    {
                                        // Right slopes use an offset of 50: positionInTile 30
                                        // gives (30 + 14) % 64 = 44, so 0.75 × 20 = 15 is allowed,
                                        // and a depth of 25 lifts the player by 10.
                                        slopePixelY = (positionInTile + 64 - 50) % 64;
                                        oldSlopeCorrect = Math.Max(0, absDepthY - 0.75f * (64 - slopePixelY));
                                        Position = new Vector2(Position.X, Position.Y - oldSlopeCorrect);
                                        slopeAdjusted = true;
                                    }
                                    else if (slopeLeft)
                                    {
                                        // Left slopes use an offset of 18: positionInTile 30 gives
                                        // 12 and 0.75 × 12 = 9, so a depth of 25 lifts the player
                                        // by 16; after a straight collision in this row the full
                                        // depth is lifted.
                                        slopePixelY = (positionInTile + 64 - 18) % 64;
                                        if (slopeCollide) slopePixelY = 0;
                                        oldSlopeCorrect = Math.Max(0, absDepthY - 0.75f * slopePixelY);
                                        Position = new Vector2(Position.X, Position.Y - oldSlopeCorrect);
                                        slopeAdjusted = true;
                                    }
                                    else if(!slopeAdjusted) Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    collCount++;
                                    // A correction that moves the player more than 30 pixels in
                                    // one step is rolled back to the position before it.
                                    if (Vector2.Distance(testPos, position) > 30) position = testPos; // Undo corrections that move the player too far
                                    
                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else if (collision == TileCollision.Impassable) 
                            {
                                // Prevent an extra jump in the air!
                                if (!justLanded || collCount > 0)
                                    Position = new Vector2(Position.X + depth.X - 1, Position.Y);

                                collCount += 2;
                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }
            // Saved for the next frame's landing and one-way platform tests.
            previousBottom = bounds.Bottom;
            collCount = positionInTile;
        }

        /// <summary>
        /// Same effect as the Position setter.
        /// </summary>
        public void SetPosition(Vector2 newPos)
        {
            position = newPos;
        }

        /// <summary>
        /// Starts every sound instance once at volume zero, so no audible output is produced.
        /// </summary>
        public void PreLoadSounds()
        {
            doubleJumpSoundInstance.Volume = 0;
            powerUpSoundInstance.Volume = 0;
            nukeSoundInstance.Volume = 0;
            killedSoundInstance.Volume = 0;
            shotSoundInstance.Volume = 0;
            jumpSoundInstance.Volume = 0;
            gemCollectedSoundInstance.Volume = 0;

            powerUpSoundInstance.Play();
            nukeSoundInstance.Play();
            killedSoundInstance.Play();
            shotSoundInstance.Play();
            jumpSoundInstance.Play();
            doubleJumpSoundInstance.Play();
            gemCollectedSoundInstance.Play();

        }
        public void PlayPowerUpSound(bool shouldplay)
        {
            if (!level.IsMuted && shouldplay) 
                powerUpSound.Play(0.75f, 0.0f, 0.0f); // Separate instance playing can cause a slowdown at other times
        }

        public void PlayNukeSound()
        {
            if (!level.IsMuted)
                nukeSound.Play(0.75f, 0.0f, 0.0f); // Separate instance playing can cause a slowdown at other times
        }

        public void PlayKilledSound()
        {
            if (!level.IsMuted)
                killedSound.Play(0.75f, 0.0f, 0.0f); // Separate instance playing can cause a slowdown at other times
        }
        public void PlayGemSound()
        {
            if (!level.IsMuted)
                gemCollectedSound.Play(0.75f, 0.0f, 0.0f); // Separate instance playing can cause a slowdown at other times
        }

        /// <summary>
        /// Power levels outside 0–3 leave the current set unchanged. Draw calls this every frame,
        /// and jumpAnimation and attackAnimation are assigned only here, so Update relies on Draw
        /// having run first.
        /// </summary>
        public void SetAnimationLevel(int powerLevel)
        {
            if (powerLevel == 0)
            {
                jumpAnimation = jumpAnimation1;
                runAnimation = runAnimation1;
                attackAnimation = attackAnimation1;
                idleAnimation = idleAnimation1;
                meleeAnimation = meleeAnimation1;
            } else if (powerLevel == 1)
            {
                jumpAnimation = jumpAnimation2;
                runAnimation = runAnimation2;
                attackAnimation = attackAnimation2;
                idleAnimation = idleAnimation2;
                meleeAnimation = meleeAnimation2;
            }
            else if (powerLevel == 2)
            {
                jumpAnimation = jumpAnimation3;
                runAnimation = runAnimation3;
                attackAnimation = attackAnimation3;
                idleAnimation = idleAnimation3;
                meleeAnimation = meleeAnimation3;
            }
            else if (powerLevel == 3)
            {
                jumpAnimation = jumpAnimation4;
                runAnimation = runAnimation4;
                attackAnimation = attackAnimation4;
                idleAnimation = idleAnimation4;
                meleeAnimation = meleeAnimation4;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {            
            // When sixteen_bit_event is 1, the static image replaces the whole draw while
            // IntroTextTime is above 5.75, between 5.02 and 5.29, or between 4.51 and 4.88, and
            // the rest of Draw is skipped.
            if (sixteen_bit_event == 1 && (level.IntroTextTime > 5.75f || ( level.IntroTextTime > 5.02f && level.IntroTextTime < 5.29f )
                || (level.IntroTextTime < 4.88f && level.IntroTextTime > 4.51f)))
            {
                spriteBatch.Draw(sixteen_bit_sprite, position - new Vector2(72.0f, 128.0f), Color.White);
                return;
            }
            // Clears the flag that Update set, so it is true only from Update until Draw.
            playingMelee = false;
            SetAnimationLevel(level.PowerLevel);
            // Flip the sprite to face the way we are moving.
            if (Velocity.X > 0)
            {
                flip = SpriteEffects.FlipHorizontally;
                facingRight = true;
            }
            else if (Velocity.X < 0)
            {
                flip = SpriteEffects.None;
                facingRight = false;
            }
            // Normal draw, no blinking, otherwise alternate the invincibility blinking
            if (!(isInvincible && level.TimeStunned <= TimeSpan.FromSeconds(0) && level.AnimatePowerTime <= TimeSpan.FromSeconds(0)))
            {
                sprite.Draw(gameTime, spriteBatch, Position, flip, Color.White, animScale, level.IsPaused);
            }
            else
            {
                if (invincibleBlink)
                {
                    invincibleBlink = false;
                    sprite.Draw(gameTime, spriteBatch, Position, flip, Color.White,level.IsPaused);            
                }
                else invincibleBlink = true;
            }
            // Multiplying white by 0.5 scales every channel including alpha, so the shield bubble
            // is drawn half transparent.
            if (isBlasting && hitTimer <= 0)
                spriteBatch.Draw(bubbleTexture, position - new Vector2(44.0f, 88.0f), new Color(1f,1f,1f)*0.5f);
        }
    }
}
