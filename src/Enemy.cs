/*
 * Simulates and draws one level enemy, and monType picks its behaviour. Types 0 and 1 walk and
 * turn at ledges and walls, and type 1 also jumps at random. Types 2 and 3 fly toward the player,
 * and type 3 also dashes. Types 4 and 5 move at a fixed velocity until their burn time runs out.
 * Types 7 and 8 shoot at the player, and type 9 is a still sprite that fades in a cycle. Update
 * counts down a warp-in delay while isNew is set, then runs the matching physics method each
 * frame. GetStunned and FleePlayer set justHit, which the next physics step turns into a timed
 * stun. A hit while stunned goes to OnKilled. Turrets only raise MakeFireball and set a velocity,
 * so the caller spawns the shot and then calls SetTurretCooldown.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FendaLin
{
    /// <summary>
    /// The way an enemy faces; its value is the sign of its horizontal movement.
    /// </summary>
    enum FaceDirection
    {
        Left = -1,
        Right = 1,
    }

    class Enemy
    {
        /// <summary>
        /// These two constants shape the jump curve in DoJump. Negative Y is upward, because
        /// gravity adds positive velocity.
        /// </summary>
        private const float JumpLaunchVelocity = -4000.0f;
        private const float GravityAcceleration = 3500.0f;
        /// <summary>
        /// ApplyPhysics clamps vertical speed to within ±600 px/s after adding gravity.
        /// </summary>
        private const float MaxFallSpeed = 600.0f;
        private const float JumpControlPower = 0.14f;
        /// <summary>
        /// This is how long a walker pauses at a ledge or wall before it turns around.
        /// </summary>
        private const float MaxWaitTime = 0.5f;

        private Level level;
        Texture2D solidTexture;
        public Level Level { get { return level; } }
        Vector2 position;
        public Vector2 Position { get { return position; } }
        Vector2 velocity;
        public Vector2 Velocity { get { return velocity; } }
        bool isOnGround;
        public bool IsOnGround { get { return isOnGround; } }
        /// <summary>
        /// This is the bottom edge of the box after the last collision pass. A tile counts as
        /// ground only if the enemy was at or above the tile's top on the previous frame.
        /// </summary>
        float previousBottom;
        float MaxJumpTime = 0.4f;
        float jumpTime;
        /// <summary>
        /// These hold the seconds left of a random jump (monType 1) and of a random dash (monType
        /// 3).
        /// </summary>
        float zombieJumpTime;
        float zombieDashTime;
        /// <summary>
        /// While this is positive, flyers move by the bits of wanderRoll instead of seeking the
        /// player.
        /// </summary>
        float orbWanderTime = 0f;
        int wanderRoll = 0;
        /// <summary>
        /// This is true during a monType 3 dash, when dashVelocity replaces normal flyer movement.
        /// </summary>
        bool holdDirection = false;
        Vector2 dashVelocity;
        Vector2 fireballVelocity;
        /// <summary>
        /// TurretPhysics clears this at the start of every step, so it stays true only while a shot
        /// is due.
        /// </summary>
        bool makeFireball;
        public bool MakeFireball { get { return makeFireball; } }
        Vector2 turretFireVelocity;
        public Vector2 TurretFireVelocity { get { return turretFireVelocity; } }
        /// <summary>
        /// This is the lifetime in seconds of an enemy made by the projectile constructor.
        /// </summary>
        float burnTime = 2.0f;
        Animation shootAnimation;
        Animation explodeAnimation;
        Animation warpAnimation;
        Vector2 origin;
        int roll;
        /// <summary>
        /// This is the turret's countdown to its next shot. It starts at 1 s, and only
        /// TurretPhysics and SetTurretCooldown change it. That keeps Draw's shoot branch, which
        /// needs a value below 0.6, unreachable for other types.
        /// </summary>
        float shotTime = 1.0f;
        /// <summary>
        /// Several states share this countdown: the warp-in delay while isNew, the stun length, and
        /// the walker's pause at ledges.
        /// </summary>
        float waitTime;
        public float ExplodeTime { get { return explodeTime; } }
        public int MonType { get { return monType; } }
        public int HitPoints { get { return hitPoints; } }
        public bool IsAlive { get; private set; }
        public bool IsStunned { get { return isStunned; } }
        public bool IsNew { get { return isNew; } }
        /// <summary>
        /// This is the collision box in world space. localBounds is measured from the frame's
        /// top-left corner, and subtracting sprite.Origin moves from the draw position to that
        /// corner.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y;
                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }
        int monType;
        int hitPoints;
        bool isStunned = false;
        bool isNew;
        bool justHit;

        /// <summary>
        /// These count the shots left in the current monType 8 volley. See SetTurretCooldown.
        /// </summary>
        int shotsLeftInVolley = 3;
        int maxShotsInVolley = 3;

        /// <summary>
        /// This is positive while a destroyed turret plays its explosion. Update removes the turret
        /// when the countdown ends.
        /// </summary>
        float explodeTime = 0.0f;
        /// <summary>
        /// fadeTime counts down the 6 s fade cycle of monType 9, and fadeAlpha scales its tint.
        /// </summary>
        float fadeTime = 0f;
        float fadeAlpha = 1f;

        Rectangle localBounds;

        /// <summary>
        /// This picks the texture and tint that monType 9 uses.
        /// </summary>
        int mimicType = 0;

        /// <summary>
        /// This constructor is for enemies that warp in. isNew holds them still for waitTime, which
        /// is 3 s, or 1 s for monType 9. mimicType has to be rolled before LoadContent, because the
        /// monType 9 branch picks its texture from it. Update reseeds random on its first call.
        /// </summary>
        public Enemy(Level level, Vector2 position, string spriteSet, int monType, int hitPoints, int seed)
        {
            random = new Random(190728 + seed);
            IsAlive = true;
            this.level = level;
            this.position = position;
            this.monType = monType;
            this.hitPoints = hitPoints;
            isNew = true;
            waitTime = 3f;
            if (monType == 9) waitTime = 1f;
            mimicType = random.Next(2);
            LoadContent(spriteSet);
        }

        /// <summary>
        /// This constructor is for enemies with a fixed velocity fv and a lifetime of burn seconds.
        /// They start active with no warp-in, and their hit points are 100. random keeps its
        /// field-initializer seed until the first Update.
        /// </summary>
        public Enemy(Level level, Vector2 position, string spriteSet, int monType, Vector2 fv, float burn)
        {
            this.position = position;
            hitPoints = 100;
            IsAlive = true;
            this.level = level;
            this.monType = monType;
            isNew = false;
            waitTime = 0.1f;
            fireballVelocity = fv;
            burnTime = burn;
            LoadContent(spriteSet);
        }

        Animation runAnimation;
        Animation idleAnimation;
        AnimationPlayer sprite;
        /// <summary>
        /// This loads the textures for the current monType, then builds the collision box from the
        /// idle frame. The box is 35% of the frame width, centred, and 70% of the frame width tall,
        /// sitting on the frame's bottom. For a 96-wide frame that gives width 33, left 31, height
        /// 67, and top at FrameHeight minus 67.
        /// </summary>
        public void LoadContent(string spriteSet)
        {
            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");

            if (monType == 0 || monType == 1)
            {
                spriteSet = "Sprites/Monster_Chomp/";
                runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.05f, true, 96);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.15f, true, 96);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Rift"), .1f, true, 80);
            }
            else if (monType == 2 || monType == 3)
            {
                spriteSet = "Sprites/Monster_Orb/";
                runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.15f, true, 76);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.4f, true, 76);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Rift"), .1f, true, 80);
            }
            else if (monType == 7)
            {
                spriteSet = "Sprites/Turret/";
                runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_purple_idle"), 0.15f, true, 160);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_purple_idle"), 0.15f, true, 160);
                shootAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_purple_fire"), 0.15f, true, 160, 160, 5, 3);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Rift"), .1f, true, 80);
                explodeAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "explode_hires"), 0.1f, false, 104);
            }
            else if (monType == 8)
            {
                spriteSet = "Sprites/Turret/";
                runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_orange_idle"), 0.15f, true, 160);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_orange_idle"), 0.15f, true, 160);
                shootAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "turret_orange_fire"), 0.15f, true, 160, 160, 5, 3);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Rift"), .1f, true, 80);
                explodeAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "explode_hires"), 0.1f, false, 120, 120, 15, 3);
            }
            else if (monType == 9)
            {
                if (mimicType == 0) spriteSet = "Sprites/clock1";
                else if (mimicType == 1) spriteSet = "Sprites/level_3_pickup";

                Texture2D mimic = Level.Content.Load<Texture2D>(spriteSet);
                // The mimic animations use the whole texture as a single frame.
                runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet), 1f, false, mimic.Width, mimic.Height, 1, 1);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet), 1f, false, mimic.Width, mimic.Height, 1, 1);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet), 1f, false, mimic.Width, mimic.Height, 1, 1);
            }
            else
            {
                spriteSet = "Sprites/MonsterC/";
                runAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Energy_orange"), 1.0f / 6f, true, 24);
                idleAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Energy_orange"), 1.0f/6f, true, 24);
                warpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Energy_orange"), .1f, true, 24);
            }

            origin = new Vector2(16, 16);
            
            // The enemy starts on its idle animation. Draw then chooses the animation again every
            // frame.
            sprite.PlayAnimation(idleAnimation);

            int width = (int)(idleAnimation.FrameWidth * 0.35);
            int left = (idleAnimation.FrameWidth - width) / 2;
            int height = (int)(idleAnimation.FrameWidth * 0.7);
            int top = idleAnimation.FrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);

        }

        private FaceDirection direction = FaceDirection.Left;

        /// <summary>
        /// This is walker movement for types 0 and 1. It sets horizontal speed from facing and
        /// difficulty, adds gravity, handles stuns, time stops and ledge pauses, runs the random
        /// jump, then moves and resolves tile collisions.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime, int monType)
        {
            // The probe point is the front edge of the box. The -direction here cancels the
            // +direction in the checks below, so the tested column is the one under that front
            // edge. The tested row is the one at the enemy's position.
            float x = Position.X + localBounds.Width / 2 * (int)direction;
            int tileX = (int)Math.Floor(x / Tile.Width) - (int)direction;
            int tileY = (int)Math.Floor(Position.Y / Tile.Height);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // For example, difficulty 2 gives 328 + 18 = 346 px/s.
            float moveSpeed = (328.0f + 9.0f * level.Difficulty);

            velocity.X = (int)direction * moveSpeed;
            velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);

            // Turbo scales both axes by 1.2 after the clamp, so falling can reach 720 px/s.
            if (level.TurboMode) velocity *= 1.2f;

            // A pending hit becomes a 5 s stun, during which the enemy stands still.
            if (justHit)
            {
                justHit = false;
                isStunned = true;
                waitTime = 5f;
            }

            // While the player's time stop is active, an enemy within 400 px that is heading
            // toward the player has its pause reset to 0.3 s every frame. It stays frozen until
            // one of these conditions ends, then turns away.
            if (level.TimeStunned > TimeSpan.FromSeconds(0) && Vector2.Distance(position, level.Player.Position) < 400f &&((position.X < level.Player.Position.X && velocity.X > 0) || (position.X > level.Player.Position.X && velocity.X < 0)))
                waitTime = 0.3f;

            if (waitTime > 0.0f)
            {
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                // A waiting enemy keeps gravity but has no horizontal motion.
                velocity.X = 0;

                if (waitTime <= 0.0f)
                {
                    isStunned = false;
                    isNew = false;

                    // Every pause (spawn, stun, time stop or ledge) ends by reversing direction
                    // and lifting the enemy 3 px.
                    direction = (FaceDirection)(-(int)direction);
                    position.Y -= 3;
                }
            }
            else
            {
                // A pause starts when there is no floor ahead while the enemy is grounded, or when
                // a solid tile is ahead one row up.
                if ((Level.GetCollision(tileX + (int)direction, tileY) == TileCollision.Passable && isOnGround)
                    || Level.GetCollision(tileX + (int)direction, tileY - 1) == TileCollision.Impassable)
                {
                    waitTime = MaxWaitTime;
                }
            }

            if (monType == 1)
            {
                // roll is forced to 0 during a jump so a new one cannot start. Otherwise each
                // frame has a 1 in 500 chance to begin a 0.5 s jump, but only when the enemy is
                // not waiting.
                if (zombieJumpTime > 0.0f)
                {
                    roll = 0;
                    zombieJumpTime = Math.Max(0.0f, zombieJumpTime - elapsed);
                    velocity.Y = DoJump(velocity.Y, gameTime);
                }
                else
                    roll = random.Next(500);

                if (roll == 1 && waitTime == 0f)
                {
                    zombieJumpTime = 0.5f;
                }
            }

            position += velocity * elapsed;
            // The position is snapped to whole pixels every step.
            position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            HandleCollisions();
        }

        /// <summary>
        /// jumpTime advances only while the enemy is grounded or already jumping. Within 0.4 s the
        /// vertical velocity is -4000·(1-(t/0.4)^0.14). At t = 0.1 that is about -706 px/s, and it
        /// reaches 0 at t = 0.4. After that, jumpTime resets and the velocity passed in comes back
        /// unchanged.
        /// </summary>
        private float DoJump(float velocityY, GameTime gameTime)
        {
            if (IsOnGround || jumpTime > 0.0f)
            {
                jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            if (0 < jumpTime && jumpTime <= MaxJumpTime)
                velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
            else
                jumpTime = 0.0f;
            return velocityY;
        }

        /// <summary>
        /// This checks every tile the box overlaps and returns true if any non-passable tile
        /// overlapped. A shallower vertical overlap, or any platform, is resolved on the Y axis.
        /// Only impassable tiles, or tiles the enemy stands on, push it out. Horizontal overlaps
        /// leave the position alone, because walls are handled by the wait check in ApplyPhysics.
        /// </summary>
        private bool HandleCollisions()
        {
            Rectangle bounds = BoundingRectangle;
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling((float)bounds.Right / Tile.Width) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;

            bool reached = false;

            // Ground contact is rebuilt from scratch on every call.
            isOnGround = false;

            for (int y = topTile; y <= bottomTile; y++)
            {
                for (int x = leftTile; x <= rightTile; x++)
                {
                    TileCollision collision = Level.GetCollision(x, y);
                    if (collision != TileCollision.Passable)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            reached = true;

                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            if (absDepthY < absDepthX || collision == TileCollision.Platform)
                            {
                                if (previousBottom <= tileBounds.Top)
                                    isOnGround = true;

                                if (collision == TileCollision.Impassable || IsOnGround)
                                {
                                    position = new Vector2(Position.X, Position.Y + depth.Y);
                                    // The box is refreshed so that later tiles in the loop test
                                    // the corrected position.
                                    bounds = BoundingRectangle;

                                }
                            } else if(collision == TileCollision.Impassable)
                            {
                                bounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }

            // The next call's ground test compares against this value.
            previousBottom = bounds.Bottom;

            return reached;
        }

        /// <summary>
        /// Flyers have no gravity. Each active frame they step on both axes at 80 + 5·difficulty
        /// px/s, either toward the player or, while wandering, in directions taken from wanderRoll.
        /// This velocity is a local, so the Velocity property does not show flyer motion.
        /// </summary>
        public void FlyerPhysics(GameTime gameTime)
        {
            // An invincible player within 500 px scatters flyers for 3 s. The check against 2.25
            // lets the timer refresh only after 0.75 s of it has passed. Bit 0 of wanderRoll picks
            // the X sign, bit 1 the Y sign, and bit 2 the faster axis. For example, 5 means move
            // right, move up, and go faster on Y.
            if (level.Player.IsInvincible && Vector2.Distance(position, level.Player.Position) < 500f && orbWanderTime < 2.25f)
            {
                orbWanderTime = 3.0f;
                wanderRoll = random.Next(8);
            }

            int tileX = (int)Math.Floor(position.X / Tile.Width);
            int tileY = (int)Math.Floor(position.Y / Tile.Height);

            TileCollision collision = TileCollision.Passable;
            // Tiles outside 1..Width-1 and 1..Height-1 are treated as passable.
            if (tileX > 0 && tileX < level.Width && tileY > 0 && tileY < level.Height)
                collision = Level.GetCollision(tileX, tileY);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 velocity;
            velocity.X = 0.0f;
            velocity.Y = 0.0f;

            if (orbWanderTime > 0.0f)
                orbWanderTime -= elapsed;

            // A pending hit becomes a 3.5 s stun.
            if (justHit)
            {
                justHit = false;
                isStunned = true;
                waitTime = 3.5f;
            }

            // The flyer moves only when waitTime is exactly zero. The else at the end clamps the
            // countdown at zero so that this test is reached.
            if (waitTime == 0.0f)
            {
                isStunned = false;
                isNew = false;

                //Seek player's horiziontal position
                if ((orbWanderTime <= 0.0f && Level.Player.Position.X < position.X) || (orbWanderTime > 0.0f && wanderRoll % 2 == 0))
                    velocity.X = -80f - 5.0f * Level.Difficulty;
                else
                    velocity.X = 80f + 5.0f * Level.Difficulty;

                //Seek player's vertical position
                if ((orbWanderTime <= 0.0f && Level.Player.Position.Y < position.Y) || (orbWanderTime > 0.0f && (wanderRoll / 2) % 2 == 0))
                    velocity.Y = -80f - 5.0f * Level.Difficulty;
                else
                    velocity.Y = 80f + 5.0f * Level.Difficulty;

                if (level.TurboMode) velocity *= 1.2f;

                //Slow speed to 1/4 when moving in walls
                if (collision == TileCollision.Impassable)
                    velocity *= 0.25f;

                // The axis with the larger gap is sped up by 1.5x so that paths are not always
                // diagonal. A dash skips this step.
                if (!holdDirection)
                {
                    //Makes it so they don't move diagonally all the time
                    if ((orbWanderTime <= 0.0f && Math.Abs(Level.Player.Position.X - position.X) > Math.Abs(Level.Player.Position.Y - position.Y)) || (orbWanderTime > 0.0f && ((wanderRoll / 4) % 2 == 0)))
                    {
                        velocity.X = 1.5f * velocity.X;
                    }
                    else
                    {
                        velocity.Y = 1.5f * velocity.Y;
                    }
                }

                // When seeking or mid-dash, monType 3 has a 1 in 1000 chance per frame to dash for
                // 0.5 s at 5x its current velocity. Once the dash time runs out, the next roll
                // clears holdDirection.
                if (monType == 3 && (orbWanderTime <= 0.0f || holdDirection))
                {
                    if (zombieDashTime > 0.0f)
                    {
                        roll = 0;
                        zombieDashTime = Math.Max(0.0f, zombieDashTime - elapsed);
                    }
                    else
                    {
                        roll = random.Next(1000);
                        holdDirection = false;
                    }

                    if (roll == 1 && waitTime == 0f)
                    {
                        holdDirection = true;
                        zombieDashTime = 0.5f;
                        dashVelocity = velocity * 5.0f;
                    }
                }

                //Dont wobble between opposites when close on axis
                if (orbWanderTime <= 0.0f && Math.Abs(position.X - level.Player.Position.X) < 10.0f)
                    velocity.X = 0.0f;

                // There is a 10 px dead zone on each axis while seeking. A dash keeps its stored
                // dashVelocity regardless.
                if (orbWanderTime <= 0.0f && Math.Abs(position.Y - level.Player.Position.Y) < 10.0f)
                    velocity.Y = 0.0f;

                if (!holdDirection)
                {
                    position.X += velocity.X * elapsed;
                    position.Y += velocity.Y * elapsed;
                }
                else
                {
                    position.X += dashVelocity.X * elapsed;
                    position.Y += dashVelocity.Y * elapsed;
                }
            } else  waitTime = Math.Max(0.0f, waitTime - elapsed);

        }

        /// <summary>
        /// The enemy moves at the fixed velocity it was created with, 1.2x in turbo mode. It dies
        /// when burnTime runs out, or when the player blasts within 300 px on a level that is not a
        /// boss level.
        /// </summary>
        public void FireballPhysics(GameTime gameTime)
        {
            isNew = false;

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 velocity = fireballVelocity;
            burnTime = Math.Max(0f, burnTime - elapsed);

            if (level.TurboMode) velocity *= 1.2f;

            position.X += velocity.X * elapsed;
            position.Y += velocity.Y * elapsed;

            if(burnTime <= 0f)
                IsAlive = false;

            if(!level.BossLevel && level.Player.IsBlasting && Vector2.Distance(level.Player.Position, Position) <= 300)
                IsAlive = false;

        }

        /// <summary>
        /// Handles the turret's stun and shot timer. When a shot is due, it picks one of eight
        /// directions toward the player.
        /// </summary>
        public void TurretPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (justHit)
            {
                justHit = false;
                isStunned = true;
                waitTime = 5f;
            }

            // waitTime counts down only while the turret is stunned, and the stun ends once it
            // reaches zero or below.
            if (isStunned)
            {
                waitTime -= elapsed;
                if (waitTime <= 0f)
                    isStunned = false;
            }

            makeFireball = false;

            shotTime = Math.Max(0f, shotTime - elapsed);

            // Any pending wait holds the shot timer at 4 s, so the first shot comes 4 s after a
            // stun ends.
            if (waitTime > 0f)
                shotTime = 4f;

            // shotTime stays at zero until SetTurretCooldown runs. Until then, makeFireball is
            // raised again every frame in which the player is in range.
            if (shotTime <= 0f) {

                turretFireVelocity = Vector2.Zero;

                // The turret fires only when the player is 100 to 800 px away and time is not
                // stopped. Otherwise the velocity stays zero.
                if (Vector2.Distance(level.Player.Position, position) > 100 && Vector2.Distance(level.Player.Position, position) < 800 && level.TimeStunned <= TimeSpan.FromSeconds(0))
                {
                    makeFireball = true;
                    // The shot is horizontal if |dx| > 2|dy|, diagonal at ±140 per axis if 2|dx| >
                    // |dy|, and vertical otherwise. For example, dx = -300 and dy = 100 gives
                    // (-200, 0), which becomes (-300, 0) after the 1.5x scale.
                    if (Math.Abs(level.Player.Position.X - position.X) > 2 * Math.Abs(level.Player.Position.Y - position.Y))
                    {
                        if (level.Player.Position.X < position.X)
                            turretFireVelocity = new Vector2(-200f, 00);
                        else
                            turretFireVelocity = new Vector2(200f, 00);

                    }
                    else if (2 * Math.Abs(level.Player.Position.X - position.X) > Math.Abs(level.Player.Position.Y - position.Y))
                    {
                        if (level.Player.Position.X < position.X)
                            turretFireVelocity.X = -140;
                        else
                            turretFireVelocity.X = 140;

                        if (level.Player.Position.Y < position.Y)
                            turretFireVelocity.Y = -140;
                        else
                            turretFireVelocity.Y = 140;
                    }
                    else
                    {
                        if (level.Player.Position.Y < position.Y)
                            turretFireVelocity = new Vector2(00, -200f);
                        else
                            turretFireVelocity = new Vector2(00, 200f);
                    }
                }

                if(level.TurboMode) turretFireVelocity *= 1.8f;
                else                turretFireVelocity *= 1.5f;
            }
        }

        /// <summary>
        /// monType 8 starts with 3 shots left. Its first four calls give gaps of 0.5, 0.5, 0.5 and
        /// then 4 s, with the fourth call restoring the count. Every other type always waits 4 s.
        /// </summary>
        public void SetTurretCooldown()
        {
            if (monType == 8 && shotsLeftInVolley > 0)
            {
                shotsLeftInVolley--;
                shotTime = 0.5f;
            }
            else
            {
                shotsLeftInVolley = maxShotsInVolley;
                shotTime = 4f;
            }
        }

        /// <summary>
        /// The fade cycle lasts 6 s. From 6 to 5.5 the alpha falls from 1 to 0, from 5.5 to 5 it
        /// rises back to 1, and for the rest of the cycle it stays fully visible. The cycle is
        /// frozen while the game is paused.
        /// </summary>
        public void MimicPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (level.IsPaused) elapsed = 0;

            fadeTime -= elapsed;

            // fadeTime starts at 0, so the first call moves it to 6.
            if (fadeTime < 0f)
                fadeTime = 6f;
            else if(fadeTime > 5f && fadeTime < 5.5f)
                fadeAlpha = 2 * (5.5f - fadeTime);
            else if (fadeTime > 5.5f)
                fadeAlpha = 2 * (fadeTime - 5.5f);
            else
                fadeAlpha = 1f;
        }


        /// <summary>
        /// The field seed is replaced by the first constructor, and again on the first Update.
        /// </summary>
        Random random = new Random(123456);
        bool isRandomSet = false;
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (!isRandomSet)
            {
                // The new seed is the seconds component of total game time (0 to 59). Enemies
                // first updated in the same second therefore share a sequence.
                random = new Random(gameTime.TotalGameTime.Seconds);
                isRandomSet = true;
            }

            if (explodeTime > 0.0f)
            {
                explodeTime -= elapsed;

                // An exploding turret is removed only once its explosion finishes and its hit
                // points are gone.
                if (explodeTime <= 0.0f && hitPoints <= 0)
                {
                    IsAlive = false;
                }
            }

            if (!isNew)
            {
                if (monType == 0 || monType == 1)
                    ApplyPhysics(gameTime, monType);
                if (monType == 2 || monType == 3)
                    FlyerPhysics(gameTime);
                if (monType == 4 || monType == 5)
                    FireballPhysics(gameTime);
                if (monType == 7 || monType == 8)
                    TurretPhysics(gameTime);
                if(monType == 9)
                    MimicPhysics(gameTime);
            }
            else
            {
                // The warp-in delay counts down here, and no physics run until it ends.
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                if (waitTime <= 0.0f)
                    isNew = false;
            }

            // Anything that falls below y = 5000 is removed.
            if (Position.Y > 5000)
                IsAlive = false;
        }

        /// <summary>
        /// The first hit only sets justHit, and the next physics step turns it into a stun. A hit
        /// that lands while the enemy is already stunned deals damage through OnKilled.
        /// </summary>
        public void GetStunned()
        {
            justHit = true;

            if (isStunned)
                OnKilled();
        }

        /// <summary>
        /// Animations are chosen in priority order: explosion, shot windup, warp-in (skipped while
        /// preloading), idle when out of time, waiting or paused, and otherwise run.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if(explodeTime > 0f)
            {
                sprite.PlayAnimation(explodeAnimation);
            }
            else if (shotTime > 0f && shotTime < 0.6f)
            {
                sprite.PlayAnimation(shootAnimation);
            }
            else if (isNew && !level.Preloading)
            {
                sprite.PlayAnimation(warpAnimation);
            } else if (Level.TimeRemaining == TimeSpan.Zero || waitTime > 0 || level.IsPaused)
            {
                sprite.PlayAnimation(idleAnimation);
            }
            else
            {
                sprite.PlayAnimation(runAnimation);
            }

            // The sprite art faces left, so facing right flips it.
            SpriteEffects flip = direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            // Turrets face the player instead of following direction.
            if(monType == 7 || monType == 8)
            {
                if (level.Player.Position.X < position.X)
                    flip = SpriteEffects.FlipHorizontally;
            }

            // The mimic is drawn with its fade alpha. A stunned enemy gets a blue tint, one with 1
            // hit point gets no tint, and all others get a red tint.
            if (monType == 9)
            {
                if(mimicType == 0) sprite.Draw(gameTime, spriteBatch, Position, flip, Color.Yellow * fadeAlpha, level.IsPaused);
                else sprite.Draw(gameTime, spriteBatch, Position, flip, Color.White * fadeAlpha, level.IsPaused);

            }
            else if (isStunned)
                sprite.Draw(gameTime, spriteBatch, Position, flip, new Color(0.6f, 0.6f, 1f), level.IsPaused);
            else if (hitPoints == 1)
                sprite.Draw(gameTime, spriteBatch, Position, flip, new Color(1.0f, 1.0f, 1.0f), level.IsPaused);
            else
                sprite.Draw(gameTime, spriteBatch, Position, flip, new Color(1.0f, 0.6f, 0.6f), level.IsPaused);
        }

        /// <summary>
        /// A hit deals 1 damage when power is below 3 and the player is more than 200 px away, and
        /// 2 otherwise. At turbo difficulty 15 or more, a turret with no hit points left explodes
        /// for 1.5 s instead of dying at once. An enemy that is already exploding is not removed
        /// again.
        /// </summary>
        public void OnKilled()
        {
            float distance = Vector2.Distance(level.Player.Position, position);

            if (level.PowerLevel < 3 && distance > 200f)
                hitPoints -= 1;
            else
                hitPoints -= 2;

            if (hitPoints <= 0)
            {
                if ((monType == 7 || monType == 8) && (level.TurboMode && level.Difficulty >= 15) && explodeTime <= 0f)
                {
                    explodeTime = 1.5f;
                    isStunned = false;
                }
                else if (explodeTime <= 0)
                    IsAlive = false;
            }
        }

        /// <summary>
        /// An enemy within 300 px that is not overlapping a tile is marked hit and pushed away by
        /// 22.5 - d²/4000 px. At d = 100 the push is 20 px, and at d = 300 it is 0. Flyers and the
        /// higher types are also pushed vertically.
        /// </summary>
        public void FleePlayer()
        {
            float distance = Vector2.Distance(level.Player.Position, position);

            float distanceSquared = distance * distance;

            // This call to HandleCollisions also updates the ground state and may move the enemy
            // vertically before the push happens.
            if (distance < 300f && !HandleCollisions())
            {
                justHit = true;

                if (level.Player.Position.X > Position.X)
                    position.X -= (22.5f - distanceSquared / 4000);
                else
                    position.X += (22.5f - distanceSquared / 4000);

                if (monType >= 2)
                {
                    if (level.Player.Position.Y > Position.Y)
                        position.Y -= (22.5f - distanceSquared / 4000);
                    else
                        position.Y += (22.5f - distanceSquared / 4000);
                }

                HandleCollisions();
            }
        }
    }
}
