/*
 * xUnit tests step the game's front end with simulated key taps: the boot sequence to the trial
 * main menu, moving through and opening each main-menu entry, toggling sound and music in Options,
 * and paging through Instructions and galleries. Each test hands GameRun.Play a local iterator,
 * and between taps it reads game fields by name through GameRun. Because the fields are named by
 * strings, renaming one in the game is not caught by the compiler. Intro state 4 is the main menu
 * throughout, and Menu tells which submenu, if any, is open.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FendaLin.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Reads Spot from the game's arrow field: the index of the highlighted entry, 0 to 5 on
        /// the main menu.
        /// </summary>
        static int Spot(GameRun run) { return ((OptionArrow)GameRun.Of(run.Game, "arrow")).Spot; }

        /// Logos, the story slides, "Press Start", then the trial main menu with saving off.
        [Fact]
        public void StartReachesTheTrialMainMenu()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                // The check below holds that setup is not finished while the slides play: a
                // controlling player and setupState 100 must not both be set yet.
                foreach (var f in run.Until(() => run.IntroState >= 3.01f, "story slides")) yield return f;
                Assert.Equal(1, run.Get<int>("storySlide"));
                Assert.False(run.Get<bool>("controllingPlayerSet") && run.Get<int>("setupState") >= 100);
                foreach (var f in run.ToMainMenu()) yield return f;
                // After ToMainMenu, the trial build sits in intro state 4 with setupState 100 and
                // saving off, and the start entry's text says so.
                Assert.True(run.IntroState == 4 && run.Get<int>("setupState") == 100 && run.Get<bool>("noSaveMode"));
                Assert.Equal("Start Normal Game (Save Disabled)", run.Get<string>("startNormalText"));
            }
        }

        /// The arrow walks the six entries; each entry opens its screen; trial galleries stay shut; Exit ends the game.
        [Fact]
        public void MainMenuEntries()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                // Six Downs from entry 0 visit 1 to 5 and then wrap to 0, hence i % 6: after the
                // sixth tap the arrow is back on the first entry.
                for (int i = 1; i <= 6; i++) { foreach (var f in run.Tap(Keys.Down)) yield return f; Assert.Equal(i % 6, Spot(run)); }
                // Up from entry 0 wraps the other way, to 5. The Down after it returns to entry 0,
                // Start Normal.
                foreach (var f in run.Tap(Keys.Up)) yield return f;
                Assert.Equal(5, Spot(run));
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                // Start Normal, then back with B
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                // Z on a start entry opens intro state 5, the level select, with turboMode off for
                // Start Normal.
                Assert.Equal(5f, run.IntroState); Assert.False(run.Get<bool>("turboMode"));
                yield return 45;
                foreach (var f in run.Tap(Keys.B)) yield return f;
                // B returns to the main menu with the arrow still on Start Normal, so the single
                // Down below reaches Start Turbo.
                Assert.Equal(4f, run.IntroState);
                yield return 30;
                // Start Turbo
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                // Same screen as Start Normal; only turboMode differs.
                Assert.Equal(5f, run.IntroState); Assert.True(run.Get<bool>("turboMode"));
                yield return 45;
                foreach (var f in run.Tap(Keys.B)) yield return f;
                yield return 30;
                // Instructions
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                // Instructions open in intro state 7 with galleryState 1. The galleries use the
                // same intro state and a different galleryState (6 in PagesTurnAndLeaveAtTheEnds).
                Assert.Equal(7f, run.IntroState); Assert.Equal(1, run.Get<int>("galleryState"));
                yield return 50;
                foreach (var f in run.Tap(Keys.B)) yield return f;
                Assert.Equal(4f, run.IntroState);
                yield return 30;
                // Options
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                // Options opens as Menu 2 without leaving the main screen, and B brings Menu back
                // to 0.
                Assert.Equal(2, run.Menu);
                foreach (var f in run.Tap(Keys.B)) yield return f;
                Assert.Equal(0, run.Menu);
                // Galleries are for the full version only
                for (int i = 0; i < 4; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(0, run.Menu); Assert.Equal(4f, run.IntroState);
                // Exit
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 30;
                // The game is expected to end on Exit, so that the script stops before this line;
                // reaching it means the game kept running.
                Assert.Fail("Exit did not end the game");
            }
        }

        /// Options: sound and music toggle, Credits, Return.
        [Fact]
        public void OptionsToggleSoundAndMusic()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                // Three Downs from entry 0 reach Options, which opens as Menu 2.
                for (int i = 0; i < 3; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(2, run.Menu);
                // Inside Options the arrow starts on the first entry, sound. Each Z flips isMuted,
                // so two taps bring it back to its starting value.
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.True(run.Get<bool>("isMuted"));
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.False(run.Get<bool>("isMuted"));
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                // The second entry flips noMusic the same way.
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.True(run.Get<bool>("noMusic"));
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.False(run.Get<bool>("noMusic"));
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                // The third entry opens Credits, seen here as Menu 4.
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(4, run.Menu);
                // Enter leaves a submenu for the main menu, and only that
                foreach (var f in run.Tap(Keys.Enter)) yield return f;
                Assert.Equal(0, run.Menu); Assert.Equal(4f, run.IntroState);
                // Back on the main menu the arrow counts from entry 0 again: three Downs reopen
                // Options, and three Downs inside it reach Return, whose Z also gives Menu 0.
                for (int i = 0; i < 3; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                for (int i = 0; i < 3; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(0, run.Menu);
            }
        }

        /// Instructions and galleries page with left and right and leave at either end.
        [Fact]
        public void PagesTurnAndLeaveAtTheEnds()
        {
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                // Two Downs reach Instructions, entry 2. Page 1 is instructionState 1; Right turns
                // to page 2, and Left from page 1 leaves for the main menu.
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 50;
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(2, run.Get<int>("instructionState"));
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                Assert.Equal(1, run.Get<int>("instructionState"));
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                Assert.Equal(4f, run.IntroState);
                yield return 30;
                // Galleries (full version): the last entry's gallery has five pages; right past the last leaves.
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(1, run.Menu);
                // Four Downs inside the galleries submenu select its fifth entry, which opens in
                // intro state 7 with galleryState 6. Gallery pages use instructionState as the
                // page number.
                for (int i = 0; i < 4; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(7f, run.IntroState); Assert.Equal(6, run.Get<int>("galleryState"));
                yield return 50;
                // Pages 2 to 5 follow one Right each. The Right past page 5 returns to the main
                // menu and leaves instructionState at 1.
                for (int i = 2; i <= 5; i++) { foreach (var f in run.Tap(Keys.Right)) yield return f; Assert.Equal(i, run.Get<int>("instructionState")); }
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(4f, run.IntroState); Assert.Equal(1, run.Get<int>("instructionState"));
            }
        }
    }
}
