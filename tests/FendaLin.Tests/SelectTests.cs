/*
 * xUnit tests cover the level select in both builds and what starting a map does: moving and
 * wrapping on the grid, locking by difficulty totals, the boss stage and the best boss level it
 * records, and which music cue plays. Tests that depend on progress first delete
 * GameRun.SaveFolder so that saves from earlier runs cannot change their results. They write
 * PlatformerGame.savedBestDiffs after reaching the main menu and before Z opens the select,
 * because the totals shown there are read when it opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FendaLin.Tests
{
    public class SelectTests
    {
        /// Full version: the 4 x 2 grid wraps; a map stays locked until the mode's difficulty total
        /// reaches its threshold; right from a row's end opens the boss select once unlocked.
        [Fact]
        public void LevelSelectWrapsAndUnlocks()
        {
            // The assertion that map 2 is locked at a total of 0 needs no progress carried over
            // from earlier runs, so the save folder is removed before the game starts.
            if (Directory.Exists(GameRun.SaveFolder)) Directory.Delete(GameRun.SaveFolder, true);
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 45;
                // levelToLoad is the highlighted map. On the 4 x 2 grid, maps 1 to 4 form the top
                // row and 5 to 8 the bottom one.
                Func<int> at = () => run.Get<int>("levelToLoad");
                // Left from map 1 wraps to 4 on the same row, and Right from 4 wraps back to 1.
                // Down and Up move four maps between the rows.
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                Assert.Equal(4, at());
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(1, at());
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                Assert.Equal(5, at());
                foreach (var f in run.Tap(Keys.Up)) yield return f;
                Assert.Equal(1, at());
                // Right to map 2, then Z. Because map 2 is locked while the normal total is 0, the
                // screen stays in intro state 5 and no level loads.
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 5;
                Assert.Equal(5f, run.IntroState);
                Assert.False(run.Get<bool>("levelIsLoaded"), "map 2 is locked at a total of 0");
                // a normal total of 120 unlocks every map and the boss stage; turbo totals stay apart
                foreach (var f in run.Tap(Keys.B)) yield return f;
                yield return 30;
                // Worked totals: entries 0 and 7 count toward the normal total, 100 + 20 = 120,
                // while entry 8 counts only toward turbo, giving 11. These values must be set
                // before the Z that opens the select.
                PlatformerGame.savedBestDiffs[0] = 100; PlatformerGame.savedBestDiffs[7] = 20; PlatformerGame.savedBestDiffs[8] = 11;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(120, run.Get<int>("totalDiffs_Normal"));
                Assert.Equal(11, run.Get<int>("totalDiffs_Turbo"));
                yield return 45;
                // With everything unlocked, Left wraps from map 1 to 4, and Right from that row
                // end opens the boss select, intro state 6 with levelToLoad 9. Before the unlock,
                // the same Right wrapped to 1. Left from the boss select returns to the grid on
                // map 4.
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(6f, run.IntroState);
                Assert.Equal(9, at());
                yield return 45;
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                Assert.Equal(5f, run.IntroState);
                Assert.Equal(4, at());
                yield return 45;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                // Map 4 now starts, and the level's mapIndex confirms that Level holds map 4.
                foreach (var f in run.Until(() => run.Get<bool>("levelIsLoaded"), "map 4 starts once unlocked")) yield return f;
                Assert.Equal(4, (int)GameRun.Of(run.Level, "mapIndex"));
            }
        }

        /// Trial: the level select keeps map 2 whatever is pressed.
        [Fact]
        public void TrialKeepsMapTwo()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 45;
                // In the full version, Left and Down would move to 1 and then to 5. The trial
                // stays on 2, and its normal total reads 10.
                foreach (var f in run.Tap(Keys.Left)) yield return f;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                Assert.Equal(2, run.Get<int>("levelToLoad"));
                Assert.Equal(10, run.Get<int>("totalDiffs_Normal"));
            }
        }

        /// Full version: the boss stage loads map 9 with the boss and its music; a loss records the
        /// level reached, a win records 7.
        [Fact]
        public void BossStageLossAndWin()
        {
            // Removed so that bestBossLvlNormal has no saved record before the loss and win below.
            if (Directory.Exists(GameRun.SaveFolder)) Directory.Delete(GameRun.SaveFolder, true);
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                // A normal total of 120 unlocks the boss stage, as in LevelSelectWrapsAndUnlocks.
                // It is set once, and both rounds reopen the select, which reads it.
                PlatformerGame.savedBestDiffs[0] = 120;
                // Round 0 ends in a loss and round 1 in a win. Each round goes from the main menu
                // to the boss select and back.
                for (int round = 0; round < 2; round++)
                {
                    foreach (var f in run.Tap(Keys.Z)) yield return f;
                    yield return 45;
                    // From map 1, Left to 4 and Right past the row end reach the boss select, the
                    // same path the unlock test takes.
                    foreach (var f in run.Tap(Keys.Left)) yield return f;
                    foreach (var f in run.Tap(Keys.Right)) yield return f;
                    yield return 45;
                    foreach (var f in run.Tap(Keys.Z)) yield return f;
                    foreach (var f in run.Until(() => run.Get<bool>("levelIsLoaded"), "the boss stage loads")) yield return f;
                    yield return 5;
                    foreach (var f in run.Press(GameRun.A)) yield return f;
                    foreach (var f in run.Until(() => run.Level.ChaosBoss != null, "the boss appears")) yield return f;
                    Assert.True(run.Level.BossLevel);
                    Assert.Equal(9, (int)GameRun.Of(run.Level, "mapIndex"));
                    // IsPrepared reads false once a cue has been played; MapsPlayTheirMusic reads
                    // a cue that was never played as still prepared.
                    Assert.False(run.Get<Cue>("cueBoss").IsPrepared, "the boss cue has played");
                    yield return 60;
                    if (round == 0)
                    {
                        // The loss comes on the boss stage's first level, so 1 is recorded as the
                        // level reached.
                        run.Level.SetTimeRemaining(0);
                        foreach (var f in run.Until(() => run.Get<bool>("lostTheGame"), "a loss")) yield return f;
                        yield return 5;
                        Assert.Equal(1, run.Get<int>("bestBossLvlNormal"));
                    }
                    else
                    {
                        // With difficulty forced to 7 and bossPanelTime cut to 0.1, the run ends
                        // in a win, and 7 replaces round 0's 1 as the best boss level.
                        GameRun.SetOf(run.Level, "difficulty", 7);
                        GameRun.SetOf(run.Level, "bossPanelTime", 0.1f);
                        run.Level.SetTimeRemaining(5);
                        foreach (var f in run.Until(() => run.Get<bool>("wonTheGame"), "a win")) yield return f;
                        yield return 5;
                        Assert.Equal(7, run.Get<int>("bestBossLvlNormal"));
                    }
                    // Space, with the menu awaited, brings the game back to intro state 4, so the
                    // next round starts from the same place.
                    foreach (var f in run.Tap(Keys.Space)) yield return f;
                    foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
                    yield return 30;
                }
            }
        }

        /// Each map plays its own cue; with music off none is played.
        [Fact]
        public void MapsPlayTheirMusic()
        {
            // Removed so that no saved options or progress from earlier runs change the music
            // setting or the unlocks below.
            if (Directory.Exists(GameRun.SaveFolder)) Directory.Delete(GameRun.SaveFolder, true);
            GameRun.Play(run => Script(run), fullVersion: true);

            // From the main menu: Options, then Music, then back with B.
            IEnumerable<int> ToggleMusic(GameRun run)
            {
                // Three Downs from entry 0 reach Options, and one Down inside it reaches Music. B
                // then leaves the submenu with the main arrow back on entry 0, which the later Z
                // relies on to open the select.
                for (int i = 0; i < 3; i++) foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                foreach (var f in run.Tap(Keys.B)) yield return f;
            }

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                // A normal total of 120 unlocks map 6 for the second half.
                PlatformerGame.savedBestDiffs[0] = 120;
                // music off in the options, then map 1: its cue is not played
                foreach (var f in ToggleMusic(run)) yield return f;
                Assert.True(run.Get<bool>("noMusic"));
                // The first map started is map 1, whose cue must stay unplayed while music is off.
                foreach (var f in run.StartSelectedLevel()) yield return f;
                Assert.True(run.Get<Cue>("cuelvl1").IsPrepared, "no music while music is off");
                // Start followed by Q takes the game from the running map back to the main menu.
                foreach (var f in run.Press(GameRun.Start)) yield return f;
                foreach (var f in run.Tap(Keys.Q)) yield return f;
                foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
                yield return 30;
                // music on, then map 6: its cue plays and map 1's does not
                foreach (var f in ToggleMusic(run)) yield return f;
                Assert.False(run.Get<bool>("noMusic"));
                // Z opens the select on map 1; Down moves to 5, and Right moves to 6 on the lower
                // row.
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 45;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(6, run.Get<int>("levelToLoad"));
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                foreach (var f in run.Until(() => run.Get<bool>("levelIsLoaded"), "map 6 starts")) yield return f;
                // A played cue is no longer prepared. So map 6's cue reads false here, while map
                // 1's, never played in either half, still reads true.
                Assert.False(run.Get<Cue>("cuelvl6").IsPrepared, "map 6 plays its cue");
                Assert.True(run.Get<Cue>("cuelvl1").IsPrepared);
            }
        }
    }
}
