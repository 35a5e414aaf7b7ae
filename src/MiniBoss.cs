/*
 * Moves a boss sprite along looping waypoint paths through four phases and draws it with markers
 * on its path. Update hands each frame to the method for the current bossPhase. Each phase method
 * waits out a pause, walks the straight segment to the next waypoint at a fixed speed, and snaps
 * to the waypoint on arrival. On finishing a loop it toggles the mirroring and rebuilds the path
 * with SetWaypoints. After 3, 2, 1 and 1 loops the phases go 1 to 2 to 3 to 4 and back to 1, with
 * waitTime, lookingForNext, pathToNext, distanceMoved and passCount carrying the walk between
 * frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FendaLin
{
    class MiniBoss
    {
        private Level level;
        private int damageCount;
        /// <summary>
        /// Index of the waypoint being walked toward, not the one last reached; it wraps to 0 after
        /// the last valid entry.
        /// </summary>
        private int currentWayPoint;
        /// <summary>
        /// Set when a pause ends and cleared on arrival, so the arrival test only runs while
        /// walking; the constructor's one-second wait is what first sets it.
        /// </summary>
        private bool lookingForNext;

        //swapwaypoint stuff
        private Vector2 pathToNext;
        private Vector2 previousPosition;
        /// <summary>
        /// Length of the previous frame's step, reused as the arrival tolerance: a waypoint counts
        /// as reached once it is within one step, so the boss cannot step past it. At 500 px/s and
        /// 1/60 s that is about 8.3 px.
        /// </summary>
        private float distanceMoved;
        /// <summary>
        /// Toggled at the end of every loop; SetWaypoints mirrors the path while it is set, so
        /// consecutive loops are mirror images.
        /// </summary>
        private bool flippedWaypoints;
        /// <summary>
        /// Loops completed in the current phase; reset to 0 whenever the phase changes.
        /// </summary>
        private int passCount;
        //fireball boss stuff
        private bool makeFireball;
        /// <summary>
        /// Plain texture stretched into the 20-pixel waypoint markers in Draw.
        /// </summary>
        private Texture2D solidTexture;

        public Level Level
        { get { return level; } }

        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
        }
        private Vector2 velocity;
        public Vector2 Velocity
        {
            get { return velocity; }
        }
        private Vector2 origin;

        public int CurrentWayPoint
        {
            get { return currentWayPoint; }
        }
        public bool Flipped
        {
            get { return flippedWaypoints; }
        }
        public int BossPhase
        {
            get { return bossPhase; }
        }
        /// <summary>
        /// True only on the first frame of a 0.7-second pause in phase 2; see FireballPhase1.
        /// </summary>
        public bool MakeFireball
        {
            get { return makeFireball; }
        }

        private Rectangle localBounds;
        /// <summary>
        /// The sprite origin is the bottom centre of the frame, so subtracting it from Position
        /// gives the frame's top-left, and localBounds is offset from there. With a 100 by 120
        /// frame at (960, 500) and localBounds (32, 50, 35, 70), the box is (942, 430, 35, 70).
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

        const float MaxWaitTime = 0.5f;
        /// <summary>
        /// Length of pathToNext, used as the divisor that turns it into a unit direction.
        /// </summary>
        float pathLength = 100f;
        /// <summary>
        /// Number of valid entries in waypoints and pauseTime; the arrays hold 20 and the longest
        /// path uses 17.
        /// </summary>
        int waypointCount = 2;
        int bossPhase = 1;
        Vector2 startingPoint = new Vector2(0, 0);
        /// <summary>
        /// Waypoint positions and the pause taken on reaching each, paired by index.
        /// </summary>
        Vector2[] waypoints = new Vector2[20];
        float[] pauseTime = new float[20];
        /// <summary>
        /// Fixed seed, so the phase-4 shapes follow the same sequence in every run; every
        /// SetWaypoints(401) call draws from it.
        /// </summary>
        Random random = new Random(123456);

        // Animations
        private Animation runAnimation;
        private Animation idleAnimation;
        private AnimationPlayer sprite;

        /// <summary>
        /// Seconds left in the current pause; while positive the boss stands still.
        /// </summary>
        private float waitTime;

        /// <summary>
        /// SetWaypoints only writes the arrays, so it can run before level is set, but LoadContent
        /// reads Level.Content and must come after. The boss starts on (960, -250), the shifted
        /// first waypoint, and waits one second.
        /// </summary>
        public MiniBoss(Level level, Vector2 position, string spriteSet)
        {
            SetWaypoints(101);
            this.level = level;
            this.position = waypoints[0];
            waitTime = 1f;
            LoadContent(spriteSet);
        }

        public void LoadContent(string spriteSet)
        {
            // Run, Idle
            spriteSet = "Sprites/" + spriteSet + "/";
            runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.1f, true);
            idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Idle"), 0.15f, true);
            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");

            origin = new Vector2(0.0f, 0.0f);
            sprite.PlayAnimation(idleAnimation);

            // The collision box is 35% of the frame width wide and centred, and 70% of the frame
            // width tall, resting on the frame's bottom edge; a 100 by 120 frame gives left 32,
            // top 50, width 35, height 70.
            int width = (int)(idleAnimation.FrameWidth * 0.35);
            int left = (idleAnimation.FrameWidth - width) / 2;
            int height = (int)(idleAnimation.FrameWidth * 0.7);
            int top = idleAnimation.FrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Each phase code fills a path in unshifted coordinates, always ending with a copy of
        /// waypoints[0] so the loop closes, and sets its per-waypoint pauses.
        /// </summary>
        public void SetWaypoints(int phase)
        {
            if (phase == 101) //left to right line
            {
                waypoints[0] = new Vector2(640, -250);
                waypoints[1] = new Vector2(1000, 200);
                waypoints[2] = new Vector2(980, 350);
                waypoints[3] = new Vector2(950, 500);
                waypoints[4] = new Vector2(920, 650);
                waypoints[5] = new Vector2(840, 700);
                waypoints[6] = new Vector2(760, 730);
                waypoints[7] = new Vector2(650, 680);
                waypoints[8] = new Vector2(550, 600);
                waypoints[9] = new Vector2(490, 530);
                waypoints[10] = new Vector2(420, 400);
                waypoints[11] = new Vector2(360, 300);
                waypoints[12] = new Vector2(310, 170);
                waypoints[13] = new Vector2(280, 0);
                waypoints[14] = new Vector2(330, -100);
                waypoints[15] = new Vector2(700, -150);
                waypoints[16] = waypoints[0];
                waypointCount = 17;
                // Pauses of 0.01 s are short enough that Draw keeps the run animation at these
                // points.
                for (int z = 0; z < waypointCount; z++) pauseTime[z] = 0.01f;
                pauseTime[0] = 0.2f;
            }
            if (phase == 201) //zig zags
            {
                waypoints[0] = new Vector2(640, -250);
                waypoints[1] = new Vector2(400, 100);
                waypoints[2] = new Vector2(550, 100);
                waypoints[3] = new Vector2(700, 100);
                waypoints[4] = new Vector2(850, 100);
                waypoints[5] = new Vector2(1000, 100);
                waypoints[6] = new Vector2(1150, 100);
                waypoints[7] = waypoints[0];
                waypointCount = 8;
                // Waypoints 1 to 6 get 0.7 s, the pause FireballPhase1 fires on; the start and
                // closing points get 0.6 s and fire nothing.
                for (int z = 0; z < waypointCount; z++) pauseTime[z] = 0.7f;
                pauseTime[0] = 0.6f;
                pauseTime[7] = 0.6f;
            }
            if (phase == 301) //every which way zig zag
            {
                waypoints[0] = new Vector2(640, -250);
                waypoints[1] = new Vector2(500, 100);
                waypoints[2] = new Vector2(800, 250);
                waypoints[3] = new Vector2(500, 400);
                waypoints[4] = new Vector2(800, 550);
                waypoints[5] = new Vector2(500, 700);
                waypoints[6] = new Vector2(1000, 400);
                waypoints[7] = new Vector2(1100, 200);
                waypoints[8] = new Vector2(1200, 450);
                waypoints[9] = new Vector2(1100, 700);
                waypoints[10] = new Vector2(180, 700);
                waypoints[11] = new Vector2(80, 450);
                waypoints[12] = new Vector2(180, 200);
                waypoints[13] = waypoints[0];
                waypointCount = 14;
                for (int z = 0; z < waypointCount; z++) pauseTime[z] = 0.01f;
                pauseTime[0] = 0.2f;
            }
            if (phase == 401) //polygon doodle
            {
                waypoints[0] = new Vector2(640, -250);
                // Three diamonds: each starts at a random point with x in 100..800 and y in
                // 100..600, then steps down-left, down-right and up-right. For b = 3, c = 2 that
                // gives (300,200), (200,300), (300,400), (400,300).
                for (int a = 0; a < 3; a++)
                {
                    int b = random.Next(8) + 1;
                    int c = random.Next(6) + 1;
                    waypoints[4*a + 1] = new Vector2(b*100, c*100);
                    waypoints[4*a + 2] = waypoints[4*a + 1] + new Vector2(-100, 100);
                    waypoints[4*a + 3] = waypoints[4*a + 2] + new Vector2(100, 100);
                    waypoints[4*a + 4] = waypoints[4*a + 3] + new Vector2(100, -100);
                }
                waypoints[13] = waypoints[0];
                waypointCount = 14;
                for (int z = 0; z < waypointCount; z++) pauseTime[z] = 0.6f;
                pauseTime[0] = 0.2f;
            }
            for (int i = 0; i < waypointCount; i++)
            {
                waypoints[i] = waypoints[i] + new Vector2(320, 0);
            }
            // Mirroring about x = 960: (1000, 200) shifts to (1320, 200) and mirrors to (600,
            // 200), while the start (640, -250) shifts to (960, -250) and mirrors to itself, so
            // every loop starts where the last one ended.
            if (flippedWaypoints)
            {
                for (int j = 0; j < waypointCount; j++) waypoints[j].X = 1920 - waypoints[j].X;
            }
        }

        private bool isAlive;
        public bool IsAlive
        {
            get { return isAlive; }
            private set { isAlive = value; }
        }

        /// <summary>
        /// These are separate ifs, so a phase that advances bossPhase lets the next phase run in
        /// the same call; going from 1 to 2 runs both SwoopPhase1 and FireballPhase1, while the
        /// wrap from 4 to 1 waits a frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (bossPhase == 1) SwoopPhase1(gameTime);
            if (bossPhase == 2) FireballPhase1(gameTime);
            if (bossPhase == 3) ScreenWaverPhase1(gameTime);
            if (bossPhase == 4) BlindnessPhase1(gameTime);
        }

        /// <summary>
        /// Each frame is either a pause, counting waitTime down, or a walk; a walking frame first
        /// tests whether the target lies within the last step, and otherwise moves along pathToNext
        /// at 500 px/s.
        /// </summary>
        public void SwoopPhase1(GameTime gameTime)
        {
            const float PatrolSpeed = 500.0f;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (waitTime <= 0.0f)
            {
                // This widens the arrival tolerance rather than the speed: twice the previous step
                // is the radius within which waypoint 0 counts as reached.
                if (currentWayPoint == 0) //adjust the speed when starting the cycle
                {
                    distanceMoved *= 2;
                }
                // On the first walking frame after a pause distanceMoved is 0, so this only passes
                // if the boss already sits on the target, as it does on waypoint 0 at the start
                // and after each loop.
                if ((lookingForNext == true) && (Vector2.Distance(position, waypoints[currentWayPoint]) <= distanceMoved))
                {
                    lookingForNext = false;
                    waitTime = pauseTime[currentWayPoint];
                    // Snapping to the exact point, and stopping there, stops rounding drift from
                    // building up across the loop.
                    position = waypoints[currentWayPoint];
                    velocity = Vector2.Zero;
                    // Direction to the waypoint after the one just reached, computed before
                    // currentWayPoint advances.
                    pathToNext = waypoints[(currentWayPoint + 1) % waypointCount] - waypoints[currentWayPoint];
                    pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    currentWayPoint = (currentWayPoint + 1) % waypointCount;
                    if (currentWayPoint == 0) //flips the waypoints and sets new ones
                    {
                        if (flippedWaypoints == true) flippedWaypoints = false;
                        else flippedWaypoints = true;
                        SetWaypoints(101);
                        passCount++;
                        // After three loops switch to phase 2; flippedWaypoints is already
                        // toggled, so the new path is mirrored the same way.
                        if (passCount >= 3)
                        {
                            passCount = 0;
                            bossPhase = 2;
                            SetWaypoints(201);
                        }
                        // The closing segment from the last point back to waypoints[0] has zero
                        // length, which would make pathLength 0 in the divisor; this replaces it
                        // with the first segment of the rebuilt path.
                        pathToNext = waypoints[1] - waypoints[0];
                        pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    }
                }
                else
                {
                    // Unit direction times speed: pathToNext (0, 150) with length 150 gives (0,
                    // 500).
                    velocity = (pathToNext * PatrolSpeed) / pathLength;
                }
            }
            else
            {
                velocity = new Vector2(0, 0);
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                // The wait ends with the boss still standing, so the next frame runs the arrival
                // test before moving.
                if (waitTime <= 0.0f) lookingForNext = true;
            }

            // Turbo raises speed by 20% after the direction is set; since distanceMoved measures
            // the actual step, the arrival tolerance grows with it.
            if (level.TurboMode == true) velocity *= 1.2f;
            previousPosition = position;
            position += velocity * elapsed;
            distanceMoved = Vector2.Distance(previousPosition, position);
        }

        /// <summary>
        /// Same walk as SwoopPhase1 on the zig-zag path at 500 px/s, plus the fireball signal; two
        /// loops lead to phase 3.
        /// </summary>
        public void FireballPhase1(GameTime gameTime)
        {
            const float PatrolSpeed = 500.0f;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Cleared every frame, so the signal lasts at most one frame.
            if (makeFireball == true) makeFireball = false;
            if (waitTime <= 0.0f)
            {
                if (currentWayPoint == 0) //adjust the speed when starting the cycle
                {
                    distanceMoved *= 2;
                }
                if ((lookingForNext == true) && (Vector2.Distance(position, waypoints[currentWayPoint]) <= distanceMoved))
                {
                    lookingForNext = false;
                    waitTime = pauseTime[currentWayPoint];
                    position = waypoints[currentWayPoint];
                    velocity = Vector2.Zero;
                    pathToNext = waypoints[(currentWayPoint + 1) % waypointCount] - waypoints[currentWayPoint];
                    pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    currentWayPoint = (currentWayPoint + 1) % waypointCount;
                    if (currentWayPoint == 0) //flips the waypoints and sets new ones
                    {
                        if (flippedWaypoints == true) flippedWaypoints = false;
                        else flippedWaypoints = true;
                        SetWaypoints(201);
                        passCount++;
                        if (passCount >= 2)
                        {
                            passCount = 0;
                            bossPhase = 3;
                            SetWaypoints(301);
                        }
                        pathToNext = waypoints[1] - waypoints[0];
                        pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    }
                }
                else
                {
                    velocity = (pathToNext * PatrolSpeed) / pathLength;
                }
            }
            else
            {
                velocity = new Vector2(0, 0);
                // Arriving at waypoints 1 to 6 sets waitTime to exactly 0.7, so the first pause
                // frame passes this test; after subtracting 1/60 s about 0.683 remains and later
                // frames fail it. Pauses of 0.6 never fire.
                if (waitTime >= 0.7f) makeFireball = true;
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                if (waitTime <= 0.0f)
                {
                    lookingForNext = true;
                }
            }


            if (level.TurboMode == true) velocity *= 1.2f;
            previousPosition = position;
            position += velocity * elapsed;
            distanceMoved = Vector2.Distance(previousPosition, position);
        }

        /// <summary>
        /// Same walk on the phase-3 path at 350 px/s; one loop leads to phase 4.
        /// </summary>
        public void ScreenWaverPhase1(GameTime gameTime)
        {
            const float PatrolSpeed = 350.0f;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (waitTime <= 0.0f)
            {
                // The tolerance is widened for every waypoint here, not only waypoint 0;
                // distanceMoved is overwritten at the end of each frame, so the factor does not
                // compound.
                distanceMoved *= 1.5f;
                if ((lookingForNext == true) && (Vector2.Distance(position, waypoints[currentWayPoint]) <= distanceMoved))
                {
                    lookingForNext = false;
                    waitTime = pauseTime[currentWayPoint];
                    position = waypoints[currentWayPoint];
                    velocity = Vector2.Zero;
                    pathToNext = waypoints[(currentWayPoint + 1) % waypointCount] - waypoints[currentWayPoint];
                    pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    currentWayPoint = (currentWayPoint + 1) % waypointCount;
                    if (currentWayPoint == 0) //flips the waypoints and sets new ones
                    {
                        if (flippedWaypoints == true) flippedWaypoints = false;
                        else flippedWaypoints = true;
                        SetWaypoints(301);
                        passCount++;
                        if (passCount >= 1)
                        {
                            passCount = 0;
                            bossPhase = 4;
                            SetWaypoints(401);
                        }
                        pathToNext = waypoints[1] - waypoints[0];
                        pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    }
                }
                else
                {
                    velocity = (pathToNext * PatrolSpeed) / pathLength;
                }
            }
            else
            {
                velocity = new Vector2(0, 0);
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                if (waitTime <= 0.0f) lookingForNext = true;
            }

            if (level.TurboMode == true) velocity *= 1.2f;
            previousPosition = position;
            position += velocity * elapsed;
            distanceMoved = Vector2.Distance(previousPosition, position);
        }

        /// <summary>
        /// Same walk around the three diamonds at 300 px/s, with new diamonds drawn on each
        /// rebuild; one loop returns to phase 1.
        /// </summary>
        public void BlindnessPhase1(GameTime gameTime)
        {
            const float PatrolSpeed = 300.0f;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (waitTime <= 0.0f)
            {
                // Three steps of tolerance for every waypoint: about 15 px at 300 px/s and 1/60 s.
                distanceMoved *= 3;
                if ((lookingForNext == true) && (Vector2.Distance(position, waypoints[currentWayPoint]) <= distanceMoved))
                {
                    lookingForNext = false;
                    waitTime = pauseTime[currentWayPoint];
                    position = waypoints[currentWayPoint];
                    velocity = Vector2.Zero;
                    pathToNext = waypoints[(currentWayPoint + 1) % waypointCount] - waypoints[currentWayPoint];
                    pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    currentWayPoint = (currentWayPoint + 1) % waypointCount;
                    if (currentWayPoint == 0) //flips the waypoints and sets new ones
                    {
                        if (flippedWaypoints == true) flippedWaypoints = false;
                        else flippedWaypoints = true;
                        SetWaypoints(401);
                        passCount++;
                        if (passCount >= 1)
                        {
                            passCount = 0;
                            bossPhase = 1;
                            SetWaypoints(101);
                        }
                        pathToNext = waypoints[1] - waypoints[0];
                        pathLength = Vector2.Distance(pathToNext, new Vector2(0, 0));
                    }
                }
                else
                {
                    velocity = (pathToNext * PatrolSpeed) / pathLength;
                }
            }
            else
            {
                velocity = new Vector2(0, 0);
                waitTime = Math.Max(0.0f, waitTime - elapsed);
                if (waitTime <= 0.0f) lookingForNext = true;
            }

            if (level.TurboMode == true) velocity *= 1.2f;
            previousPosition = position;
            position += velocity * elapsed;
            distanceMoved = Vector2.Distance(previousPosition, position);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Each marker is 20 by 20 with its top-left corner on the waypoint.
            for (int i = 0; i < waypointCount; i++) spriteBatch.Draw(solidTexture, new Rectangle((int)waypoints[i].X, (int)waypoints[i].Y, 20, 20), Color.Gray);
            // Pauses longer than 0.01 s show idle, so the 0.01 s stops of phases 1 and 3 keep the
            // run animation. PlayAnimation ignores a repeat of the current animation, so calling
            // it every frame does not reset the frames.
            if (level.TimeRemaining == TimeSpan.Zero || waitTime > 0.01f)
            {
                sprite.PlayAnimation(idleAnimation);
            }
            else
            {
                sprite.PlayAnimation(runAnimation);
            }

            SpriteEffects flip = SpriteEffects.None;

            // Passing IsPaused stops the animation timer while the level is paused.
            sprite.Draw(gameTime, spriteBatch, Position, flip, level.IsPaused);
        }

        public void OnKilled()
        {
            damageCount++;
        }
    }
}
