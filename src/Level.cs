/*
 * Runs one playable level. The constructor reads a text grid in which each character becomes a
 * tile or records spawn points, doors, rails, teleporters and boss anchors, and then builds the
 * background layers. Each Update call reads keyboard and gamepad input, handles pause and the
 * intro, advances the timers and updates every object list, then settles collisions, scoring,
 * difficulty promotion and monster respawns. Draw renders the background and then the world
 * through a camera that ScrollCamera moves after the player. GetCollision combines the static
 * tiles with the barrierLevelAt grid, which the door and rail updates rewrite every frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FendaLin
{
    /// <summary>
    /// Owns a ContentManager of its own, so Dispose unloads every texture the level loaded through
    /// it, including the tile, overlay and boss panel textures.
    /// </summary>
    internal class Level : IDisposable
    {
        /// <summary>
        /// Gamepad whose state Update polls each frame; set from the constructor argument and
        /// replaced by RefreshControl.
        /// </summary>
        PlayerIndex controllingPlayer = PlayerIndex.One;
        /// <summary>
        /// Defaults only: the constructor overwrites the nuke, shield, fire and jump buttons from
        /// its arguments. nukebutton2 is not reassigned in this class, so Y stays a second nuke
        /// input.
        /// </summary>
        Buttons nukebutton = Buttons.RightTrigger;
        Buttons nukebutton2 = Buttons.Y;
        Buttons shieldbutton = Buttons.LeftTrigger;
        Buttons firebutton = Buttons.X;
        Buttons jumpbutton = Buttons.A;
        /// <summary>
        /// Seconds the nuke input must be held, while a nuke is in stock, before it turns into full
        /// power instead of detonating. Update compares it with nukeToPowerTime, which grows by
        /// each frame's delta while the input is held.
        /// </summary>
        const float nukeToPowerThreshold = 1.5f;
        const int EntityLayer = 2;
        float nukeToPowerTime = 0f;
        bool pressingNuke = false;
        /// <summary>
        /// preloading and preloading2 drive a two-call warm-up. The first Update creates throwaway
        /// objects off-screen and clears preloading. The second Update sees preloading2 at 0, moves
        /// it to 1, clears the enemy list and leaves it at 2.
        /// </summary>
        bool preloading = true;
        int preloading2 = 0;
        public bool PressingNuke { get { return pressingNuke; } }
        public float NukeToPowerTime { get { return nukeToPowerTime; } }
        public bool Preloading
        {
            get
            {
                return preloading;
            }
        }

        #region Tiles and Layers
        Tile[,] tiles;
        /// <summary>
        /// Set to true where LoadGem places a gem, and cleared by OnGemCollected using the gem's
        /// position converted back to tile coordinates.
        /// </summary>
        bool[,] gemExists;
        /// <summary>
        /// Blocking threshold for each cell, read by GetCollision: a cell is solid while its value
        /// is greater than difficulty. Barrier tiles store 5, 10 or 15, so they open as difficulty
        /// reaches those numbers. Blast doors, even/odd doors and rail blocks write 99 while shut
        /// and 0 while open.
        /// </summary>
        int[,] barrierLevelAt;

        /// <summary>
        /// Folder prefix under Tiles/ for solid and platform textures; the base letters set it
        /// during parsing, and it applies to every later tile.
        /// </summary>
        string tiledir = "";

        /// <summary>
        /// Background folder and layer setup. Defaults here, overwritten by SetBG when the map
        /// contains a background letter, and consumed when the constructor builds the layers after
        /// parsing.
        /// </summary>
        string bgdir = "SamBeta/";

        int bglayers = 3;
        float[] bgscrollrates = new float[10];
        float[] bgalpha = new float[10];

        /// <summary>
        /// Variant counts used by LoadVarietyTile to pick random platform and solid textures; the
        /// base letters set them through SetTile.
        /// </summary>
        int lightvari = 1;
        int solidvari = 1;
        /// <summary>
        /// Index of the passable background texture. 0 means passable tiles get no texture; the
        /// letters 't' to 'y' set 0 to 5 for the tiles that follow.
        /// </summary>
        int bgtile = 0;

        bool bossJustHit = false;
        Texture2D solidTexture;
        Texture2D bossBeatTexture;
        Texture2D[] bossBeatGallery = new Texture2D[4];
        Texture2D hifibg;

        /// <summary>
        /// Replaced in the constructor by an array of exactly bglayers entries once the tile file
        /// has been parsed.
        /// </summary>
        Layer[] layers = new Layer[4];

        public Player Player
        {
            get { return player; }
        }
        Player player;

        public List<Gem> Gems
        {
            get { return gems; }
        }
        List<Gem> gems = new List<Gem>();

        public List<Upgrade_Power> Upgrades
        {
            get { return upgrades_power; }
        }
        List<Upgrade_Power> upgrades_power = new List<Upgrade_Power>();

        List<Enemy> enemies = new List<Enemy>();
        List<Laser> lasers = new List<Laser>();
        public List<UpgradeScore> UpgradesScore { get { return upgrades_score; } }
        List<UpgradeScore> upgrades_score = new List<UpgradeScore>();

        List<Barrier> barriers = new List<Barrier>();

        List<ScoreObject> scoreobjects = new List<ScoreObject>();

        public List<PickupKaboom> UpgradesNuke
        {
            get { return pickupskaboom; }
        }
        List<PickupKaboom> pickupskaboom = new List<PickupKaboom>();

        List<Teleporter> teleporters = new List<Teleporter>();
        List<BlastDoor> blastdoors = new List<BlastDoor>();
        List<EvenOddDoor> evenodddoors = new List<EvenOddDoor>();

        List<RailObject> railobjects = new List<RailObject>();
        List<RailBlock> railblocks = new List<RailBlock>();

        List<PowerSpawn> powerspawns = new List<PowerSpawn>();

        /// <summary>
        /// Pixel top-left of each teleporter, indexed as [track, spot]. A Vector2.Zero value in
        /// spot 0 marks a track that has no teleporter yet.
        /// </summary>
        Vector2[,] teleLocation = new Vector2[3, 2];
        bool teleUpdated = false;

        Vector2[,] railEnd = new Vector2[5, 2];
        /// <summary>
        /// Count of rail objects created while parsing; the newest one, railobjects[railsMade - 1],
        /// is extended while railContinue stays true.
        /// </summary>
        int railsMade = 0;
        bool railContinue = false;

        /// <summary>
        /// Boss contacts that got past invincibility. UpdateTimers drains an extra 0.1 s per second
        /// for each one (0.15 in turbo), and the count is never reset, so the drain builds up.
        /// </summary>
        int hitsFromBoss = 0;
        /// <summary>
        /// Counted laser hits on the boss. UpdateLasers resets it and calls BossDiffUp when it
        /// reaches 10.
        /// </summary>
        int timesBossHit = 0;
        /// <summary>
        /// Seconds spent at boss difficulty 5; feeds the sine and cosine camera sway in
        /// ScrollCamera.
        /// </summary>
        float waverTime = 0f;

        public bool BossLevel { get { return bossLevel; } }
        bool bossLevel;

        public Boss ChaosBoss { get { return chaosBoss; } }
        Boss chaosBoss;
        /// <summary>
        /// bossBase1 comes from the '*' tile and bossBase2 from the '1' start tile, both at the
        /// bottom edge of their tile; the Boss is built from the pair on the first unpaused Update.
        /// </summary>
        Vector2 bossBase1;
        Vector2 bossBase2;
        bool bossLoaded;
        Vector2 bossBasePosition = Vector2.Zero;

        public bool VerticalLevel { get { return verticalLevel; } }
        bool verticalLevel = false;

        public float MarginHeight {  get { return marginHeight; } }
        float marginHeight;

        float marginTop;
        float marginBottom;

        public bool VertHorzLevel { get { return vertHorzLevel; } }
        bool vertHorzLevel = true;

        public float LevelBottom { get { return levelBottom; } }
        float levelBottom;

        public Vector2 PlayerStart
        {
            get { return playerStart; }
        }
        /// <summary>
        /// start comes from the '!' tile and is where StartNewLife puts the player back;
        /// playerStart comes from the single '1' tile.
        /// </summary>
        Vector2 start;
        Vector2 playerStart;

        public float CameraPosition { get { return cameraPosition; } }
        /// <summary>
        /// Left edge of the view in world pixels. ScrollCamera moves it, and Draw negates it to
        /// build the world transform.
        /// </summary>
        float cameraPosition;

        public float CameraPositionY { get { return cameraPositionY; } }
        float cameraPositionY;

        /// <summary>
        /// Camera position plus a sway offset, used instead of the plain position only at boss
        /// difficulty 5.
        /// </summary>
        public float CameraPositionWaverX { get { return cameraPositionWaverX; } }
        float cameraPositionWaverX;
        
        public float CameraPositionWaverY { get { return cameraPositionWaverY; } }
        float cameraPositionWaverY;

        public float MarginWidth { get { return marginWidth; } }
        float marginWidth;
        float marginLeft;
        float marginRight;

        Matrix transform;
        /// <summary>
        /// The seed used here is replaced in the constructor by one derived from the seed argument.
        /// </summary>
        Random random = new Random(354668);

        public int LevelToLoad { get { return levelToLoad; } }

        public ContentManager Content
        {
            get { return content; }
        }
        ContentManager content;
        #endregion

        #region Interactables
        bool holdingup = false;
        bool holdingdown = false;
        public bool HoldingUp { get { return holdingup; } }
        public bool HoldingDown { get { return holdingdown; } }

        /// <summary>
        /// Start button state from the previous Update, so that holding Start toggles pause only
        /// once.
        /// </summary>
        bool wasUnPausePressed = false;

        int levelToLoad = 1;

        int randSeed;
        int score = 0;
        int overlay = 0;
        public int Score { get { return score; } }

        float windObjectTimer = 0f;

        /// <summary>
        /// Countdown timers. Event handlers set them to fixed durations and UpdateTimers lowers
        /// them by the elapsed time each unpaused frame, clamping most of them at zero.
        /// </summary>
        TimeSpan timeInvincible;
        TimeSpan timeStunned;
        TimeSpan timeRemaining;
        TimeSpan comboTime;
        int comboCount = 0;
        /// <summary>
        /// While positive, kill scores are multiplied by scoreMulti (2). OnScoreCollected sets it
        /// to 20 s.
        /// </summary>
        TimeSpan scoreMultiTime;

        /// <summary>
        /// Seconds until the next free power level in turbo mode at difficulty 16 to 20; resets to
        /// 15 each time one is granted.
        /// </summary>
        float freeUpgradeCooldown = 15f;
        int scoreMulti = 2;
        TimeSpan animatePowerTime;

        bool facingRight = false;
        bool isShooting = false;

        MeleeObject meleeObject;
        bool meleeRange = false;
        TimeSpan meleeTime;
        TimeSpan meleeCooldown = TimeSpan.FromSeconds(0f);

        float shotDelay = 0f;
        /// <summary>
        /// Position in the three-shot spread at power level 3: 0, 1, 2 give shot offsets of -5, 0
        /// and +5 pixels.
        /// </summary>
        int shotCycle = 0;

        float bossTrackTime = 0f;

        bool turboMode = false;
        bool isMuted = false;
        bool isPaused = false;

        int gemsCollected = 0;
        int difficulty = 0;
        /// <summary>
        /// Spawn zone, 0 to 3, raised by DifficultyUp at difficulty 5, 10 and, in turbo only, 15.
        /// It selects which spawn lists are used and which column gates stay closed.
        /// </summary>
        int diffZone = 0;

        public int Overlay { get { return overlay; } }
        public TimeSpan TimeInvincible { get { return timeInvincible; } }
        public TimeSpan TimeStunned { get { return timeStunned; } }
        public TimeSpan TimeRemaining { get { return timeRemaining; } }
        public TimeSpan ComboTime { get { return comboTime; } }
        public int ComboCount { get { return comboCount; } }

        public TimeSpan ScoreMultiTime { get { return scoreMultiTime; } }
        public TimeSpan AnimatePowerTime { get { return animatePowerTime; } }
        public bool FacingRight { get { return facingRight; } }
        public bool IsShooting { get { return isShooting; } }
        public bool MeleeRange { get { return meleeRange; } }
        public TimeSpan MeleeTime { get { return meleeTime; } }
        public TimeSpan MeleeCooldown { get { return meleeCooldown; } }

        public int GemsCollected { get { return gemsCollected; } }
        public int Difficulty { get { return difficulty; } }
        public int Zone { get { return diffZone; } }

        public bool DoneBossBeat { get { return doneBossBeat; } }
        bool doneBossBeat = false;
        /// <summary>
        /// Countdown for the boss-ending slideshow. It starts at 15 s and is split into four
        /// windows, one per gallery image; bossPanelAlpha follows the distance to the nearer edge
        /// of the current window.
        /// </summary>
        float bossPanelTime = 15f;
        float bossPanelAlpha = 0f;
        public int PowerLevel { get { return powerLevel; } }
        int powerLevel = 0;
        bool has_kaboom = false;
        TimeSpan boomTime = TimeSpan.FromSeconds(0f);
        public bool HasKaboom { get { return has_kaboom; } }
        public TimeSpan BoomTime { get { return boomTime; } }
        public float BossTrackTime { get { return bossTrackTime; } }
        public bool TurboMode { get { return turboMode; } }
        public bool IsMuted { get { return isMuted; } }
        public bool IsPaused { get { return isPaused; } }

        /// <summary>
        /// Seconds of intro text. While positive, Update forces the pause on and updates only the
        /// player.
        /// </summary>
        float introTextTime = 7f;
        public float IntroTextTime { get { return introTextTime; } }

        bool spawnTest = false;
        #endregion

        #region Enemy Control

        /// <summary>
        /// Map number from the constructor. Values 1 and 3 switch the camera to horizontal-only
        /// scrolling and enable the column gates in GetCollision; 2 has its own gates.
        /// </summary>
        int mapIndex = 0;
        /// <summary>
        /// Tile count, width times height. OnGemCollected adds floor(mapSize / 2000) seconds to
        /// each gem's time bonus.
        /// </summary>
        int mapSize = 0;
            
        /// <summary>
        /// Four cumulative gem spawn lists. A gem tile of zone z is recorded in every list from z +
        /// 1 up to 4, so list 1 holds only zone-0 tiles and list 4 holds them all. The arrays hold
        /// 100, 150, 200 and 250 entries; a map with more matching tiles than that overruns them
        /// while loading.
        /// </summary>
        int gemSpots = 0;
        int gemSpots2 = 0;
        int gemSpots3 = 0;
        int gemSpots4 = 0;
        int[] gemSpotX = new int[100];
        int[] gemSpotY = new int[100];
        int[] gemSpot2X = new int[150];
        int[] gemSpot2Y = new int[150];
        int[] gemSpot3X = new int[200];
        int[] gemSpot3Y = new int[200];
        int[] gemSpot4X = new int[250];
        int[] gemSpot4Y = new int[250];

        /// <summary>
        /// Monster spawn lists built the same cumulative way as the gem lists, with room for 50,
        /// 100, 150 and 200 entries.
        /// </summary>
        int monSpots = 0;
        int monSpots2 = 0;
        int monSpots3 = 0;
        int monSpots4 = 0;
        int[] monSpotX = new int[50];
        int[] monSpotY = new int[50];
        int[] monSpot2X = new int[100];
        int[] monSpot2Y = new int[100];
        int[] monSpot3X = new int[150];
        int[] monSpot3Y = new int[150];
        int[] monSpot4X = new int[200];
        int[] monSpot4Y = new int[200];

        /// <summary>
        /// 1, 2 or 3 from the last 'a', 'b' or 'c' tile parsed. Each step takes 0.5 s off the
        /// monster respawn delay.
        /// </summary>
        int monsterSpawnLevel = 2;
        /// <summary>
        /// Stays false until LoadTiles finishes, so LoadEnemy creates nothing while the map is
        /// being parsed.
        /// </summary>
        bool playHasStarted = false;
        /// <summary>
        /// Cap on living spawned enemies, indexed by difficulty - 1. Difficulty 4, for example,
        /// allows 12. The 20 entries cover difficulties 1 to 20, and MonsterRespawn returns early
        /// from 21.
        /// </summary>
        int[] monster_max = {3, 5, 7, 12, 16, 20, 24, 30, 35, 42, 50, 55, 60, 65, 70, 75, 80, 85, 90, 100};
        /// <summary>
        /// Spawned enemies currently alive. LoadEnemy raises it and UpdateEnemies lowers it when a
        /// non-fireball enemy dies.
        /// </summary>
        int monster_count = 0;

        int randomGem;
        int monType;
        int randomMonster;

        float totalKills = 0;
        /// <summary>
        /// Starts at 0.2 s, so the first respawn can't happen on the first unpaused frame.
        /// </summary>
        TimeSpan monster_respawn_timer = TimeSpan.FromSeconds(0.2f);

        /// <summary>
        /// Remaining quick spawns after a zone promotion. While positive, each spawn schedules the
        /// next one 0.2 s later instead of the normal delay.
        /// </summary>
        int newzone_count = 0;
        #endregion
        #region Audio Control

        /// <summary>
        /// Grows with elapsed time in UpdateTimers and is reset by DoShoot each time a shot or
        /// melee strike fires; the fire rate comes from comparing it with shotDelay.
        /// </summary>
        TimeSpan sinceLastShot = TimeSpan.FromSeconds(0f);
        public TimeSpan SinceLastShot { get { return sinceLastShot; } }
        /// <summary>
        /// Holds the previous frame's button state during the intro. Update declares a local with
        /// the same name for the current frame and copies it here afterwards.
        /// </summary>
        bool wasAnyButtonPressed = false;
        #endregion
        #region Level Management

        /// <summary>
        /// Order matters here: the tile file is parsed before the background layers are built,
        /// because background letters in the file change bgdir, bglayers and the scroll and alpha
        /// tables. LoadTiles also overwrites the layout flags assigned below.
        /// </summary>
        public Level(IServiceProvider serviceProvider, string path, bool bossLevel, bool vertLevel, bool vhLevel, int map, int seed, PlayerIndex controllingPlayer, Buttons nuke, Buttons shield, Buttons fire, Buttons jump, int bossTime)
        {
            // All layout variants, spawn picks and drop rolls draw from this one generator, so
            // equal seeds replay the same level. A change in how many random draws the tile
            // parsing makes shifts every later result.
            random = new Random(319296 + seed);

            this.randSeed = seed;
            // Normal levels start with 45 s. Boss levels use bossTime, which is read as
            // milliseconds.
            this.timeRemaining = TimeSpan.FromMinutes(0.75f);
            this.bossLevel = bossLevel;
            if (bossLevel)
                this.timeRemaining = TimeSpan.FromMilliseconds(bossTime);

            // Boss levels begin at difficulty 1. BossDiffUp raises it to 7, at which point the
            // ending slideshow can start.
            if (bossLevel) this.difficulty = 1;
            this.verticalLevel = false;
            this.vertHorzLevel = vhLevel;
            this.mapIndex = map;

            this.controllingPlayer = controllingPlayer;
            firebutton = fire;
            nukebutton = nuke;
            jumpbutton = jump;
            shieldbutton = shield;

            bgscrollrates[1] = 0.04f;
            bgscrollrates[2] = 0.09f;

            // Defaults for the layers built at the end of the constructor; any SetBG call during
            // parsing replaces indexes 0 to 3.
            bgalpha[0] = 1f;
            bgalpha[1] = 0.3f;
            bgalpha[2] = 0.22f;
            bgalpha[3] = 0.1f;

            // Every Content.Load in this class goes through this manager, so Dispose unloads all
            // of it at once.
            content = new ContentManager(serviceProvider, "Content");

            solidTexture = Content.Load<Texture2D>("Overlays/solid");

            hifibg = Content.Load<Texture2D>("Backgrounds/Bit16/Layer0_hi");

            bossBeatGallery[0] = Content.Load<Texture2D>("Overlays/BlurbPanel/end1");
            bossBeatGallery[1] = Content.Load<Texture2D>("Overlays/BlurbPanel/end2");
            bossBeatGallery[2] = Content.Load<Texture2D>("Overlays/BlurbPanel/end3");
            bossBeatGallery[3] = Content.Load<Texture2D>("Overlays/credits");

            // The ending slideshow starts on the first panel; Update swaps in the other three as
            // bossPanelTime falls.
            bossBeatTexture = bossBeatGallery[0];


            LoadTiles(path);


            layers = new Layer[bglayers];
            string layerpath = "";

            // Builds one layer per background level, e.g. "Backgrounds/SamBeta/Layer0" to "Layer2"
            // with the defaults, each given its own scroll rate and alpha.
            for (int i = 0; i < bglayers; i++)
            {
                layerpath = "Backgrounds/" + bgdir + "Layer" + i;

                layers[i] = new Layer(Content, layerpath, bgscrollrates[i], 1, bgalpha[i]);
            }
        }

        /// <summary>
        /// Ends the level at once with a score of -1, which sets it apart from KillPlayer, where
        /// the score becomes 0.
        /// </summary>
        public void KillLevel()
        {
            this.score = -1;
            timeRemaining = TimeSpan.FromSeconds(0);
        }

        public void RefreshControl(PlayerIndex idx)
        {
            this.controllingPlayer = idx;
        }

        /// <summary>
        /// Reads the map file into equal-length rows and builds the tile grid in row-major order.
        /// The tile parsers share state such as tiledir, bgtile, railContinue and
        /// monsterSpawnLevel, so a character affects every tile parsed after it. The method throws
        /// if the map lacks the single '1' start tile.
        /// </summary>
        private void LoadTiles(string path)
        {
            // Load the level and ensure all of the lines are the same length.
            int width;
            List<string> lines = new List<string>();

            using (StreamReader reader = new StreamReader(path))
            {
                // The first line fixes the width. An empty file makes ReadLine return null here,
                // so reading Length throws before any rows are checked.
                string line = reader.ReadLine();
                width = line.Length;
                while (line != null)
                {
                    lines.Add(line);
                    if (line.Length != width)
                    {
                        // lines.Count has just been increased, so it is the 1-based number of the
                        // mismatched line.
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    }
                    line = reader.ReadLine();
                }
            }


            // The level height in pixels, taken from the row count.
            levelBottom = lines.Count * Tile.Height;
            this.verticalLevel = false;
            this.vertHorzLevel = true;
            // Maps 1 and 3 clear both flags, so ScrollCamera moves only horizontally; every other
            // map scrolls both ways.
            if (mapIndex == 1 || mapIndex == 3)
            {
                this.vertHorzLevel = false;
                this.verticalLevel = false;
            }

            // Allocate the tile grid.
            mapSize = lines.Count * width;
            tiles = new Tile[width, lines.Count];
            gemExists = new bool[width, lines.Count];
            barrierLevelAt = new int[width, lines.Count];

            // Loop over every tile position,
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // to load each tile.
                    char tileType = lines[y][x];
                    // Reset before LoadTile, which may raise the value for barrier, blast door and
                    // even/odd tiles.
                    barrierLevelAt[x, y] = 0;
                    tiles[x, y] = LoadTile(tileType, x, y);
                }
            }


            // Verify that the level has a beginning and an end.
            if (Player == null)
                throw new NotSupportedException("A level must have a starting point.");
            // From here on LoadEnemy actually spawns; it is only called by MonsterRespawn during
            // play.
            playHasStarted = true;
        }

        /// <summary>
        /// Maps one map character to a tile and records any object that lives on that cell. Many
        /// cases also change parser state for the tiles that follow, such as the texture folder,
        /// variant counts, background index and monster spawn level. Characters without a case give
        /// the default background tile.
        /// </summary>
        private Tile LoadTile(char tileType, int x, int y)
        {
            // A rail run continues only across consecutive '%' characters in parsing order, so any
            // other character ends the current rail.
            if (tileType != '%') railContinue = false;

            switch (tileType)
            {
                // bases
                case 'e': return SetTile("Set1/", 2, 1, TileCollision.Passable);
                case 'f': return SetTile("Set2/", 2, 1, TileCollision.Passable);
                case 'g': return SetTile("Set3/", 3, 1, TileCollision.Passable);
                case 'h': return SetTile("Set4/", 1, 1, TileCollision.Passable);
                case 'i': return SetTile("Set5/", 1, 1, TileCollision.Impassable);
                case '@': return SetTile("Set5a/", 1, 1, TileCollision.Impassable);
                case 'j': return SetTile("Set16/", 1, 1, TileCollision.Impassable);

                // background tiles
                case 'a':
                    monsterSpawnLevel = 1;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'b':
                    monsterSpawnLevel = 2;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'c':
                    monsterSpawnLevel = 3;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                // Background letters pick a background folder and layer count, which the
                // constructor uses after parsing. 'q' and 's' give the same result.
                case 'm': return SetBG("Aerial/", 3);
                case 'n': return SetBG("MoonBase/", 1);
                case 'o': return SetBG("Pipes/", 2);
                case 'p': return SetBG("Caverns/", 1);
                case 'q': return SetBG("Valley/", 1);
                case 's': return SetBG("Valley/", 1);
                case 'k': return SetBG("Bit16/", 1);
                // 't' to 'y' choose background texture 0 to 5 for the passable tiles that follow;
                // with 0, passable tiles carry no texture.
                case 't': 
                    bgtile = 0; 
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'u':
                    bgtile = 1;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'v':
                    bgtile = 2;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'w':
                    bgtile = 3;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'x':
                    bgtile = 4;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case 'y':
                    bgtile = 5;
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case '.':
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                case ' ':
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
                // 'G' to 'J' are gem spawn points for zones 0 to 3. No gem appears until
                // DifficultyUp picks the spot.
                case 'G':
                    return LoadGemTile(x, y, 0);
                case 'H':
                    return LoadGemTile(x, y, 1);
                case 'I':
                    return LoadGemTile(x, y, 2);
                case 'J':
                    return LoadGemTile(x, y, 3);
                // Barriers that stay solid until difficulty reaches 5, 10 or 15.
                case '3':
                    return LoadBarrierTile(x, y, 5);
                case '7':
                    return LoadBarrierTile(x, y, 10);
                case 'T':
                    return LoadBarrierTile(x, y, 15);
                // 'A' to 'D' are monster spawn points for zones 0 to 3. The sprite names given
                // here are not used: LoadEnemyTile only records the position.
                case 'A':
                    return LoadEnemyTile(x, y, "MonsterA", 0);
                case 'B':
                    return LoadEnemyTile(x, y, "MonsterA", 1);
                case 'C':
                    return LoadEnemyTile(x, y, "MonsterB", 2);
                case 'D':
                    return LoadEnemyTile(x, y, "MonsterB", 3);
                // A slope tile always loads variant 0 ("slope_left0"), because LoadVarietyTile
                // picks random variants only for platforms and solid blocks.
                case 'l':
                    return LoadVarietyTile(x, y, "slope_left", 7, TileCollision.SlopeLeft);
                case '!':
                    return LoadBossTile(x, y, "MonsterC");
                case '*':
                    return SetBossBase(x, y);
                case 'W':
                    return LoadPowerSpawnTile(x, y);
                case '%':
                    return LoadRailTile(x, y);
                case '~':
                    return LoadVarietyTile(x, y, "Block_lighter", 2, TileCollision.Platform);
                case '1':
                    return LoadStartTile(x, y);
                case '#':
                    return LoadVarietyTile(x, y, "Block_solid", 7, TileCollision.Impassable);
                case '|':
                    return LoadTeleportTile(x, y, 0);
                case ':':
                    return LoadTeleportTile(x, y, 1);
                case ';':
                    return LoadTeleportTile(x, y, 2);
                case '=':
                    return LoadBlastDoorTile(x, y);
                case 'E':
                    return LoadEvenOddTile(x, y, true);
                case 'O':
                    return LoadEvenOddTile(x, y, false);

                default:
                    return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
            }
        }

        /// <summary>
        /// Sets the texture folder and the variant counts for later tiles. A passable base gives an
        /// empty tile; a solid base loads variant 0 of the solid block from the new folder.
        /// </summary>
        private Tile SetTile(string td, int solids, int lights, TileCollision tc)
        {
            tiledir = td;
            solidvari = solids;
            lightvari = lights;

            string baseName = null;

            if (tc == TileCollision.Passable) return new Tile(null, TileCollision.Passable);
            if (tc == TileCollision.Platform) baseName = "Block_lighter0";
            if (tc == TileCollision.Impassable) baseName = "Block_solid0";

            return LoadTile(baseName, tc);
        }

        /// <summary>
        /// Records the background folder and layer count and replaces the layer alpha and scroll
        /// tables; the cell itself is an empty passable tile.
        /// </summary>
        private Tile SetBG(string bd, int lays)
        {
            bgdir = bd;
            bglayers = lays;
            bgalpha[0] = 1f;
            bgalpha[1] = 0.15f;
            bgalpha[2] = 0.7f;
            bgalpha[3] = 0.35f;
            bgscrollrates[0] = 0f;
            bgscrollrates[1] = 0.03f;
            bgscrollrates[2] = 0.14f;
            bgscrollrates[3] = 0.38f;

            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// Builds the content path from the current tiledir, e.g. tiledir "Set1/" and name
        /// "Block_solid1" load "Tiles/Set1/Block_solid1".
        /// </summary>
        private Tile LoadTile(string name, TileCollision collision)
        {
            return new Tile(Content.Load<Texture2D>("Tiles/" + tiledir + name), collision);
        }

        /// <summary>
        /// Chooses a texture by collision type. Passable cells use the current bgtile, or no
        /// texture when it is 0. Platforms pick a random variant below lightvari and solid blocks
        /// one below solidvari; after base 'e' (two solid variants) a '#' loads Block_solid0 or
        /// Block_solid1. Other collision types keep variant 0.
        /// </summary>
        private Tile LoadVarietyTile(int x, int y, string baseName, int variationCount, TileCollision collision)
        {
            if (collision == TileCollision.Passable && bgtile == 0) return new Tile(null, TileCollision.Passable);
            if (collision == TileCollision.Passable) return LoadTile(baseName + bgtile, collision);

            int variationIndex = 0;

            if (collision == TileCollision.Platform) variationIndex = random.Next(lightvari);
            if (collision == TileCollision.Impassable) variationIndex = random.Next(solidvari);

            return LoadTile(baseName + variationIndex, collision);            
        }

        /// <summary>
        /// Only one '1' tile is allowed. It creates the Player and the MeleeObject, so any code
        /// that reads Player during parsing sees null until this tile has been reached.
        /// </summary>
        private Tile LoadStartTile(int x, int y)
        {
            if (Player != null)
                throw new NotSupportedException("A level may only have one starting point.");
            // Also serves as the second anchor handed to the Boss constructor.
            bossBase2 = new Vector2(Tile.Width * x, Tile.Height * (y + 1));
            playerStart = GetBounds(x, y).GetBottomCenter();
            player = new Player(this, playerStart, controllingPlayer, jumpbutton, random);
            // Initialize MeleeObject
            meleeObject = new MeleeObject(this, new Vector2(Player.Position.X, Player.Position.Y), holdingup, holdingdown);

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        /// <summary>
        /// Each '%' adds a RailBlock at its cell centre. The first '%' of a run starts a RailObject
        /// whose start and end are both that centre, and each following '%' in the run moves the
        /// end. Example: '%' at x = 4, 5, 6 in one row gives one rail from the centre of cell 4 to
        /// the centre of cell 6, plus three blocks.
        /// </summary>
        private Tile LoadRailTile(int x, int y)
        {
            Point bounds = GetBounds(x, y).Center;

            if (railContinue)
            {
                railobjects[railsMade - 1].SetEnd(new Vector2(bounds.X, bounds.Y));
            }
            else
            {
                railobjects.Add(new RailObject(this, new Vector2(bounds.X, bounds.Y), new Vector2(bounds.X, bounds.Y)));
                railsMade++;
            }

            railblocks.Add(new RailBlock(this, new Vector2(bounds.X, bounds.Y), x, y));

            railContinue = true;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile SetBossBase(int x, int y)
        {
            bossBase1 = new Vector2(Tile.Width * x, Tile.Height * (y + 1));
            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile LoadBossTile(int x, int y, string spriteSet)
        {
            start = GetBounds(x, y).GetBottomCenter();
            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile LoadPowerSpawnTile(int x, int y)
        {
            // The third argument is the column modulo 7, so spawners in columns 3 and 10 get the
            // same value.
            powerspawns.Add(new PowerSpawn(this, new Vector2(Tile.Width * x, Tile.Height * y), x % 7));
            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        /// <summary>
        /// Spawns one enemy at a recorded spot. The zone decides the type range (0-1 for zone 0,
        /// 0-2 for zones 1-2, 0-3 above) and the lives (1 for zones 0-1, 2 above). Boss levels
        /// never spawn here.
        /// </summary>
        private void LoadEnemy(int x, int y, string spriteSet, int zone)
        {
            if (bossLevel) return;
            if (playHasStarted)
            {
                // Each spawn gets its own increasing seed for the Enemy.
                randSeed++;
                int lives;
                Vector2 position = GetBounds(x, y).GetBottomCenter();
                if (zone == 0)
                    monType = random.Next(2);
                else if (zone <= 2)
                    monType = random.Next(3);
                else
                    monType = random.Next(4);
                if (zone <= 1)
                    lives = 1;
                else
                    lives = 2;

                // Traced by value: 0-4 gives type 8 from difficulty 5, otherwise type 7 with one
                // life; 5-9 gives type 8 from difficulty 10; 10-11 gives type 9 from difficulty 8;
                // everything else gives the normal monType. At difficulty 10, for example, 0-9 all
                // become type 8.
                int moreEvil = random.Next(60); // 5/60 chance of turret, 5/60 of sensor mine, 2/60 of spiked, all others are basic baddies
                if (moreEvil < 5 && difficulty >= 5 || (moreEvil >= 5 && moreEvil < 10 && difficulty >= 10))
                    enemies.Add(new Enemy(this, position, "MonsterA", 8, lives, randSeed));
                else if (moreEvil < 5)
                    enemies.Add(new Enemy(this, position, "MonsterA", 7, 1, randSeed));
                else if (moreEvil >= 10 && moreEvil < 12 && difficulty >= 8)
                    enemies.Add(new Enemy(this, position, "MonsterA", 9, lives, randSeed));
                else
                    enemies.Add(new Enemy(this, position, spriteSet, monType, lives, randSeed));

                // Preload dummies and fireballs are added elsewhere and are not counted here.
                monster_count++;
            }
        }

        /// <summary>
        /// Records a monster spot in every cumulative list from zone + 1 to 4, so a zone-0 'A' can
        /// be drawn from every list and a zone-3 'D' only from list 4.
        /// </summary>
        private Tile LoadEnemyTile(int x, int y, string spriteSet, int zone)
        {
            if (zone == 0)
            {
                monSpotX[monSpots] = x;
                monSpotY[monSpots] = y;
                monSpots++;
            }
            if (zone <= 1)
            {
                monSpot2X[monSpots2] = x;
                monSpot2Y[monSpots2] = y;
                monSpots2++;
            }
            if (zone <= 2)
            {
                monSpot3X[monSpots3] = x;
                monSpot3Y[monSpots3] = y;
                monSpots3++;
            }
            monSpot4X[monSpots4] = x;
            monSpot4Y[monSpots4] = y;
            monSpots4++;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        /// <summary>
        /// Places a gem at the cell centre; the zone argument is not used.
        /// </summary>
        private void LoadGem(int x, int y, int zone)
        {
            Point bounds = GetBounds(x, y).Center;
            gems.Add(new Gem(this, new Vector2(bounds.X, bounds.Y), bounds.X));
            gemExists[x, y] = true;
        }

        /// <summary>
        /// Records a gem spot in every cumulative list from zone + 1 to 4, the same way monster
        /// spots are stored.
        /// </summary>
        private Tile LoadGemTile(int x, int y, int zone)
        {
            if (zone == 0)
            {
                gemSpotX[gemSpots] = x;
                gemSpotY[gemSpots] = y;
                gemSpots++;
            }
            if (zone <= 1)
            {
                gemSpot2X[gemSpots2] = x;
                gemSpot2Y[gemSpots2] = y;
                gemSpots2++;
            }
            if (zone <= 2)
            {
                gemSpot3X[gemSpots3] = x;
                gemSpot3Y[gemSpots3] = y;
                gemSpots3++;
            }
            gemSpot4X[gemSpots4] = x;
            gemSpot4Y[gemSpots4] = y;
            gemSpots4++;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile LoadBarrierTile(int x, int y, int threshold)
        {
            Point bounds = GetBounds(x, y).Center;
            barriers.Add(new Barrier(this, new Vector2(bounds.X, bounds.Y), threshold));
            // GetCollision keeps the cell solid while difficulty is below the threshold.
            // UpdateBarriers only removes the drawable barrier and leaves this value alone.
            barrierLevelAt[x, y] = threshold;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile LoadBlastDoorTile(int x, int y)
        {
            Point bounds = GetBounds(x, y).Center;
            blastdoors.Add(new BlastDoor(this, new Vector2(bounds.X, bounds.Y), x, y));
            // Starts shut. UpdateBlastDoors then rewrites this cell every frame from the door's
            // IsSolid.
            barrierLevelAt[x, y] = 99;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        private Tile LoadEvenOddTile(int x, int y, bool openeven)
        {
            Point bounds = GetBounds(x, y).Center;
            evenodddoors.Add(new EvenOddDoor(this, new Vector2(bounds.X, bounds.Y), x, y, openeven));
            // Starts shut. UpdateEvenOddDoors sets the real state from the parity of difficulty
            // once the player comes within 1200 px.
            barrierLevelAt[x, y] = 99;

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        /// <summary>
        /// The first teleporter of a track takes spot 0 and any later one takes spot 1, so a third
        /// tile on the same track replaces the stored spot-1 location. Locations are tile top-left
        /// corners and have no +4 offset.
        /// </summary>
        private Tile LoadTeleportTile(int x, int y, int track)
        {
            int spot;
            Vector2 bounds = new Vector2(x * Tile.Width, y * Tile.Height);
            if (teleLocation[track, 0] == Vector2.Zero)
            {
                teleLocation[track, 0] = bounds;
                spot = 0;
            }
            else
            {
                teleLocation[track, 1] = bounds;
                spot = 1;
            }
            teleporters.Add(new Teleporter(this, new Vector2(bounds.X, bounds.Y), track, spot));

            return LoadVarietyTile(x, y, "TILE_BG", 2, TileCollision.Passable);
        }

        public void Dispose() 
        {
            Content.Unload();
        }

        /// <summary>
        /// Checked in this order: columns outside the map are solid at every row; a cell whose
        /// barrier threshold is above difficulty is solid; zone gates close whole columns on maps
        /// 1, 2 and 3; rows above or below the map are passable; otherwise the tile's own collision
        /// applies. Example: on map 2 in zone 0, column 51 is solid at every height.
        /// </summary>
        public TileCollision GetCollision(int x, int y)
        {
            // Prevent escaping past the level ends.
            if (x < 0 || x >= Width)
                return TileCollision.Impassable;

            // The barrier grid is read only for rows inside the map; the column gates below apply
            // at any row.
            if (y >= 0 && y < Height && barrierLevelAt[x, y] > difficulty) { return TileCollision.Impassable; }

            if (mapIndex == 1 || mapIndex == 3)
            {
                if (turboMode)
                {
                    // Turbo gates on maps 1 and 3 come in symmetric pairs that open outwards with
                    // each zone: 61/121 open at zone 1, 41/141 at zone 2 and 21/161 at zone 3.
                    if (x == 61 && diffZone <= 0 || x == 121 && diffZone <= 0 || x == 41 && diffZone <= 1 || x == 141 && diffZone <= 1 || x == 21 && diffZone <= 2 || x == 161 && diffZone <= 2)
                        return TileCollision.Impassable;
                }
                else
                {
                    // Without turbo only two pairs exist: 40/100 close zone 0, and 20/120 stay
                    // shut through zone 1.
                    if (x == 40 && diffZone <= 0 || x == 100 && diffZone <= 0 || x == 20 && diffZone <= 1 || x == 120 && diffZone <= 1)
                        return TileCollision.Impassable;
                }
            }
            if (mapIndex == 2)
            {
                if (x == 51 && diffZone <= 0 || x == 109 && diffZone <= 1)
                    return TileCollision.Impassable;
            }

            if (y < 0 || y >= Height)
                return TileCollision.Passable;

            return tiles[x, y].Collision;
        }
        #endregion

        /// <summary>
        /// Cell rectangle in pixels, moved down 4 px. Tile drawing uses the same offset, so objects
        /// placed from these bounds line up with the drawn tiles.
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * Tile.Width, y * Tile.Height + 4, Tile.Width, Tile.Height);
        }

        public int Width
        {
            get { return tiles.GetLength(0); }
        }

        public int Height
        {
            get { return tiles.GetLength(1); }

        }
        /// <summary>
        /// Per-frame driver. In order it runs the warm-up, the boss ending, the turbo free upgrade,
        /// input and pause handling, and the intro. Then, while unpaused, it runs timers, melee,
        /// player, boss, all object lists, nuke and fire input, difficulty promotion and respawns.
        /// The boss is created before UpdateLasers runs, because the laser pass reads its bounds.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!preloading && preloading2 == 0) preloading2 = 1;
            if (preloading)
            {
                // Warm-up objects far off-screen, one of each enemy, pickup and score-object kind
                // (plus a wind object on boss levels), presumably so their content is loaded
                // before play. Only the enemies are cleared on the next call.
                enemies.Add(new Enemy(this, new Vector2(-500, -500), "MonsterA", 4, new Vector2(0, 0), 1.5f));
                enemies.Add(new Enemy(this, new Vector2(-500, -500), "MonsterA", 5, new Vector2(0, 0), 1.5f));
                enemies.Add(new Enemy(this, new Vector2(-500, -500), "MonsterA", 7, 1, randSeed));
                enemies.Add(new Enemy(this, new Vector2(-500, -500), "MonsterA", 8, 1, randSeed));
                enemies.Add(new Enemy(this, new Vector2(-500, -500), "MonsterA", 9, 1, randSeed));
                upgrades_power.Add(new Upgrade_Power(this, new Vector2(-1000, -1000), false, 0));
                pickupskaboom.Add(new PickupKaboom(this, new Vector2(-1000, -1000), 0));
                upgrades_score.Add(new UpgradeScore(this, new Vector2(-1000, -1000), 0));
                scoreobjects.Add(new ScoreObject(this, new Vector2(-1000, -1000), 10, true));
                if (bossLevel) windobjects.Add(new WindObject(this, false, false));
                player.PreLoadSounds();
                preloading = false;
            }
            if (preloading2 == 1)
            {
                enemies.Clear();
                preloading2 = 2;
            }

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Boss ending from difficulty 7. Once under 10 s left, the rest of Update is skipped
            // and the four panels fade through. In the first window (15 down to 9) alpha = min(15
            // - t, t - 9), which peaks at 3 when t = 12; the others last 3 s and peak at 1.5. When
            // the time runs out it sets doneBossBeat and zeroes the timer.
            if (bossLevel && difficulty > 6)
            {
                if (timeRemaining < TimeSpan.FromSeconds(10))
                {
                    bossPanelTime -= deltaTime;
                    if (bossPanelTime > 9)
                    {
                        bossPanelAlpha = Math.Min(15 - bossPanelTime, bossPanelTime - 9);
                        bossBeatTexture = bossBeatGallery[0];
                    }
                    else if (bossPanelTime > 6)
                    {
                        bossPanelAlpha = Math.Min(9 - bossPanelTime, bossPanelTime - 6);
                        bossBeatTexture = bossBeatGallery[1];
                    }
                    else if (bossPanelTime > 3)
                    {
                        bossPanelAlpha = Math.Min(6 - bossPanelTime, bossPanelTime - 3);
                        bossBeatTexture = bossBeatGallery[2];
                    }
                    else if (bossPanelTime > 0)
                    {
                        bossPanelAlpha = Math.Min(3 - bossPanelTime, bossPanelTime);
                        bossBeatTexture = bossBeatGallery[3];
                    }
                    else
                    {
                        doneBossBeat = true;
                        timeRemaining = TimeSpan.FromSeconds(0);
                    }
                    return;
                }
                else
                {
                    // Before the slideshow the clock runs fast on top of the normal drain: 40 s
                    // per second above one minute, then 20 s per second. Going from 60 s down to
                    // 10 s takes about 2.5 s.
                    if (timeRemaining > TimeSpan.FromMinutes(1))
                        timeRemaining -= TimeSpan.FromSeconds(40 * deltaTime);
                    else
                        timeRemaining -= TimeSpan.FromSeconds(20 * deltaTime);
                }
            }
            // Turbo difficulties 16 to 20 grant one power level every 15 unpaused seconds, up to
            // 3. The pause check uses the previous frame's pause state.
            if (turboMode && difficulty > 15 && difficulty <= 20)
            {
                if (freeUpgradeCooldown <= 0)
                {
                    freeUpgradeCooldown = 15f;
                    powerLevel = Math.Min(3, powerLevel + 1);
                }
                else if (!isPaused) freeUpgradeCooldown -= deltaTime;
            }
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool pauseKeyDown = gamePadState.IsButtonDown(Buttons.Start);
            // Up and down are read from the arrow keys, the D-pad or either stick past 0.3, and
            // cleared while paused.
            holdingup = keyboardState.IsKeyDown(Keys.Up) || gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.ThumbSticks.Left.Y > .3f || gamePadState.ThumbSticks.Right.Y > .3f;
            holdingdown = keyboardState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.ThumbSticks.Left.Y < -.3f || gamePadState.ThumbSticks.Right.Y < -.3f;

            bool wasAnyButtonPressed = gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.X) || gamePadState.IsButtonDown(Buttons.Y) || pauseKeyDown;
            
            if (isPaused)
            {
                holdingup = false;
                holdingdown = false;
            }
            // Edge detection: pause toggles only on the frame Start goes down, because
            // wasUnPausePressed holds last frame's state.
            if (!wasUnPausePressed)
            {
                if (pauseKeyDown)
                {
                    if (isPaused)
                        isPaused = false;
                    else
                        isPaused = true;
                }
            }
            wasUnPausePressed = pauseKeyDown;

            // During the intro only the player is updated and the pause is forced on. The intro
            // ends after its 7 s, or early on the frame A, B, X, Y or Start is released, meaning
            // pressed last frame and up now.
            if (introTextTime > 0)
            {
                this.Player.Update(gameTime);
                this.Player.SetAnimationLevel(0);
                introTextTime -= deltaTime;
                isPaused = true;
                if (introTextTime <= 0) isPaused = false;
                if (introTextTime > 0 && this.wasAnyButtonPressed && !wasAnyButtonPressed)
                {
                    introTextTime = 0;
                    isPaused = false;
                }
                this.wasAnyButtonPressed = wasAnyButtonPressed;
            }
            if (!isPaused)
            {
                //Track Timers
                UpdateTimers(gameTime);
                //Update Melee
                if ((meleeTime <= TimeSpan.FromSeconds(0)) || (timeStunned > TimeSpan.FromSeconds(0)))
                    meleeRange = false;
                else
                    meleeTime -= gameTime.ElapsedGameTime;
                //Update Player
                Player.Update(gameTime);
                meleeObject.Update(gameTime);
                //Update Boss if Applicable
                if (bossLevel)
                {
                    if (!bossLoaded)
                    {
                        bossLoaded = true;
                        chaosBoss = new Boss(this, bossBase1, bossBase2);
                    }
                    UpdateBoss(gameTime);
                }

                UpdateGems(gameTime);
                UpdateLasers(gameTime);
                UpdateUpgradePower(gameTime);
                UpdateUpgradeScore(gameTime);
                UpdateScoreObjects(gameTime);
                UpdateEnemies(gameTime);
                UpdateBarriers(gameTime);
                UpdateBlastDoors(gameTime);
                UpdateEvenOddDoors(gameTime);
                UpdateTeleporters(gameTime);
                UpdatePickupKaboom(gameTime);
                UpdateRailObjects(gameTime);
                if (bossLevel)
                {
                    UpdatePowerSpawn(gameTime);
                    UpdateWind(gameTime);
                }

                //Melee and lasers
                // Holding the nuke input accumulates time. After 1.5 s the held nuke is converted
                // into maximum power instead of detonating. Releasing earlier detonates it through
                // the else branch below.
                if (!isPaused && (keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(nukebutton) || gamePadState.IsButtonDown(nukebutton2)) && has_kaboom)
                {
                    pressingNuke = true;
                    nukeToPowerTime += deltaTime;
                    if (nukeToPowerTime >= nukeToPowerThreshold)
                    {
                        pressingNuke = false;
                        powerLevel = 3;
                        OnPowerCollected(null, true);
                        nukeToPowerTime = 0;
                        has_kaboom = false;
                    }
                }
                else if (pressingNuke && !isPaused)
                {
                    nukeToPowerTime = 0;
                    UseKaboom(TimeSpan.FromSeconds(0.5));
                    pressingNuke = false;
                }
                isShooting = false;

                // Fire from X on the keyboard or the bound button. CheckMeleeRange decides first,
                // so DoShoot strikes in melee when an enemy is close and fires a laser otherwise.
                isShooting = (keyboardState.IsKeyDown(Keys.X) || gamePadState.IsButtonDown(firebutton));

                if (isShooting)
                {
                    CheckMeleeRange();
                    player.StartShooting();
                    facingRight = DoShoot(gameTime, Player.Position, facingRight);
                }
                else
                    player.EndShooting();

                // Each multiple of five gems raises difficulty once. With 0 gems and difficulty 0,
                // the first unpaused frame promotes to 1, which places five gems and gives
                // MonsterRespawn a valid monster_max index. At 5 gems, 5/5 >= 1 promotes to 2, and
                // the check then fails until 10 gems.
                if (!bossLevel && gemsCollected % 5 == 0 && gemsCollected / 5 >= difficulty && difficulty < 21)
                    DifficultyUp();
                else if (bossLevel && timesBossHit > 8 + (2 * difficulty) && difficulty < 7)
                    BossDiffUp();
                if (!bossLevel) MonsterRespawn(gameTime);
                // The timer is clamped at zero after every update that could push it below.
                if (timeRemaining < TimeSpan.Zero)
                    timeRemaining = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Update also toggles isPaused from Start and forces it on during the intro, so these
        /// calls can be overridden on the next frame.
        /// </summary>
        public void PauseGame()
        {
            isPaused = true;
        }

        public void ResumeGame()
        {
            isPaused = false;
        }

        #region Object Updates

        /// <summary>
        /// Only gems within 1200 px of the player are animated or collected. RemoveAt(i--) keeps
        /// the index on the element that moved down.
        /// </summary>
        private void UpdateGems(GameTime gameTime)
        {

            for (int i = 0; i < gems.Count; ++i)
            {
                Gem gem = gems[i];
                if (Vector2.Distance(gem.Position, player.Position) < 1200)
                {
                    gem.Update(gameTime);

                    if (gem.BoundingCircle.Intersects(Player.BoundingRectangle))
                    {
                        gems.RemoveAt(i--);
                        OnGemCollected(gem);
                    }
                }
            }
        }

        /// <summary>
        /// Skips what remains of the intro at once, with the same effect as releasing a button
        /// during it.
        /// </summary>
        public void ZeroIntroTime()
        {
            if (introTextTime > 0)
            {
                introTextTime = 0;
                isPaused = false;
            }
        }
        /// <summary>
        /// Expired power upgrades are dropped. A collected one is removed before OnPowerCollected
        /// runs.
        /// </summary>
        private void UpdateUpgradePower(GameTime gameTime)
        {
            for (int i = 0; i < upgrades_power.Count; ++i)
            {
                Upgrade_Power upgrade_power = upgrades_power[i];
                upgrade_power.Update(gameTime);
                if (upgrade_power.IsGone)
                    upgrades_power.RemoveAt(i--);
                else if (upgrade_power.BoundingCircle.Intersects(Player.BoundingRectangle))
                {
                    upgrades_power.RemoveAt(i--);
                    OnPowerCollected(upgrade_power, false);
                }
            }

        }
        private void UpdateUpgradeScore(GameTime gameTime)
        {
            for (int i = 0; i < upgrades_score.Count; ++i)
            {
                UpgradeScore upgrade_score = upgrades_score[i];
                if (upgrade_score.IsGone)
                {
                    upgrades_score.RemoveAt(i--);
                    continue;
                }
                upgrade_score.Update(gameTime);
                if (upgrade_score.BoundingCircle.Intersects(Player.BoundingRectangle))
                {
                    upgrades_score.RemoveAt(i--);
                    OnScoreCollected(upgrade_score);
                }
            }
        }
        /// <summary>
        /// Picking up a nuke while already holding one detonates the held one at once (0.5 s flash)
        /// and then stocks the new one, so the player holds at most one.
        /// </summary>
        private void UpdatePickupKaboom(GameTime gameTime)
        {
            for (int i = 0; i < pickupskaboom.Count; ++i)
            {
                PickupKaboom upgrade_kaboom = pickupskaboom[i];
                if (upgrade_kaboom.IsGone)
                {
                    pickupskaboom.RemoveAt(i--);
                    continue;
                }
                upgrade_kaboom.Update(gameTime);
                if (upgrade_kaboom.BoundingCircle.Intersects(Player.BoundingRectangle))
                {
                    player.PlayPowerUpSound(!has_kaboom);
                    if (has_kaboom) UseKaboom(TimeSpan.FromSeconds(0.5));
                    pickupskaboom.RemoveAt(i--);
                    has_kaboom = true;
                }
            }
        }

        /// <summary>
        /// Removes the drawable barrier once the player touches it with difficulty at or above its
        /// threshold. Passability comes from barrierLevelAt and is unchanged here.
        /// </summary>
        private void UpdateBarriers(GameTime gameTime)
        {
            for (int i = 0; i < barriers.Count; ++i)
            {
                Barrier barrier = barriers[i];
                if (barrier.BoundingCircle.Intersects(Player.BoundingRectangle) && barrier.Threshold <= difficulty)
                    barriers.RemoveAt(i--);
            }
        }

        /// <summary>
        /// Every blast door updates regardless of distance, and its grid cell is rewritten each
        /// frame: 99 while solid, 0 while open.
        /// </summary>
        private void UpdateBlastDoors(GameTime gameTime)
        {
            for (int i = 0; i < blastdoors.Count; ++i)
            {
                BlastDoor blastdoor = blastdoors[i];
                blastdoor.Update(gameTime);
                if (blastdoor.IsSolid) barrierLevelAt[blastdoor.GridX, blastdoor.GridY] = 99;
                else barrierLevelAt[blastdoor.GridX, blastdoor.GridY] = 0;
            }
        }

        /// <summary>
        /// Doors with OpenEven open (0) on even difficulty and shut (99) on odd; the others do the
        /// reverse. Only doors within 1200 px are refreshed, so a distant door keeps its last state
        /// until the player comes near.
        /// </summary>
        private void UpdateEvenOddDoors(GameTime gameTime)
        {
            for (int i = 0; i < evenodddoors.Count; ++i)
            {
                EvenOddDoor evenodddoor = evenodddoors[i];
                if (Vector2.Distance(evenodddoor.Position, player.Position) < 1200)
                {
                    if (evenodddoor.OpenEven)
                    {
                        if (difficulty % 2 == 1) barrierLevelAt[evenodddoor.GridX, evenodddoor.GridY] = 99;
                        else barrierLevelAt[evenodddoor.GridX, evenodddoor.GridY] = 0;
                    }
                    else
                    {
                        if (difficulty % 2 == 1) barrierLevelAt[evenodddoor.GridX, evenodddoor.GridY] = 0;
                        else barrierLevelAt[evenodddoor.GridX, evenodddoor.GridY] = 99;
                    }
                }
            }
        }

        /// <summary>
        /// On boss levels each spawner that reports ready puts a power upgrade 20 px above itself
        /// and is told it has spawned.
        /// </summary>
        private void UpdatePowerSpawn(GameTime gameTime)
        {
            foreach (var powerspawn in powerspawns)
            {
                powerspawn.Update(gameTime);
                if (powerspawn.SpawnReady)
                {
                    upgrades_power.Add(new Upgrade_Power(this, powerspawn.Position - new Vector2(0, 20), false, powerspawn.Position.X));
                    powerspawn.DidSpawn();
                }
            }
        }

        /// <summary>
        /// Three passes. Every block is updated and hidden. Each rail object near the player shows
        /// the blocks it overlaps. Then each nearby block with alpha above 0.5 is made solid in the
        /// grid and the rest are opened, so solidity follows the block's fade rather than the
        /// visible flag.
        /// </summary>
        private void UpdateRailObjects(GameTime gameTime)
        {
            foreach (var railblock in railblocks)
            {
                railblock.Update(gameTime);
                railblock.MakeInvisible();
            }

            for (int i = 0; i < railobjects.Count; ++i)
            {
                var curobject = railobjects[i];
                if (Vector2.Distance(curobject.Position, player.Position) < 1200)
                {
                    curobject.Update(gameTime);
                    for (int j = 0; j < railblocks.Count; ++j)
                    {
                        var curblock = railblocks[j];
                        if (curblock.BoundingRectangle.Intersects(curobject.BoundingRectangle))
                            curblock.MakeVisible();
                    }
                }
            }

            foreach (var railblock in railblocks)
            {
                if (Vector2.Distance(railblock.Position, player.Position) < 1200)
                {
                    if (railblock.Alpha > 0.5f) barrierLevelAt[railblock.GridX, railblock.GridY] = 99;
                    else barrierLevelAt[railblock.GridX, railblock.GridY] = 0;
                }
            }
        }

        /// <summary>
        /// A teleporter touched by the player is marked used. When one reports activation, every
        /// teleporter gets a shared cooldown and the player jumps to the other spot on the same
        /// track. teleUpdated lets Draw show teleporters only after their first update.
        /// </summary>
        private void UpdateTeleporters(GameTime gameTime)
        {
            teleUpdated = true;
            for (int i = 0; i < teleporters.Count; ++i)
            {
                Teleporter teleporter = teleporters[i];
                teleporter.Update(gameTime);
                if (teleporter.BoundingCircle.Intersects(Player.BoundingRectangle))
                    teleporter.OnUsed();

                if (teleporter.Activated)
                {
                    foreach (Teleporter x in teleporters) x.GlobalCooldown();
                    int otherspot = 0;
                    if (teleporter.Spot == 0) otherspot = 1;
                    player.SetPosition(teleLocation[teleporter.Track, otherspot]);
                }
            }
        }

        private void UpdateScoreObjects(GameTime gameTime)
        {
            for (int i = 0; i < scoreobjects.Count; ++i)
            {
                ScoreObject scoreobject = scoreobjects[i];
                scoreobject.Update(gameTime);
                if (scoreobject.MarkedForRemoval)
                    scoreobjects.RemoveAt(i--);
            }
        }

        List<WindObject> windobjects = new List<WindObject>();
        private void UpdateWind(GameTime gameTime)
        {

            float deltatime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            windObjectTimer -= deltatime;

            // Wind only blows at boss difficulties 3, 4 and 7, one object every 0.25 s, each with
            // an even chance of moving toward the boss. At 4 and 7 the wind follows the boss
            // vertically too.
            if (bossLevel && (difficulty == 3 || difficulty == 4 || difficulty == 7) && windObjectTimer < 0)
            {
                windObjectTimer = 0.25f;
                bool towardsboss = false;
                bool bossverticalalso = false;
                if (random.Next(2) == 0)
                    towardsboss = true;
                if (difficulty == 4 || difficulty == 7)
                    bossverticalalso = true;
                windobjects.Add(new WindObject(this, towardsboss, bossverticalalso));
            }

            for (int i = 0; i < windobjects.Count; ++i)
            {
                WindObject wind = windobjects[i];
                wind.Update(gameTime);
                if (wind.MarkedForRemoval)
                    windobjects.RemoveAt(i--);
            }
        }

        /// <summary>
        /// Lasers are removed on hitting the boss or an enemy, or once they travel more than 100 px
        /// from the player horizontally (600 px at power 1 and up). The removed flag makes sure
        /// RemoveAt(i--) runs at most once per laser. A removed laser still checks the remaining
        /// enemies in the same pass.
        /// </summary>
        private void UpdateLasers(GameTime gameTime)
        {
            int extended = 0;
            if (powerLevel > 0) extended = 1;
            if (lasers.Count > 0)
            {
                for (int i = 0; i < lasers.Count; ++i)
                {
                    Laser laser = lasers[i];
                    bool removed = false;
                    laser.Update(gameTime);
                    //Laser intersects boss
                    if (bossLevel && laser.BoundingCircle.Intersects(chaosBoss.BoundingRectangle))
                    {
                        // A boss hit counts when power is 2 or more or the player stands within 90
                        // px of the boss horizontally, and it adds to timesBossHit only while the
                        // boss's TrackTime is zero or less. Ten counted hits promote the boss at
                        // once.
                        if (powerLevel > 1 || (Player.Position.X > chaosBoss.BoundingRectangle.Left - 90 && Player.Position.X < chaosBoss.BoundingRectangle.Right + 90))
                        {
                            if (chaosBoss.TrackTime <= 0)
                                timesBossHit++;
                            bossJustHit = true;
                            if (difficulty > 3)
                                scoreobjects.Add(new ScoreObject(this, new Vector2(chaosBoss.Position.X, chaosBoss.Position.Y - 350), 1, false));
                            else
                                scoreobjects.Add(new ScoreObject(this, new Vector2(chaosBoss.Position.X, chaosBoss.Position.Y - 200), 1, false));
                        }
                        if (timesBossHit == 10)
                        {
                            timesBossHit = 0;
                            BossDiffUp();
                        }
                        if (!removed)
                            lasers.RemoveAt(i--);
                        removed = true;
                    }

                    foreach (Enemy enemy in enemies)
                    {
                        // Enemies inside the melee kill zone are left to melee, and types 5 and 6,
                        // new enemies and those out of hit points are not hit by lasers.
                        if (laser.BoundingCircle.Intersects(enemy.BoundingRectangle) && !enemy.IsNew && !meleeObject.KillZone.Intersects(enemy.BoundingRectangle) && (enemy.MonType != 5 && enemy.MonType != 6) && enemy.HitPoints > 0)
                        {
                            // A hit kills at power 2 and up, against a stunned enemy, or within
                            // 100 px horizontally of the player; otherwise it only stuns. At low
                            // power, a distant enemy therefore needs two hits: the first stuns it
                            // and the second kills it.
                            if (powerLevel > 1 || enemy.IsStunned || (Player.Position.X > enemy.BoundingRectangle.Left - 100 && Player.Position.X < enemy.BoundingRectangle.Right + 100))
                            {
                                OnEnemyKilled(enemy, player, laser.BoundingCircle.Center);
                            }
                            else
                            {
                                enemy.GetStunned();
                            }
                            if (!removed)
                                lasers.RemoveAt(i--);
                            removed = true;
                        }
                    }

                    if (laser.BoundingCircle.Center.X > Player.Position.X + 100 + (500 * extended) && !removed)
                    {
                        lasers.RemoveAt(i--);
                        removed = true;
                    }
                    if (laser.BoundingCircle.Center.X < Player.Position.X - 100 - (500 * extended) && !removed)
                    {
                        lasers.RemoveAt(i--);
                        removed = true;
                    }

                }
            }
        }

        /// <summary>
        /// While the melee window is closed and the player is not stunned, melee mode opens for
        /// 0.12 s. At power 0 any enemy in the list opens it; at higher power it takes an overlap
        /// of the melee object with a non-new enemy of a type other than 4 or 5.
        /// </summary>
        private void CheckMeleeRange()
        {
            if (meleeTime <= TimeSpan.FromSeconds(0) && timeStunned <= TimeSpan.FromSeconds(0))
            {
                foreach (Enemy enemy in enemies)
                {
                    if (powerLevel <= 0 || (meleeObject.BoundingRectangle.Intersects(enemy.BoundingRectangle) && !enemy.IsNew && enemy.MonType != 4 && enemy.MonType != 5))
                    {
                        meleeRange = true;
                        meleeTime = TimeSpan.FromSeconds(.12);
                    }
                }
            }
        }

        /// <summary>
        /// Enemies are updated when new, of type 2, 3 or 4, or within 1200 px of the player. Only
        /// the first turret that is ready to fire in a frame gets a cooldown and fires; its
        /// fireball is added after the loop, 60 px above it. Dead enemies are removed in the same
        /// pass.
        /// </summary>
        private void UpdateEnemies(GameTime gameTime)
        {
            bool wasTurretActive = false;
            Vector2 fbVel = new Vector2(0, 0);
            Vector2 fbVel_start = new Vector2(0, 0);

            for (int i = 0; i < enemies.Count; ++i)
            {
                Enemy enemy = enemies[i];
                if (enemy.IsNew || enemy.MonType == 2 || enemy.MonType == 3 || enemy.MonType == 4 || Vector2.Distance(enemy.Position, player.Position) < 1200)
                {
                    enemy.Update(gameTime);
                    if (enemy.MakeFireball && !wasTurretActive)
                    {
                        wasTurretActive = true;
                        fbVel = enemy.TurretFireVelocity;
                        fbVel_start = enemy.Position;
                        enemy.SetTurretCooldown();
                    }
                    // Contact hurts only living, settled, unstunned enemies and only when the
                    // player is not blasting. The combo resets even when invincibility makes
                    // OnPlayerKilled ignore the hit.
                    if (enemy.BoundingRectangle.Intersects(Player.BoundingRectangle) && enemy.IsAlive && !enemy.IsNew && !enemy.IsStunned && !player.IsBlasting)
                    {
                        OnPlayerKilled(false);
                        comboCount = 0;
                    }
                    if (!enemy.IsAlive)
                    {

                        // monster_count mirrors spawned living enemies. Respawning compares it
                        // with monster_max, so every removal of a spawned enemy decrements it;
                        // turret and boss fireballs (type 4) were never counted.
                        if (enemy.MonType != 4) monster_count--;
                        enemies.RemoveAt(i--);
                    }
                }
            }
            if (wasTurretActive)
            {
                enemies.Add(new Enemy(this, fbVel_start - new Vector2(0, 60), "MonsterA", 4, fbVel, 1.5f));
            }
        }

        /// <summary>
        /// Copies the boss's TrackTime for display and adds a boss fireball 120 px above the boss,
        /// or 240 px from difficulty 4. Touching the boss counts as boss damage.
        /// </summary>
        private void UpdateBoss(GameTime gameTime)
        {
            chaosBoss.Update(gameTime);
            bossTrackTime = chaosBoss.TrackTime;
            if (chaosBoss.MakeFireball)
            {
                Vector2 fbVel = chaosBoss.FireballVelocity;
                Vector2 fbVel_start = chaosBoss.Position;
                if (difficulty >= 4)
                    fbVel_start += new Vector2(0, -240);
                else
                    fbVel_start += new Vector2(0, -120);
                enemies.Add(new Enemy(this, fbVel_start, "MonsterA", 4, fbVel, 20));
            }
            if (chaosBoss.BoundingRectangle.Intersects(Player.BoundingRectangle))
            {
                OnPlayerKilled(true);
                comboCount = 0;
            }
        }
        #endregion
        #region Difficulty Promotion
        /// <summary>
        /// Raises difficulty and places five gems from the current zone's spot list; picks are
        /// random and may land on the same spot twice. Every promotion from 5 up resets the
        /// quick-spawn count: 8 in zone 1, 15 in zone 2, 24 in turbo zone 3. Turbo multiplies it by
        /// 1.3 and floors the result, so 8, 15 and 24 become 10, 19 and 31.
        /// </summary>
        private void DifficultyUp()
        {
            difficulty++;
            // At 21 nothing more is placed, and Draw and MonsterRespawn stop at this value.
            if (difficulty >= 21) return;
            if (difficulty >= 5)
            {
                newzone_count = 8;
                diffZone = 1;
            }
            if (difficulty >= 10)
            {
                newzone_count = 15;
                diffZone = 2;
            }
            if (turboMode && difficulty >= 15)
            {
                newzone_count = 24;
                diffZone = 3;
            }
            if (turboMode) newzone_count = (int)Math.Floor(newzone_count * 1.3f);

            if ((difficulty <= 15 && !turboMode) || difficulty <= 20)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (diffZone <= 0)
                        randomGem = random.Next(gemSpots);
                    else if (diffZone <= 1)
                        randomGem = random.Next(gemSpots2);
                    else if (diffZone <= 2)
                        randomGem = random.Next(gemSpots3);
                    else
                        randomGem = random.Next(gemSpots4);

                    int x;
                    int y;
                    if (diffZone <= 0)
                    {
                        x = gemSpotX[randomGem];
                        y = gemSpotY[randomGem];
                        LoadGem(x, y, diffZone);
                    }
                    else if (diffZone <= 1)
                    {
                        x = gemSpot2X[randomGem];
                        y = gemSpot2Y[randomGem];
                        LoadGem(x, y, diffZone);
                    }
                    else if (diffZone <= 2)
                    {
                        x = gemSpot3X[randomGem];
                        y = gemSpot3Y[randomGem];
                        LoadGem(x, y, diffZone);
                    }
                    else
                    {
                        x = gemSpot4X[randomGem];
                        y = gemSpot4Y[randomGem];
                        LoadGem(x, y, diffZone);
                    }
                }
            }
        }
        /// <summary>
        /// Each boss promotion clears the hit count. Below 7 the boss levels up; from 7 on each
        /// promotion adds 10 s instead. Reaching 4 clears all wind, and reaching 4 or 7 fires a
        /// one-second nuke.
        /// </summary>
        private void BossDiffUp()
        {
            difficulty++;
            timesBossHit = 0;
            if (difficulty < 7)
                chaosBoss.LevelUp();
            else
                timeRemaining += TimeSpan.FromSeconds(10);
            if (difficulty == 4)
            {
                for (int i = 0; i < windobjects.Count; ++i)
                {
                    windobjects.RemoveAt(i--);
                }
            }
            if (difficulty == 4 || difficulty == 7)
                UseKaboom(TimeSpan.FromSeconds(1));
        }
        /// <summary>
        /// Spawns while the living count is below the cap for this difficulty. When the timer runs
        /// out, one enemy appears at a random spot from the list for the current difficulty band.
        /// The normal delay is 4 - 0.1 × difficulty - 0.5 × spawn level seconds, e.g. 4 - 0.3 - 1.0
        /// = 2.7 s at difficulty 3 with level 2. At the cap the timer is held at that full delay.
        /// </summary>
        public void MonsterRespawn(GameTime gameTime)
        {
            if (difficulty >= 21) return;
            if (monster_count < monster_max[difficulty - 1])
            {
                if (monster_respawn_timer > TimeSpan.FromSeconds(0))
                {
                    monster_respawn_timer -= gameTime.ElapsedGameTime;
                }
                else
                {
                    int x;
                    int y;
                    // Difficulty bands choose the spot list: below 4 list 1, below 9 list 2, then
                    // list 3, except that turbo from difficulty 14 uses list 4.
                    if (difficulty < 4)
                    {
                        randomMonster = random.Next(monSpots);
                        x = monSpotX[randomMonster];
                        y = monSpotY[randomMonster];
                        LoadEnemy(x, y, "MonsterA", diffZone);
                    }
                    else if (difficulty < 9)
                    {
                        randomMonster = random.Next(monSpots2);
                        x = monSpot2X[randomMonster];
                        y = monSpot2Y[randomMonster];
                        LoadEnemy(x, y, "MonsterA", diffZone);
                    }
                    else if (!turboMode || difficulty < 14)
                    {
                        randomMonster = random.Next(monSpots3);
                        x = monSpot3X[randomMonster];
                        y = monSpot3Y[randomMonster];
                        LoadEnemy(x, y, "MonsterB", diffZone);
                    }
                    else
                    {
                        randomMonster = random.Next(monSpots4);
                        x = monSpot4X[randomMonster];
                        y = monSpot4Y[randomMonster];
                        LoadEnemy(x, y, "MonsterB", diffZone);
                    }
                    if (newzone_count == 0)
                        monster_respawn_timer = TimeSpan.FromSeconds(4f - (.1f * difficulty) - ((double).5f * monsterSpawnLevel));
                    else
                    {
                        monster_respawn_timer = TimeSpan.FromSeconds(.2f);
                        newzone_count--;
                    }
                }
            }
            else
            {
                monster_respawn_timer = TimeSpan.FromSeconds(4f - (.1f * difficulty) - ((double).5f * monsterSpawnLevel));
            }
        }
        #endregion
        #region Player Controls
        /// <summary>
        /// Sets the fire interval from power and melee: 0.2 s at power 0, in melee or at power 3;
        /// 0.35 s at power 2; 0.4 s at power 1. It returns its facingRight argument unchanged, so
        /// the caller's field keeps its value.
        /// </summary>
        private bool DoShoot(GameTime gameTime, Vector2 shotPosition, bool facingRight)
        {
            shotDelay = .4f;
            if (powerLevel == 0 || meleeRange)
                shotDelay = .2f;
            if (powerLevel == 2)
                shotDelay = .35f;
            if (powerLevel == 3)
                shotDelay = .2f;
            if (sinceLastShot >= TimeSpan.FromSeconds(shotDelay))
            {
                sinceLastShot = TimeSpan.FromSeconds(0);

                // On each shot, every blast door more than 72 px from the point 48 px above the
                // player is shut, and enemies within 48 px of such a door are killed with power
                // forced to 3 for the call.
                foreach (BlastDoor blastdoor in blastdoors)
                    if (Vector2.Distance(player.Position - new Vector2(0, 48), blastdoor.Position) > 72)
                    {
                        blastdoor.ShutUp();
                        foreach (Enemy enemy in enemies)
                            if (Vector2.Distance(enemy.Position, blastdoor.Position) < 48)
                            {
                                // Power is forced to 3 only for the kill call and then restored.
                                // This shrinks the drop roll to 50 values and rules out power
                                // drops from these kills.
                                int tmpPowerLevel = powerLevel;
                                powerLevel = 3;
                                OnEnemyKilled(enemy, player, enemy.Position);
                                powerLevel = tmpPowerLevel;
                            }
                    }

                if (meleeRange)
                {
                    foreach (Enemy enemy in enemies)
                        if (meleeObject.KillZone.Intersects(enemy.BoundingRectangle) && !enemy.IsNew && enemy.HitPoints > 0)
                        {
                            OnEnemyKilled(enemy, player, enemy.Position);
                        }
                }
                else
                {
                    if (powerLevel >= 1)
                        player.ShotSound();
                    float shotOffset = 0;
                    // At power 3 the offset cycles -5, 0, +5. The shot starts that many pixels
                    // sideways and 30 px above the player position.
                    if (powerLevel == 3)
                    {
                        shotOffset = (-5 + (5 * shotCycle));
                        shotCycle = (shotCycle + 1) % 3;
                    }
                    shotPosition -= new Vector2(shotOffset, 30);
                    lasers.Add(new Laser(this, shotPosition, Player.FacingRight, shotOffset));
                }
            }
            return facingRight;
        }

        /// <summary>
        /// Scores only when the enemy's hit points fall to zero. Points are combo count × 100,
        /// doubled while the score multiplier is active and doubled again under 30 s left. The
        /// third kill of a combo with both doublings gives 3 × 100 × 2 × 2 = 1200.
        /// </summary>
        private void OnEnemyKilled(Enemy enemy, Player killedBy, Vector2 position)
        {
            enemy.OnKilled();
            if (!(enemy.HitPoints > 0))
            {
                comboTime = TimeSpan.FromSeconds(3);
                comboCount++;
                int comboMultiplier = 1;
                if (timeRemaining < TimeSpan.FromSeconds(30)) comboMultiplier = 2;
                if (scoreMultiTime > TimeSpan.FromSeconds(0))
                {
                    scoreobjects.Add(new ScoreObject(this, new Vector2(position.X, position.Y), (comboCount * 100) * scoreMulti * comboMultiplier, false)); 
                    score += (comboCount * 100) * scoreMulti * comboMultiplier;
                }
                else
                {
                    scoreobjects.Add(new ScoreObject(this, new Vector2(position.X, position.Y), (comboCount * 100) * comboMultiplier, false)); 
                    score += (comboCount * 100) * comboMultiplier;
                }

                // Time bonus per kill shrinks as totalKills grows: 0.333 s for the first kill,
                // 0.233 s after 100 kills, and none from 333 on.
                if (timeRemaining > TimeSpan.FromSeconds(0) && totalKills < 333f) timeRemaining += TimeSpan.FromSeconds(.333f - totalKills / 1000f);
                totalKills++;

                // Drops come only from types 0-3. The roll is below 20 + 10 × power; at power 0,
                // 0-5 gives a power upgrade, 6 a score multiplier and 7 a nuke if no blast is in
                // progress. At power 3, rolls 0-5 give nothing.
                if (enemy.MonType <= 3)
                {
                    int r = random.Next(20 + (10 * powerLevel));
                    if (r < 6 && !spawnTest)
                    {
                        if (powerLevel <= 2)
                            upgrades_power.Add(new Upgrade_Power(this, new Vector2(position.X, position.Y), false, position.X));
                    }
                    else if (r < 7)
                    {
                        upgrades_score.Add(new UpgradeScore(this, new Vector2(position.X, position.Y), position.X));
                    }
                    else if (r < 8 && boomTime == TimeSpan.FromSeconds(0))
                    {
                        pickupskaboom.Add(new PickupKaboom(this, new Vector2(position.X, position.Y), position.X));
                    }
                }
            }
        }
        /// <summary>
        /// Plays the sound, spends the stocked nuke, starts the flash and kills every enemy within
        /// 1000 px with power forced to 3, fireballs included. Enemies leave the list later in
        /// UpdateEnemies, so the list can be iterated here.
        /// </summary>
        private void UseKaboom(TimeSpan boomTimeSpan)
        {
            player.PlayNukeSound();
            has_kaboom = false;
            boomTime = boomTimeSpan;
            foreach (Enemy enemy in enemies)
            {
                float dist = Math.Abs(Vector2.Distance(enemy.Position, Player.Position));
                if (boomTime > TimeSpan.FromSeconds(0) && dist < 1000)
                {
                    int tmpPowerLevel = powerLevel;
                    powerLevel = 3;
                    OnEnemyKilled(enemy, player, enemy.Position);
                    powerLevel = tmpPowerLevel;
                }
            }
        }
        /// <summary>
        /// Adds score and a time bonus. Without turbo the bonus is max(3, 6 - floor(1.75 × minutes
        /// left - 0.75) + floor(mapSize / 2000)) seconds, plus 1 under 20 s and 2 more under 10 s.
        /// With 45 s left on a 4000-tile map: floor(0.5625) = 0, so 6 - 0 + 2 = 8 s.
        /// </summary>
        private void OnGemCollected(Gem gem)
        {
            score += gem.PointValue;
            gemsCollected++;
            if (!turboMode)
            {
                int gainTime = Math.Max(3, 6 - ((int)Math.Floor(1.75 * timeRemaining.TotalMinutes - .75f)) + (int)Math.Floor(mapSize / 2000f));
                if (timeRemaining.TotalSeconds < 20) gainTime += 1;
                if (timeRemaining.TotalSeconds < 10) gainTime += 2;
                // Time is added only while some remains, so a gem picked up at zero does not
                // restart the clock.
                if (timeRemaining > TimeSpan.FromSeconds(0)) timeRemaining += TimeSpan.FromSeconds(gainTime);
                scoreobjects.Add(new ScoreObject(this, new Vector2(gem.Position.X, gem.Position.Y), gainTime, true));
            }
            else
            {
                // Turbo uses the same formula with base 5 and minimum 2.
                int gainTime = Math.Max(2, 5 - ((int)Math.Floor(1.75 * timeRemaining.TotalMinutes - .75f)) + (int)Math.Floor(mapSize / 2000f));
                if (timeRemaining.TotalSeconds < 20) gainTime += 1;
                if (timeRemaining.TotalSeconds < 10) gainTime += 2;
                if (timeRemaining > TimeSpan.FromSeconds(0)) timeRemaining += TimeSpan.FromSeconds(gainTime);
                scoreobjects.Add(new ScoreObject(this, new Vector2(gem.Position.X, gem.Position.Y), gainTime, true));
            }
            gemExists[(int)(gem.Position.X / Tile.Width), (int)(gem.Position.Y / Tile.Height)] = false;
            player.PlayGemSound();
        }
        /// <summary>
        /// The converted-nuke path reads nothing from upgrade_power, which is why Update passes
        /// null for it. A normal pickup always gives points but raises power only below 3, and
        /// plays the sound only then. The half-second animation also makes the player invincible
        /// through UpdateTimers.
        /// </summary>
        private void OnPowerCollected(Upgrade_Power upgrade_power, bool convertedNuke)
        {
            if (convertedNuke)
            {
                player.PlayPowerUpSound(true);
                powerLevel = 3;
                animatePowerTime = TimeSpan.FromSeconds(.5);
            }
            else
            {
                score += upgrade_power.PointValue;
                if (powerLevel < 3)
                {
                    player.PlayPowerUpSound(true);
                    powerLevel++;
                    animatePowerTime = TimeSpan.FromSeconds(.5);
                }
                upgrade_power.OnCollected();
            }
        }
        private void OnScoreCollected(UpgradeScore upgrade_score)
        {
            scoreMultiTime = TimeSpan.FromSeconds(20);
            upgrade_score.OnCollected();
        }
        /// <summary>
        /// Ignored during invincibility. At power 0 a hit gives 4 s of invincibility and 2.5 s of
        /// stun; otherwise 2 s and 1 s, and power drops by one. Boss hits also raise the permanent
        /// drain through hitsFromBoss.
        /// </summary>
        private void OnPlayerKilled(bool bossDamage)
        {
            if (timeInvincible > TimeSpan.FromSeconds(0))
                return;
            if (bossDamage) hitsFromBoss++;
            Player.OnHit(powerLevel);
            Player.PlayKilledSound();
            if (powerLevel == 0)
            {
                timeInvincible = TimeSpan.FromSeconds(4);
                timeStunned = TimeSpan.FromSeconds(2.5);

            }
            else
            {
                timeInvincible = TimeSpan.FromSeconds(2);
                timeStunned = TimeSpan.FromSeconds(1);
                powerLevel = Math.Max(0, powerLevel - 1);
            }

        }
        public void UpdateTimers(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!turboMode)
            {
                // The clock drains slightly faster with difficulty: at difficulty 10 without
                // turbo, 0.995 + 0.05 = 1.045 s per second, plus the boss-hit drain. Being stunned
                // costs another 2.5 s per second.
                timeRemaining -= TimeSpan.FromSeconds(deltaTime * (.995 + difficulty / 200f));
                timeRemaining -= TimeSpan.FromSeconds(deltaTime * .1 * hitsFromBoss);
            }
            else
            {
                timeRemaining -= TimeSpan.FromSeconds(deltaTime * (1.01 + difficulty / 200f));
                timeRemaining -= TimeSpan.FromSeconds(deltaTime * .15 * hitsFromBoss);
            }

            if (timeStunned > TimeSpan.FromSeconds(0))
                timeRemaining -= TimeSpan.FromSeconds(deltaTime * 2.5f);
            sinceLastShot += gameTime.ElapsedGameTime;

            if (timeInvincible <= TimeSpan.FromSeconds(0))
            {
                timeInvincible = TimeSpan.FromSeconds(0);
                Player.EndInvincible();
            }
            else
            {
                timeInvincible -= gameTime.ElapsedGameTime;
                Player.StartInvincible();
            }

            if (timeStunned <= TimeSpan.FromSeconds(0))
            {
                timeStunned = TimeSpan.FromSeconds(0);
                Player.EndBlasting();
            }
            else if (timeStunned <= TimeSpan.FromSeconds(.5))
            {
                timeStunned -= gameTime.ElapsedGameTime;
                Player.StartBlasting();
            }
            else
                timeStunned -= gameTime.ElapsedGameTime;

            // The combo ends 3 s after the last kill; comboCount then returns to 0.
            if (comboTime <= TimeSpan.FromSeconds(0))
            {
                comboTime = TimeSpan.FromSeconds(0);
                comboCount = 0;
            }
            else
                comboTime -= gameTime.ElapsedGameTime;
            if (scoreMultiTime <= TimeSpan.FromSeconds(0))
                scoreMultiTime = TimeSpan.FromSeconds(0);
            else
                scoreMultiTime -= gameTime.ElapsedGameTime;
            if (boomTime <= TimeSpan.FromSeconds(0))
                boomTime = TimeSpan.FromSeconds(0);
            else
                boomTime -= gameTime.ElapsedGameTime;
            // While the power animation runs, invincibility is pinned to the remaining animation
            // plus 0.5 s, e.g. about 1 s right after a pickup. The extra 0.5 s then counts down on
            // its own.
            if (animatePowerTime > TimeSpan.FromSeconds(0))
            {
                animatePowerTime -= gameTime.ElapsedGameTime;
                timeInvincible = animatePowerTime + TimeSpan.FromSeconds(.5);
            }
            if (bossLevel && difficulty == 5)
                waverTime += deltaTime;
        }
        #endregion
        #region Support Functions


        public void StartNewLife()
        {
            // Puts the player back at the '!' tile position, not at the '1' start tile.
            Player.Reset(start);
        }

        public void SetTimeRemaining(double tr)
        {
            timeRemaining = TimeSpan.FromSeconds(tr);
        }

        public void SetTurbo()
        {
            turboMode = true;
        }
        public void SetMute()
        {
            isMuted = true;
        }
        public void UnMute()
        {
            isMuted = false;
        }

        /// <summary>
        /// Resets score, gems, difficulty and overlay and sets levelToLoad to 0. Difficulty 0 with
        /// 0 gems means the next unpaused Update promotes to 1 and places five gems again.
        /// </summary>
        public void KillPlayer()
        {
            Player.Kill();
            overlay = 0;
            gemsCollected = 0;
            difficulty = 0;
            levelToLoad = 0;
            score = 0;
        }
        #endregion
        #region Graphics
        /// <summary>
        /// Three passes: background layers or the high-detail image in screen space, then the world
        /// with the camera transform and back-to-front sorting, then wind in screen space. The
        /// background pass uses the camera from the previous call, because ScrollCamera runs after
        /// it. During the boss ending only the panel is drawn.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (difficulty > 6 && bossLevel && timeRemaining < TimeSpan.FromSeconds(10))
            {
                spriteBatch.Begin();
                spriteBatch.Draw(bossBeatTexture, new Vector2(0, 0), Color.White * bossPanelAlpha);
                spriteBatch.End();
                return;

            }
            // When time is up or difficulty has reached 21, nothing is drawn at all.
            if (TimeRemaining <= TimeSpan.FromSeconds(0) || difficulty >= 21) return;
            spriteBatch.Begin();
            // Draw the layers
            if (!bossLevel || difficulty <= 3)
            { 
                for (int i  = 0; i < bglayers; i++)
                {
                    layers[i].Draw(spriteBatch, cameraPosition, verticalLevel);
                }
            }
            // From boss difficulty 4 the layered background gives way to a single image, except at
            // 6, where neither is drawn.
            if (bossLevel && difficulty >= 4 && difficulty != 6)
            {
                spriteBatch.Draw(hifibg, new Vector2(0, 0), Color.White);
            }
            spriteBatch.End();
            transform = Matrix.CreateTranslation(0, 0, 0);
            ScrollCamera(spriteBatch.GraphicsDevice.Viewport);

            transform = Matrix.CreateTranslation(-cameraPosition, -cameraPositionY, 0);
            // At boss difficulty 5 the swaying camera replaces the plain one in the world
            // transform.
            if (bossLevel && difficulty == 5)
                transform = Matrix.CreateTranslation(-cameraPositionWaverX, -cameraPositionWaverY, 0);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, transform);

            DrawTiles(spriteBatch);
            foreach (Gem gem in gems)
                if (Vector2.Distance(gem.Position, Player.Position) < 1600)
                {
                    gem.Draw(gameTime, spriteBatch);
                }
            foreach (Enemy enemy in enemies)
                if (enemy.IsAlive && Vector2.Distance(enemy.Position, Player.Position) < 1600)
                {
                    enemy.Draw(gameTime, spriteBatch);
                }
            foreach (Barrier barrier in barriers)
            {
                // At boss difficulty 6 barriers, doors, rail blocks and tiles are drawn only near
                // the player (200 to 250 px); at 5 the radius grows to 2000 or 3000 px to cover
                // the swaying view.
                if (bossLevel && difficulty == 6)
                {
                    if (Vector2.Distance(barrier.Position, Player.Position) < 250)
                    {
                        barrier.Draw(gameTime, spriteBatch);
                    }
                }
                else if (bossLevel && difficulty == 5)
                { 
                    if (Vector2.Distance(barrier.Position, Player.Position) < 3000)
                    {
                        barrier.Draw(gameTime, spriteBatch);
                    }
                }
                else
                {
                    if (Vector2.Distance(barrier.Position, Player.Position) < 1200)
                    {
                        barrier.Draw(gameTime, spriteBatch);
                    }
                }
            }
            if (BoomTime > TimeSpan.FromSeconds(0)) {
                // Alpha comes from the millisecond component of the remaining blast time divided
                // by 500. A 0.5 s blast therefore starts at full white and fades to 0, over a 1280
                // × 800 rectangle placed at the camera.
                float alpha = MathHelper.Clamp(boomTime.Milliseconds / 500f,   0f, 1f);
                Color colourshift = new Color(1f, 1f, 1f) * alpha;
                spriteBatch.Draw(solidTexture, new Rectangle((int)cameraPosition, (int)cameraPositionY, 1280, 800), colourshift);
            }

            foreach (Upgrade_Power upgrade_power in upgrades_power)
                if (Vector2.Distance(upgrade_power.Position, Player.Position) < 1200)
                {
                    upgrade_power.Draw(gameTime, spriteBatch);
                }
            foreach (UpgradeScore ups in upgrades_score)
                if (Vector2.Distance(ups.Position, Player.Position) < 1200)
                {
                    ups.Draw(gameTime, spriteBatch);
                }

            foreach (PickupKaboom upgraden in pickupskaboom)
                if (Vector2.Distance(upgraden.Position, Player.Position) < 1200)
                {
                    upgraden.Draw(gameTime, spriteBatch);
                }

            foreach (BlastDoor blastdoor in blastdoors)
                if (Vector2.Distance(blastdoor.Position, Player.Position) < 1200)
                {
                    blastdoor.Draw(gameTime, spriteBatch);
                }

            foreach (EvenOddDoor evenodddoor in evenodddoors)
            {
                if (bossLevel && difficulty == 6)
                {
                    if (Vector2.Distance(evenodddoor.Position, Player.Position) < 250)
                    {
                        evenodddoor.Draw(gameTime, spriteBatch);
                    }
                }
                else if (bossLevel && difficulty == 5)
                { 
                    if (Vector2.Distance(evenodddoor.Position, Player.Position) < 2000)
                    {
                        evenodddoor.Draw(gameTime, spriteBatch);
                    }
                }
                else
                {
                    if (Vector2.Distance(evenodddoor.Position, Player.Position) < 1200)
                    {
                        evenodddoor.Draw(gameTime, spriteBatch);
                    }
                }
            }

            foreach (ScoreObject score in scoreobjects)
                score.Draw(gameTime, spriteBatch, bossLevel);
            if (teleUpdated)
            {
                foreach (Teleporter teleporter in teleporters)
                    if (Vector2.Distance(teleporter.Position, Player.Position) < 1200)
                    {
                        teleporter.Draw(gameTime, spriteBatch);
                    }
            }

            foreach (RailBlock railblock in railblocks)
            {
                if (bossLevel && difficulty == 6)
                {
                    if (Vector2.Distance(railblock.Position, player.Position) < 200)
                    {
                        railblock.Draw(gameTime, spriteBatch);
                    }
                }
                else if (bossLevel && difficulty == 5)
                { 
                    if (Vector2.Distance(railblock.Position, Player.Position) < 2000)
                    {
                        railblock.Draw(gameTime, spriteBatch);
                    }
                }
                else
                {
                    if (Vector2.Distance(railblock.Position, player.Position) < 1200)
                    {
                        railblock.Draw(gameTime, spriteBatch);
                    }
                }
            }

            foreach (Laser laser in lasers)
                laser.Draw(gameTime, spriteBatch);

            meleeObject.Draw(gameTime, spriteBatch);

            if (bossLevel && bossLoaded && difficulty < 7)
            {
                chaosBoss.Draw(gameTime, spriteBatch);
            }
            // Then the player on top
            Player.Draw(gameTime, spriteBatch);

            spriteBatch.End();
            spriteBatch.Begin();
            foreach (WindObject wind in windobjects)
                wind.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Dead-zone camera. The player may move within the middle 30 % of the view before the
        /// camera follows. With a 1280 px view at position 0 the zone is 448 to 832, and a player
        /// at 900 moves the camera 68 px. The result is clamped to the level's pixel size.
        /// </summary>
        private void ScrollCamera(Viewport viewport)
        {
            // Calculate the edges of the screen.


            float moveScreen = 0.35f;
            float recentre_x = 0;
            float recentre_y = 0;
            float maxCameraPositionX = (Tile.Width * Width) - viewport.Width;
            float maxCameraPositionY = (Tile.Height * Height) - viewport.Height;


            // Horizontal-only maps leave recentre_y at 0, so the vertical position stays as
            // clamped before.
            if (!verticalLevel && !vertHorzLevel)
            {
                marginWidth = viewport.Width * moveScreen;
                marginLeft = cameraPosition + marginWidth;
                marginRight = cameraPosition + viewport.Width - marginWidth;

                if (Player.Position.X < marginLeft)
                    recentre_x = Player.Position.X - marginLeft;
                else if (Player.Position.X > marginRight)
                    recentre_x = Player.Position.X - marginRight;
            }
            else
            {
                marginWidth = viewport.Width * moveScreen;
                marginLeft = cameraPosition + marginWidth;
                marginRight = cameraPosition + viewport.Width - marginWidth;
                marginHeight = viewport.Height * moveScreen;
                marginTop = cameraPositionY + marginHeight;
                marginBottom = cameraPositionY + viewport.Height - marginHeight;

                if (Player.Position.X < marginLeft)
                    recentre_x = Player.Position.X - marginLeft;
                else if (Player.Position.X > marginRight)
                    recentre_x = Player.Position.X - marginRight;

                if (Player.Position.Y < marginTop)
                    recentre_y = Player.Position.Y - marginTop;
                else if (Player.Position.Y > marginBottom)
                    recentre_y = Player.Position.Y - marginBottom;
            }

            // Make sure that the camera does not go outside the boundaries of the level.
            cameraPosition = MathHelper.Clamp(cameraPosition + recentre_x, 0.0f, maxCameraPositionX);
            cameraPositionY = MathHelper.Clamp(cameraPositionY + recentre_y, 0.0f, maxCameraPositionY);

            // The sway follows 150 × sin(t) sideways. The vertical 100 × cos(t) term is added only
            // after t passes π/2, where cos is 0, so it starts without a jump.
            if (bossLevel && difficulty == 5)
            {
                float offsetx = 150 * (float)Math.Sin(waverTime);
                float offsety = 100 * (float)Math.Cos(waverTime);
                cameraPositionWaverX = cameraPosition + offsetx;
                cameraPositionWaverY = cameraPositionY;
                if (waverTime > (Math.PI / 2))
                    cameraPositionWaverY = cameraPositionY + offsety;

            }
        }

        /// <summary>
        /// Draws only the tile columns inside the view, with every row, at layer depth 1 so that
        /// other sprites in the back-to-front batch draw over them. Boss levels add four columns on
        /// each side to cover the sway offset. Tiles get the same 4 px downward offset as
        /// GetBounds.
        /// </summary>
        private void DrawTiles(SpriteBatch spriteBatch)
        {
            int left, right, top, bottom;
            if (!verticalLevel)
            {
                left = (int)Math.Floor(cameraPosition / Tile.Width);
                right = left + (spriteBatch.GraphicsDevice.Viewport.Width / Tile.Width);
                right = Math.Min(right, Width - 1);
                if (bossLevel)
                {
                    left = Math.Max(left - 4, 0);
                    right = Math.Min(right + 4, Width - 1);
                }
                // Calculate the visible range of tiles.

                // Loop over every visible tile.
                for (int y = 0; y < Height; ++y)
                {
                    for (int x = left; x <= right; ++x)
                    {
                        // If there is a visible tile in that position
                        Texture2D texture = tiles[x, y].Texture;
                        if (texture != null)
                        {
                            // Draw it in screen space.
                            Vector2 position = new Vector2(x, y) * Tile.Size;
                            position += new Vector2(0, 4);
                            if (!bossLevel || difficulty != 6 || Vector2.Distance(position, player.Position) < 250)
                                spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, Tile.Width, Tile.Height), null, Color.White, 0f, new Vector2(0, 0), SpriteEffects.None, 1f);
                        }
                    }
                }
            }

            // Row-range drawing is used only when verticalLevel is set.
            if (verticalLevel)
            {
                top = (int)Math.Floor(cameraPosition / Tile.Height);
                bottom = top + (spriteBatch.GraphicsDevice.Viewport.Height / Tile.Height);
                bottom = Math.Min(bottom, Height - 1);

                // Loop over every visible tile.
                for (int y = top; y <= bottom; ++y)
                {
                    for (int x = 0; x < Width; ++x)
                    {
                        // If there is a visible tile in that position
                        Texture2D texture = tiles[x, y].Texture;
                        if (texture != null)
                        {
                            // Draw it in screen space.
                            Vector2 position = new Vector2(x, y) * Tile.Size;
                            position += new Vector2(0, 4);
                            spriteBatch.Draw(texture, position, Color.White);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
