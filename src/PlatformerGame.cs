/*
 * Runs the game shell around Level: start-up logos and a story, controller and storage setup,
 * menus, level select, play, and the win or lose screens, all chosen by one floating-point state,
 * introstate, plus a setup counter, setupState. Update sends each frame to one Run method
 * according to introstate. Draw and its helpers pick the overlay for the same state, and some of
 * them also read input for initials entry and for finding a controller, so the update and draw
 * passes share and change the same fields. High scores, best times, best difficulties and best
 * boss levels live in static arrays that DoLoadGame fills from an XML file in a storage container
 * and DoSaveGame writes back. A Level is built by LoadNextLevel on the first frame with introstate
 * at 10, and it is disposed when the main menu runs again.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
namespace FendaLin
{
	/// <summary>
	/// introstate bands: 0 and 1 are the first logo fading in and out, 2 and 3 the second logo,
	/// values between 3 and 4 the story slides, 4 the main menu and setup, 5 level select, 6 the
	/// boss screen, 7 the galleries, and 10 up to below 50 playing.
	/// </summary>
	public class PlatformerGame : Microsoft.Xna.Framework.Game
	{
        const int TargetFrameRate     = 60;
        const int BackBufferWidth     = 1280;
        const int BackBufferHeight     = 720;
        /// <summary>
        /// Continue input, together with Space, for skipping logos and the story and for leaving
        /// the boss result screens.
        /// </summary>
        const Buttons ContinueButton = Buttons.A;
        /// <summary>
        /// The save file name inside the "FendaLin" container. Changing it makes existing saves
        /// invisible to both load and save.
        /// </summary>
        static string new_filename = "savegame_july08.txt";
        /// <summary>
        /// Set by DoLoadGame once the container opens, whether or not the file exists. Until then
        /// DoSaveGame writes nothing, so a save can never replace a file that has not been read
        /// yet.
        /// </summary>
        static bool saveDataLoaded = false;
        /// <summary>
        /// Seconds left to show catchString in red on screen. Draw counts it down in real time, and
        /// a failed save sets it to 5.
        /// </summary>
        static float catchTimer = 0;
        /// <summary>
        /// Status text. The setup steps in Update overwrite it often, but it is only drawn while
        /// catchTimer is positive.
        /// </summary>
        static String catchString  = "Everything is shiny Cap'n";
        /// <summary>
        /// True while the current or most recent level is map 9, as set by LoadNextLevel. It sends
        /// results to RunBossWin or RunBossLose instead of RunWin or RunLose, and it changes the
        /// HUD, pop-ups and overlays.
        /// </summary>
        private bool  bossLevel = false;
        /// <summary>
        /// High-score table of 8 levels by 10 slots. In each level's block, slots 0 to 4 hold
        /// normal-mode entries and 5 to 9 hold turbo entries, best first; level 3 turbo, for
        /// example, uses indices 25 to 29. Only the top three of a block are shown, or can earn
        /// initials.
        /// </summary>
        public static int[] savedScores = new int[80]; public static int[] savedDiffs = new int[80]; public static String[] savedNames = new String[80];
        /// <summary>
        /// One entry per level and mode: index level − 1 for normal and level − 1 + 8 for turbo.
        /// Best times are time remaining in milliseconds, so a larger value is better.
        /// </summary>
        public static int[] savedBestTimes = new int[16]; public static int[] savedBestDiffs = new int[16];
        /// <summary>
        /// Highest boss-stage difficulty reached in each mode. A boss win records 7.
        /// </summary>
        static int bestBossLvlNormal = 0, bestBossLvlTurbo = 0;
        /// <summary>
        /// In the last 30 seconds the HUD timer starts alternating between yellow and red.
        /// </summary>
        private static readonly TimeSpan WarningTime = TimeSpan.FromSeconds(30);
        private static bool probe1 = false;
        private static bool probe2 = false;
        /// <summary>
        /// The gamepad whose input drives the menus and the level. RunLogo or SetController chooses
        /// it.
        /// </summary>
        private PlayerIndex controllingPlayer = PlayerIndex.One;
        private SignedInGamer gamer = null;
        /// <summary>
        /// The pending storage-selector call, started at setup step 20 and finished at step 30.
        /// </summary>
        private IAsyncResult result = null;
        private bool justSignedIn = true;
        private String startNormalText = "Start Normal game";
        /// <summary>
        /// Setup progress while introstate is 4. Step 0 waits for a controller, 10 looks for a
        /// signed-in gamer, 20 opens the storage selector, 30 waits for it, 50 is set in trial mode
        /// just before noSaveMode moves it on, and 100 or more runs the main menu.
        /// </summary>
        private int setupState = 0;
        /// <summary>
        /// When set, setup jumps straight to 100 and the menu caption says saving is disabled.
        /// </summary>
        private bool noSaveMode = false;
        /// <summary>
        /// Counts down in RunMainMenu. While it is positive, the A/Z continue input is ignored
        /// there, so a button still held from the intro does not pick a menu row.
        /// </summary>
        private TimeSpan firstTimeDelay = TimeSpan.FromSeconds(0.3);
        /// <summary>
        /// True once a pad has pressed a button. It is cleared when that pad disconnects, which
        /// sends setup back to waiting for a controller.
        /// </summary>
        private bool controllingPlayerSet = false;
        private bool xboxStorageSet = false;
        /// <summary>
        /// False after a boss result. While it is false the main menu hides its text, and the next
        /// confirm only sets it back to true, so that press does not also pick a row.
        /// </summary>
        private bool doneWithBoss = true;
        /// <summary>
        /// Opacity of the difficulty pop-up. It falls from 1 to 0 over two seconds.
        /// </summary>
        private float diffAlpha = 0;
        /// <summary>
        /// The device picked in setup. UpdateStorage saves only while it is non-null and connected.
        /// </summary>
        private StorageDevice device = null;

        /// <summary>
        /// Set when the player quits a paused level with Back or Q. The result overlay is then
        /// skipped and RunWin or RunLose return straight to the main menu. Starting a level from a
        /// select screen clears it.
        /// </summary>
        private bool killedLevel = false;

        /// <summary>
        /// buttons, etc for input
        /// </summary>
        private Buttons nukebutton = Buttons.RightTrigger;
        /// <summary>
        /// These buttons, together with nukebutton, are handed to each Level that LoadNextLevel
        /// builds.
        /// </summary>
        private Buttons shieldbutton = Buttons.LeftTrigger;
        private Buttons firebutton = Buttons.X;
        private Buttons jumpbutton = Buttons.A;
        /// <summary>
        /// A thumbstick pushed past ±0.3 counts as a direction press on every menu and on initials
        /// entry.
        /// </summary>
        private float thumbSensitive = 0.3f;

        /// <summary>
        /// Our fancy XACT wrapper
        /// </summary>
        AudioEngine engine;  SoundBank soundBank;  WaveBank waveBank;
        /// <summary>
        /// One XACT cue per song. ChangeSong pauses them all and then resumes or starts one, so a
        /// paused song carries on from where it stopped.
        /// </summary>
        Cue cueFunkData;  Cue cueBoss;  Cue cuelvl1;  Cue cuelvl2;   Cue cuelvl3;   Cue cuelvl4;   Cue cuelvl5;   Cue cuelvl6;   Cue cuelvl7;   Cue cuelvl8;

        // Resources for drawing.
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont smallFont;
        SpriteFont hudFont;
        SpriteFont doubleFont;
        Texture2D introOverlay;
        Texture2D introBackground;
        Texture2D optionsOverlay;
        Texture2D creditsOverlay;
        Texture2D scoreOverlay;
        Texture2D levelSelectMenu;
        Texture2D bossLevelMenu;
        Texture2D levelIcon;
        Texture2D pauseScreen;
        Texture2D lockedPanel;
        Texture2D winOverlay;
        Texture2D loseOverlay;
        Texture2D winOverlayNoinit;
        Texture2D loseOverlayNoinit;
        Texture2D solidTexture;
        Texture2D cosmicLogo;
        Texture2D cosmicLogoSmall;
        Texture2D docLogo;
        Texture2D docLogoHiRes;
        Texture2D docLogoSmall;
        Texture2D vaporLogo;
        Texture2D arrowTexture;
        Texture2D chaosArrowTexture;
        Texture2D arrowLeftTexture;
        Texture2D arrowRightTexture;
        Texture2D nukeIcon;
        Texture2D clockIcon;
        Texture2D x2Icon;
        Texture2D docIcon;
        Texture2D power1Icon;
        Texture2D power2Icon;
        Texture2D power3Icon;
        Texture2D shieldIcon;
        Texture2D comboIcon;
        Texture2D wordLevelPopUp;
        Texture2D wordFinalLevelPopUp;
        Texture2D wordNewZonePopUp;
        SoundEffect menuMoveSound;
        SoundEffect menuConfirmSound;
        SoundEffect logoSound;
        SoundEffect loseSound;
        /// <summary>
        /// Limits the time-up sound to one play per level. It is cleared when a level is started
        /// from a select screen.
        /// </summary>
        bool loseSoundPlayed = false;

        /// <summary>
        /// Arrays and arrays and arrays of potential overlays
        /// </summary>
        Texture2D[] instructions = new Texture2D[9];
        /// <summary>
        /// Gallery page arrays. RunGallery's page counts match their lengths, and DrawHudMain
        /// indexes them by instructionState − 1, so adding a page means changing both the array
        /// size and the count there.
        /// </summary>
        Texture2D[] comingSoon = new Texture2D[5];
        Texture2D[] timTelberioArt = new Texture2D[7];
        Texture2D[] norneLioArt = new Texture2D[14];
        Texture2D[] hughSolnemexScript = new Texture2D[24];
        Texture2D[] about8Bit = new Texture2D[6];
        /// <summary>
        /// Full-screen intro panels shown before a level starts: index levelToLoad − 1 for maps 1
        /// to 8 and index 8 for the boss.
        /// </summary>
        Texture2D[] blurbPanel = new Texture2D[11];
        /// <summary>
        /// Indices 1 to 8 match level numbers in the select grid. Index 0 is loaded but the grid
        /// loop starts at 1.
        /// </summary>
        Texture2D[] levelPanel = new Texture2D[9];
        Texture2D[] greyPanel = new Texture2D[9];
        Texture2D[] introStory = new Texture2D[4];
        /// <summary>
        /// Number images for difficulties 1 to 19. Difficulty d uses index d − 1.
        /// </summary>
        Texture2D[] diffPopup = new Texture2D[19];

        /// <summary>
        /// Level
        /// </summary>
        /// 
        bool levelIsLoaded = false;
        /// <summary>
        /// levelIsLoaded is true while this holds a live Level. RunMainMenu disposes it and clears
        /// the flag, and LoadNextLevel disposes the old one before building a new one.
        /// </summary>
        Level level;

        //Update total number of difficulty levels
        int totalDiffs = 15;
        /// <summary>
        /// totalDiffs sums the best difficulties of the current mode. DrawOverlayText reassigns it
        /// and diffNeeded from the per-mode values while level select is drawn, and RunLevelSelect
        /// then compares them. totalDiffs starts at 15 until that first draw.
        /// </summary>
        int totalDiffs_Normal = 0;
        int totalDiffs_Turbo = 0;
        /// <summary>
        /// Unlock thresholds indexed by level − 1, with index 8 for the boss screen. This starting
        /// table is replaced by diffNeededNormal or diffNeededTurbo the first time level select is
        /// drawn.
        /// </summary>
        int[] diffNeeded = { 0 , 1 , 2 , 3 , 4 , 6 , 8 , 10 , 12};
        /// <summary>
        /// Normal mode: level 2 opens at a total of 10, level 3 at 20, and the boss at 120.
        /// </summary>
        int[] diffNeededNormal = { 0 , 10 , 20 , 32 , 45 , 60 , 80 , 100 , 120};
        /// <summary>
        /// Turbo mode thresholds, read the same way. The boss needs 140.
        /// </summary>
        int[] diffNeededTurbo = { 0, 12, 25, 40, 55, 72, 95, 120, 140 };
        /// <summary>
        /// Slot in savedBestTimes and savedBestDiffs for the level just loaded: map − 1, plus 8 in
        /// turbo.
        /// </summary>
        int bestDiffTimeIndex = 0;

        bool playingGame = false;
        bool lostTheGame = false;
        bool wonTheGame = false;
        /// <summary>
        /// Lets the time-up branch in DrawHudMain decide win or lose only once per level.
        /// RunMainMenu sets it again.
        /// </summary>
        bool justLostOrWon = true;
        /// <summary>
        /// Level names for the select screen, indexed by level number 1 to 8.
        /// </summary>
        string[] mapname = new string[9];

        /// <summary>
        /// Top-left of the menu text column. Rows are 45 pixels apart.
        /// </summary>
        Vector2 baseTextVector = new Vector2(500, 410);
        /// <summary>
        /// The level chosen on the select screens, 1 to 8, or 9 for the boss. It is also the song
        /// number given to ChangeSong and the blurb panel index.
        /// </summary>
        int levelToLoad = 1;
        /// <summary>
        /// Copied from levelToLoad by RunWin and RunLose before levelToLoad is reset, so
        /// newHighScore and newBestDiff file the result under the level actually played.
        /// </summary>
        int levelJustPlayed = 1;
        /// <summary>
        /// The level to return to when Left leaves the boss screen.
        /// </summary>
        int prevLevelToLoad = 1;
        int bossMenuOption = 0;
        bool isMuted = false;
        bool noMusic = false;

        /// <summary>
        /// Reseeded in LoadContent.
        /// </summary>
        System.Random random = new Random(309872);

        /// <summary>
        /// toggles for cosmic/vapor logos
        ///    and fade IN/OUT delays
        /// </summary>
        int cosmicAlphaValue = 1;
        /// <summary>
        /// Logo opacities on a 0 to 255 scale. RunLogo moves them by mFadeIncrement every
        /// mFadeDelay seconds.
        /// </summary>
        int vaporAlphaValue = 0;
        int mFadeIncrement = 8;
        /// <summary>
        /// Seconds between fade steps. At 8 per step every 0.035 s, a logo goes from 1 to the 255
        /// cap in 32 steps, about 1.1 seconds.
        /// </summary>
        double mFadeDelay = .035;
        /// <summary>
        /// A float so that the story slides can sit between 3 and 4, at 3.01, 3.02 and 3.03.
        /// </summary>
        float introstate = 0f;

        /// <summary>
        /// current instruction page
        /// </summary>
        int instructionState = 1;
        /// <summary>
        /// galleryState picks the gallery: 1 is instructions and 2 to 6 follow the galleries-menu
        /// order. instructionState is the current 1-based page.
        /// </summary>
        int galleryState = 1;

        /// <summary>
        /// are we in the storyboard?
        /// </summary>
        bool runningStory = true;
        /// <summary>
        /// storySlide is the 1-based slide into introStory. runningStory is cleared by a skip press
        /// or when the story ends, after which RunLogo moves to the main menu.
        /// </summary>
        int storySlide = 0;
        /// <summary>
        /// Seconds since the story began. Slides change at 4, 8 and 12 s, and the story ends at 16
        /// s.
        /// </summary>
        float storyTimer = 0f;

        /// <summary>
        /// Controls the menu arrow position and the delay in menu transigiens
        /// </summary>
        private OptionArrow arrow;
        /// <summary>
        /// Input cooldown: select screens ignore choices until it drops below zero. Update clamps
        /// negative values back to zero each frame, so a fresh delay always counts down from its
        /// full length.
        /// </summary>
        private TimeSpan optionDelay;
        TimeSpan[] blinkTimer = new TimeSpan[5];
        /// <summary>
        /// Time left on the difficulty pop-up fade.
        /// </summary>
        TimeSpan diffTime = TimeSpan.FromSeconds(0.0);

        /// <summary>
        /// Turbo button pressed
        /// </summary>
        bool turboMode = false;
        /// <summary>
        /// Difficulty seen on the previous draw. A rise starts the pop-up. turboMode, set on the
        /// main menu, picks turbo level files, score slots, best-time slots and thresholds.
        /// </summary>
        int lastDiff;

        /// <summary>
        /// Games-played count read from the save and passed to each Level. Each save writes this
        /// value plus one.
        /// </summary>
        static int oldGamesPlayed = 0;

        /// <summary>
        /// Initials the player choses when getting new High Score
        /// </summary>
        char[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ ".ToCharArray();
        /// <summary>
        /// alphabet holds 27 symbols, A to Z and a space, cycled by letterSpot. initials holds the
        /// entered letters, with '-' marking unfilled spots. RunMainMenu resets them.
        /// </summary>
        char[] initials = "---".ToCharArray();
        /// <summary>
        /// Repeat interval while up or down is held during initials entry.
        /// </summary>
        TimeSpan alphabetDelay = TimeSpan.FromSeconds(0.1);
        /// <summary>
        /// letterSpot indexes alphabet. initialSpot is the initial being edited, 0 to 2, and 3
        /// means done.
        /// </summary>
        int letterSpot = 0, initialSpot = 0;

		/// <summary>
		/// Our stuff to hold up the menu when we run to a new level
		/// </summary>
		bool initialsEntered = false;
		/// <summary>
		/// When bugTesting is true, Update skips every menu and plays map 2 directly.
		/// initialsEntered is set when initials are finished or skipped, and RunWin and RunLose
		/// then file the score and return to the menu.
		/// </summary>
		bool bugTesting = false;
		/// <summary>
		/// Previous-frame button states used to detect presses and releases. All screens share
		/// them, so each screen stores the ones it reads at the end of its run.
		/// </summary>
		bool wasContinuePressed = false;
		bool wasBButtonPressed = false;
		bool wasAButtonPressed = false;
		bool wasStartButtonPressed = false;
		bool wasVertButtonPressed = false;
		bool wasRightButtonPressed = false;
		bool wasLeftButtonPressed = false;
		bool wasUpButtonPressed = false;
		bool wasDownButtonPressed = false;
        /// <summary>
        /// Stops RunWin and RunLose from inserting the same score twice while they run every frame.
        /// RunMainMenu clears it.
        /// </summary>
        bool scoresUpdated = false;
        /// <summary>
        /// Drawn frames GetInitials waits before reading input, so a button held as the level ends
        /// does not pick a letter. Select screens reset it to 15 when a level starts.
        /// </summary>
        int framesBeforeInit = 15;

		/// <summary>
		/// Main-menu page: 0 is the main page, 1 the galleries list, 2 options, and 4 credits.
		/// </summary>
		int menu = 0;
        bool marketShown = false;
        
		public PlatformerGame()
		{
            // The Guide and SignedInGamers calls made during setup need this component registered.
            Components.Add(new GamerServicesComponent(this));
            graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = BackBufferWidth;
			graphics.PreferredBackBufferHeight = BackBufferHeight;
            Content.RootDirectory = "Content";
            // 60 updates a second: 166666 ticks, 16.6666 ms per frame.
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / TargetFrameRate);
            // Empty tables: every slot starts with score 0 and name "---", so any positive score
            // ranks.
            for (int i = 0; i < 80; i++){ savedScores[i] = 0;  savedNames[i] = "---"; savedDiffs[i] = 0; }
            for (int i = 0; i < 16; i++){ savedBestTimes[i] = 0; savedBestDiffs[i] = 0; }
            oldGamesPlayed = 0;  bestBossLvlNormal = 0;  bestBossLvlTurbo = 0;
        }

        /// <summary>
        /// Blocks the calling thread until the container opens, then closes the wait handle. The
        /// caller owns the returned container and must dispose it.
        /// </summary>
        static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName){
            IAsyncResult saveResult = storageDevice.BeginOpenContainer(saveGameName, null, null);
            saveResult.AsyncWaitHandle.WaitOne();
            StorageContainer container = storageDevice.EndOpenContainer(saveResult);
            saveResult.AsyncWaitHandle.Close();
            return container;
        }
        /// <summary>
        /// The shape written to and read from XML. XmlSerializer works from these public fields, so
        /// renaming one changes the XML that is read and written.
        /// </summary>
        public struct SaveGameData{
            public string[] playerName; 
            public int[] score;
            public int[] difficulty;
            public int[] bestTimes;
            public int[] bestDiffs;
            public int bestBossLevelTurbo, bestBossLevelNormal;
            public int gamesPlayed;
        }
        /// <summary>
        /// This all basically saves the data
        /// </summary>
        /// <param name="device"></param>
        static void DoSaveGame(StorageDevice device)
        {
            // The arrays are assigned by reference, so what gets written is the live tables at the
            // moment of the call.
            SaveGameData data = new SaveGameData();
            data.score = savedScores;
            data.difficulty = savedDiffs;
            data.playerName = savedNames;
            data.bestTimes = savedBestTimes;
            data.bestDiffs = savedBestDiffs;
            data.bestBossLevelNormal = bestBossLvlNormal;
            data.bestBossLevelTurbo = bestBossLvlTurbo;
            // Each save records one more game than was read at load time. oldGamesPlayed itself is
            // not changed here, so repeated saves in one session write the same count.
            data.gamesPlayed = oldGamesPlayed + 1;
            // Nothing is written until DoLoadGame has marked the data as loaded.
            if (!saveDataLoaded) {
            } else {
            try{
                // The same blocking open as OpenContainer, with the container name fixed to
                // "FendaLin".
                IAsyncResult result = device.BeginOpenContainer("FendaLin", null, null);
                result.AsyncWaitHandle.WaitOne();
                StorageContainer container = device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
                string filename = new_filename;
                // Whether or not the file exists, it ends up created afresh, so no leftover bytes
                // from a longer earlier file can trail the new XML.
                if (!container.FileExists(filename)) {
                    Stream file3 = container.CreateFile(filename);
                    XmlSerializer xml = new XmlSerializer(typeof(SaveGameData));
                    xml.Serialize(file3, data);
                    file3.Close();
                } else {
                    container.DeleteFile(filename);
                    Stream file3 = container.CreateFile(filename);
                    XmlSerializer xml = new XmlSerializer(typeof(SaveGameData));
                    xml.Serialize(file3, data);
                    file3.Close();
                }
                // A disconnected device shows a red notice for 5 seconds. Other exceptions are not
                // caught here.
                container.Dispose(); } catch (StorageDeviceNotConnectedException){
                    catchTimer = 5; catchString = "Storage device not connected, save failed!";
                }
            }
        }
        /// <summary>
        /// Takes save data and loads from it. That simple.
        /// </summary>
        /// <param name="device"></param>
        static void DoLoadGame(StorageDevice device)
        {
            try{
                IAsyncResult result = device.BeginOpenContainer("FendaLin", null, null);
                result.AsyncWaitHandle.WaitOne();
                StorageContainer container = device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
                string filename = new_filename;
                // Set before the file check, so a device with no save file still lets DoSaveGame
                // create one.
                saveDataLoaded = true;
                // With no file, the tables stay as the constructor set them.
                if (!container.FileExists(filename)){
                    container.Dispose();
                    return;
                }
                Stream file2 = container.OpenFile(filename, FileMode.Open);
                XmlSerializer xml = new XmlSerializer(typeof(SaveGameData));
                SaveGameData data;
                // The finally closes the stream and the container even when the XML cannot be
                // read. The exception then leaves this method, and setup step 30 catches it and
                // switches to noSaveMode.
                try { data = (SaveGameData)xml.Deserialize(file2); } finally { file2.Close(); container.Dispose(); }
                // The loaded arrays replace the tables outright, so their lengths come from the
                // file.
                savedScores = data.score;  savedNames = data.playerName;  savedDiffs = data.difficulty;
                savedBestTimes = data.bestTimes;  savedBestDiffs = data.bestDiffs;  oldGamesPlayed = data.gamesPlayed;
                bestBossLvlNormal = data.bestBossLevelNormal;  bestBossLvlTurbo = data.bestBossLevelTurbo;
            } catch (StorageDeviceNotConnectedException){
            }
        }
		/// <summary>
		/// Load your graphics content.
		/// </summary>
		protected override void LoadContent()
		{ 
			// Content.Load paths are relative to the root set in the constructor. The XACT engine
			// and banks below are opened by file path under Content instead.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			smallFont = Content.Load<SpriteFont>("Fonts/SydnieFont12");
			hudFont = Content.Load<SpriteFont>("Fonts/SydnieFont24");
            doubleFont = Content.Load<SpriteFont>("Fonts/SydnieFont36");

			winOverlay = Content.Load<Texture2D>("Overlays/you_win");
            winOverlayNoinit = Content.Load<Texture2D>("Overlays/you_win_noinit");
            loseOverlay = Content.Load<Texture2D>("Overlays/you_lose");
            loseOverlayNoinit = Content.Load<Texture2D>("Overlays/you_lose_noinit");
			introOverlay = Content.Load<Texture2D>("Overlays/intro");
            introBackground = Content.Load<Texture2D>("Overlays/blackback");
            // Loads indices 0 to 8 of both panel sets. The select grid draws 1 to 8.
            for (int i = 0; i <= 8; i += 1) {
                levelPanel[i] = Content.Load<Texture2D>("Overlays/LevelPanel/" + i);
                greyPanel[i] = Content.Load<Texture2D>("Overlays/LevelPanel/greypanel" + i); }
            lockedPanel = Content.Load<Texture2D>("Overlays/LevelPanel/locked_small");
			optionsOverlay = Content.Load<Texture2D>("Overlays/options");
			creditsOverlay = Content.Load<Texture2D>("Overlays/credits");
			scoreOverlay = Content.Load<Texture2D>("Overlays/highscore");
			levelSelectMenu = Content.Load<Texture2D>("Overlays/MENU_levelselect");
			bossLevelMenu = Content.Load<Texture2D>("Overlays/MENU_bosslevel");
			levelIcon = Content.Load<Texture2D>("Overlays/MENU_levelicon");
            // Gallery asset names carry two-digit numbers, so i = 3 loads the asset numbered 03
            // into index 2.
            for (int i = 1; i <= 9; i++) instructions[i-1] = Content.Load<Texture2D>("Bonus/in" + i.ToString("00"));
            for (int i = 1; i <= 5; i++) comingSoon[i-1] = Content.Load<Texture2D>("Bonus/c" + i.ToString("00"));
            for (int i = 1; i <= 7; i++) timTelberioArt[i-1] = Content.Load<Texture2D>("Bonus/tk" + i.ToString("00"));
            for (int i = 1; i <= 14; i++) norneLioArt[i-1] = Content.Load<Texture2D>("Bonus/jh" + i.ToString("00"));
            for (int i = 1; i <= 24; i++) hughSolnemexScript[i - 1] = Content.Load<Texture2D>("Bonus/hb" + i.ToString("00"));
            for (int i = 1; i <= 6; i++) about8Bit[i-1] = Content.Load<Texture2D>("Bonus/8b" + i.ToString("00"));

            for (int i = 1; i <= 11; i++) { blurbPanel[i - 1] = Content.Load<Texture2D>("Overlays/BlurbPanel/Panel" + i.ToString("00")); }
            solidTexture = Content.Load<Texture2D>("Overlays/solid");
            vaporLogo = Content.Load<Texture2D>("Overlays/logo8bitweapon");
            cosmicLogo = Content.Load<Texture2D>("Overlays/cosmiclogo");
            cosmicLogoSmall = Content.Load<Texture2D>("Overlays/cosmiclogosmall");
            docLogo = Content.Load<Texture2D>("Overlays/MENU_main");
            docLogoHiRes = Content.Load<Texture2D>("Overlays/MENU_mainHiRes");
            docLogoSmall = Content.Load<Texture2D>("Overlays/Doc Logo Small");
            pauseScreen = Content.Load<Texture2D>("Overlays/MENU_main");
			for (int i = 1; i <= 3; i++) { introStory[i-1] = Content.Load<Texture2D>("Overlays/Story/Intro/" + i); }
            chaosArrowTexture = Content.Load<Texture2D>("Sprites/indicator");
            arrowLeftTexture = Content.Load<Texture2D>("Sprites/arrow_left_yellow");
            arrowRightTexture = Content.Load<Texture2D>("Sprites/arrow_right_yellow");
            nukeIcon = Content.Load<Texture2D>("Sprites/nuke");
            clockIcon = Content.Load<Texture2D>("Sprites/clock1");
            x2Icon = Content.Load<Texture2D>("Sprites/Multiplier");
            docIcon = Content.Load<Texture2D>("Sprites/menuicon");
            power1Icon = Content.Load<Texture2D>("Sprites/level_1_pickup");
            power2Icon = Content.Load<Texture2D>("Sprites/level_2_pickup");
            power3Icon = Content.Load<Texture2D>("Sprites/level_3_pickup");
            shieldIcon = Content.Load<Texture2D>("Sprites/shieldIcon");
            comboIcon = Content.Load<Texture2D>("Sprites/comboIcon");
            wordLevelPopUp = Content.Load<Texture2D>("Overlays/PopUp/Level");
            wordFinalLevelPopUp = Content.Load<Texture2D>("Overlays/PopUp/Final");
            wordNewZonePopUp = Content.Load<Texture2D>("Overlays/PopUp/Newzone");
            // diffPopup[0] holds asset 1, so difficulty d draws diffPopup[d − 1].
            for (int i = 0; i < 19; i++) diffPopup[i] = Content.Load<Texture2D>("Overlays/PopUp/" + (i + 1));
            menuMoveSound = Content.Load<SoundEffect>("Sounds/DOC_FX_menu_low");
            menuConfirmSound = Content.Load<SoundEffect>("Sounds/DOC_FX_menu_high");
            logoSound = Content.Load<SoundEffect>("Sounds/logo_sound");
            loseSound = Content.Load<SoundEffect>("Sounds/out_of_time");
            engine = new AudioEngine("Content/Sounds/XACT/doc_jan30_small.xgs");
            soundBank = new SoundBank(engine, "Content/Sounds/XACT/Sound Bank.xsb");
            waveBank = new WaveBank(engine, "Content/Sounds/XACT/Wave Bank.xwb");
            cueFunkData = soundBank.GetCue("FunkData");
            cueBoss = soundBank.GetCue("Boss");
            cuelvl1 = soundBank.GetCue("lvl1");  cuelvl2 = soundBank.GetCue("lvl2");  cuelvl3 = soundBank.GetCue("lvl3");  cuelvl4 = soundBank.GetCue("lvl5");  cuelvl5 = soundBank.GetCue("lvl4");  cuelvl6 = soundBank.GetCue("lvl6");  cuelvl7 = soundBank.GetCue("lvl7");  cuelvl8 = soundBank.GetCue("lvl8");
            arrowTexture = Content.Load<Texture2D>("Sprites/menuicon");
			// Starts off screen. RunMainMenu sets its real base position.
			arrow = new OptionArrow(new Vector2(-1000, -1000), arrowTexture);
            // LoadContent runs before setup reads the save in Update, so oldGamesPlayed is still
            // the constructor's 0 here and the seed is the constant alone.
            random = new System.Random(413256 + oldGamesPlayed);
            // Index 0 is filler. The names for levels 1 to 8 follow.
            mapname [0] = "MISSINGNO."; mapname [1] = "Craters"; mapname[2] = "Undersea"; mapname[3] = "Maze"; mapname[4] = "Valley"; mapname[5] = "Mine Shaft";  mapname[6] = "Moon Base"; mapname[7] = "Caverns"; mapname[8] = "Pipeworks";
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
            // The XACT engine is updated every frame so its cues keep advancing.
            engine.Update();
            // Test path: it builds map 2 on the first frame, through LoadNextLevel, and then only
            // updates that level.
            if (bugTesting) {
                 if (levelIsLoaded)
                     level.Update(gameTime);
                 else {
                     levelIsLoaded = true;
                     bossLevel = true;
                     LoadNextLevel(2, false, true, PlayerIndex.One);
                 }
            } else {
                 // Keeps the cooldown from running ever further below zero while no screen is
                 // counting it down.
                 if (optionDelay < TimeSpan.FromSeconds(0))
                     optionDelay = TimeSpan.FromSeconds(0);
                     // A controller that unplugs sends setup back to the wait-for-controller step
                     // below.
                     if (controllingPlayerSet & !GamePad.GetState(controllingPlayer).IsConnected)
                         controllingPlayerSet = false;
                     // Pausing and quitting a level are checked in every state once a controller
                     // is known.
                     if (controllingPlayerSet)
                         HandleLevelPauses();        
                    // Logos and story run until introstate reaches 4, and they freeze while the
                    // Guide overlay is open.
                    if (introstate < 4 & !Guide.IsVisible) { RunLogo(gameTime);  } else if (introstate == 4) {  
                         // In trial mode, setup never gets to the storage step. Once past step 0
                         // it switches to noSaveMode, and the next check turns that into step 100.
                         if (Guide.IsTrialMode & setupState >= 10) { //catching players with a broken xbox drive
                             noSaveMode = true; setupState = 50; optionDelay = TimeSpan.FromSeconds(0.3);
                         }
                         if (noSaveMode)
                             setupState = 100;
                         // Once a controller exists, setup moves on to the signed-in gamer check.
                         if (setupState == 0 & introstate >= 4) { if (controllingPlayerSet) setupState = 10; }
                         // With no controller, each frame looks for one and pauses any loaded
                         // level. When a level is loaded and a pad is found, the level and its
                         // player are handed that pad and setup returns straight to the menu
                         // state.
                         if (setupState == 0 || !controllingPlayerSet) {
                             SetController(PlayerIndex.One);
                             if (levelIsLoaded) level.PauseGame();
                             if (levelIsLoaded && controllingPlayerSet){
                                 level.RefreshControl(controllingPlayer);
                                 level.Player.RefreshControl(controllingPlayer);
                                 setupState = 100; 
                             }
                         return; }
                         else if (setupState == 10)
                         {
                             // setupState becomes 20 even when no gamer is signed in on that pad.
                             // In that case the sign-in UI is also opened, unless the Guide is
                             // already showing.
                             try {
                                 gamer = Gamer.SignedInGamers[controllingPlayer];
                                 setupState = 20;
                             } catch { setupState = 10; }
                             if (gamer == null && !Guide.IsVisible) {
                                 try { Guide.ShowSignIn(1, false); } catch { setupState = 10; }
                                 return;
                             }
                             // Losing the pad restarts setup from waiting for a controller.
                             if (!GamePad.GetState(controllingPlayer).IsConnected) { setupState = 0; controllingPlayerSet = false; }
                             return;
                         } else if (setupState == 20){
                             // Starts the asynchronous storage picker for the controlling pad. A
                             // failure while the Guide is not showing switches to noSaveMode.
                             if (!noSaveMode & !Guide.IsTrialMode){
                                 try{ result = StorageDevice.BeginShowSelector(controllingPlayer, null, null);
                                 setupState = 30;  catchString = "Result hit!";
                                 } catch { catchString = "Result not hit, caught...";  setupState = 0; if (!Guide.IsVisible){ noSaveMode = true; } }
                             }
                             if (noSaveMode){
                                 setupState = 100;
                             }
                             if (!GamePad.GetState(controllingPlayer).IsConnected) { setupState = 0; controllingPlayerSet = false; }
                             return;
                         } else if (setupState == 30){
                             // Waits frame by frame for the picker. When it finishes with a
                             // connected device, the save is loaded, written back at once, and the
                             // unlock totals are rebuilt before the menu opens.
                             if (result.IsCompleted)
                             {
                                 try { if (result == null){ setupState = 0; return;} } catch { setupState = 0; catchString = "Completed results, couldn't check if null";  return; }
                                 try
                                 {
                                     device = StorageDevice.EndShowSelector(result);
                                     // Loading comes before saving so the write carries the file's
                                     // own data plus the incremented game count, not the empty
                                     // tables. Any failure here disables saving.
                                     if (!noSaveMode && device != null && device.IsConnected ) { DoLoadGame(device); DoSaveGame(device); UpdateTotalDiff(); setupState = 100; }
                                 } catch { setupState = 0; catchString = "Error with saving/loading"; noSaveMode = true; }
                             }
                         }
                         // The main menu runs only once setup has finished or been bypassed.
                         if (setupState >= 100){ catchString = "Everything shiny"; RunMainMenu(gameTime); }
                     } else if (introstate == 5) { RunLevelSelect(gameTime); } else if (introstate == 6) { RunBossLevelSelect(gameTime); } else if (introstate == 7) {RunGallery(gameTime);}
                    // Any introstate from 10 up to below 50 counts as playing.
                    if (introstate >= 10 && introstate < 50)
                          playingGame = true;
                    else
                        playingGame = false;
                    // The level is built on the first playing frame and updated on every later
                    // one.
                    if (playingGame) {
                        if (levelIsLoaded)
                            level.Update(gameTime);
                        else
                            LoadNextLevel(levelToLoad, turboMode, isMuted, controllingPlayer);
                    }
                    // The result handlers run every frame while their flag is set, until they
                    // return to the menu and clear it.
                    if (lostTheGame) {
                        if (!bossLevel)
                            RunLose();
                        else
                            RunBossLose();
                    }
                    if (wonTheGame) {
                        if (!bossLevel)
                            RunWin();
                        else
                            RunBossWin();
                    }
                    base.Update(gameTime);
                }
            }
		
        /// <summary>
        /// Pause, killing and confirming levels.
        /// </summary>
		private void HandleLevelPauses() {
			// Opening the Guide pauses the level. While it is paused, Back or Q kills it and marks
			// killedLevel, and the half-second cooldown delays the next screen's input.
			KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(controllingPlayer);
			if (Guide.IsVisible & levelIsLoaded)
				level.PauseGame();
			if (levelIsLoaded && level.IsPaused && (gamePadState.Buttons.Back == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Q))) {
                level.KillLevel();
                killedLevel = true;
                optionDelay = TimeSpan.FromSeconds(0.5);
			}
		}

		/// <summary>
		/// Loads the selected level
		/// </summary>
		private void LoadNextLevel(int mapIndex, bool turboMode, bool isMuted, PlayerIndex controllingPlayer) {
			string levelName;
			bool fin = false;
            bool bs = false;
            // Trial mode always plays map 2.
            if (Guide.IsTrialMode && !bugTesting) mapIndex = 2;
			// Turbo levels are separate files with a "t" suffix. Map 3 in turbo reads
			// Content/Levels/3t.txt.
			if (turboMode) {
				levelName = string.Format("Content/Levels/{0}t.txt", mapIndex);
			} else {
				levelName = string.Format("Content/Levels/{0}.txt", mapIndex);
			}
			// Map 9 is the boss stage, reached only through the boss screen.
			if (mapIndex == 9)
				bossLevel = true;
			else
                bossLevel = false;
            // The previous level is disposed before the next one is created.
            if (level != null) level.Dispose();
            // The boss timer is this mode's summed best times plus one minute, and it is passed to
            // every level.
            int bTime = GetBossTime();
            level = new Level(Services, levelName, bossLevel, fin, bs, mapIndex, oldGamesPlayed, controllingPlayer, nukebutton, shieldbutton, firebutton, jumpbutton, bTime);
            // Map 4 in turbo gives 3 + 8 = 11. Only non-boss result paths write through this
            // index.
            bestDiffTimeIndex = mapIndex - 1; if (turboMode) bestDiffTimeIndex += 8;
			if (turboMode) level.SetTurbo();
			if (isMuted) level.SetMute(); else level.UnMute();
			levelIsLoaded = true;
		}

		/// <summary>
		/// Pauses every cue, then resumes the chosen one from where it stopped, or starts it if it
		/// has never played. 0 is the menu song, 1 to 8 are level songs, and 9, or bossMusic, is
		/// the boss song. Any other number, such as the −1 the options page passes, leaves
		/// everything silent. With noMusic set, nothing restarts.
		/// </summary>
		private void ChangeSong(int songNum, bool bossMusic) {
            if (bossMusic) songNum = 9;
			if (cueFunkData.IsPlaying) cueFunkData.Pause();
			if (cuelvl1.IsPlaying) cuelvl1.Pause();
			if (cuelvl2.IsPlaying) cuelvl2.Pause();
			if (cuelvl3.IsPlaying) cuelvl3.Pause();
			if (cuelvl4.IsPlaying) cuelvl4.Pause();
			if (cuelvl5.IsPlaying) cuelvl5.Pause();
			if (cuelvl6.IsPlaying) cuelvl6.Pause();
			if (cuelvl7.IsPlaying) cuelvl7.Pause();
			if (cuelvl8.IsPlaying) cuelvl8.Pause();
			if (cueBoss.IsPlaying) cueBoss.Pause();
			
			if (!noMusic) {
				if (songNum == 0) { if (cueFunkData.IsPlaying || cueFunkData.IsPaused) cueFunkData.Resume(); else   { cueFunkData.Play(); }
				} else if (songNum == 1) {  if (cuelvl1.IsPlaying || cuelvl1.IsPaused) cuelvl1.Resume();  else{cuelvl1.Play(); }
				} else if (songNum == 2) { if (cuelvl2.IsPlaying || cuelvl2.IsPaused) cuelvl2.Resume();  else { cuelvl2.Play(); }
				} else if (songNum == 3) { if (cuelvl3.IsPlaying || cuelvl3.IsPaused) cuelvl3.Resume(); else { cuelvl3.Play(); }
				} else if (songNum == 4) { if (cuelvl4.IsPlaying || cuelvl4.IsPaused) cuelvl4.Resume(); else { cuelvl4.Play(); }
				} else if (songNum == 5) { if (cuelvl5.IsPlaying || cuelvl5.IsPaused) cuelvl5.Resume(); else { cuelvl5.Play(); }
				} else if (songNum == 6) { if (cuelvl6.IsPlaying || cuelvl6.IsPaused) cuelvl6.Resume(); else { cuelvl6.Play(); }
				} else if (songNum == 7) { if (cuelvl7.IsPlaying || cuelvl7.IsPaused) cuelvl7.Resume(); else { cuelvl7.Play(); }
				} else if (songNum == 8) { if (cuelvl8.IsPlaying || cuelvl8.IsPaused) cuelvl8.Resume(); else { cuelvl8.Play(); }
				} else if (songNum == 9) {
					if (cueBoss.IsPlaying || cueBoss.IsPaused)
						cueBoss.Resume();
					else
						cueBoss.Play();
				}
			}

		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			graphics.GraphicsDevice.Clear(Color.Black);
			if (levelIsLoaded) {
                // While a level's intro time runs, its blurb panel replaces the level and HUD.
                // When the player's SixteenBitEvent is 1, the panel shows only while IntroTextTime
                // is below 5.7.
                if (level.Player.SixteenBitEvent != 1 && level.IntroTextTime > 0) { DrawIntroText(gameTime, spriteBatch); } else  if (level.Player.SixteenBitEvent == 1 && level.IntroTextTime < 5.7f && level.IntroTextTime > 0) {DrawIntroText(gameTime, spriteBatch);} else {
                    level.Draw(gameTime, spriteBatch);  DrawHudMain(gameTime); }
            } else { DrawHudMain(gameTime); }
            // The notice counts down in real seconds because Draw subtracts the elapsed time
            // itself.
            if (catchTimer > 0){
                catchTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                spriteBatch.Begin();
                spriteBatch.DrawString(doubleFont, catchString, new Vector2(300, 300), Color.Red);
                spriteBatch.End();
            }
			base.Draw(gameTime);
		}

        /// <summary>
        /// The boss uses panel 8 and other levels use panel levelToLoad − 1, so level 5 draws
        /// blurbPanel[4].
        /// </summary>
        private void DrawIntroText(GameTime gameTime, SpriteBatch spriteBatch){
            spriteBatch.Begin();
            if (!bossLevel)
                spriteBatch.Draw(blurbPanel[(levelToLoad) - 1], new Vector2(0, 0), Color.White);
            if (bossLevel)
                spriteBatch.Draw(blurbPanel[8], new Vector2(0, 0), Color.White);
            spriteBatch.End();
        }
		/// <summary>
		/// Draws inside DrawHudMain's Begin/End pair, so it must not call Begin itself.
		/// </summary>
		private void DrawHudTop() {
            Vector2 baseHudPosition = new Vector2(0, 20);
            int zoom = 20;
            // Hidden once time runs out, and on the boss stage above difficulty 6.
            if (level.TimeRemaining <= TimeSpan.FromSeconds(0) || (bossLevel && level.Difficulty > 6))
                return;
			Color overLay = new Color(0, 0, 0) * .35f;
            spriteBatch.Draw(solidTexture, new Rectangle(0, 0, BackBufferWidth, 100 + zoom), overLay);
            spriteBatch.DrawString(hudFont, level.Score.ToString(), new Vector2(100, 20) + baseHudPosition, Color.White);

            // Shield bar: while blasting and not hit, it is light blue at 30 px per unit of
            // ShieldPowerTime. Otherwise it is a red cooldown bar at 20 px per unit, or a full 210
            // px blue bar when ready. The shield icon drops to quarter opacity whenever it is not
            // blasting.
            Color blastColor = Color.White; if (level.Player.HitTimer <= 0 && level.Player.IsBlasting){ spriteBatch.Draw(solidTexture, new Rectangle(100, 90 + zoom, (int)Math.Floor(30.0f * level.Player.ShieldPowerTime), 8), Color.CornflowerBlue);
            } else { blastColor = new Color(1f, 1f, 1f) * 0.25f; if (level.Player.ShieldCoolDown > 0)  spriteBatch.Draw(solidTexture, new Rectangle(100, 90 + zoom, (int)Math.Floor(20.0f * level.Player.ShieldCoolDown), 8), Color.Red); 
            else {spriteBatch.Draw(solidTexture, new Rectangle(100, 90 + zoom, 210, 8), Color.Blue);} }
            spriteBatch.Draw(shieldIcon, new Vector2(80, 75) + baseHudPosition, blastColor);
			Color tempColorBack, tempColorText;
			if (level.NukeToPowerTime > 0) {
				tempColorBack = Color.Red; tempColorText = Color.Yellow;
				// The colours swap every 0.2 s, because floor(5 × time) changes parity that often.
				if (Math.Floor(5 * (level.NukeToPowerTime)) % 2 == 0) { tempColorBack = Color.Yellow; tempColorText = Color.Red; }
                spriteBatch.DrawString(hudFont, "RELEASE TO FIRE", new Vector2(200, 25) + baseHudPosition, tempColorBack);
                spriteBatch.DrawString(hudFont, "HOLD FOR POWER-UP", new Vector2(180, 55) + baseHudPosition, tempColorText);
			} else {
                if (level.HasKaboom) spriteBatch.DrawString(hudFont, "NUKE ARMED", new Vector2(250, 40) + baseHudPosition, Color.Red, 0, new Vector2(0, 0), 1.25f, SpriteEffects.None, 0);
			}
            // clockClicks counts the white icons; the rest turn yellow, one for each gem past the
            // last multiple of five. With 7 gems, (5 − 7) % 5 is −2 in C#, plus 5 gives 3, so
            // icons 3 and 4 are yellow. At 0 or 5 gems the result is 5 and none are.
            int clockClicks = ((5 - level.GemsCollected) % 5); if (clockClicks <= 0) { clockClicks += 5; }
            // Icon i sits at x = 700 − 50i, so the yellow ones fill in from the left end.
            for (int i = 0; i < 5; i++) { tempColorBack = Color.White; if (clockClicks <= i) { tempColorBack = Color.Yellow; } spriteBatch.Draw(clockIcon, new Vector2(700 - i * 50, 0) + baseHudPosition, tempColorBack); }
			string TimeString; Color fontColor;
            // Minutes, seconds and milliseconds: 1 min 5.25 s reads "01:05.250".
            TimeString = level.TimeRemaining.Minutes.ToString("00") + ":" + level.TimeRemaining.Seconds.ToString("00") + "." + level.TimeRemaining.Milliseconds.ToString("000");
			// Above 30 s the timer is always yellow. Below that it is red on odd whole seconds and
			// yellow on even ones, so it blinks once a second.
			if (level.TimeRemaining > WarningTime || (int)level.TimeRemaining.TotalSeconds % 2 == 0)
				fontColor = Color.Yellow;
			else
				fontColor = Color.Red;
            spriteBatch.DrawString(hudFont, TimeString, new Vector2(550, 60) + baseHudPosition, fontColor, 0, new Vector2(0, 0), 1.25f, SpriteEffects.None, 0);
			//inset
			Color insetColor = new Color(0, .3f, 0) * .25f; spriteBatch.Draw(solidTexture, new Rectangle(780, 0, 500, 100 + zoom), insetColor);
            // Radar: each gem becomes a 10 px yellow dot at x = 980 + dx / 15 and y = 50 + dy / 24
            // + 20, measured from the player. It is pinned to the inset's edges beyond ±3000
            // horizontally or ±1200 vertically. A gem 1500 to the right and 600 below lands at
            // (1080, 95).
            foreach (Gem gem in level.Gems) { int x = 0; int y = 0;
                if (gem.Position.X - level.Player.Position.X > 3000) x = 1180;
                else if (gem.Position.X - level.Player.Position.X < -3000) x = 780;
                else x = 980 + (int)(gem.Position.X - level.Player.Position.X) / 15;
                if (gem.Position.Y - level.Player.Position.Y > 1200) y = 100 + zoom;
                else if (gem.Position.Y - level.Player.Position.Y < -1200) y = 0 + zoom;
                else y = 50 + (int)(gem.Position.Y - level.Player.Position.Y) / 24 + zoom;
                spriteBatch.Draw(solidTexture, new Rectangle(x, y, 10, 10), Color.Yellow); }   
            // Power and score upgrades use the same mapping, drawn in red.
            foreach (Upgrade_Power upgrade in level.Upgrades) {
                int x = 0; int y = 0;
                if (upgrade.Position.X - level.Player.Position.X > 3000) x = 1180;
                else if (upgrade.Position.X - level.Player.Position.X < -3000) x = 780;
                else x = 980 + (int)(upgrade.Position.X - level.Player.Position.X) / 15;
                if (upgrade.Position.Y - level.Player.Position.Y > 1200) y = 100;
                else if (upgrade.Position.Y - level.Player.Position.Y < -1200) y = 0;
                else y = 50 + (int)(upgrade.Position.Y - level.Player.Position.Y) / 24;
                spriteBatch.Draw(solidTexture, new Rectangle(x, y + zoom, 10, 10), Color.Red);
            }
            foreach (UpgradeScore upgrade in level.UpgradesScore) {
                int x = 0; int y = 0;
                if (upgrade.Position.X - level.Player.Position.X > 3000) x = 1180;
                else if (upgrade.Position.X - level.Player.Position.X < -3000) x = 780;
                else x = 980 + (int)(upgrade.Position.X - level.Player.Position.X) / 15;
                if (upgrade.Position.Y - level.Player.Position.Y > 1200) y = 100;
                else if (upgrade.Position.Y - level.Player.Position.Y < -1200) y = 0;
                else y = 50 + (int)(upgrade.Position.Y - level.Player.Position.Y) / 24;
                spriteBatch.Draw(solidTexture, new Rectangle(x, y + zoom, 10,10), Color.Red); }
			//self indicator
            spriteBatch.Draw(docIcon, new Vector2(950, 20), Color.White);
            // Shows a question mark at the player's position for the one second of intro time
            // between 6.5 and 5.5.
            if (level.IntroTextTime < 6.5f && level.IntroTextTime > 5.5f){
                spriteBatch.DrawString(hudFont, "?", level.Player.Position - new Vector2(0, 40), Color.White);
            }
            foreach (PickupKaboom power in level.UpgradesNuke) {
                int x = 0; int y = 0;
                if (power.Position.X - level.Player.Position.X > 3000) x = 1180;
                else if (power.Position.X - level.Player.Position.X < -3000) x = 780;
                else x = 980 + (int)(power.Position.X - level.Player.Position.X) / 15;
                if (power.Position.Y - level.Player.Position.Y > 1200) y = 100;
                else if (power.Position.Y - level.Player.Position.Y < -1200) y = 0;
                else y = 50 + (int)(power.Position.Y - level.Player.Position.Y) / 24;
                spriteBatch.Draw(solidTexture, new Rectangle(x, y, 10, 10), Color.Red); }
		}

		private void DrawHudMain(GameTime gameTime) {
			// Opens the single sprite batch for the HUD and overlays. DrawHudTop, GetInitials and
			// DrawOverlayText draw into it before the End at the bottom.
			spriteBatch.Begin();
            Rectangle titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 hudLocation = new Vector2(titleSafeArea.X, titleSafeArea.Y);
            Vector2 center = new Vector2(titleSafeArea.X + titleSafeArea.Width / 2.0f, titleSafeArea.Y + titleSafeArea.Height / 2.0f);
			// Picks the full-screen overlay for this frame. During play it stays null until the
			// time-up branch sets the win or lose image.
			Texture2D status = null;
			if (levelIsLoaded) {
				DrawHudTop();
				// The pause screen appears only after the intro text is over.
				if (level.IsPaused & level.IntroTextTime <= 0) {
					spriteBatch.Draw(pauseScreen, new Vector2(0, 0), Color.White); spriteBatch.DrawString(doubleFont, "PAUSE", hudLocation + new Vector2(300, 300), Color.White, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(doubleFont, "Press Back to exit to level select.\nPress Start to Continue.", hudLocation + new Vector2(200, 500), Color.White); 
                }
				// A rise in difficulty restarts a two-second fade. Alpha is the time remaining
				// divided by 2, so after 0.5 s it is 0.75.
				if (lastDiff < level.Difficulty) {
					diffAlpha = 1.0f; diffTime = TimeSpan.FromSeconds(2);
				}
				if (diffAlpha > 0) {
					diffTime -= gameTime.ElapsedGameTime;
					diffAlpha = (float)diffTime.TotalSeconds / 2.0f;
				} else
					diffAlpha = 0;
				Color fadeColorW = new Color(1.0f, 1.0f, 1.0f) * diffAlpha;
				// Number pop-ups appear for difficulties 1 to 6 everywhere, up to 14 outside the
				// boss stage, and up to 19 in turbo outside it. The largest still fits the 19
				// images.
				if (level.Difficulty >= 1 && (level.Difficulty < 7 || (level.Difficulty < 15 && !bossLevel) || (level.Difficulty < 20 && !bossLevel && turboMode))) {
					spriteBatch.Draw(wordLevelPopUp, hudLocation + new Vector2(100, 200), fadeColorW);
					float diffWidth = diffPopup[level.Difficulty - 1].Width / 2;
					spriteBatch.Draw(diffPopup[level.Difficulty - 1], hudLocation + new Vector2(585 + diffWidth, 200), fadeColorW);
				}
				lastDiff = level.Difficulty;
				// At every fifth difficulty, 15 in normal mode or 20 in either mode shows the
				// final-level pop-up. Other multiples show the new-zone pop-up, but not on the
				// boss stage.
				if (lastDiff % 5 == 0 && lastDiff != 0) {
					if ((level.Difficulty == 15 && !turboMode) || level.Difficulty == 20) {
						spriteBatch.Draw(wordFinalLevelPopUp, hudLocation + new Vector2(100, 250), fadeColorW);
					} else if (!bossLevel) {
						spriteBatch.Draw(wordNewZonePopUp, hudLocation + new Vector2(140, 400), fadeColorW);
					}
				}
                // Gem targets that end a level as a win: 75 in normal, 100 in turbo. Reaching
                // either target at any time counts, except on the boss stage, which keeps no
                // best time or difficulty record.
                int normalGemsNeeded = 75; int turboGemsNeeded = 100;
                // Time-up decides the result once per level. It is a win with 75 or more gems
                // outside turbo, 100 or more in any mode, or a beaten boss; anything else loses.
                // On every frame after that the overlay follows the flag.
                if (level.TimeRemaining == TimeSpan.FromSeconds(0) && introstate == 10) {
                    level.SetMute();
                    if (justLostOrWon) {
                        playingGame = false;
                        if ((level.GemsCollected >= normalGemsNeeded && !turboMode) || (level.GemsCollected >= turboGemsNeeded) || (bossLevel && level.DoneBossBeat))
                            wonTheGame = true;
                        else
                            lostTheGame = true;
                        justLostOrWon = false;
                    }
                    if (wonTheGame)
                        status = winOverlay;
                    else
                        status = loseOverlay;
                } else if (!bossLevel && ((level.GemsCollected >= normalGemsNeeded && !level.TurboMode) || (level.GemsCollected >= turboGemsNeeded))){
                    justLostOrWon = true;
                    wonTheGame = true;
                    TimeSpan newTime = level.TimeRemaining;
                    newBestTime(newTime);
                    newBestDiff(level.Difficulty);
                    UpdateStorage();
                    level.SetTimeRemaining(0);
                    // The time-up sound plays once per level, unless sound is off.
                    if (!loseSoundPlayed && !isMuted) {
                        loseSound.Play(); loseSoundPlayed = true;}
                    level.SetMute();
                }
            }

            if (introstate == 0 || introstate == 1)
                status = cosmicLogo;
            else if (introstate == 2 || introstate == 3)
                status = vaporLogo;
            else if (introstate > 3 && introstate < 4)
            {
                // storySlide is 1 to 3 here, matching introStory[0] to introStory[2].
                status = introStory[storySlide - 1];
            }
            else if (introstate == 4)
            {
                switch (menu){
                    case 0:  status = introOverlay;  doneWithBoss = true;  break;
                    case 1:  status = introOverlay;  break;
                    case 2:  status = optionsOverlay;  break;
                    case 3:  status = instructions[1];  break;
                    case 4:  status = creditsOverlay;  break;
                    default:  status = null;  break;
                }
            }
            else if (introstate == 5) status = levelSelectMenu;
            else if (introstate == 6) status = bossLevelMenu;
            else if (introstate == 7){
                switch (galleryState){
                    case 1:  status = instructions[instructionState - 1]; break;
                    case 2:  status = about8Bit[instructionState - 1]; break;
                    case 3:  status = norneLioArt[instructionState - 1]; break;
                    case 4:  status = timTelberioArt[instructionState - 1]; break;
                    case 5:  status = hughSolnemexScript[instructionState - 1]; break;
                    case 6:  status = comingSoon[instructionState - 1]; break;
                    default: status = instructions[instructionState - 1]; break;
                }
            }
			if (status != null) {
                Vector2 statusOrigin; Color statusColor;
                // The first logo is centred: shifted left by half its width and up by 150 px, and
                // faded by cosmicAlphaValue / 255.
                if (introstate < 2) {
					statusOrigin = new Vector2(status.Width, 300);
					statusColor = (new Color(1f, 1f, 1f));
                    statusColor *= (cosmicAlphaValue / 255f);
					spriteBatch.Draw(status, center - statusOrigin / 2, statusColor);
                }else if (introstate <= 3) {
                    Color fullBright = Color.White * (vaporAlphaValue / 255f);
                    spriteBatch.Draw(status, new Vector2(0, 0), fullBright);
                } else if (introstate < 4){ spriteBatch.Draw(status, new Vector2(0, 0), Color.White); }
                else {
                    spriteBatch.Draw(introBackground, new Vector2(0, 0), Color.White);
                    if (introstate == 4 && status != winOverlay && status != loseOverlay && status != creditsOverlay)
                    {
                      // The high-resolution header replaces the standard one only in the full
                      // version, after the save has been read and a normal-mode boss win, a best
                      // level of 7, is on record. Both are centred using the standard logo's
                      // width.
                      if (Guide.IsTrialMode || (saveDataLoaded && bestBossLvlNormal < 7))
                          spriteBatch.Draw(docLogo, new Vector2(center.X - docLogo.Width / 2, 20), Color.White);
                      else if (!Guide.IsTrialMode && saveDataLoaded && bestBossLvlNormal >= 7)
                          spriteBatch.Draw(docLogoHiRes, new Vector2(center.X - docLogo.Width / 2, 20), Color.White);
                      else
                          spriteBatch.Draw(docLogo, new Vector2(center.X - docLogo.Width / 2, 20), Color.White);
                    } else if (status == winOverlay || status == loseOverlay) {
                      Texture2D bg;
                      // i is the first slot of this level and mode's score block, so level 2 turbo
                      // gives 5 + 20 = 25. savedScores[i + 2] is third place, the score needed to
                      // enter initials.
                      int i = 0; if (turboMode) i = 5; i += (10 * levelToLoad) - 10;
                      bg = loseOverlay;
                      if (status == winOverlay){ if (!bossLevel && level.Score >= savedScores[i + 2]) bg = winOverlay; else bg = winOverlayNoinit; }
                      if (status == loseOverlay){ if (!bossLevel && level.Score >= savedScores[i + 2]) bg = loseOverlay; else bg = loseOverlayNoinit; }
                      // After a quit, no result overlay is drawn.
                      if (!killedLevel) spriteBatch.Draw(bg, new Vector2(0,0), Color.White);
                        // A full-version, non-boss score that reaches third place asks for
                        // initials. Otherwise initialsEntered is set at once, so RunWin or RunLose
                        // return to the menu on the next update.
                        if (!killedLevel && !bossLevel && level.Score >= savedScores[i + 2] && !Guide.IsTrialMode){
                            GetInitials(hudLocation, gameTime);
                        } else {
                            initialsEntered = true;
                            ChangeSong(0, false);
                            status = introOverlay;
                            menu = 0;
                       }
                    } else if (introstate != 7 && status != creditsOverlay){
                        spriteBatch.Draw(docLogo, new Vector2(center.X - docLogo.Width / 2, 20), Color.White); 
                    }
				}
				// Menu text and screen-specific pictures go on top of the overlay.
				DrawOverlayText(status);
			}
			spriteBatch.End();
		}

		private void DrawOverlayText(Texture2D status) {
            Color textColor = Color.White;
            Rectangle titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 hudLocation = new Vector2(titleSafeArea.X, titleSafeArea.Y);
            if (status == introOverlay) {
                // The galleries page has six rows, matching arrow spots 0 to 5: five galleries,
                // then return.
                if (menu == 1){
                    spriteBatch.DrawString(hudFont, "About 8-Bit Weapon", baseTextVector, textColor);
                    spriteBatch.DrawString(hudFont, "Art by Dana Whitfield", baseTextVector + new Vector2(0, 45), textColor); 
                    spriteBatch.DrawString(hudFont, "Art by Lee Carver", baseTextVector + new Vector2(0, 90), textColor);
                    spriteBatch.DrawString(hudFont, "Script by Robin Ashby", baseTextVector + new Vector2(0, 135), textColor);
                    spriteBatch.DrawString(hudFont, "Coming Soon", baseTextVector + new Vector2(0, 180), textColor);
                    spriteBatch.DrawString(hudFont, "Return to Main Menu", baseTextVector + new Vector2(0, 225), textColor);
                } else if (controllingPlayerSet & doneWithBoss) {
                       if (noSaveMode) startNormalText = "Start Normal Game (Save Disabled)";
                       else startNormalText = "Start Normal Game";
                       spriteBatch.DrawString(hudFont, startNormalText, baseTextVector, textColor);
                       spriteBatch.DrawString(hudFont, "Start Turbo Game", baseTextVector + new Vector2(0, 45), textColor);
                       spriteBatch.DrawString(hudFont, "Instructions", baseTextVector + new Vector2(0, 90), textColor);
                       spriteBatch.DrawString(hudFont, "Options", baseTextVector + new Vector2(0, 135), textColor);
                       if (Guide.IsTrialMode)
                           spriteBatch.DrawString(hudFont, "Galleries (Full Version Only)", baseTextVector + new Vector2(0,180), textColor); else
                       spriteBatch.DrawString(hudFont, "Galleries", baseTextVector + new Vector2(0, 180), textColor); 
                       spriteBatch.DrawString(hudFont, "Exit ", baseTextVector + new Vector2(0, 225), textColor);
                } else if (doneWithBoss) {
                    spriteBatch.DrawString(hudFont, "Press Start", baseTextVector + new Vector2(0, 80), textColor);
                    SetController(controllingPlayer);
				}
            } else if (status == optionsOverlay) {
				// Options rows, matching arrow spots 0 to 3: sound, music, credits, return.
				spriteBatch.DrawString(hudFont, "SOUND:", baseTextVector, textColor);
				if (isMuted)
					spriteBatch.DrawString(hudFont, "Off", baseTextVector + new Vector2(220, 0), textColor);
				else
					spriteBatch.DrawString(hudFont, "On", baseTextVector + new Vector2(220, 0), textColor);
				spriteBatch.DrawString(hudFont, "MUSIC:", baseTextVector + new Vector2(0, 45), textColor);
				if (noMusic)
					spriteBatch.DrawString(hudFont, "Off", baseTextVector + new Vector2(220, 45), textColor);
				else
					spriteBatch.DrawString(hudFont, "On", baseTextVector + new Vector2(220, 45), textColor);
				spriteBatch.DrawString(hudFont, "Credits", baseTextVector + new Vector2(0, 90), textColor);
				spriteBatch.DrawString(hudFont, "Return to Main Menu", baseTextVector + new Vector2(0, 135), textColor);
            } else if (status == levelSelectMenu){
                spriteBatch.Draw(status, new Vector2(0, 0), Color.White);
                // A grid of 4 columns by 2 rows, 252 px apart across and 216 px down, starting at
                // (161, 174). Level 6 sits at (413, 390).
                float tempXF = ((levelToLoad - 1) % 4) * 252 + 161;
                float tempYF = ((levelToLoad - 1) / 4) * 216 + 174;
                for (int i = 1; i <= 8; i++){
                    float tempXX = ((i - 1) % 4) * 252 + 161;
                    float tempYY = ((i - 1) / 4) * 216 + 174;
                    if (levelToLoad == i)
                        spriteBatch.Draw(levelPanel[i], new Vector2(tempXX, tempYY), Color.White);
                    else
                        spriteBatch.Draw(greyPanel[i], new Vector2(tempXX, tempYY), Color.White);
                    // Trial mode marks every level except 2 as locked. Levels whose threshold is
                    // above totalDiffs get a half-transparent lock.
                    if (Guide.IsTrialMode) { if (i != 2) spriteBatch.Draw(lockedPanel, new Vector2(tempXX + 20, tempYY + 50), Color.White); }
                    if (totalDiffs < diffNeeded[i - 1]) { Color blink = new Color(1f, 1f, 1f) * 0.5f;  spriteBatch.Draw(lockedPanel, new Vector2(tempXX + 20, tempYY + 50), blink); }
                }
                // The arrow shows that moving right off the grid now leads to the boss screen.
                if (totalDiffs >= diffNeeded[8]) { spriteBatch.Draw(arrowRightTexture, new Vector2(1020, 300), Color.White); }
				// The cursor and the level name show only for levels 1 to 8, since mapname is
				// indexed by level number.
				if (introstate == 5 && levelToLoad <= 8) {
					spriteBatch.Draw(levelIcon, new Vector2(tempXF, tempYF), Color.White);
                    spriteBatch.DrawString(doubleFont, mapname[levelToLoad], new Vector2(880, 640), textColor);
                }
			} else if (status == bossLevelMenu) {
				spriteBatch.Draw(status, new Vector2(0, 0), Color.White);
			} else if (status == creditsOverlay) {
                    spriteBatch.Draw(creditsOverlay, new Vector2(3, 0), Color.White);
			}
            if (introstate == 7){
                spriteBatch.Draw(status, new Vector2(12.5f, 0), Color.White);
            }
            if (introstate == 4 && (menu == 0 || menu == 1 || menu == 2)) arrow.Draw(spriteBatch);
            if (introstate == 5) {
                spriteBatch.DrawString(hudFont, "Name", new Vector2(144, 540), textColor);
                spriteBatch.DrawString(hudFont, "Rank", new Vector2(255, 540), textColor);
                spriteBatch.DrawString(hudFont, "Score", new Vector2(370, 540), textColor);
                spriteBatch.DrawString(hudFont, "Level", new Vector2(520, 540), textColor);
                // Lists the top three of this level and mode. The first slot is (level − 1) × 10,
                // plus 5 in turbo, and i % 5 is then 0 to 2 either way, giving rows at y 590, 620
                // and 650.
                int newMax = 0;
                if (turboMode) newMax = 5;
                newMax += (levelToLoad - 1) * 10;
                for (int i = newMax; i < newMax + 3; i++){
                    string newName = savedNames[i]; string newScore = savedScores[i].ToString(); string newDiff = savedDiffs[i].ToString(); string newRank;
                    // Rank from score: above 1,000,000 is S, above 400,000 A, from 200,000 B, from
                    // 100,000 C, any positive score D, and otherwise F. A score of 250,000 shows
                    // B.
                    if (savedScores[i] > 1000000) newRank = "S"; else if (savedScores[i] > 400000) newRank = "A"; else if (savedScores[i] >= 200000) newRank = "B"; else if (savedScores[i] >= 100000) newRank = "C"; else if (savedScores[i] > 0) newRank = "D"; else newRank = "F";
                    // A stored difficulty of 21, or 16 in normal mode, reads as Complete.
                    if (savedDiffs[i] == 21 || (savedDiffs[i] == 16 && !turboMode)) newDiff = "Complete";
                    spriteBatch.DrawString(hudFont, newName, new Vector2(144, 590 + 30 * (i%5)), textColor);
                    spriteBatch.DrawString(hudFont, newRank, new Vector2(255, 590 + 30 * (i%5)), textColor);
                    spriteBatch.DrawString(hudFont, newScore, new Vector2(370, 590 + 30 * (i%5)), textColor);
                    spriteBatch.DrawString(hudFont, newDiff, new Vector2(520, 590 + 30 * (i%5)), textColor);
                } bool bestTimeShown = false;
                // The best time appears only once the level has been completed in this mode.
                // bestTimeShown then suppresses the "levels needed" line that would share its
                // position.
                if (((savedDiffs[newMax] > 20 || (savedDiffs[newMax] > 15 && !turboMode)))) {
                    // Times are stored in milliseconds: 83456 splits into 1 min, 23 s and 456 ms
                    // and shows as 1:23.456.
                    int newMax2 = levelToLoad - 1; if (turboMode) newMax2 += 8;
                    int tMinutes = savedBestTimes[newMax2] / 60000;
                    int tSeconds = (savedBestTimes[newMax2] / 1000) % 60;
                    int tMilliSeconds = savedBestTimes[newMax2] % 1000;
                    string TimeString = "Best Time: " + tMinutes.ToString("0") + ":" + tSeconds.ToString("00") + "." + tMilliSeconds.ToString("000");
                    spriteBatch.DrawString(hudFont, TimeString, new Vector2(840, 560), Color.White);  bestTimeShown = true;
                }

                int tempIndex1 = levelToLoad - 1;
                // These assignments feed the next RunLevelSelect update, which unlocks levels
                // using totalDiffs and diffNeeded.
                if (turboMode) { totalDiffs = totalDiffs_Turbo; diffNeeded = diffNeededTurbo; }
                else { totalDiffs = totalDiffs_Normal; diffNeeded = diffNeededNormal; }
                // Normal level 4 needs 32. With a total of 25, it reads "7 more levels needed."
                if (diffNeeded[tempIndex1] > totalDiffs && !bestTimeShown){
                    int diffMore = diffNeeded[tempIndex1] - totalDiffs;
                    string moreString = diffMore + " more levels needed.";
                    spriteBatch.DrawString(hudFont, moreString, new Vector2(840, 560), Color.White); 
                }
            }
            if (introstate == 6) {
                // Boss timer: this mode's summed best times plus 60 s, shown as mm:ss:fff.
                int tempTime = GetBossTime();
                int tMinutes = tempTime / 60000;
                int tSeconds = (tempTime / 1000) % 60;
                int tMilliSeconds = tempTime % 1000;
                string TimeString = tMinutes.ToString("00") + ":" + tSeconds.ToString("00") + ":" + tMilliSeconds.ToString("000");
                spriteBatch.DrawString(doubleFont, TimeString, new Vector2(790, 220), Color.White);
                if (turboMode) spriteBatch.DrawString(doubleFont, "Best Level: " + bestBossLvlTurbo, new Vector2(740, 420), textColor);
                else
                    spriteBatch.DrawString(doubleFont, "Best Level: " + bestBossLvlNormal, new Vector2(740, 420), textColor); 
            }
		}
		/// <summary>
		/// Runs from DrawHudMain, so it both draws and reads input during the draw pass, and its
		/// frame counter counts draws. The spot being edited shows the alphabet letter under the
		/// cursor, earlier spots show their chosen letters, and later spots show underscores.
		/// </summary>
		private void GetInitials(Vector2 hudLocation, GameTime gameTime) {
            framesBeforeInit--;
            Color textColor = Color.White;
            Vector2 letterLocation = baseTextVector + new Vector2(0, 190);
            if (initialSpot == 0) {
                spriteBatch.DrawString(hudFont, alphabet[letterSpot].ToString(), letterLocation, textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, "_", letterLocation + new Vector2(75, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, "_", letterLocation + new Vector2(150, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0); 
            } else if (initialSpot == 1) {
                spriteBatch.DrawString(hudFont, initials[0].ToString(), letterLocation, textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, alphabet[letterSpot].ToString(), letterLocation + new Vector2(75, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, "_", letterLocation + new Vector2(150, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0); 
            } else {
                spriteBatch.DrawString(hudFont, initials[0].ToString(), letterLocation, textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, initials[1].ToString(), letterLocation + new Vector2(75, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, alphabet[letterSpot].ToString(), letterLocation + new Vector2(150, 0), textColor, 0, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0);
            }
            // Z, A or the right shoulder commits a letter on release. B or the left shoulder steps
            // back on release. Enter or Start finishes early on release.
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool LetterUp = keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.RightShoulder);
            bool LetterDown = keyboardState.IsKeyDown(Keys.B) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.LeftShoulder);
            bool LetterSet = keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start);
            if (framesBeforeInit <= 0) {
                framesBeforeInit = 0;
                    if (keyboardState.IsKeyDown(Keys.Up) || gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.ThumbSticks.Left.Y > thumbSensitive || gamePadState.ThumbSticks.Right.Y > thumbSensitive) {
                        // Holding up moves one letter forward every 0.1 s.
                        if (alphabetDelay <= TimeSpan.FromSeconds(0)) {
                            letterSpot = (letterSpot + 1) % alphabet.Length;
                            alphabetDelay = TimeSpan.FromSeconds(0.1);
                        } else
                            alphabetDelay -= gameTime.ElapsedGameTime;
                    }
                    if (keyboardState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.ThumbSticks.Left.Y < -thumbSensitive || gamePadState.ThumbSticks.Right.Y < -thumbSensitive) {
                        if (alphabetDelay <= TimeSpan.FromSeconds(0)) {
                            // Adding the length before the modulo keeps the index non-negative:
                            // from A, at 0, it wraps to the space at 26.
                            letterSpot = (letterSpot + alphabet.Length - 1) % alphabet.Length;
                            alphabetDelay = TimeSpan.FromSeconds(0.1);
                        }
                        alphabetDelay -= gameTime.ElapsedGameTime;
                    }
                    // A release stores the current letter and moves to the next spot. After the
                    // third letter the name is complete and the menu song resumes. letterSpot is
                    // kept, so the next spot starts on the same letter.
                    if (!LetterUp && wasAButtonPressed) {
                        if (initialSpot < 3) initials[initialSpot] = alphabet[letterSpot];
                        initialSpot++;
                        if (initialSpot >= 3) { initialsEntered = true; ChangeSong(0, false); }
                    }
                    // Finishing early leaves any unfilled spots as '-'.
                    if (wasStartButtonPressed && !LetterSet) { initialsEntered = true; ChangeSong(0, false); }
                    // Stepping back clears the current spot and returns to the previous one.
                    if (initialSpot >= 1 && wasBButtonPressed && !LetterDown) { initials[initialSpot] = '-'; initialSpot--; }
            }
            // Stored after the checks, so next frame's release tests compare against this frame's
            // state.
            wasAButtonPressed = LetterUp;
            wasBButtonPressed = LetterDown;
            wasStartButtonPressed = LetterSet;
        }

        /// <summary>
        /// Sums best difficulties per mode: slots 0 to 7 for normal and 8 to 15 for turbo. Trial
        /// mode pins normal to 10, enough for level 2, and turbo to 15.
        /// </summary>
        private void UpdateTotalDiff() {
            totalDiffs_Normal = 0;
            totalDiffs_Turbo = 0;
            for (int i = 0; i < 8; i++) {
                totalDiffs_Normal += savedBestDiffs[i];
                totalDiffs_Turbo += savedBestDiffs[i + 8];
            }
            if (Guide.IsTrialMode) { totalDiffs_Normal = diffNeededNormal[1]; totalDiffs_Turbo = 15; }
        }
        /// <summary>
        /// Saves only when a connected device was chosen during setup.
        /// </summary>
        private void UpdateStorage() {
             if (device != null && device.IsConnected)
             {
                 DoSaveGame(device);
             }
        }
        /// <summary>
        /// Inserts into the five-slot block for levelJustPlayed and the current mode, best first. A
        /// score above the last slot first clears that slot. Then each slot from fourth up to first
        /// that the new score equals or beats is pushed down one, with the new entry taking its
        /// place, so the entry rises to its rank. [500, 300, 100, 50, 10] with 200 becomes [500,
        /// 300, 200, 100, 50]. A score below all five changes nothing.
        /// </summary>
        public void newHighScore(int newScore, int newDiff, string newName) {
            int tempIndex1 = (levelJustPlayed - 1) * 10;  if (turboMode) tempIndex1 += 5;  int tempIndex2 = tempIndex1 + 4;
            if (newScore > savedScores[tempIndex2])  {savedScores[tempIndex2] = 0; savedNames[tempIndex2] = "XXX"; savedDiffs[tempIndex2] = 0;}
            for (int i = tempIndex2 - 1; i >= tempIndex1; i--) {
                if (newScore >= savedScores[i]) {
                    savedScores[i + 1] = savedScores[i];  savedScores[i] = newScore; 
                    savedDiffs[i + 1] = savedDiffs[i];  savedDiffs[i] = newDiff;
                    savedNames[i + 1] = savedNames[i];  savedNames[i] = newName;
                }
            }
        }
        /// <summary>
        /// Keeps the larger time remaining, in milliseconds, at the slot LoadNextLevel chose.
        /// </summary>
        public void newBestTime(TimeSpan newTime){ savedBestTimes [bestDiffTimeIndex] = Math.Max((int)newTime.TotalMilliseconds, savedBestTimes [bestDiffTimeIndex]); }
        /// <summary>
        /// Keeps the higher difficulty at the slot LoadNextLevel chose.
        /// </summary>
        public void newBestDiff(int newDiff) {
            int tempIndex1 = (levelJustPlayed - 1); if (turboMode) tempIndex1 += 8;
            if (newDiff > savedBestDiffs[bestDiffTimeIndex]) {savedBestDiffs[bestDiffTimeIndex] = newDiff;}
        }
        /// <summary>
        /// Eight best times of 30 s each give 240000 + 60000 = 300000 ms, five minutes. A mode with
        /// no records gives one minute.
        /// </summary>
        private int GetBossTime() {
            int result = 0; int tempStart = 0;
            if (turboMode) { tempStart = 8; }
            for (int i = tempStart; i < 8 + tempStart; i++) result += savedBestTimes[i];
            result += 60000;
            return result;
        }

		/// <summary>
		/// Sets who controls the menu *and* the game
		/// </summary>
		/// <param name="defaultController">Use GetController() to get this in-game
		/// For the menus, set it as PlayerIndex.One</param>
		/// <returns></returns>
		private void SetController(PlayerIndex defaultController) {
            // Scans pads One to Four. The first pressing a face button, shoulder, stick click or
            // Space becomes the controller and sets controllingPlayerSet; Start also counts,
            // except on guitar-type pads. If none does, controllingPlayer becomes
            // defaultController and the flag is left as it was.
            int index = 0;
			for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; ++player) {
                bool startCounts = false;
                if (GamePad.GetCapabilities(player).GamePadType != GamePadType.Guitar && GamePad.GetCapabilities(player).GamePadType != GamePadType.AlternateGuitar){ startCounts = true; }
                if ((startCounts && GamePad.GetState(player).Buttons.Start == ButtonState.Pressed) || GamePad.GetState(player).Buttons.A == ButtonState.Pressed || GamePad.GetState(player).Buttons.B == ButtonState.Pressed
                || GamePad.GetState(player).Buttons.X == ButtonState.Pressed || GamePad.GetState(player).Buttons.Y == ButtonState.Pressed || GamePad.GetState(player).Buttons.LeftShoulder == ButtonState.Pressed
                || GamePad.GetState(player).Buttons.LeftStick == ButtonState.Pressed || GamePad.GetState(player).Buttons.RightShoulder == ButtonState.Pressed || GamePad.GetState(player).Buttons.RightStick == ButtonState.Pressed
				|| Keyboard.GetState(player).IsKeyDown(Keys.Space)) {
                        controllingPlayerSet = true;
                        controllingPlayer = player;
						return;
                }
                ++index;
                if (index >= 4){ controllingPlayer = defaultController; return; } 
            }
		}

        private void RunLogo(GameTime gameTime)
        {
			// Any pad pressing a button during the logos is taken as the controller.
			for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; ++player) {
                    if (GamePad.GetState(player).Buttons.Start == ButtonState.Pressed || GamePad.GetState(player).Buttons.A == ButtonState.Pressed || GamePad.GetState(player).Buttons.B == ButtonState.Pressed
                    || GamePad.GetState(player).Buttons.X == ButtonState.Pressed || GamePad.GetState(player).Buttons.Y == ButtonState.Pressed || GamePad.GetState(player).Buttons.LeftShoulder == ButtonState.Pressed
                    || GamePad.GetState(player).Buttons.LeftStick == ButtonState.Pressed || GamePad.GetState(player).Buttons.RightShoulder == ButtonState.Pressed || GamePad.GetState(player).Buttons.RightStick == ButtonState.Pressed 
                    || Keyboard.GetState(player).IsKeyDown(Keys.Space)) { 
                            controllingPlayerSet = true;
                            controllingPlayer = player;
                            break;
                    }
            }
            KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool quickSkip = keyboardState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(ContinueButton);
					
            // The first logo fades in to 250 or more and then out to 20 or less. The second logo
            // then fades in to 250 or more, which starts the menu music, and then fades out.
            if (cosmicAlphaValue >= 250 && introstate == 0) introstate = 1;
            if (introstate == 1 && cosmicAlphaValue <= 20) { introstate = 2; }
            if (vaporAlphaValue >= 250 && introstate == 2) { introstate = 3; ChangeSong(0, false); }
            // A skip press near the end of the second logo's fade-out bypasses the story entirely.
            if (vaporAlphaValue <= 50 && introstate == 3 && quickSkip) { runningStory = false; }
            if (vaporAlphaValue <= 0 && introstate == 3 && !runningStory) { introstate = 4; optionDelay = TimeSpan.FromSeconds(0.25); }

            // The story starts once the second logo is fully gone, and storyTimer picks the slide.
            if (vaporAlphaValue <= 0 && introstate >= 3 && introstate < 4 && runningStory) {
                storyTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (storyTimer < 4){ introstate = 3.01f; storySlide = 1; }
                else if (storyTimer < 8){ introstate = 3.02f; storySlide = 2; }
                else if (storyTimer < 12){ introstate = 3.03f; storySlide = 3; }
                // A skip press, or 16 s, ends the story. Slide 3 stays up from 12 s to 16 s.
                if (quickSkip || storyTimer >= 16){ runningStory = false; introstate = 4; optionDelay = TimeSpan.FromSeconds(0.15); }
            } 
            
			// Every 0.035 s the active logo's alpha moves by 8, capped at 255. The logo sound
			// plays on the first step, while cosmicAlphaValue is still 1. The first logo reaches
			// 255 after 32 steps and falls to 15 after 30 more.
			mFadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
			if (mFadeDelay <= 0) {
				if (introstate == 0) {
                    if (cosmicAlphaValue == 1) logoSound.Play();
					cosmicAlphaValue += mFadeIncrement;
                } else if (introstate == 1) cosmicAlphaValue -= mFadeIncrement; else if (introstate == 2) vaporAlphaValue += mFadeIncrement; else if (introstate == 3) vaporAlphaValue -= mFadeIncrement;
				cosmicAlphaValue = Math.Min(cosmicAlphaValue, 255); vaporAlphaValue = Math.Min(vaporAlphaValue, 255); mFadeDelay = .035;
			}
        }

		/// <summary>
		/// Order matters: the first block copies levelToLoad into levelJustPlayed before the second
		/// files the score, because newHighScore and newBestDiff index by levelJustPlayed. Nothing
		/// happens until initials are done or the level was quit, and a quit files nothing.
		/// </summary>
		private void RunWin() {
            if (killedLevel || initialsEntered) {
				wonTheGame = false;
				introstate = 4; optionDelay = TimeSpan.FromSeconds(0.3);
				levelJustPlayed = levelToLoad; levelToLoad = 1;
				ChangeSong(0, false); menu = 0; 
			}
			// Skips the write in noSaveMode.
			if (!scoresUpdated && initialsEntered) {
				string newName = initials[0].ToString() + initials[1].ToString() + initials[2].ToString();
				newHighScore(level.Score, level.Difficulty, newName); newBestDiff(level.Difficulty); if (!noSaveMode) UpdateStorage(); scoresUpdated = true;
			}
		}

		/// <summary>
		/// Works like RunWin, except that it always calls UpdateStorage, which still needs a
		/// connected device.
		/// </summary>
		private void RunLose() {
			KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
			bool Continue = keyboardState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(ContinueButton);
            if (killedLevel || initialsEntered) {
				lostTheGame = false;
				introstate = 4; optionDelay = TimeSpan.FromSeconds(0.3);
				levelJustPlayed = levelToLoad; levelToLoad = 1;
				ChangeSong(0, false); menu = 0; 
			}
			wasContinuePressed = Continue;
			if (!scoresUpdated && initialsEntered) {
                string newName = initials[0].ToString() + initials[1].ToString() + initials[2].ToString();
				newHighScore(level.Score, level.Difficulty, newName); newBestDiff(level.Difficulty); UpdateStorage();  scoresUpdated = true;
			}
		}

        /// <summary>
        /// Boss stages file no score. Instead, the best boss level is raised to the difficulty
        /// reached and saved when it beats the record. Leaving needs a fresh Continue press or a
        /// quit.
        /// </summary>
        private void RunBossLose() {
            doneWithBoss = false; levelToLoad = 1;
            KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool Continue = keyboardState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(ContinueButton);
            initialsEntered = true;
			if (killedLevel || (!wasContinuePressed && Continue)) {
				lostTheGame = false;
				introstate = 4; optionDelay = TimeSpan.FromSeconds(0.3);
                levelToLoad = 1;
				ChangeSong(0, false); menu = 0;
			}
			wasContinuePressed = Continue;
            if ((turboMode && level.Difficulty > bestBossLvlTurbo) || !turboMode && level.Difficulty > bestBossLvlNormal){
                if (turboMode) bestBossLvlTurbo = level.Difficulty; else bestBossLvlNormal = level.Difficulty;
                UpdateStorage(); scoresUpdated = true;
			}
		}

        /// <summary>
        /// A win records level 7 as the best boss level for the mode and saves once. Leaving needs
        /// a fresh Continue press, and the main menu's next confirm only acknowledges the result.
        /// </summary>
        private void RunBossWin() {
            doneWithBoss = false; levelToLoad = 1;
            KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool Continue = keyboardState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(ContinueButton);
            if (!wasContinuePressed && Continue) {
                wonTheGame = false;
                introstate = 4; optionDelay = TimeSpan.FromSeconds(0.3);
                ChangeSong(0, false); menu = 0;
            }
            wasContinuePressed = Continue;
            if ((!turboMode && 7 > bestBossLvlNormal) || (turboMode && 7 > bestBossLvlTurbo)) {
                if (turboMode) bestBossLvlTurbo = 7; else bestBossLvlNormal = 7;
                UpdateStorage(); scoresUpdated = true;
            }
        }

        private void RunMainMenu(GameTime gameTime) {
            bossLevel = false;
            // Clears the initials for the next result screen.
            initialSpot = 0; letterSpot = 0; initials[0] = initials[1] = initials[2] = '-';
			KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
			bool Continue = keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(ContinueButton) || gamePadState.IsButtonDown(Buttons.RightShoulder);
			bool Back = keyboardState.IsKeyDown(Keys.B) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.LeftShoulder);
			bool Confirm = keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start);
			bool Right = keyboardState.IsKeyDown(Keys.Right) || gamePadState.IsButtonDown(Buttons.DPadRight)
				|| gamePadState.ThumbSticks.Left.X > thumbSensitive || gamePadState.ThumbSticks.Right.X > thumbSensitive;
			bool Left = keyboardState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft)
				|| gamePadState.ThumbSticks.Left.X < -thumbSensitive || gamePadState.ThumbSticks.Right.X < -thumbSensitive;
			bool Up = keyboardState.IsKeyDown(Keys.Up) || gamePadState.IsButtonDown(Buttons.DPadUp)
				|| gamePadState.ThumbSticks.Left.Y > thumbSensitive || gamePadState.ThumbSticks.Right.Y > thumbSensitive;
			bool Down = keyboardState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown)
				|| gamePadState.ThumbSticks.Left.Y < -thumbSensitive || gamePadState.ThumbSticks.Right.Y < -thumbSensitive;
            // Continue is blocked only until firstTimeDelay runs out; it is not reset afterwards.
            firstTimeDelay -= gameTime.ElapsedGameTime;
            if (firstTimeDelay > TimeSpan.FromSeconds(0)) { Continue = false; }
            // The main and galleries pages have six rows, options has four.
            if (menu == 0) arrow.setNumberOfOptions(6); else if (menu == 1) arrow.setNumberOfOptions(6); else arrow.setNumberOfOptions(4);
            if (introstate == 4) arrow.setBasePosition(new Vector2(450, 415)); optionDelay -= gameTime.ElapsedGameTime;
			// These resets run on every menu frame, and that is what ends the previous level's
			// result handling.
			scoresUpdated = false; initialsEntered = false; justLostOrWon = true;
			// The level is disposed on the first menu frame after play.
			if (levelIsLoaded) { level.Dispose(); levelIsLoaded = false; }
			// Moves act on press. The move sound plays only on pages 0 to 2.
			if (Down && !wasDownButtonPressed) { arrow.MoveDown(); if (!isMuted && menu < 3) menuMoveSound.Play();}
			if (Up && !wasUpButtonPressed) { arrow.MoveUp(); if (!isMuted && menu < 3) menuMoveSound.Play();}
			// On any page but the main one, releasing Back or pressing Start returns to the main
			// page. Otherwise Continue or Start acts on press.
			if ((wasBButtonPressed && !Back || Confirm && !wasStartButtonPressed) && menu != 0) { menu = 0; arrow.Reset(); if (!isMuted) menuConfirmSound.Play(); }
			else if (Continue && !wasAButtonPressed || Confirm && !wasStartButtonPressed) {
                if (!isMuted) menuConfirmSound.Play();
                // The first confirm after a boss result only restores doneWithBoss. On the
                // galleries page, rows 0 to 4 open galleries 2 to 6 and row 5 returns.
                if (!doneWithBoss) { doneWithBoss = true; } else {
                    // Main page rows: 0 and 1 open level select in normal or turbo mode, with the
                    // unlock totals rebuilt first. Row 2 opens the instructions gallery, 3
                    // options, 4 the galleries list in the full version only, and 5 exits.
                    if (menu == 0) { if (arrow.Spot == 0) { turboMode = false; introstate = 5; optionDelay = TimeSpan.FromSeconds(0.65); UpdateTotalDiff(); 
                        } else if (arrow.Spot == 1) { turboMode = true; introstate = 5; optionDelay = TimeSpan.FromSeconds(0.65); UpdateTotalDiff();
                        } else if (arrow.Spot == 2) { introstate = 7; galleryState = 1; optionDelay = TimeSpan.FromSeconds(0.7);
                        } else if (arrow.Spot == 3) { menu = 2; arrow.Reset(); 
                        } else if (arrow.Spot == 4) { if (!Guide.IsTrialMode){ menu = 1; arrow.Reset(); }
                        } else if (arrow.Spot == 5) { Exit(); 
                    } } else if (menu == 1) { if (arrow.Spot < 5) { introstate = 7; galleryState = arrow.Spot + 2; optionDelay = TimeSpan.FromSeconds(0.7); } else { menu = 0; arrow.Reset(); } 
                    } else if (menu == 2) {
                        // Options rows: 0 toggles sound, 1 toggles music (turning it off silences
                        // all cues), 2 shows credits, and 3 returns.
                        if (arrow.Spot == 0) { if (isMuted) { isMuted = false; } else { isMuted = true; } } 
                        else if (arrow.Spot == 1) { if (noMusic) { noMusic = false;  ChangeSong(0, false); } else { noMusic = true;  ChangeSong(-1, false); }
                        } else if (arrow.Spot == 2) menu = 4; else if (arrow.Spot == 3) { menu = 0; arrow.Reset(); } } } }
			// The menus share these stored states with the other screens.
			wasAButtonPressed = Continue;
			wasBButtonPressed = Back;
			wasStartButtonPressed = Confirm;
			wasUpButtonPressed = Up;
			wasDownButtonPressed = Down;
			wasLeftButtonPressed = Left;
			wasRightButtonPressed = Right;
		}

		/// <summary>
		/// Choices act on release and only after optionDelay expires, so a press that opened this
		/// screen and is released during the delay does not also start a level.
		/// </summary>
		private void RunLevelSelect(GameTime gameTime) {
            optionDelay -= gameTime.ElapsedGameTime;
			KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
			bool Continue = keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(ContinueButton) || gamePadState.IsButtonDown(Buttons.RightShoulder);
			bool Back = keyboardState.IsKeyDown(Keys.B) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.LeftShoulder);
			bool Confirm = keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start);
			bool Right = keyboardState.IsKeyDown(Keys.Right) || gamePadState.IsButtonDown(Buttons.DPadRight)
				|| gamePadState.ThumbSticks.Left.X > thumbSensitive || gamePadState.ThumbSticks.Right.X > thumbSensitive;
			bool Left = keyboardState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft)
				|| gamePadState.ThumbSticks.Left.X < -thumbSensitive || gamePadState.ThumbSticks.Right.X < -thumbSensitive;
			bool Vert = keyboardState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown)
				|| keyboardState.IsKeyDown(Keys.Up) || gamePadState.IsButtonDown(Buttons.DPadUp)
                || Math.Abs(gamePadState.ThumbSticks.Left.Y) > thumbSensitive || Math.Abs(gamePadState.ThumbSticks.Right.Y) > thumbSensitive;
			// The was-flags below still update during the delay.
			if (optionDelay < TimeSpan.FromSeconds(0)) {
                if (Guide.IsTrialMode) {
                    levelToLoad = 2; if (wasAButtonPressed && !Continue || (wasStartButtonPressed && !Confirm)) {
                        menuConfirmSound.Play();  playingGame = true ;  ChangeSong(levelToLoad, false);  loseSoundPlayed = false;  killedLevel = false;  framesBeforeInit = 15;  introstate = 10; }
                    if (!Back && wasBButtonPressed || gamePadState.IsButtonDown(Buttons.Back)) { if (!isMuted) menuConfirmSound.Play();  introstate = 4;  optionDelay = TimeSpan.FromSeconds(0.3);  levelToLoad = 2; }
                }
                if (!Guide.IsTrialMode) {
                    // Up or down swaps rows: +4 mod 8, with 0 meaning 8, so 2 ↔ 6 and 4 ↔ 8.
                    if (!wasVertButtonPressed && Vert){ if (!isMuted) menuMoveSound.Play(); levelToLoad +=4; levelToLoad %= 8;  if (levelToLoad == 0) levelToLoad = 8; }
                    // Moving right past column 4 (4 to 5, or 8 to 9) either enters the boss
                    // screen, when the boss threshold is met, remembering the column-4 level, or
                    // wraps to column 1 of the same row (5 to 1, 9 to 5).
                    if (!Right && wasRightButtonPressed) { if (!isMuted) menuMoveSound.Play(); levelToLoad++;
                    if (levelToLoad % 4 == 1) { if (totalDiffs >= diffNeeded[8]){  introstate = 6;  prevLevelToLoad = levelToLoad - 1;  levelToLoad = 9; } else {  levelToLoad -= 4; } } }
                    // Moving left past column 1 wraps to column 4: 1 becomes 4 and 5 becomes 8.
                    if (wasLeftButtonPressed && !Left) { if (!isMuted) menuMoveSound.Play();  levelToLoad--;  if (levelToLoad % 4 == 0){  levelToLoad += 4; } }
                    // Starting needs the level's threshold, totalDiffs ≥ diffNeeded[level − 1].
                    // Setting introstate to 10 lets Update build the level on the next frame with
                    // that level's song.
                    if (totalDiffs >= diffNeeded[levelToLoad - 1] && (wasAButtonPressed && !Continue || (wasStartButtonPressed && !Confirm))) {
                        if (!isMuted) menuConfirmSound.Play(); playingGame = true; ChangeSong(levelToLoad, false); loseSoundPlayed = false;  killedLevel = false;  framesBeforeInit = 15;  introstate = 10; }
                    // Releasing B, or holding the Back button, returns to the main menu.
                    if (!Back && wasBButtonPressed || gamePadState.IsButtonDown(Buttons.Back)) { if (!isMuted) menuConfirmSound.Play();  introstate = 4;  optionDelay = TimeSpan.FromSeconds(0.3);  levelToLoad = 1; }
                }
            }
			wasAButtonPressed = Continue;
			wasBButtonPressed = Back;
			wasStartButtonPressed = Confirm;
			wasVertButtonPressed = Vert;
			wasLeftButtonPressed = Left;
			wasRightButtonPressed = Right;
		}

		/// <summary>
		/// No delay check here. Releasing Left returns to the level it came from, releasing confirm
		/// starts map 9 with the boss music, and releasing B goes to the main menu.
		/// </summary>
		private void RunBossLevelSelect(GameTime gameTime) {
            optionDelay -= gameTime.ElapsedGameTime;
			KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
			bool Continue = keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(ContinueButton) || gamePadState.IsButtonDown(Buttons.RightShoulder);
			bool Back = keyboardState.IsKeyDown(Keys.B) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.LeftShoulder);
			bool Confirm = keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start);
			bool Left = keyboardState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft)
				|| gamePadState.ThumbSticks.Left.X < -thumbSensitive || gamePadState.ThumbSticks.Right.X < -thumbSensitive;
            if (!Left && wasLeftButtonPressed) {
                if (!isMuted) menuMoveSound.Play();
                if (bossMenuOption == 0) { levelToLoad = prevLevelToLoad; optionDelay = TimeSpan.FromSeconds(0.65);  introstate = 5; } else bossMenuOption = 0;
            }
            if (wasStartButtonPressed && !Confirm || (wasAButtonPressed && !Continue)) {
                if (!isMuted) menuConfirmSound.Play(); playingGame = true; ChangeSong(levelToLoad, true);  loseSoundPlayed = false;  killedLevel = false;  framesBeforeInit = 15;  introstate = 10; }
            if (!Back && wasBButtonPressed) { if (!isMuted) menuConfirmSound.Play();  introstate = 4;  optionDelay = TimeSpan.FromSeconds(0.3);  levelToLoad = 1; }
            wasLeftButtonPressed = Left;
            wasAButtonPressed = Continue;
            wasBButtonPressed = Back;
            wasStartButtonPressed = Confirm;
		}

        /// <summary>
        /// maxPages matches each gallery's page array.
        /// </summary>
        private void RunGallery(GameTime gameTime) {
            optionDelay -= gameTime.ElapsedGameTime;
            KeyboardState keyboardState = Keyboard.GetState(); GamePadState gamePadState = GamePad.GetState(controllingPlayer);
            bool Back = keyboardState.IsKeyDown(Keys.B) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.LeftShoulder);
            bool Confirm = keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start);
            bool Right = keyboardState.IsKeyDown(Keys.Right) || gamePadState.IsButtonDown(Buttons.DPadRight) || gamePadState.ThumbSticks.Left.X > thumbSensitive || gamePadState.ThumbSticks.Right.X > thumbSensitive;
            bool Left = keyboardState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft) || gamePadState.ThumbSticks.Left.X < -thumbSensitive || gamePadState.ThumbSticks.Right.X < -thumbSensitive;
            int maxPages = 2; switch (galleryState){ case 1: maxPages = 9; break;  case 2: maxPages = 6; break; case 3: maxPages = 14; break; case 4: maxPages = 7;  break; case 5: maxPages = 24;  break; case 6: maxPages = 5; break; default: maxPages = 9; break; }
            if (optionDelay <= TimeSpan.FromSeconds(0)){
                // Left on page 1 and Right on the last page both leave to the menu, and Right also
                // resets to page 1 for next time. Pressing Back or Start leaves as well.
                if (!wasLeftButtonPressed && Left) { if (!isMuted) menuMoveSound.Play();  if (instructionState == 1) { introstate = 4; optionDelay = TimeSpan.FromSeconds(0.30); }
                else  instructionState--;
                }
                if (!wasRightButtonPressed && Right) { if (!isMuted) menuMoveSound.Play();  if (instructionState == maxPages) { introstate = 4;   instructionState = 1; optionDelay = TimeSpan.FromSeconds(0.30); }
                    else instructionState++; }
                if (!wasBButtonPressed && Back || (!wasStartButtonPressed && Confirm)) { if (!isMuted) menuConfirmSound.Play(); introstate = 4; instructionState = 1; optionDelay = TimeSpan.FromSeconds(0.30); }
            }
            wasBButtonPressed = Back;
            wasLeftButtonPressed = Left;
            wasRightButtonPressed = Right;
            wasStartButtonPressed = Confirm;
        }
	}
}
