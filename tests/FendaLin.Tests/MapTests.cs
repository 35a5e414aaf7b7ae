/*
 * An xUnit test drives the full version through every map in both normal and turbo mode: it loads
 * each map as LoadNextLevel does, lets it run, then forces the clock down so the level is lost,
 * and returns to the main menu before the next map. The script is an iterator that GameRun.Play
 * steps through, and each value it yields hands control back to GameRun between steps.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace FendaLin.Tests
{
    public class MapTests
    {
        /// Every map file loads through Level as LoadNextLevel builds it, plays two seconds, and is lost
        /// when its time runs out.
        [Fact]
        public void EveryMapLoadsAndPlays()
        {
            GameRun.Play(run => PlayAll(run), fullVersion: true);
        }

        static IEnumerable<int> PlayAll(GameRun run)
        {
            var played = new List<string>();
            foreach (var f in run.ToMainMenu()) yield return f;
            // Nine maps in two modes give 18 runs. The final asserts tie that count to the number
            // of level files, so adding a map file without raising this bound fails the test.
            for (int map = 1; map <= 9; map++)
                foreach (bool turbo in new[] { false, true })
                {
                    // The mode and map fields are set before LoadNextLevel is called. Afterwards
                    // introstate is forced and the intro time zeroed, so the 120 yielded below are
                    // spent in play rather than in the intro.
                    run.Set("turboMode", turbo);
                    run.Set("levelToLoad", map);
                    run.Call("LoadNextLevel", map, turbo, true, PlayerIndex.One);
                    run.Set("introstate", 10f);
                    run.Level.ZeroIntroTime();
                    yield return 120;
                    Assert.Equal(map == 9, run.Level.BossLevel);
                    Assert.True(run.Level.Difficulty >= 1);
                    // With a tenth of a second left, the loss comes within a few frames instead of
                    // after the map's full time.
                    run.Level.SetTimeRemaining(0.1);
                    foreach (var f in run.Until(() => run.Get<bool>("lostTheGame"), "time runs out")) yield return f;
                    yield return 20;
                    // Enter and then Space are tapped before waiting for intro state 4, the main
                    // menu, where the next map starts from.
                    foreach (var f in run.Tap(Microsoft.Xna.Framework.Input.Keys.Enter)) yield return f;
                    foreach (var f in run.Tap(Microsoft.Xna.Framework.Input.Keys.Space)) yield return f;
                    foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
                    played.Add(map + (turbo ? "t" : ""));
                }
            Assert.Equal(18, played.Count);
            Assert.Equal(18, Directory.GetFiles("Content/Levels", "*.txt").Length);
        }
    }
}
